/*
 * Shows a popup page whose XAML-declared controls bind to the hazard list view model that the
 * caller passes in.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Animations;
using RiskAssessmentApp.ViewModels;

namespace RiskAssessmentApp.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenEditDeleteActivityPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public OpenEditDeleteActivityPopup(HazardListViewModel hazardListViewModel)
        {
            InitializeComponent();
            // Bindings declared in the XAML resolve against this view model once it is assigned.
            BindingContext = hazardListViewModel;
        }
    }
}
