/*
 * Code-behind for a login page: the constructor loads the XAML, on iOS shifts the content below
 * the safe area, binds a LoginViewModel that receives this page, and re-picks the background image
 * on every size change. Each appearance asks a platform service to style the status bar.
 * Construction errors show in an alert; later errors are logged or ignored.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Acr.UserDialogs;
using RiskAssessmentApp.Services;
using RiskAssessmentApp.ViewModels;
using RiskAssessmentApp.Interfaces;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace RiskAssessmentApp.Views
{
    [DesignTimeVisible(true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// This is an instance field, so it is always false when the constructor checks it and the
        /// margin is applied once per page.
        /// </summary>
        bool safeAreaSetInitially = false;

        public LoginPage()
        {
            try
            {
                InitializeComponent();

                if (safeAreaSetInitially == false)
                {
                    SetSafeAreaOnContentContainer();
                    safeAreaSetInitially = true;
                }

                BindingContext = new LoginViewModel(this);
                // Each resize, rotation included, calls ManageBackground again with the new height
                // and width.
                SizeChanged += OnSizeChanged;
            }
            catch (Exception e)
            {
                UserDialogs.Instance.Alert(e.Message);
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Any failure here, such as no registered service, is swallowed.
                DependencyService.Get<IStatusBarStyleManager>().SetHexTheme();
            }
            catch (Exception) { }
        }

        public void OnSizeChanged(object sender, EventArgs e)
        {
            try
            {
                bgImage.Source = ManageBackground.GetBackgroundImage(Height, Width);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error - " + ex.Message);
            }
        }

        private void SetSafeAreaOnContentContainer()
        {
            try
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    //Check for safe areas (To avoid area covered in iPhone X, Xr, Xs)
                    var safeAreaInsets = this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();
                    // Example: a top inset of 44 gives a top margin of 64; the other sides keep
                    // the inset values.
                    safeAreaInsets.Top = safeAreaInsets.Top + 20; //Set padding
                    Content.Margin = safeAreaInsets;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error - " + e.Message);
            }
        }

        /// <summary>
        /// Returning true marks the press as handled, so the back button does not leave the page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // restricting back button to close view
            return true;
        }
    }
}
