/*
 * Code-behind for the hazard list page. It loads the XAML, installs the activity cell template,
 * and creates the view model from this page and the assessment model before making it the binding
 * context. On iOS it moves the content below the safe area once, and it swaps the background image
 * whenever the page size changes. Exceptions during construction go to an alert instead of out of
 * the constructor.
 */
using System;
using Acr.UserDialogs;
using RiskAssessmentApp.ViewModels;
using RiskAssessmentApp.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using RiskAssessmentApp.Models;

namespace RiskAssessmentApp.Views
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class HazardListPage : ContentPage
    {
        /// <summary>
        /// Marks that the iOS safe-area margin has been applied by the constructor.
        /// </summary>
        bool safeAreaSetInitially;
        HazardListViewModel hazardListViewModel;
        RiskAssessmentModel _riskAssessmentModel;

        public HazardListPage(RiskAssessmentModel riskAssessmentModel)
        {
            try
            {
                InitializeComponent();
                // The template must be set after InitializeComponent, which creates
                // HazardListView.
                HazardListView.ItemTemplate = new DataTemplate(CreateActivityCell);
                _riskAssessmentModel = riskAssessmentModel;
                hazardListViewModel = new HazardListViewModel(this, riskAssessmentModel);
                if (!safeAreaSetInitially)
                {
                    SetSafeAreaOnContentContainer();
                    safeAreaSetInitially = true;
                }
                // The context is set after the template and view model exist, so the first binding
                // pass sees the view model's lists and commands.
                BindingContext = hazardListViewModel;
                // This is subscribed last, so the first size change after construction sets the
                // background image.
                SizeChanged += OnSizeChanged;
            }
            catch (Exception ex)
            {
                // Any step above that throws skips the steps after it, and the only trace is this
                // alert showing the message.
                UserDialogs.Instance.Alert(ex.Message);
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            DependencyService.Get<Interfaces.IStatusBarStyleManager>().SetWhiteTheme();
        }

        void SetSafeAreaOnContentContainer()
        {
            try
            {
                // Only iOS gets the margin; other platforms keep the default content layout.
                if (Device.RuntimePlatform == Device.iOS)
                {

                    Thickness safeAreaInsets = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(this.On<Xamarin.Forms.PlatformConfiguration.iOS>());
                    // Adds 20 units to the reported top inset. A top inset of 0 gives a top margin
                    // of 20, and an inset of 44 gives 64. The local Thickness copy is changed and
                    // then assigned back.
                    safeAreaInsets.Top += 20;
                    Content.Margin = safeAreaInsets;
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine("Error -" + ex.Message);
            }
        }

        public void OnSizeChanged(object sender, EventArgs e)
        {
            try
            {
                // The page's current Height and Width pick the image; a failure is only written to
                // the console.
                bgImage.Source = ManageBackground.GetBackgroundImage(Height, Width);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error - " + ex.Message);
            }
        }
    }
}
