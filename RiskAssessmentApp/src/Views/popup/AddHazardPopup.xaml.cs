/*
 * Sets up a page bound to the HazardListViewModel it is given, with both list templates built in
 * code from the page's cell factory methods. On iOS the content is padded for the safe area. Each
 * size change asks ManageBackground for a background image that fits the new height and width.
 * Each appearance switches the status bar to its white style through the dependency service.
 */
using Acr.UserDialogs;
using RiskAssessmentApp.Services;
using RiskAssessmentApp.ViewModels;
using RiskAssessmentApp.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddHazardPopup : ContentPage
    {
        private bool safeAreaSetInitially;

        public AddHazardPopup(HazardListViewModel hazardListViewModel)
        {
            try
            {
                InitializeComponent();
                MediaListView.ItemTemplate = new DataTemplate(CreateMediaItemCell);
                ActionHazardListView.ItemTemplate = new DataTemplate(CreateHazardActionCell);
                if (!safeAreaSetInitially)
                {
                    SetSafeAreaOnContentContainer();
                    safeAreaSetInitially = true;
                }
                BindingContext = hazardListViewModel;

                SizeChanged += OnSizeChanged;
            }
            catch(System.Exception ex)
            {
                // A failure anywhere above, InitializeComponent included, only shows an alert, so
                // the page can still be returned half set up.
                UserDialogs.Instance.Alert(ex.Message);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            DependencyService.Get<Interfaces.IStatusBarStyleManager>().SetWhiteTheme();
        }

        private void SetSafeAreaOnContentContainer()
        {
            try
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var safeInsets = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<Xamarin.Forms.PlatformConfiguration.iOS>());
                    // The top gets 20 units beyond the inset, so a top inset of 44 becomes a
                    // margin of 64, while the other sides keep their insets.
                    safeInsets.Top += 20;
                    Content.Margin = safeInsets;
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine($"Error -{ex.Message}");
            }
        }

        public void OnSizeChanged(object sender, System.EventArgs e)
        {
            try
            {
                bgImage.Source = ManageBackground.GetBackgroundImage(this.Height, this.Width);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Error - " + ex.Message);
            }
        }
    }
}
