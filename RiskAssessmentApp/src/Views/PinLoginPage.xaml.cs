/*
 * Runs a four-box PIN login screen. Each box's text-changed handler moves focus forward when a
 * character is entered and backward when the box is cleared, then writes the joined text of all
 * four boxes into the view model's LoginPin. The page builds its own view model, passing itself
 * in, and uses it as the binding context. Size changes choose a new background image and reapply
 * the iOS safe-area margin.
 */
using RiskAssessmentApp.Interfaces;
using RiskAssessmentApp.Services;
using RiskAssessmentApp.ViewModels;
using System;
using System.Text.RegularExpressions;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;


namespace RiskAssessmentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PinLoginPage : ContentPage
    {
        private string Pin = string.Empty;

        /// <summary>
        /// Set once the constructor has applied the safe-area margin.
        /// </summary>
        bool safeAreaSetInitially = false;

        PinLoginViewModel viewModel;

        public PinLoginPage()
        {
            try
            {
                InitializeComponent();

                viewModel = new PinLoginViewModel(this);

                BindingContext = viewModel;

                if (!safeAreaSetInitially)
                {
                    SetSafeAreaOnContentContainer();
                    safeAreaSetInitially = true;
                }

                // Height and Width are only settled after layout, so size-dependent work is
                // repeated on every size change, including rotation.
                this.SizeChanged += OnSizeChanged;

                Pin1.TextChanged += Pin1_TextChanged;
                Pin2.TextChanged += Pin2_TextChanged;
                Pin3.TextChanged += Pin3_TextChanged;
                Pin4.TextChanged += Pin4_TextChanged;
            }
            catch (Exception ex)
            {
                Acr.UserDialogs.UserDialogs.Instance.Alert(ex.Message);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            DependencyService.Get<IStatusBarStyleManager>().SetHexTheme();
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            // Dismisses any popups still on the popup stack whenever this page appears.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                PopupNavigation.Instance.PopAllAsync();
            }
        }

        public void OnSizeChanged(object sender, EventArgs e)
        {
            try
            {
                // The image is picked from the current height and width, so it changes when the
                // page is resized.
                bgImage.Source = ManageBackground.GetBackgroundImage(Height, Width);
                SetSafeAreaOnContentContainer();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error - " + ex.Message);
            }
        }

        private void Pin4_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The last box moves focus to the login button, and clearing it steps back to the
                // third box.
                if (Pin4.Text.Length > 0)
                    LoginButton.Focus();
                else
                    Pin3.Focus();

                // Empty boxes add nothing, so the result is packed rather than positional: "1",
                // "", "3" and "4" give "134", whose length counts only the filled boxes.
                viewModel.LoginPin = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error - " + ex.Message);
            }
        }

        private void Pin3_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (Pin3.Text.Length > 0)
                    Pin4.Focus();
                else
                    Pin2.Focus();

                viewModel.LoginPin = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error - " + ex.Message);
            }
        }

        private void Pin2_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (Pin2.Text.Length > 0)
                    Pin3.Focus();
                else
                    Pin1.Focus();

                viewModel.LoginPin = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error - " + ex.Message);
            }
        }

        private void Pin1_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Unlike the other boxes, clearing the first box moves focus nowhere, because no
                // box comes before it.
                if (Pin1.Text.Length > 0)
                    Pin2.Focus();

                viewModel.LoginPin = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error - " + ex.Message);
            }
        }
        private bool IsNumber(string value)
        {
            // The * quantifier accepts zero digits, so an empty string also counts as a number.
            return Regex.IsMatch(value, "^[0-9]*$");
        }

        private void SetSafeAreaOnContentContainer()
        {
            try
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var safeInsets = On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();
                    // Adds 20 units to the top inset the platform reports.
                    safeInsets.Top += 20;
                    // Overwrites any margin the content already had with these insets.
                    Content.Margin = safeInsets;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error -" + ex.Message);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the hardware back button does not
            // leave this page.
            return true;
        }
    }
}
