/*
 * Shows a popup bound to the caller's hazard list view model, and gives that view model this
 * popup's due-date picker so the view model handles the picker losing focus.
 */
using Rg.Plugins.Popup.Pages;
using RiskAssessmentApp.ViewModels;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddRemedialActionPopup : PopupPage
    {
        public AddRemedialActionPopup(HazardListViewModel hazardListViewModel)
        {
            this.InitializeComponent();
            BindingContext = hazardListViewModel;

            // The field is set first because the next line attaches the handler through it.
            hazardListViewModel.datePicker = dueDatePicker;
            hazardListViewModel.datePicker.Unfocused += hazardListViewModel.DatePicker_Unfocused;
        }
    }
}
