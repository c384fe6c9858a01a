/*
 * Lists the stored risk assessments and lets the user pick one through a popup to edit or delete
 * it. FetchData loads the records from App.Database into ListOfIncompleteGeneralAssessmentDetails.
 * Tapping an item calls IncompleteMenuClickedAction, which stores the item in SelectedData and
 * opens IncompleteRiskAssessmentPopup bound to this same view model. The popup's edit, delete and
 * close commands then act on SelectedData, so it must be set before any of them runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using RiskAssessmentApp.Models;
using RiskAssessmentApp.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace RiskAssessmentApp.ViewModels
{
    public class IncompleteRiskListViewModel : BaseViewModel
    {
        private RiskAssessmentModel selectedData;
        private ObservableCollection<RiskAssessmentModel> listOfIncompleteGeneralAssessmentDetails;

        public IncompleteRiskListViewModel(ContentPage view) : base(view)
        {
        }

        /// <summary>
        /// This method is async void, so callers cannot await it. The collection is replaced as a
        /// whole, and SetProperty on the setter tells bindings to rebind.
        /// </summary>
        public async void FetchData()
        {
            var data = await App.Database.GetRiskAssessment();
            ListOfIncompleteGeneralAssessmentDetails = new ObservableCollection<RiskAssessmentModel>(data);
        }

        public RiskAssessmentModel SelectedData
        {
            get { return selectedData; }
            set
            {
                selectedData = value;
                OnPropertyChanged(nameof(SelectedData));
            }
        }

        public ObservableCollection<RiskAssessmentModel> ListOfIncompleteGeneralAssessmentDetails
        {
            get { return listOfIncompleteGeneralAssessmentDetails; }
            set { SetProperty(ref listOfIncompleteGeneralAssessmentDetails, value); }
        }

        /// <summary>
        /// Each read of this property, like the other command properties below, builds a new
        /// Command instance.
        /// </summary>
        public ICommand BackCommand
        {
            get { return new Command(async () => await BackCommandAction()); }
        }

        public ICommand IncompletePageMenuClicked
        {
            get { return new Command<RiskAssessmentModel>(async (param) => await IncompleteMenuClickedAction(param)); }
        }

        public ICommand EditIncompleteRiskAssessmentClicked
        {
            get { return new Command(async () => await EditIncompleteRiskAssessmentClickedAction()); }
        }

        public ICommand DeleteIncompleteRiskAssessmentClicked
        {
            get { return new Command(DeleteIncompleteRiskAssessmentClickedAction); }
        }
        public ICommand CloseButtonClicked
        {
            get { return new Command(CloseButtonClickedAction); }
        }

        private async void CloseButtonClickedAction()
        {
            await PopupNavigation.Instance.PopAllAsync();
        }

        private async Task EditIncompleteRiskAssessmentClickedAction()
        {
            UserDialogs.Instance.ShowLoading();
            try
            {
                // The edit page is pushed before the popup is popped, so the popup closes after
                // navigation has started.
                await SingleRun(async () =>
                {
                    await m_View.Navigation.PushAsync(new CreateAssessmentPage(SelectedData));
                    await PopupNavigation.Instance.PopAsync();
                });
            }
            catch (Exception ex)
            {
                // The loader is hidden here and again after the catch, so both the success path
                // and the failure path close it.
                UserDialogs.Instance.HideLoading();
                WriteExceptionToConsole(ex);
            }
            UserDialogs.Instance.HideLoading();
        }

        private async Task IncompleteMenuClickedAction(RiskAssessmentModel param)
        {
            try
            {
                // First throws if param is not in the list, or if the list is still null because
                // FetchData has not finished; the catch below logs either case.
                SelectedData = ListOfIncompleteGeneralAssessmentDetails.First(item => item == param);
                await SingleRun(async () =>
                {
                    // The popup receives this view model, so its buttons bind to the commands
                    // defined here.
                    await PopupNavigation.Instance.PushAsync(new IncompleteRiskAssessmentPopup(this));
                });
            }
            catch (Exception ex)
            {
                WriteExceptionToConsole(ex);
            }
        }

        /// <summary>
        /// The steps run in order: delete SelectedData, close the popup, then call FetchData so the
        /// list no longer shows the deleted record.
        /// </summary>
        private async void DeleteIncompleteRiskAssessmentClickedAction()
        {
            await App.Database.DeleteRiskAssessment(SelectedData);
            await PopupNavigation.Instance.PopAsync();
            FetchData();
        }

        private async Task BackCommandAction()
        {
            await m_View.Navigation.PopAsync();
        }
    }
}
