/*
 * Shows the assessment for one reference number through a SubmitAssessmentViewModel that the
 * constructor builds and binds. The constructor also applies the iOS safe-area margin and
 * subscribes to size changes. Each appearance sets a white status bar and reloads the data, and
 * each resize picks a new background image.
 */
using System;
using RiskAssessmentApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubmitAssessmentPage : ContentPage {

        bool safeAreaSetInitially = false;

        SubmitAssessmentViewModel submitAssessmentViewModel;
        string refNumber;

        public SubmitAssessmentPage(string newReferenceNumber) {
            InitializeComponent();
            submitAssessmentViewModel = new SubmitAssessmentViewModel(this, newReferenceNumber);
            refNumber = newReferenceNumber;
            if (!safeAreaSetInitially) {
                SetSafeAreaOnContentContainer();
                safeAreaSetInitially = true;
            }

            BindingContext = submitAssessmentViewModel;
            this.SizeChanged += OnSizeChanged;
        }

        protected override async void OnAppearing() {
            base.OnAppearing();
            Xamarin.Forms.DependencyService.Get<Interfaces.IStatusBarStyleManager>().SetWhiteTheme();
            // Runs on every appearance, so returning to this page reloads data for the same stored
            // reference number.
            await submitAssessmentViewModel.LoadData(refNumber);
        }

        /// <summary>
        /// Sets the safe area padding of the container so it doesn't drop under the Notch on
        /// devices like iPhone X
        /// </summary>
        void SetSafeAreaOnContentContainer() {
            try {
                if (Device.RuntimePlatform == Device.iOS) {
                    var safeAreaInsets = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(this.On<Xamarin.Forms.PlatformConfiguration.iOS>());
                    // Adds 20 on top of the reported top inset, so a top inset of 44 becomes a top
                    // margin of 64.
                    safeAreaInsets.Top += 20;
                    this.Content.Margin = safeAreaInsets;
                }
            } catch (Exception ex) {
                // On failure the content margin stays unchanged and the page still opens.
                System.Console.WriteLine("Error -" + ex.Message);
            }
        }

        public void OnSizeChanged(object sender, EventArgs e) {
            try {
                // Fires on every resize, such as a rotation, and passes height before width.
                bgImage.Source = Services.ManageBackground.GetBackgroundImage(this.Height , this.Width);
            } catch (Exception ex) {
                System.Console.WriteLine("Error - " + ex.Message);
            }
        }
    }
}
