/*
 * Popup page whose XAML bindings read from the dashboard view model supplied by the caller.
 */
using Rg.Plugins.Popup.Pages;
using RiskAssessmentApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IncompleteAssessmentAction : PopupPage
    {
        public IncompleteAssessmentAction(DashboardViewModel dashboard)
        {
            InitializeComponent();

            // XAML bindings resolve against the caller's dashboard instance, not a separate view
            // model.
            BindingContext = dashboard;
        }
    }
}
