/*
 * A popup page whose XAML content binds to the view model passed in by the caller.
 */
using RiskAssessmentApp.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IncompleteRiskAssessmentPopup : PopupPage
    {
        public IncompleteRiskAssessmentPopup(IncompleteRiskListViewModel viewModel)
        {
            InitializeComponent();
            // Children created by InitializeComponent inherit this context, so their XAML bindings
            // read from the view model.
            BindingContext = viewModel;
        }
    }

}
