/*
 * Implements IStatusBarStyleManager through the Forms DependencyService to recolour the status bar
 * of the current activity. Both methods do nothing below API 23, and otherwise queue the change on
 * the main thread. The first gives a solid coloured bar with light icons, and the second gives a
 * white bar with dark icons.
 */
using RiskAssessmentApp.Droid.Renderers;
using RiskAssessmentApp.Interfaces;
using Android.Views;
using Android.Graphics;
using Android.OS;

[assembly: Xamarin.Forms.Dependency(typeof(StatusBarStyleManager))]
namespace RiskAssessmentApp.Droid.Renderers
{
    public class StatusBarStyleManager : IStatusBarStyleManager
    {
        public void SetHexTheme()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    Window window = GetCurrentWindow();
                    // The assignment replaces every system UI flag. Visible is zero, so it also
                    // clears a LightStatusBar flag left by SetWhiteTheme.
                    window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.Visible;
                    window.SetStatusBarColor(Color.Rgb(117, 14, 14));
                });
            }
        }
        public void SetWhiteTheme()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread( () =>
                {
                    Window window =  GetCurrentWindow();
                    window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LightStatusBar;
                    window.SetStatusBarColor(Color.White);
                });
            }
        }

        private Window GetCurrentWindow()
        {
            Window window = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.Window;
            // SetStatusBarColor only shows when the window draws system bar backgrounds and the
            // status bar is not translucent, so both flags are set before the window is returned.
            window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            return window;
        }
    }
}
