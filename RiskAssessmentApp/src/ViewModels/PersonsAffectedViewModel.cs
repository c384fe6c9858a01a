/*
 * Drives step 2 of 4 of creating or editing a risk assessment, where the user records which kinds
 * of people are affected. The constructor either adopts the given assessment in edit mode or
 * starts a new one with a fresh Guid, then starts loading the list. The list comes from the
 * persons saved on that assessment when the local database holds them, and otherwise from the
 * default list in the stored app settings. Each person is shown as a switch or as a count,
 * according to the settings' PersonsAffectedAsCheckbox flag, and the plus and minus commands keep
 * counts between 0 and 9999. The next command first fetches app settings from the server if none
 * are stored. It then validates the counts and checks that at least one person is chosen, writes
 * the list as JSON into the assessment, saves or updates it, and pushes the hazard list page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using RiskAssessmentApp.Models;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using System.Windows.Input;
using RiskAssessmentApp.Views;
using RiskAssessmentApp.Services;
using Acr.UserDialogs;
using System.Threading;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace RiskAssessmentApp.ViewModels
{
    public class PersonsAffectedViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts as an empty collection so bindings have something to show until GetLocalData
        /// replaces it.
        /// </summary>
        private ObservableCollection<PersonsAffectedModel> personsAffectedList = new ObservableCollection<PersonsAffectedModel>();
        /// <summary>
        /// The full loaded list. After loading, PersonsAffectedList points to this same instance,
        /// so edits through either property change the same objects.
        /// </summary>
        private ObservableCollection<PersonsAffectedModel> allPersonsAffected;
        /// <summary>
        /// The assessment being built or edited. Its PersonAffected string receives the list's JSON
        /// when the next step succeeds.
        /// </summary>
        public RiskAssessmentModel RiskAssessmentModelData { get; set; }
        private bool switchOnOff;
        private Color switchThumbColor;
        private int currentPage;
        private int totalPages;
        private int personsAffectedListHeight;

        public PersonsAffectedViewModel(ContentPage view, RiskAssessmentModel selectedData) : base(view)
        {
            // Fixed step indicator values: this page is step 2 of 4.
            TotalPages = 4;
            CurrentPage = 2;
            RiskAssessmentModelData = new RiskAssessmentModel();
            if (selectedData != null)
            {
                RiskAssessmentModelData = selectedData;
                RiskAssessmentModelData.IsEditMode = true;
            }
            else
            {
                // A new assessment gets its id here, before GetLocalData searches the database for
                // it.
                RiskAssessmentModelData.Id = Guid.NewGuid();
                RiskAssessmentModelData.IsEditMode = false;
            }

            // GetLocalData is not awaited, so the constructor returns while the list loads; errors
            // are handled inside its own catch.
            GetLocalData();

        }

        #region Methods

        /// <summary>
        /// Tests the text against Constants.NumberPattern; NextPageCommandAction uses it on each
        /// row's count.
        /// </summary>
        public static bool IsInteger(string value)
        {
            return Constants.NumberPattern.Match(value).Success;
        }

        private async Task GetLocalData()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                var allAssessments = await App.Database.GetRiskAssessment();
                if (allAssessments != null)
                {
                    var selectedAssessment = allAssessments.Where(x => x.Id == RiskAssessmentModelData.Id);
                    if (selectedAssessment != null)
                    {
                        // With no matching id, FirstOrDefault yields null and the default list
                        // from AddStaticList is loaded instead.
                        RiskAssessmentModel riskAssessmentModel = selectedAssessment.FirstOrDefault();
                        if (riskAssessmentModel != null && riskAssessmentModel.PersonAffected != null)
                        {
                            // Saved rows keep their counts and checks, but their switch or number
                            // flags are reapplied from the current settings rather than taken from
                            // the stored JSON.
                            var persons = JsonConvert.DeserializeObject<List<PersonsAffectedModel>>(riskAssessmentModel.PersonAffected);
                            var settings = await App.Database.GetAppSettingsAsync();
                            foreach (PersonsAffectedModel person in persons)
                            {
                                // "y" (any case) shows rows as switches and "n" shows them as
                                // counts; any other value leaves the flags as they came from the
                                // JSON.
                                if (settings.PersonsAffectedAsCheckbox.ToLower() == "y")
                                {
                                    person.IsSwitch = true;
                                    person.IsNumeric = false;
                                }
                                else if (settings.PersonsAffectedAsCheckbox.ToLower() == "n")
                                {
                                    person.IsSwitch = false;
                                    person.IsNumeric = true;
                                }

                            }
                            UserDialogs.Instance.HideLoading();
                            // Rows are sorted by optionTitle, so the saved order is not kept on
                            // reload.
                            AllPersonsAffected = new ObservableCollection<PersonsAffectedModel>(persons.OrderBy(x => x.optionTitle));
                        }
                        else
                        {
                            await AddStaticList();
                            UserDialogs.Instance.HideLoading();
                        }

                    }
                    else
                    {
                        await AddStaticList();
                        UserDialogs.Instance.HideLoading();
                    }
                }
                else
                {
                    await AddStaticList();
                }
                UserDialogs.Instance.HideLoading();
                // AllPersonsAffected stays null when AddStaticList found no settings or threw, so
                // it is replaced with an empty list before binding.
                if (AllPersonsAffected == null)
                {
                    AllPersonsAffected = new ObservableCollection<PersonsAffectedModel>();
                }
                PersonsAffectedList = AllPersonsAffected;
                // Each row is given 60 units (45 plus 15), so five rows give a height of 300 and
                // an empty list gives 0.
                PersonsAffectedListHeight = AllPersonsAffected.Count * 45 + AllPersonsAffected.Count * 15;
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                HandleException(ex);
                UserDialogs.Instance.HideLoading();
            }
        }

        private async Task AddStaticList()
        {
            try
            {
                var settings = await App.Database.GetAppSettingsAsync();
                if (settings != null)
                {
                    // The view's noDataMessage label is hidden when settings exist and shown when
                    // none are stored.
                    m_View.FindByName<Label>("noDataMessage").IsVisible = false;
                    // A null result from the settings JSON falls back to an empty collection, so
                    // the loop and sort below still run.
                    var persons = JsonConvert.DeserializeObject<ObservableCollection<PersonsAffectedModel>>(settings.PersonsAffected) ?? new ObservableCollection<PersonsAffectedModel>();
                    foreach (PersonsAffectedModel person in persons)
                    {
                        if (settings.PersonsAffectedAsCheckbox.ToLower() == "y")
                        {
                            person.IsNumeric = false;
                            person.IsSwitch = true;
                        }
                        else if (settings.PersonsAffectedAsCheckbox.ToLower() == "n")
                        {
                            person.IsNumeric = true;
                            person.IsSwitch = false;
                        }
                    }
                    // The defaults are sorted by optionTitle in the same way as saved rows.
                    AllPersonsAffected = new ObservableCollection<PersonsAffectedModel>(persons.OrderBy(x => x.optionTitle));
                    return;
                }
                else
                {
                    m_View.FindByName<Label>("noDataMessage").IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
        #endregion

        #region ICommands

        public ICommand PlusCommand
        {
            get
            {
                // Each read builds a new typed command, so the binding's CommandParameter must be
                // the row's PersonsAffectedModel.
                return new Command<PersonsAffectedModel>(async (param) =>
                {
                    await PlusCommandAction(param);
                });
            }
        }

        public ICommand MinusCommand
        {
            get
            {
                return new Command<PersonsAffectedModel>(async (param) =>
                {
                    await MinusCommandAction(param);
                });
            }
        }

        public ICommand BackClicked
        {
            get
            {
                return new Command(async () =>
                {
                    await BackClickedAction();
                });
            }
        }

        public ICommand NextPageCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await NextPageCommandAction();
                });
            }
        }

        public ICommand BackButtonCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await BackButtonCommandAction();
                });
            }
        }

        #endregion

        #region Function
        /// <summary>
        /// Pops only this page, without animation. BackClicked instead pops to the root with
        /// animation.
        /// </summary>
        public async Task BackButtonCommandAction()
        {
            await m_View.Navigation.PopAsync(false);
        }
        public async Task NextPageCommandAction()
        {
            try
            {
                await SingleRun(async () =>
                {
                    UserDialogs.Instance.ShowLoading();
                    // Settings are fetched from the server only when none are stored locally and
                    // the device has internet access. If the fetch fails or returns no success,
                    // validation continues without saving settings.
                    if (await App.Database.GetAppSettingsAsync() == null)
                    {
                        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                        {
                            using (CancellationTokenSource source = new CancellationTokenSource())
                            {
                                RiskAppSettingsRequestModel appRequest = new RiskAppSettingsRequestModel();
                                var (serviceResponseHeader, appSettingsResponse) = await UserManager.Instance.GetAppSettings(appRequest, source.Token);
                                if (appSettingsResponse != null && appSettingsResponse.IsSuccess)
                                {
                                    RiskAppSettingsModel riskAppSettingsModel = new RiskAppSettingsModel();
                                    riskAppSettingsModel.Lockout = appSettingsResponse.Lockout;
                                    riskAppSettingsModel.UseActivity = appSettingsResponse.UseActivity;
                                    riskAppSettingsModel.UseTemplates = appSettingsResponse.UseTemplates;
                                    riskAppSettingsModel.SeverityTitle = appSettingsResponse.SeverityTitle;
                                    riskAppSettingsModel.LikelihoodTitle = appSettingsResponse.LikelihoodTitle;
                                    // List-valued settings are stored as JSON strings; a null or
                                    // empty list is stored as an empty string.
                                    if (appSettingsResponse.Severity != null && appSettingsResponse.Severity.Count > 0)
                                        riskAppSettingsModel.Severity = JsonConvert.SerializeObject(appSettingsResponse.Severity);
                                    else
                                        riskAppSettingsModel.Severity = string.Empty;

                                    if (appSettingsResponse.Likelihood != null && appSettingsResponse.Likelihood.Count > 0)
                                        riskAppSettingsModel.Likelihood = JsonConvert.SerializeObject(appSettingsResponse.Likelihood);
                                    else
                                        riskAppSettingsModel.Likelihood = string.Empty;

                                    if (appSettingsResponse.Matrix != null && appSettingsResponse.Matrix.Count > 0)
                                        riskAppSettingsModel.Matrix = JsonConvert.SerializeObject(appSettingsResponse.Matrix);
                                    else
                                        riskAppSettingsModel.Matrix = string.Empty;

                                    if (appSettingsResponse.PersonsAffected != null && appSettingsResponse.PersonsAffected.Count > 0)
                                        riskAppSettingsModel.PersonsAffected = JsonConvert.SerializeObject(appSettingsResponse.PersonsAffected);
                                    else
                                        riskAppSettingsModel.PersonsAffected = string.Empty;

                                    riskAppSettingsModel.PersonsAffectedAsCheckbox = appSettingsResponse.PersonsAffectedAsCheckbox;

                                    if (appSettingsResponse.HazardTypes != null && appSettingsResponse.HazardTypes.Count > 0)
                                        riskAppSettingsModel.HazardTypes = JsonConvert.SerializeObject(appSettingsResponse.HazardTypes);
                                    else
                                        riskAppSettingsModel.HazardTypes = string.Empty;

                                    await App.Database.SaveAppSettingsAsync(riskAppSettingsModel);
                                }
                            }
                        }
                    }
                    // True for any row shown as a switch that is checked. It is computed before
                    // the count checks, which return early on a bad row.
                    var atLeastOneSwitch = PersonsAffectedList.Where(x => x.IsSwitch && x.IsChecked).FirstOrDefault();

                    foreach (PersonsAffectedModel data in PersonsAffectedList)
                    {
                        // A row stops the step only when it fails the outer test (pattern mismatch
                        // or above 9999) and also lies below 0 or above 9999. For example, 10000
                        // fails both tests, so the alert names that row and nothing is saved.
                        if (!IsInteger(data.optionValueCount.ToString()) || data.optionValueCount > 9999)
                        {
                            if (data.optionValueCount < 0 || data.optionValueCount > 9999)
                            {
                                UserDialogs.Instance.HideLoading();
                                UserDialogs.Instance.Alert("Please enter valid value in " + data.optionTitle, "Required", "Ok");
                                return;
                            }
                        }
                    }
                    // True for any row shown as a count with a value above 0.
                    var atLeastOneNumber = PersonsAffectedList.Where(x => x.IsNumeric && x.optionValueCount > 0).FirstOrDefault();

                    // If every switch is off and every count is 0, the alert is shown and nothing
                    // is saved or navigated.
                    if (atLeastOneSwitch == null && atLeastOneNumber == null)
                    {
                        UserDialogs.Instance.HideLoading();
                        UserDialogs.Instance.Alert("Please provide at least one person type", "Required", "OK");
                        return;
                    }
                    // The whole list is serialized, including unchecked rows and rows with a count
                    // of 0.
                    RiskAssessmentModelData.PersonAffected = JsonConvert.SerializeObject(PersonsAffectedList);
                    // IsEditMode, set in the constructor, chooses between updating an existing row
                    // and inserting a new one.
                    if (RiskAssessmentModelData.IsEditMode)
                    {
                        await App.Database.UpdateRiskAssessment(RiskAssessmentModelData);
                    }
                    else
                    {
                        await App.Database.SaveRiskAssessment(RiskAssessmentModelData);
                    }
                    UserDialogs.Instance.HideLoading();
                    // The same assessment instance is handed to the hazard list page for the next
                    // step.
                    await m_View.Navigation.PushAsync(new HazardListPage(RiskAssessmentModelData));
                });
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                HandleException(ex);
            }
        }
        public async Task BackClickedAction()
        {
            await m_View.Navigation.PopToRootAsync(true);
        }
        public async Task PlusCommandAction(PersonsAffectedModel param)
        {
            try
            {
                // The upper limit of 9999 matches the validation in NextPageCommandAction; at 9999
                // a press does nothing.
                if (param.optionValueCount < 9999)
                {
                    param.optionValueCount = param.optionValueCount + 1;
                }
            }
            catch (Exception ex)
            {
            }
        }
        public async Task MinusCommandAction(PersonsAffectedModel param)
        {

            // Counts never go below 0 through this command; at 0 a press does nothing.
            if (param.optionValueCount > 0)
            {
                param.optionValueCount = param.optionValueCount - 1;
            }
        }

        #endregion

        #region Properties

        public ObservableCollection<PersonsAffectedModel> PersonsAffectedList
        {
            get { return personsAffectedList; }
            set
            {
                // These setters notify on every assignment, even when the value is unchanged.
                personsAffectedList = value;
                OnPropertyChanged(nameof(PersonsAffectedList));
            }
        }

        public ObservableCollection<PersonsAffectedModel> AllPersonsAffected
        {
            get { return allPersonsAffected; }
            set
            {
                allPersonsAffected = value;
                OnPropertyChanged(nameof(AllPersonsAffected));
            }
        }



        public bool SwitchOnOff
        {
            get { return switchOnOff; }
            set
            {
                switchOnOff = value;
                OnPropertyChanged(nameof(SwitchOnOff));
                // The thumb colour changes only when the switch turns on; turning it off keeps the
                // last colour.
                if (SwitchOnOff == true)
                {
                    SwitchThumbColor = Color.FromHex("#666666");
                }
            }
        }

        public Color SwitchThumbColor
        {
            get { return switchThumbColor; }
            set
            {
                switchThumbColor = value;
                OnPropertyChanged(nameof(SwitchThumbColor));
            }
        }


        public int CurrentPage
        {
            get { return currentPage; }
            set
            {
                currentPage = value;
                OnPropertyChanged(nameof(CurrentPage));
            }
        }

        public int TotalPages
        {
            get { return totalPages; }
            set
            {
                totalPages = value;
                OnPropertyChanged(nameof(TotalPages));
            }
        }

        public int PersonsAffectedListHeight
        {
            get { return personsAffectedListHeight; }
            set
            {
                personsAffectedListHeight = value;
                OnPropertyChanged(nameof(PersonsAffectedListHeight));
            }
        }



        #endregion

    }
}
