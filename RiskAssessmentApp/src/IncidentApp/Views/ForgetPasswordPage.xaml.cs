/*
 * Builds the page from its XAML, binds a view model that is given the page itself, and refreshes
 * the background image on each resize; constructor failures are shown as an alert instead of being
 * thrown.
 */
using System;
using Acr.UserDialogs;
using RiskAssessmentApp.Services;
using RiskAssessmentApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IncidentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgetPasswordPage : ContentPage
    {
        public ForgetPasswordPage()
        {
            try
            {
                InitializeComponent();
                BindingContext = new ForgetPasswordViewModel(this);
                // Subscribed after InitializeComponent, so bgImage already exists when
                // OnSizeChanged first runs.
                SizeChanged += OnSizeChanged;
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.Alert(ex.Message);
            }
        }

        public void OnSizeChanged(object sender, EventArgs e)
        {
            // The image is picked from the page's current height and width.
            bgImage.Source = ManageBackground.GetBackgroundImage(this.Height, this.Width);
        }
    }
}
