/*
 * Hosts the app's master-detail menu page. The constructor builds the XAML, pads the content on
 * iOS, binds a MasterPageViewModel, and subscribes to an "OpenMenu" message that opens the menu
 * through the view model's IsPresentedCustom flag. Menu items are rebound through the view model
 * each time the page appears. The background image is recomputed from the page size on every size
 * change. Each handler catches its own exceptions, so failures are reported or logged instead of
 * propagating.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RiskAssessmentApp.ViewModels;
using Acr.UserDialogs;
using RiskAssessmentApp.Services;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace RiskAssessmentApp.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MasterPage : Xamarin.Forms.MasterDetailPage
    {
        MasterPageViewModel viewModel;
        private bool safeAreaSetInitially = false;

        public MasterPage()
        {
            try
            {
                InitializeComponent();

                if (!safeAreaSetInitially)
                {
                    SetSafeAreaOnContentContainer();
                    safeAreaSetInitially = true;
                }

                viewModel = new MasterPageViewModel(this);
                BindingContext = viewModel;
                this.SizeChanged += OnSizeChanged;

                // Any sender object can post "OpenMenu"; the payload is ignored, and the menu
                // opens by setting the view model flag.
                MessagingCenter.Subscribe<Object>(this, "OpenMenu", (e) =>
                {
                    viewModel.IsPresentedCustom = true;
                });
            }
            catch (Exception ex)
            {
                // Construction errors are shown to the user as an alert, whereas the other
                // handlers only write to the console.
                UserDialogs.Instance.Alert(ex.Message, null, null);
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                viewModel.BindMenuItemsCommand.Execute(null);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error - " + ex.Message);
            }
        }

        void OnCloseTapGestureRecognizer(object sender, EventArgs e)
        {
            try
            {
                viewModel.IsPresentedCustom = false;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error - " + ex.Message);
            }
        }

        public void OnSizeChanged(object sender, EventArgs e)
        {
            try
            {
                bgImage.Source = ManageBackground.GetBackgroundImage(this.Height, this.Width);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error - " + ex.Message);
            }
        }

        void SetSafeAreaOnContentContainer()
        {
            try
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var safeArea = this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();
                    // The top margin becomes the inset plus 40, replacing any existing top margin,
                    // so an inset top of 44 gives a margin top of 84. The other sides add the
                    // inset to the current margin.
                    safeArea.Top += 40;
                    safeArea.Left += Content.Margin.Left;
                    safeArea.Right += Content.Margin.Right;
                    safeArea.Bottom += Content.Margin.Bottom;
                    Content.Margin = safeArea;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error - " + ex.Message);
            }
        }

        /// <summary>
        /// Removes the "OpenMenu" subscription when the page is finalized.
        /// </summary>
        ~MasterPage()
        {
            try
            {
                MessagingCenter.Unsubscribe<Object>(this, "OpenMenu");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error - " + ex.Message);
            }
        }
    }
}
