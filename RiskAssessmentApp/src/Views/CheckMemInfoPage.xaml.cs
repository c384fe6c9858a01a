/*
 * Displays a page bound to a CheckMemInfoViewModel that receives the page itself. Each size change
 * picks a background image for the new height and width and, on iOS, sets the content margin to
 * the safe-area insets plus extra top padding. On appearing, it applies the hex status bar theme
 * through a dependency service.
 */
using RiskAssessmentApp.ViewModels;
using RiskAssessmentApp.Services;
using RiskAssessmentApp.Interfaces;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckMemInfoPage : ContentPage
    {
        CheckMemInfoViewModel viewModel;

        public CheckMemInfoPage()
        {
            InitializeComponent();
            viewModel = new CheckMemInfoViewModel(this);
            BindingContext = viewModel;
            // Size changes fire once layout gives real dimensions, so the background and margin
            // are recomputed on first layout and after each resize.
            this.SizeChanged += OnSizeChanged;
           
        }

        public void OnSizeChanged(object sender, EventArgs e)
        {
            try
            {
                bgImage.Source = ManageBackground.GetBackgroundImage(Height, Width);
                SetSafeAreaOnContentContainer();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error - " + ex.Message);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            DependencyService.Get<IStatusBarStyleManager>().SetHexTheme();
        }

        void SetSafeAreaOnContentContainer()
        {
            try
            {
                if (Device.RuntimePlatform == Device.iOS)
                {

                    Thickness safeArea = this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();

                    // For example, a top inset of 44 gives a top margin of 64.
                    safeArea.Top = safeArea.Top + 20;
                    Content.Margin = safeArea;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error -{ex.Message}");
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
