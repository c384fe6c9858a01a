/*
 * Backs the dashboard page. It reads risk assessments from the local database and splits them on
 * IsInComplete into two bound lists, each with a visibility flag, a row count and a pixel height,
 * and it shows or hides the "listTitle" label. Tapping a row stores that item as the current
 * selection, which also sets SelectedAssessmentTitle, and opens an action popup built with this
 * view model. The edit, delete and close commands then act on that stored selection and dismiss
 * the popup. Creating an assessment depends on the stored UseTemplates setting.
 * GetApplicationSettings downloads settings only when none are stored locally and the device has
 * internet access.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using RiskAssessmentApp.CustomControls;
using RiskAssessmentApp.Models;
using RiskAssessmentApp.Services;
using RiskAssessmentApp.Views;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RiskAssessmentApp.ViewModels
{
    public class DashboardViewModel : BaseViewModel
    {
        /// <summary>
        /// Shows the list title as soon as the page is built; FetchIncidentData hides it again
        /// later if both lists turn out empty. If no element is named "listTitle", FindByName
        /// returns null, and the resulting exception is caught and logged instead of breaking page
        /// construction.
        /// </summary>
        public DashboardViewModel(ContentPage view) : base(view)
        {
            try
            {
                var titleLabel = m_View.FindByName<Label>("listTitle");
                titleLabel.IsVisible = true;
            }
            catch (Exception ex)
            {
                WriteExceptionToConsole(ex);
            }
        }

        /// <summary>
        /// Pixel height for the incomplete list, set by FetchIncidentData to 90 per row (3 rows
        /// give 270). When the list becomes empty, the old height is kept and only
        /// IsIncompleteVisible is turned off.
        /// </summary>
        int inCompleteListHeight;
        public int InCompleteListHeight
        {
            get
            {
                return inCompleteListHeight;
            }
            set
            {
                inCompleteListHeight = value;
                OnPropertyChanged(nameof(InCompleteListHeight));
            }
        }

        /// <summary>
        /// Pixel height for the unsubmitted list, computed the same way at 90 per row (2 rows give
        /// 180); it is also left unchanged when that list empties.
        /// </summary>
        int unsubmittedListHeight;
        public int UnsubmittedListHeight
        {
            get
            {
                return unsubmittedListHeight;
            }
            set
            {
                unsubmittedListHeight = value;
                OnPropertyChanged(nameof(UnsubmittedListHeight));
            }
        }

        /// <summary>
        /// Replaced by a new source on each settings download in GetApplicationSettings and
        /// disposed when that request's using block ends; its token is passed to the settings call.
        /// </summary>
        public CancellationTokenSource cts { get; set; }
        
        /// <summary>
        /// Replaced with a new collection on every FetchIncidentData call rather than edited in
        /// place, so this setter's change notification is what refreshes the bound list.
        /// </summary>
        ObservableCollection<RiskAssessmentModel> listOfIncompleteGeneralAssessmentDetails;
        public ObservableCollection<RiskAssessmentModel> ListOfIncompleteGeneralAssessmentDetails
        {
            get
            {
                return listOfIncompleteGeneralAssessmentDetails;
            }
            set
            {
                listOfIncompleteGeneralAssessmentDetails = value;
                this.OnPropertyChanged("ListOfIncompleteGeneralAssessmentDetails");
            }
        }

        /// <summary>
        /// Holds records whose IsInComplete flag is false; it is rebuilt wholesale by
        /// FetchIncidentData just like the incomplete list.
        /// </summary>
        ObservableCollection<RiskAssessmentModel> listOfUnSubmittedGeneralAssessmentDetails;
        public ObservableCollection<RiskAssessmentModel> ListOfUnSubmittedGeneralAssessmentDetails
        {
            get
            {
                return listOfUnSubmittedGeneralAssessmentDetails;
            }
            set
            {
                listOfUnSubmittedGeneralAssessmentDetails = value;
                this.OnPropertyChanged("ListOfUnSubmittedGeneralAssessmentDetails");
            }
        }

        /// <summary>
        /// True only while the incomplete list has at least one row.
        /// </summary>
        bool isIncompleteVisible;
        public bool IsIncompleteVisible
        {
            get
            {
                return isIncompleteVisible;
            }
            set
            {
                isIncompleteVisible = value;
                this.OnPropertyChanged("IsIncompleteVisible");
            }
        }

        /// <summary>
        /// True only while the unsubmitted list has at least one row, and set together with
        /// TotalNumberOfUnSubmittedRiskAssessments.
        /// </summary>
        bool isUnSubmittedVisible;
        public bool IsUnSubmittedVisible
        {
            get
            {
                return isUnSubmittedVisible;
            }
            set
            {
                isUnSubmittedVisible = value;
                OnPropertyChanged(nameof(IsUnSubmittedVisible));
            }
        }

        RiskAssessmentModel selectedIncompleteData;
        /// <summary>
        /// The setter also copies the item's title into SelectedAssessmentTitle; assigning null
        /// clears the title through the null-conditional access.
        /// </summary>
        public RiskAssessmentModel SelectedIncompleteData
        {
            get
            {
                return selectedIncompleteData;
            }
            set
            {
                // Stored before the popup opens, because the edit and delete actions read this
                // field after the user picks an action.
                selectedIncompleteData = value;
                this.OnPropertyChanged(nameof(SelectedIncompleteData));
                SelectedAssessmentTitle = value?.AssessmentTitle;
            }
        }

        RiskAssessmentModel selectedUnSubmittedData;
        /// <summary>
        /// Mirrors SelectedIncompleteData for the unsubmitted list; both selections write the same
        /// SelectedAssessmentTitle, so the title reflects whichever row was tapped last.
        /// </summary>
        public RiskAssessmentModel SelectedUnSubmittedData
        {
            get
            {
                return selectedUnSubmittedData;
            }
            set
            {
                selectedUnSubmittedData = value;
                this.OnPropertyChanged(nameof(SelectedUnSubmittedData));
                SelectedAssessmentTitle = value?.AssessmentTitle;
            }
        }

        /// <summary>
        /// The action popup's header shows the title of the assessment tapped last.
        /// </summary>
        public string SelectedAssessmentTitle { get; private set; }

        /// <summary>
        /// Taken from SubmitAssessmnetCount on the stored user whose AccountId matches the saved
        /// "AccountID" property. If no user matches, the previous value stays.
        /// </summary>
        int totalNumberOfSubmittedRiskAssessments;
        public int TotalNumberOfSubmittedRiskAssessments
        {
            get
            {
                return totalNumberOfSubmittedRiskAssessments;
            }
            set
            {
                totalNumberOfSubmittedRiskAssessments = value;
                OnPropertyChanged("TotalNumberOfSubmittedRiskAssessments");
            }
        }

        /// <summary>
        /// Equals the number of unsubmitted records found by the last fetch; it is 0 when there are
        /// none.
        /// </summary>
        int totalNumberOfUnSubmittedRiskAssessments;
        public int TotalNumberOfUnSubmittedRiskAssessments
        {
            get
            {
                return totalNumberOfUnSubmittedRiskAssessments;
            }
            set
            {
                totalNumberOfUnSubmittedRiskAssessments = value;
                OnPropertyChanged("TotalNumberOfUnSubmittedRiskAssessments");
            }
        }

        /// <summary>
        /// Starts as the placeholder text. PopupClickedCommandAction compares against this exact
        /// string to decide whether to reset the value.
        /// </summary>
        string popupPickerValue = "Create a new Risk Assessment";
        public string PopupPickerValue
        {
            get
            {
                return popupPickerValue;
            }
            // Any non-null assignment, including one coming from a binding, starts
            // PopupClickedCommandAction with the new value. The returned task is not awaited, so
            // the setter returns before any navigation finishes. A value of "WithTemplate" or
            // "WithoutTemplate" navigates the same way as PopupClickedCommand does.
            set
            {
                popupPickerValue = value;
                OnPropertyChanged(nameof(PopupPickerValue));

                if (PopupPickerValue != null)
                {
                    PopupClickedCommandAction(PopupPickerValue);
                }
            }
        }

        #region Commands
        /// <summary>
        /// Each command getter builds a new Command on every read. The wrapped actions share state
        /// only through the Selected* properties and PopupPickerValue.
        /// </summary>
        public ICommand IncompleteMenuClicked
        {
            get
            {
                return new Command(IncompleteMenuClickedAction);
            }
        }

        public ICommand UnSubmittedMenuClicked
        {
            get
            {
                return new Command(UnSubmittedMenuClickedAction);
            }
        }

        public ICommand EditIncompleteRiskAssessmentClicked
        {
            get
            {
                return new Command(async () => await EditIncompleteRiskAssessmentClickedAction());
            }
        }

        public ICommand EditUnSubmittedRiskAssessmentClicked
        {
            get
            {
                return new Command(async () => await EditUnSubmittedRiskAssessmentClickedAction());
            }
        }

        public ICommand SubmitIncidentClicked
        {
            get
            {
                return new Command(SubmitIncidentClickedAction);
            }
        }

        public ICommand DeleteIncompleteRiskAssessmentClicked
        {
            get
            {
                return new Command(DeleteIncompleteRiskAssessmentClickedAction);
            }
        }

        public ICommand DeleteUnsubmittedRiskAssessmentClicked
        {
            get
            {
                return new Command(DeleteUnsubmittedRiskAssessmentClickedAction);
            }
        }

        public ICommand CloseButtonClicked
        {
            get
            {
                return new Command(CloseButtonClickedAction);
            }
        }

        public ICommand OpenMasterMenuCommand
        {
            get
            {
                return new Command(OpenMasterMenuCommandAction);
            }
        }

        public ICommand OpenPopupPickerCommand
        {
            get
            {
                return new Command(OpenPopupPickerCommandAction);
            }
        }

        public ICommand OpenPickerCommand
        {
            get
            {
                return new Command(async () => await OpenPickerCommandAction());
            }
        }

        public ICommand PopupClickedCommand
        {
            get
            {
                return new Command<string>(async (param) => await PopupClickedCommandAction(param));
            }
        }
        #endregion

        #region Delegates
        /// <summary>
        /// Focusing the picker named "CenterButton" opens its selection list.
        /// </summary>
        async Task OpenPickerCommandAction()
        {
            var picker = m_View.FindByName<CustomPicker>("CenterButton");
            picker.Focus();
        }

        /// <summary>
        /// Decides how to create an assessment from the stored UseTemplates flag, compared
        /// case-insensitively. "y" opens the template choice popup, and "n" goes straight to a
        /// blank CreateAssessmentPage. Any other value, or no stored settings, does nothing.
        /// </summary>
        async void OpenPopupPickerCommandAction()
        {
            RiskAppSettingsModel settingsModel = await App.Database.GetAppSettingsAsync();
            if (settingsModel != null)
            {
                if (settingsModel.UseTemplates.ToLower() == "y")
                {
                    await PopupNavigation.Instance.PushAsync(new CreateRiskAssessmentPopup(this), true);
                }
                else if (settingsModel.UseTemplates.ToLower() == "n")
                {
                    await m_View.Navigation.PushAsync(new CreateAssessmentPage(null));
                }
            }
        }

        /// <summary>
        /// For both template choices, every open popup is removed before the page is pushed on the
        /// dashboard's navigation stack. "WithoutTemplate" opens a blank CreateAssessmentPage (null
        /// model), and "WithTemplate" opens the template list. For any other parameter, a picker
        /// value that is no longer the placeholder is cleared to an empty string.
        /// </summary>
        async Task PopupClickedCommandAction(string param)
        {
            await SingleRun(async () =>
            {
                if (param == "WithoutTemplate")
                {
                    await PopupNavigation.Instance.PopAllAsync();
                    await m_View.Navigation.PushAsync(new CreateAssessmentPage(null));
                }
                else if (param == "WithTemplate")
                {
                    await PopupNavigation.Instance.PopAllAsync();
                    await m_View.Navigation.PushAsync(new TemplateManagerList());
                }
                else if (PopupPickerValue != "Create a new Risk Assessment")
                {
                    PopupPickerValue = string.Empty;
                }
            });
        }

        /// <summary>
        /// The tapped row arrives as the command parameter. The `as` cast gives a null selection if
        /// the parameter is not a RiskAssessmentModel. The selection is stored before the popup is
        /// pushed so the popup's actions find it set.
        /// </summary>
        async void IncompleteMenuClickedAction(object item)
        {
            try
            {
                await SingleRun(async () =>
                {
                    SelectedIncompleteData = item as RiskAssessmentModel;
                    await PopupNavigation.Instance.PushAsync(new IncompleteAssessmentAction(this), true);
                });
            }
            catch (Exception ex)
            {
                WriteExceptionToConsole(ex);
            }
        }

        /// <summary>
        /// Same flow as the incomplete menu, but stores the row in SelectedUnSubmittedData and
        /// opens the unsubmitted action popup.
        /// </summary>
        async void UnSubmittedMenuClickedAction(object item)
        {
            try
            {
                await SingleRun(async () =>
                {
                    SelectedUnSubmittedData = item as RiskAssessmentModel;
                    await PopupNavigation.Instance.PushAsync(new UnSubmittedAssessmentAction(this), true);
                });
            }
            catch (Exception ex)
            {
                WriteExceptionToConsole(ex);
            }
        }

        /// <summary>
        /// Removes only the topmost popup, which is the action popup opened by a row tap.
        /// </summary>
        async void CloseButtonClickedAction()
        {
            try
            {
                await SingleRun(async () =>
                {
                    await PopupNavigation.Instance.PopAsync();
                });
            }
            catch (Exception exp)
            {
                WriteExceptionToConsole(exp);
            }
        }

        /// <summary>
        /// Opens the editor with the selected incomplete model, whereas the create paths pass null,
        /// then removes the action popup. The loading indicator is hidden after the try/catch, so
        /// it is dismissed even when navigation throws.
        /// </summary>
        async Task EditIncompleteRiskAssessmentClickedAction()
        {
            UserDialogs.Instance.ShowLoading();
            try
            {
                await SingleRun(async () =>
                {
                    await m_View.Navigation.PushAsync(new CreateAssessmentPage(SelectedIncompleteData));
                    await PopupNavigation.Instance.PopAsync();
                });
            }
            catch (Exception ex)
            {
                WriteExceptionToConsole(ex);
            }
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Same as the incomplete edit, but passes SelectedUnSubmittedData to the editor.
        /// </summary>
        async Task EditUnSubmittedRiskAssessmentClickedAction()
        {
            UserDialogs.Instance.ShowLoading();
            try
            {
                await SingleRun(async () =>
                {
                    await m_View.Navigation.PushAsync(new CreateAssessmentPage(SelectedUnSubmittedData));
                    await PopupNavigation.Instance.PopAsync();
                });
            }
            catch (Exception ex)
            {
                WriteExceptionToConsole(ex);
            }
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Deletes the stored selection, then refetches so the lists, counts, heights and title
        /// visibility reflect the removal, and closes the action popup last.
        /// </summary>
        async void DeleteIncompleteRiskAssessmentClickedAction()
        {
            await App.Database.DeleteRiskAssessment(SelectedIncompleteData);
            await FetchIncidentData();
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Same sequence as the incomplete delete, applied to SelectedUnSubmittedData.
        /// </summary>
        async void DeleteUnsubmittedRiskAssessmentClickedAction()
        {
            await App.Database.DeleteRiskAssessment(SelectedUnSubmittedData);
            await FetchIncidentData();
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Shows an alert when the device lacks internet access.
        /// </summary>
        async void SubmitIncidentClickedAction()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                UserDialogs.Instance.Alert("Check Your Internet connection and try again");
            }
        }
        #endregion

        /// <summary>
        /// Broadcasts "OpenMenu" with this view model as the sender, typed as object. With
        /// MessagingCenter, a subscriber receives it only if it subscribed with object as the
        /// sender type.
        /// </summary>
        void OpenMasterMenuCommandAction(object parameter)
        {
            try
            {
                MessagingCenter.Send<object>(this, "OpenMenu");
            }
            catch (Exception exp)
            {
                WriteExceptionToConsole(exp);
            }
        }

        /// <summary>
        /// Refreshes every dashboard value from the local database. It runs after each delete, and
        /// any failure is caught and logged, leaving earlier values in place.
        /// </summary>
        public async Task FetchIncidentData()
        {
            try
            {
                var usersList = await App.Database.GetUsersAsync();
                // The submitted count is updated only when users are stored and an "AccountID" was
                // saved in the application properties.
                if (usersList != null && usersList.Count > 0 && Application.Current.Properties.ContainsKey("AccountID"))
                {
                    var accountId = Application.Current.Properties["AccountID"].ToString();
                    var existingUser = usersList.Where(x => x.AccountId == accountId)?.FirstOrDefault();
                    if (existingUser != null)
                    {
                        TotalNumberOfSubmittedRiskAssessments = existingUser.SubmitAssessmnetCount;
                    }
                }

                // If this returns null, the following Where throws, and the catch leaves both
                // lists as they were.
                var riskAssessments = await App.Database.GetRiskAssessment();

                // Records with IsInComplete true go to this list, and those with false go to the
                // unsubmitted list below.
                var incompleteList = riskAssessments.Where(a => a.IsInComplete == true).ToList();
                
                ListOfIncompleteGeneralAssessmentDetails = new ObservableCollection<RiskAssessmentModel>(incompleteList);

                if (incompleteList != null && incompleteList.Count > 0)
                {
                    IsIncompleteVisible = true;
                    // 90 pixels per row, e.g. 4 incomplete records give a height of 360.
                    InCompleteListHeight = incompleteList.Count * 90;
                }
                else
                {
                    IsIncompleteVisible = false;
                }

                var unsubmittedList = riskAssessments.Where(a => a.IsInComplete == false).ToList();
                
                ListOfUnSubmittedGeneralAssessmentDetails = new ObservableCollection<RiskAssessmentModel>(unsubmittedList);

                if (unsubmittedList != null && unsubmittedList.Count > 0)
                {
                    IsUnSubmittedVisible = true;
                    // e.g. 5 unsubmitted records give a count of 5 and a height of 450.
                    TotalNumberOfUnSubmittedRiskAssessments = unsubmittedList.Count;
                    UnsubmittedListHeight = unsubmittedList.Count * 90;
                }
                else
                {
                    TotalNumberOfUnSubmittedRiskAssessments = 0;
                    IsUnSubmittedVisible = false;
                }

                // The title is shown when either list has rows and hidden when both are empty.
                if (ListOfIncompleteGeneralAssessmentDetails.Count > 0 || ListOfUnSubmittedGeneralAssessmentDetails.Count > 0)
                {
                    var titleLabel = m_View.FindByName<Label>("listTitle");
                    titleLabel.IsVisible = true;
                }
                else
                {
                    var titleLabel = m_View.FindByName<Label>("listTitle");
                    titleLabel.IsVisible = false;
                }
                
            }
            catch (Exception ex)
            {
                WriteExceptionToConsole(ex);
            }
        }

        /// <summary>
        /// Loads app settings into the local database only when none are stored yet and the device
        /// has internet access. A loading indicator is shown first, and every branch, including the
        /// catch, hides it again.
        /// </summary>
        public async Task GetApplicationSettings()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                var appSettings = await App.Database.GetAppSettingsAsync();
                if (appSettings == null)
                {
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        // The cancellation source lives only for this request and is disposed when
                        // the block ends.
                        using (cts = new CancellationTokenSource())
                        {
                            RiskAppSettingsRequestModel settingsRequest = new RiskAppSettingsRequestModel();

                            (ServiceResponseHeader responseHeader, RiskAppSettingsResponseModel response) requestResult = await UserManager.Instance.GetAppSettings(settingsRequest, cts.Token);

                            // An exception reported in the response header takes precedence. Its
                            // message is shown in an alert after the loading indicator is hidden,
                            // and nothing is saved.
                            if (requestResult.responseHeader != null && requestResult.responseHeader.ErrorException != null)
                            {
                                UserDialogs.Instance.HideLoading();
                                await m_View.DisplayAlert("App Settings Alert", requestResult.responseHeader.ErrorException.Message, "Ok");
                            }
                            else if (requestResult.response != null && requestResult.response.IsSuccess)
                            {
                                // Scalar settings are copied directly. The list settings below are
                                // stored as JSON strings because the stored model holds them as
                                // text.
                                RiskAppSettingsModel model = new RiskAppSettingsModel();
                                model.Lockout = requestResult.response.Lockout;
                                model.UseActivity = requestResult.response.UseActivity;
                                model.UseTemplates = requestResult.response.UseTemplates;
                                model.SeverityTitle = requestResult.response.SeverityTitle;
                                model.LikelihoodTitle = requestResult.response.LikelihoodTitle;

                                // A non-empty list is serialized to a JSON array string, e.g. two
                                // severity entries become a two-element array. A null or empty
                                // list is stored as an empty string rather than "[]".
                                if (requestResult.response.Severity != null && requestResult.response.Severity.Count > 0)
                                {
                                    model.Severity = JsonConvert.SerializeObject(requestResult.response.Severity);
                                }
                                else
                                {
                                    model.Severity = string.Empty;
                                }

                                if (requestResult.response.Likelihood != null && requestResult.response.Likelihood.Count > 0)
                                {
                                    model.Likelihood = JsonConvert.SerializeObject(requestResult.response.Likelihood);
                                }
                                else
                                {
                                    model.Likelihood = string.Empty;
                                }

                                if (requestResult.response.Matrix != null && requestResult.response.Matrix.Count > 0)
                                {
                                    model.Matrix = JsonConvert.SerializeObject(requestResult.response.Matrix);
                                }
                                else
                                {
                                    model.Matrix = string.Empty;
                                }

                                if (requestResult.response.PersonsAffected != null && requestResult.response.PersonsAffected.Count > 0)
                                {
                                    model.PersonsAffected = JsonConvert.SerializeObject(requestResult.response.PersonsAffected);
                                }
                                else
                                {
                                    model.PersonsAffected = string.Empty;
                                }

                                // Copied as-is, unlike the list fields around it.
                                model.PersonsAffectedAsCheckbox = requestResult.response.PersonsAffectedAsCheckbox;

                                if (requestResult.response.HazardTypes != null && requestResult.response.HazardTypes.Count > 0)
                                {
                                    model.HazardTypes = JsonConvert.SerializeObject(requestResult.response.HazardTypes);
                                }
                                else
                                {
                                    model.HazardTypes = string.Empty;
                                }

                                // The settings are saved before the indicator is hidden, so a save
                                // failure goes to the catch, which also hides it.
                                await App.Database.SaveAppSettingsAsync(model);
                                UserDialogs.Instance.HideLoading();
                            }
                            else
                            {
                                UserDialogs.Instance.HideLoading();
                            }
                        }
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();
                    }
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                }
            }
            catch (Exception exp)
            {
                // Unlike the other handlers here, failures go to HandleException rather than only
                // being written to the console.
                HandleException(exp);
                UserDialogs.Instance.HideLoading();
            }
        }
    }
}
