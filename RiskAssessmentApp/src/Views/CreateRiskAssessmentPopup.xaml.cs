/*
 * Shows a popup page whose XAML controls bind to the dashboard view model that the caller passes
 * in.
 */
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RiskAssessmentApp.ViewModels;
using Rg.Plugins.Popup.Extensions;

namespace RiskAssessmentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateRiskAssessmentPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public CreateRiskAssessmentPopup(DashboardViewModel dashboardViewModel)
        {
            InitializeComponent();
            // The popup's bindings read and write the same view model instance the dashboard uses,
            // so changes made here show up there.
            BindingContext = dashboardViewModel;
        }
    }
}
