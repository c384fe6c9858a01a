/*
 * Launcher activity that shows the splash theme and immediately starts MainActivity. NoHistory
 * removes it from the back stack once it is left, so pressing Back on the main screen does not
 * return here.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace RiskAssessmentApp.Droid
{
    [Activity(Icon = "@drawable/appicon",
            Label = "Risk Assessment",
            MainLauncher = true,
            ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | ConfigChanges.Orientation,
            ScreenOrientation = ScreenOrientation.Unspecified,
            LaunchMode = LaunchMode.SingleTop, NoHistory = true,
            Theme = "@style/MyTheme.Splash")]
    public class SplashScreenActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            StartActivity(typeof(MainActivity));
        }

    }
}
