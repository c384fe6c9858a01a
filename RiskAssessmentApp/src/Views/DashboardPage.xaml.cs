/*
 * Backs the dashboard page: it creates and binds the view model, switches margins and row heights
 * between portrait and landscape on each size change, and refreshes incident data and settings
 * whenever the page appears. On iOS, the menu icon and center button margins are derived from the
 * safe-area insets. Construction errors are shown in an alert, while later errors are logged or
 * ignored.
 */
using System;
using Acr.UserDialogs;
using RiskAssessmentApp.Interfaces;
using RiskAssessmentApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPage : ContentPage
    {
        DashboardViewModel viewModel;
        public DashboardPage()
        {
            try
            {
                InitializeComponent();
                // The view model receives this page instance.
                viewModel = new DashboardViewModel(this);
                BindingContext = viewModel;
                // The flag stops the inset margins from being applied more than once per page.
                if (!safeAreaSetInitially)
                {
                    SetSafeAreaOnContentContainer();
                    safeAreaSetInitially = true;
                }
                this.SizeChanged += DashboardPage_SizeChanged;
            }
            catch (Exception e)
            {
                UserDialogs.Instance.Alert(e.Message);
            }
        }

        private void DashboardPage_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                // Equal sides, such as a square window, fall through to the landscape branch.
                if (Height > Width)
                {
                    frameGray.Margin = new Thickness(0, 15, 0, 10);
                    CountStack.VerticalOptions = LayoutOptions.FillAndExpand;
                    // Portrait gives the image row 0.5 star against 1.5 star in landscape.
                    imageRow.Height = new GridLength(0.5, GridUnitType.Star);
                }
                else
                {
                    imageRow.Height = new GridLength(1.5, GridUnitType.Star);
                    CountStack.VerticalOptions = LayoutOptions.FillAndExpand;
                    // Landscape tablets center the count stack with a 30 top margin, while phones
                    // get an 85 top margin.
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        CountStack.VerticalOptions = LayoutOptions.CenterAndExpand;
                        frameGray.Margin = new Thickness(0, 30, 0, 20);
                    }
                    else
                        frameGray.Margin = new Thickness(0, 85, 0, 0);
                }
            }
            catch (Exception ) { }
        }

        bool safeAreaSetInitially;
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                DependencyService.Get<IStatusBarStyleManager>().SetHexTheme();
                // Runs on every appearance, so the counts refresh after returning to the page.
                viewModel.FetchIncidentData();
                viewModel.GetApplicationSettings();
            }
            catch (Exception e) { Console.WriteLine("Error - " + e.Message); }
        }

        void SetSafeAreaOnContentContainer()
        {
            try
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    Thickness safeAreaInsets = this.On<Xamarin.Forms.PlatformConfiguration.iOS>()
                                   .SafeAreaInsets();

                    // For example, a 44 top inset gives a 64 top margin.
                    safeAreaInsets.Top = safeAreaInsets.Top + 20;

                    Menuicon.Margin = safeAreaInsets;

                    // Thickness is a struct, so this change reaches only the center button; it
                    // keeps the extra 20 at the top and stacks its existing bottom margin on the
                    // inset, so 34 plus 10 gives 44.
                    safeAreaInsets.Bottom = safeAreaInsets.Bottom + CenterButton.Margin.Bottom;

                    CenterButton.Margin = safeAreaInsets;
                }
            }
            catch (Exception e) { Console.WriteLine("Error -" + e.Message); }
        }
    }
}
