/*
 * Shows a popup page, compiled from XAML, whose bindings resolve against the hazard list view
 * model passed in by the caller.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MediaOptionPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public MediaOptionPopup(ViewModels.HazardListViewModel hazardListViewModel)
        {
            InitializeComponent();

            // Assigns the caller's own instance, so bindings here read and change that same view
            // model.
            BindingContext = hazardListViewModel;
        }
    }
}
