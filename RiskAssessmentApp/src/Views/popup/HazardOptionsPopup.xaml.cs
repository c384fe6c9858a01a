/*
 * Popup page whose XAML bindings resolve against the hazard list view model the caller passes in,
 * so its controls act on that shared instance.
 */
using Rg.Plugins.Popup.Pages;
using RiskAssessmentApp.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HazardOptionsPopup : PopupPage
    {
        public HazardOptionsPopup(HazardListViewModel hazardListViewModel)
        {
            InitializeComponent();

            // Bindings declared in the XAML take this view model as their source.
            BindingContext = hazardListViewModel;
        }
    }
}
