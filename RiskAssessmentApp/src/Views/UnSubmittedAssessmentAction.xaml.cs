/*
 * Popup page built from its compiled XAML, whose bindings all resolve against the dashboard view
 * model the caller passes in.
 */
using RiskAssessmentApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnSubmittedAssessmentAction : Rg.Plugins.Popup.Pages.PopupPage
    {

        public UnSubmittedAssessmentAction(DashboardViewModel dashboard)
        {
            InitializeComponent();
            // Uses the caller's instance rather than a copy, so bound changes show on the
            // dashboard.
            BindingContext = dashboard;
        }
    }
}
