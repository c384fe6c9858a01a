/*
 * Popup page whose XAML bindings resolve against the hazard list view model supplied by its
 * creator.
 */
using Rg.Plugins.Popup.Pages;
using RiskAssessmentApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenEditDelHazardPopup : PopupPage
    {
        public OpenEditDelHazardPopup(HazardListViewModel hazardListViewModel)
        {
            InitializeComponent();
            // Assigned after InitializeComponent so the XAML-built child elements exist and
            // inherit this context.
            BindingContext = hazardListViewModel;
        }
    }
}
