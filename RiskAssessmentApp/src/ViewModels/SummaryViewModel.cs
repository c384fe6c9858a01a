/*
 * Backs a summary page for one risk assessment. It loads the stored assessment, the assessment's
 * activities with their hazards, and the app settings from the local database, then shapes them
 * for display. On submit it saves the record and posts it to the server. The constructor fixes
 * RiskAssessmentModelData, whose Id keys both loaders, and starts GetHazardListData and
 * GetLocalData. The risk matrix that GetHazardListData loads into MatrixList labels each hazard,
 * and the HazardListSource built there is what SubmitCommandAction later turns into hazard and
 * activity requests and photo uploads. When no settings are stored and the device is online, they
 * are fetched from the server and saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using RiskAssessmentApp.Models;
using RiskAssessmentApp.Services;
using Xamarin.Forms;
using Newtonsoft.Json;
using Acr.UserDialogs;
using System.Collections.ObjectModel;
using System.Globalization;
using RiskAssessmentApp.Views;
using System.Threading;
using Xamarin.Essentials;
using PersonsAffected = RiskAssessmentApp.Models.PersonsAffected;

namespace RiskAssessmentApp.ViewModels
{
    /// <summary>
    /// Every settable property below raises a change notification when it is reassigned, so a bound
    /// page refreshes. Changes made inside a collection reach the page only through the
    /// ObservableCollection itself.
    /// </summary>
    public class SummaryViewModel : BaseViewModel
    {
        /// <summary>
        /// Set anew before each settings fetch or submit call. The surrounding using block disposes
        /// that source when the block ends, while this property keeps referring to it.
        /// SubmitCommandAction passes its token to the submit call and to every attachment upload.
        /// </summary>
        public CancellationTokenSource cts { get; set; }
        private int hazardListHeight;
        /// <summary>
        /// Read by the page to size the hazard list. GetHazardListData adds 140 per action, or a
        /// flat 112 per hazard, onto whatever value this already holds, so the total reflects every
        /// load so far.
        /// </summary>
        public int HazardListHeight
        {
            get { return hazardListHeight; }
            set
            {
                hazardListHeight = value;
                this.RaisePropertyChanged(() => HazardListHeight);
            }
        }
        private ObservableCollection<HazardMainModel> hazardListSource = new ObservableCollection<HazardMainModel>();
        /// <summary>
        /// Holds one HazardMainModel per stored activity whose ReferenceId equals
        /// RiskAssessmentModelData.Id, each carrying its deserialized hazards. When it already has
        /// items, GetHazardListData clears this same instance before refilling it. The submit path
        /// reads it to build hazard requests, upload photos and write each activity back.
        /// </summary>
        public ObservableCollection<HazardMainModel> HazardListSource
        {
            get { return hazardListSource; }
            set
            {
                hazardListSource = value;
                this.RaisePropertyChanged(() => HazardListSource);
            }
        }
        private RiskAssessmentModel currentAssessmentData;
        /// <summary>
        /// Starts as a field-by-field copy of the stored assessment, which is used to format the
        /// review and sign-off dates for display. At the end of GetLocalData it is replaced by the
        /// stored record itself, which by then carries those formatted dates.
        /// </summary>
        public RiskAssessmentModel CurrentAssessmentData
        {
            get { return currentAssessmentData; }
            set
            {
                currentAssessmentData = value;
                this.RaisePropertyChanged(() => CurrentAssessmentData);
            }
        }
        private ObservableCollection<PersonsAffectedModel> personsAffectedList = new ObservableCollection<PersonsAffectedModel>();
        /// <summary>
        /// Holds only the selected people shown on the page. It is filled from AllPersonsAffected and never
        /// cleared here.
        /// </summary>
        public ObservableCollection<PersonsAffectedModel> PersonsAffectedList
        {
            get
            {
                return personsAffectedList;
            }
            set
            {
                personsAffectedList = value;
                OnPropertyChanged("PersonsAffectedList");
            }
        }

        private ObservableCollection<PersonsAffectedModel> allPersonsAffected;
        /// <summary>
        /// The full persons-affected list deserialized from the stored assessment, selected or not.
        /// GetLocalData sets each item's IsSwitch or IsNumeric mode from the settings before
        /// copying the selected items into PersonsAffectedList.
        /// </summary>
        public ObservableCollection<PersonsAffectedModel> AllPersonsAffected
        {
            get
            {
                return allPersonsAffected;
            }
            set
            {
                allPersonsAffected = value;
                OnPropertyChanged("AllPersonsAffected");
            }
        }

        private int personsAffectedListHeight;
        /// <summary>
        /// Set once per GetLocalData run to 60 per selected person (45 plus 15). For example, three
        /// selected people give 180.
        /// </summary>
        public int PersonsAffectedListHeight
        {
            get
            {
                return personsAffectedListHeight;
            }
            set
            {
                personsAffectedListHeight = value;
                OnPropertyChanged("PersonsAffectedListHeight");
            }
        }

        private bool isReviewGridVisible;
        /// <summary>
        /// Only GetLocalData sets this, and only when a stored assessment with this Id exists;
        /// otherwise it stays false.
        /// </summary>
        public bool IsReviewGridVisible
        {
            get { return isReviewGridVisible; }
            set
            {
                isReviewGridVisible = value;
                this.RaisePropertyChanged(() => IsReviewGridVisible);
            }

        }

        private ObservableCollection<PrivateAssessmentModel> _privateAssessmentData = null;
        /// <summary>
        /// Stays null unless the stored PrivateAssessmentData holds at least one entry. Otherwise
        /// GetLocalData hides the page's privateAssessmentList instead.
        /// </summary>
        public ObservableCollection<PrivateAssessmentModel> privateAssessmentData
        {
            get
            {
                return _privateAssessmentData;
            }
            set
            {
                _privateAssessmentData = value;
                this.RaisePropertyChanged(() => privateAssessmentData);
            }
        }

        private ObservableCollection<MatrixModel> matrixList;
        /// <summary>
        /// Risk matrix cells, each pairing a likelihoodValue and a severityValue with a scoreTitle
        /// and a scoreValue. Filled from the stored settings' Matrix JSON. If no settings row
        /// exists it keeps its earlier value, which is null on first load, and the hazard lookups
        /// treat null or empty as no match.
        /// </summary>
        public ObservableCollection<MatrixModel> MatrixList
        {
            get { return matrixList; }
            set
            {
                matrixList = value;
                this.RaisePropertyChanged(() => MatrixList);
            }
        }

        RiskAppSettingsModel settingsData = null;

        /// <summary>
        /// Read from the database in GetLocalData and again in SubmitCommandAction. It is fetched
        /// from the server when no row is stored and the device is online. Its
        /// PersonsAffectedAsCheckbox value chooses how persons affected are shown and sent.
        /// </summary>
        public RiskAppSettingsModel SettingsData
        {
            get { return settingsData; }
            set
            {
                settingsData = value;
                this.RaisePropertyChanged(() => SettingsData);
            }
        }
        /// <summary>
        /// The assessment this page submits. Its Id selects both the hazard listings, by
        /// ReferenceId, and the stored assessment row. Its IsEditMode decides between update and
        /// insert on submit.
        /// </summary>
        public RiskAssessmentModel RiskAssessmentModelData { get; set; }
        // Constructor
        public SummaryViewModel(ContentPage view, RiskAssessmentModel selectedData)
        {
            // m_View must be set before the loaders start, because GetLocalData looks up named
            // controls on it.
            m_View = view;
            RiskAssessmentModelData = new RiskAssessmentModel();

            // With no selection, a fresh record gets a new Guid and is inserted on submit. A
            // selected record is used as the same object, not copied, and is marked for update, so
            // the flag is also set on the caller's instance.
            if (selectedData == null)
            {
                RiskAssessmentModelData.Id = Guid.NewGuid();
                RiskAssessmentModelData.IsEditMode = false;
            }
            else
            {
                RiskAssessmentModelData = selectedData;
                RiskAssessmentModelData.IsEditMode = true;
            }

            // Neither call is awaited. Each runs until its first incomplete await, then the
            // constructor returns and both finish later, in either order. Each catches its own
            // exceptions through HandleException, so the page can appear before its data does.
            GetHazardListData();
            GetLocalData();
        }

        /// <summary>
        /// Maps a hazard's current likelihood and severity option values to the matching matrix
        /// cell's scoreTitle. It returns an empty string when MatrixList is null, is empty, or has
        /// no such cell. It awaits nothing, so the task it returns is already complete.
        /// </summary>
        private async Task<string> GetStatusOfHazard(HazardListModel modelItem)
        {
            try
            {
                if (MatrixList != null && MatrixList.Count > 0)
                {
                    // Example: a hazard with current likelihood value 3 and severity value 4 takes
                    // the scoreTitle of the first cell with likelihoodValue 3 and severityValue 4.
                    // Any later cells with that same pair are ignored.
                    var matrixItem = MatrixList.Where(x => x.likelihoodValue == modelItem.CLikelyHoodOptionValue && x.severityValue == modelItem.CSaverityOptionValue).FirstOrDefault();
                    if (matrixItem != null)
                    {
                        return matrixItem.scoreTitle;
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return string.Empty;
            }
        }
        //Get hazard list data
        private async Task GetHazardListData()
        {
            // Loads the matrix first, because each hazard's status and image are looked up in it
            // while the activities are rebuilt; the list height is summed last. Any exception,
            // such as bad JSON or an unparseable due date, goes to HandleException and leaves
            // HazardListSource holding whatever was added before it.
            try
            {
                RiskAppSettingsModel settings = await App.Database.GetAppSettingsAsync();
                if (settings != null)
                {
                    // Matrix text that is whitespace only counts as missing and gives an empty
                    // matrix, as does JSON that deserializes to null.
                    ObservableCollection<MatrixModel> storedMatrix = !string.IsNullOrWhiteSpace(settings.Matrix) ? JsonConvert.DeserializeObject<ObservableCollection<MatrixModel>>(settings.Matrix) : null;
                    if (storedMatrix != null)
                    {
                        MatrixList = new ObservableCollection<MatrixModel>(storedMatrix);
                    }
                    else
                    {
                        MatrixList = new ObservableCollection<MatrixModel>();
                    }
                }

                // A non-empty collection is cleared in place. An empty one is swapped for a new
                // instance, which also raises the change notification.
                if (hazardListSource != null && hazardListSource.Count > 0)
                {
                    hazardListSource.Clear();
                }
                else
                {
                    HazardListSource = new ObservableCollection<HazardMainModel>();
                }
                // All hazard listings are read and then filtered by ReferenceId, so activities
                // that belong to other assessments are skipped.
                var storedActivities = await App.Database.GetHazardListing();
                if (storedActivities != null)
                {
                    var assessmentActivities = storedActivities.Where(x => x.ReferenceId == RiskAssessmentModelData.Id);
                    if (assessmentActivities != null)
                    {
                        var activities = assessmentActivities.ToList();
                        if (activities != null && activities.Count > 0)
                        {
                            foreach (var item in activities)
                            {
                                // Each stored listing becomes a HazardMainModel carrying its ids
                                // and name, plus TemplateActivityId, which decides the activity id
                                // sent on submit.
                                var mainItem = new HazardMainModel();
                                mainItem.MainId = item.MainId;
                                mainItem.ActivityId = item.ActivityId;
                                mainItem.ReferenceId = item.ReferenceId;
                                mainItem.ActivityName = item.ActivityName;
                                mainItem.TemplateActivityId = item.TemplateActivityId;
                                // HazardJsonList holds the hazards as JSON. An empty text or an
                                // empty array gives the activity an empty hazard list.
                                var storedHazards = string.IsNullOrEmpty(item.HazardJsonList) ? null : JsonConvert.DeserializeObject<List<HazardListModel>>(item.HazardJsonList);
                                if (storedHazards != null && storedHazards.Count > 0)
                                {
                                    var hazards = mainItem.HazardList = new ObservableCollection<HazardListModel>();
                                    foreach (var subitem in storedHazards)
                                    {
                                        if (MatrixList != null && MatrixList.Count > 0)
                                        {
                                            // When a cell matches, HazardStatusImage turns its
                                            // scoreValue into the image name. With no match, the
                                            // image fields keep their deserialized values.
                                            var matrixCell = MatrixList.Where(a => a.likelihoodValue == subitem.CLikelyHoodOptionValue && a.severityValue == subitem.CSaverityOptionValue).FirstOrDefault();
                                            if (matrixCell != null)
                                                subitem.StatusImage = subitem.StatusImageName = await HazardStatusImage(matrixCell.scoreValue);
                                        }
                                        // Status is set on every hazard, to an empty string when
                                        // no cell matches.
                                        subitem.Status = await GetStatusOfHazard(subitem);
                                        foreach (var action in subitem.HazardActionList ?? new ObservableCollection<HazardActionModel>())
                                        {
                                            // An empty due-date text becomes today at midnight. A
                                            // non-empty text must match Constants.DateFormat
                                            // exactly; otherwise ParseExact throws, the outer
                                            // catch takes over, and hazards not yet added stay out
                                            // of the list.
                                            action.HazardDueDate = string.IsNullOrEmpty(action.HazardDueDateText) ? DateTime.Now.Date : DateTime.ParseExact(action.HazardDueDateText, Constants.DateFormat, CultureInfo.InvariantCulture);
                                        }
                                        // Each hazard is copied into a new model, with null action
                                        // and media lists replaced by empty ones, so the submit
                                        // loops can walk both lists without null checks.
                                        // StatusImage takes StatusImageName, which is either the
                                        // image found above or the stored one.
                                        hazards.Add(new HazardListModel
                                        {
                                            HazardActionList = subitem.HazardActionList == null ? new ObservableCollection<HazardActionModel>() : subitem.HazardActionList,
                                            Status = subitem.Status,
                                            StatusImage = subitem.StatusImageName,
                                            StatusImageName = subitem.StatusImageName,
                                            SubId = subitem.SubId,
                                            subtitle = subitem.subtitle,
                                            title = subitem.title,
                                            ControlMeasure = subitem.ControlMeasure,
                                            CLikelyHoodIndex = subitem.CLikelyHoodIndex,
                                            CSaverityIndex = subitem.CSaverityIndex,
                                            PLikelyHoodIndex = subitem.PLikelyHoodIndex,
                                            PSaverityIndex = subitem.PSaverityIndex,
                                            PSaverityOptionValue = subitem.PSaverityOptionValue,
                                            PLikelyHoodOptionValue = subitem.PLikelyHoodOptionValue,
                                            HazardMediaList = subitem.HazardMediaList == null ? new ObservableCollection<HazardMediaModel>() : subitem.HazardMediaList,
                                            CLikelyHoodOptionValue = subitem.CLikelyHoodOptionValue,
                                            CSaverityOptionValue = subitem.CSaverityOptionValue,
                                            SelectedHazardTypeIndex = subitem.SelectedHazardTypeIndex,
                                            HazardTypeOptionValue = subitem.HazardTypeOptionValue
                                        });
                                    }
                                    mainItem.HazardList = hazards;
                                }
                                else
                                {
                                    mainItem.HazardList = new ObservableCollection<HazardListModel>();
                                }
                                // An activity is added even when it has no hazards.
                                HazardListSource.Add(mainItem);
                            }
                        }
                    }
                    // Height is summed over all activities after they are loaded. actionCount is
                    // reset to each hazard's own action count, not accumulated.
                    var actionCount = 0;
                    if (HazardListSource != null && HazardListSource.Count > 0)
                    {                        
                        foreach (var item in HazardListSource.ToList())
                        {
                            if (item.HazardList.ToList() != null)
                            {
                                foreach (var subItem in item.HazardList)
                                {
                                    if (subItem.HazardActionList != null && subItem.HazardActionList.ToList().Count > 0)
                                    {
                                        actionCount = subItem.HazardActionList.ToList().Count;
                                        // Each hazard with actions adds 140 per action. Example:
                                        // hazards with 2 and then 3 actions add 280 and then 420,
                                        // 700 in all. A hazard with no actions adds a flat 112.
                                        HazardListHeight = HazardListHeight + (actionCount * 140);
                                    }
                                    else
                                    {
                                        HazardListHeight = HazardListHeight + 112;
                                    }
                                    // IsMediaAvailable is true only for hazards with at least one
                                    // media item.
                                    if (subItem.HazardMediaList != null && subItem.HazardMediaList.Count > 0)
                                        subItem.IsMediaAvailable = true;
                                    else
                                        subItem.IsMediaAvailable = false;
                                }
                            }
                            else
                            {
                                HazardListHeight = HazardListHeight + 112;
                            }
                        }
                        return;
                    }
                    return;
                }

            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        //Get Local data
        private async Task GetLocalData()
        {
            // Shapes the stored assessment with this Id for display: it reformats the dates,
            // filters persons affected, shows or hides the private-assessment list, and toggles
            // the review grid. Nothing changes when no stored row matches.
            try
            {
                var storedAssessments = await App.Database.GetRiskAssessment();
                if (storedAssessments != null)
                {
                    // If several stored rows share the Id, only the first is used.
                    var matchingAssessments = storedAssessments.Where(x => x.Id == RiskAssessmentModelData.Id);
                    if (matchingAssessments != null && matchingAssessments.ToList().Count > 0)
                    {
                        var storedAssessment = matchingAssessments.FirstOrDefault();

                        // The core fields are copied into a new model, onto which the formatted
                        // dates below are written.
                        CurrentAssessmentData = new RiskAssessmentModel();
                        CurrentAssessmentData.AssessmentTitle = storedAssessment.AssessmentTitle;
                        CurrentAssessmentData.AssessmentDescription = storedAssessment.AssessmentDescription;
                        CurrentAssessmentData.AssessmentLocation = storedAssessment.AssessmentLocation;
                        CurrentAssessmentData.AssessorName = storedAssessment.AssessorName;
                        CurrentAssessmentData.AssessmentDate = storedAssessment.AssessmentDate;
                        // InternalReference comes from the record passed in, not from the stored
                        // row. Only a non-empty value reveals the internalReference layout;
                        // otherwise the layout keeps the visibility the page gave it.
                        if (!string.IsNullOrEmpty(RiskAssessmentModelData.InternalReference))
                        {
                            CurrentAssessmentData.InternalReference = RiskAssessmentModelData.InternalReference;
                            var internalReference = m_View.FindByName<StackLayout>("internalReference");
                            internalReference.IsVisible = true;
                        }
                        CurrentAssessmentData.IsPrivateassessmentChecked = storedAssessment.IsPrivateassessmentChecked;
                        CurrentAssessmentData.IsOnOffAssessmentChecked = storedAssessment.IsOnOffAssessmentChecked;
                        CurrentAssessmentData.IsSignOffUserChecked = storedAssessment.IsSignOffUserChecked;
                        CurrentAssessmentData.ReviewedBy = storedAssessment.ReviewedBy;
                        if (!string.IsNullOrEmpty(storedAssessment.ReviewedDate))
                        {
                            // Stored dates are round-trip text with an offset suffix. They are
                            // parsed with the invariant culture and re-rendered as day/month/year,
                            // while an empty or null value passes through unchanged. Text in any
                            // other format throws, and the catch ends the rest of the load.
                            CurrentAssessmentData.ReviewedDate = DateTime.ParseExact(storedAssessment.ReviewedDate, "yyyy-MM-ddTHH:mm:ssK", CultureInfo.InvariantCulture).ToString("dd/MM/yyyy");
                        }
                        else
                        {
                            CurrentAssessmentData.ReviewedDate = storedAssessment.ReviewedDate;
                        }

                        CurrentAssessmentData.SignedBy = storedAssessment.SignedBy;
                        if (!string.IsNullOrEmpty(storedAssessment.SignedDate))
                        {
                            CurrentAssessmentData.SignedDate = DateTime.ParseExact(storedAssessment.SignedDate, "yyyy-MM-ddTHH:mm:ssK", CultureInfo.InvariantCulture).ToString("dd/MM/yyyy");
                        }
                        else
                        {
                            CurrentAssessmentData.SignedDate = storedAssessment.SignedDate;
                        }

                        //Persons Affected Response mapping
                        if (storedAssessment.PersonAffected != null)
                        {
                            // The null check covers only a missing value. The list is taken as
                            // deserialized, and its modes and selection are settled below.
                            AllPersonsAffected = new ObservableCollection<PersonsAffectedModel>(JsonConvert.DeserializeObject<List<PersonsAffectedModel>>(storedAssessment.PersonAffected));

                            // The settings come from the database again here. When no row exists
                            // and the device is online, they are fetched, each list is serialized
                            // to JSON, and the result is saved and used.
                            SettingsData = await App.Database.GetAppSettingsAsync();

                            if (SettingsData == null)
                            {
                                using (cts = new CancellationTokenSource())
                                {
                                    // Offline, SettingsData stays null and the persons-affected
                                    // modes below stay as deserialized.
                                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                                    {
                                        RiskAppSettingsRequestModel requestData = new RiskAppSettingsRequestModel();
                                        var result = await UserManager.Instance.GetAppSettings(requestData, cts.Token);
                                        // Any non-null response is saved, whatever its success
                                        // flag.
                                        if (result.response != null)
                                        {
                                            var settingsDataModel = new RiskAppSettingsModel
                                            {
                                                Lockout = result.response.Lockout,
                                                UseActivity = result.response.UseActivity,
                                                UseTemplates = result.response.UseTemplates,
                                                SeverityTitle = result.response.SeverityTitle,
                                                LikelihoodTitle = result.response.LikelihoodTitle,
                                                Severity = JsonConvert.SerializeObject(result.response.Severity),
                                                Likelihood = JsonConvert.SerializeObject(result.response.Likelihood),
                                                Matrix = JsonConvert.SerializeObject(result.response.Matrix),
                                                PersonsAffected = JsonConvert.SerializeObject(result.response.PersonsAffected),
                                                PersonsAffectedAsCheckbox = result.response.PersonsAffectedAsCheckbox,
                                                HazardTypes = JsonConvert.SerializeObject(result.response.HazardTypes)
                                            };
                                            // The new row is saved before use, so later database
                                            // reads, including those in SubmitCommandAction, find
                                            // it without another fetch.
                                            await App.Database.SaveAppSettingsAsync(settingsDataModel);
                                            SettingsData = settingsDataModel;
                                        }
                                    }
                                }
                            }

                            if (AllPersonsAffected.Count > 0)
                            {
                                foreach (var item in AllPersonsAffected)
                                {
                                    // Any case of y or n selects the mode, and any other value
                                    // leaves both flags as deserialized, as does a missing
                                    // SettingsData (neither stored nor fetched above).
                                    if (SettingsData?.PersonsAffectedAsCheckbox.ToLower() == "y")
                                    {
                                        item.IsSwitch = true;
                                        item.IsNumeric = false;
                                    }
                                    else if (SettingsData?.PersonsAffectedAsCheckbox.ToLower() == "n")
                                    {
                                        item.IsNumeric = true;
                                        item.IsSwitch = false;
                                    }
                                    // A person is shown when in switch mode and checked, or when
                                    // in numeric mode with a count above zero; && binds before ||.
                                    // Example: switch mode, unchecked, with a count of 5 is not
                                    // shown, because IsNumeric was just set false.
                                    if (item.IsSwitch && item.IsChecked || (item.IsNumeric && item.optionValueCount > 0))
                                    {
                                        PersonsAffectedList.Add(item);
                                    }
                                }
                            }

                            //Above lines used to find is there any selected item if selected it will display
                            PersonsAffectedListHeight = PersonsAffectedList.Count * 45 + PersonsAffectedList.Count * 15;
                        }

                        //Private Assessment
                        if (!string.IsNullOrEmpty(storedAssessment.PrivateAssessmentData))
                        {
                            // An empty array, or JSON that deserializes to null, also hides
                            // privateAssessmentList and leaves privateAssessmentData null.
                            var privateAssessmentDataResponse = JsonConvert.DeserializeObject<List<PrivateAssessmentModel>>(storedAssessment.PrivateAssessmentData);
                            if (privateAssessmentDataResponse != null && privateAssessmentDataResponse.Count > 0)
                            {
                                privateAssessmentData = new ObservableCollection<PrivateAssessmentModel>(privateAssessmentDataResponse);
                            }
                            else
                            {
                                var privateAssessmentList = m_View.FindByName<ListView>("privateAssessmentList");
                                privateAssessmentList.IsVisible = false;
                            }
                        }
                        else
                        {
                            var privateAssessmentList = m_View.FindByName<ListView>("privateAssessmentList");
                            privateAssessmentList.IsVisible = false;
                        }


                        // The stored record takes the display-formatted dates and then becomes
                        // CurrentAssessmentData. The page therefore binds to the stored object,
                        // with day/month/year review and sign-off dates.
                        storedAssessment.ReviewedDate = currentAssessmentData.ReviewedDate;
                        storedAssessment.SignedDate = currentAssessmentData.SignedDate;
                        // The review grid shows when any of the private, one-off or sign-off
                        // options is set.
                        if (CurrentAssessmentData.IsPrivateassessmentChecked || CurrentAssessmentData.IsOnOffAssessmentChecked || CurrentAssessmentData.IsSignOffUserChecked)
                        {
                            IsReviewGridVisible = true;
                        }
                        else
                        {
                            IsReviewGridVisible = false;
                        }
                        CurrentAssessmentData = storedAssessment;
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        //Back Click Event
        public ICommand BackClicked
        {
            get
            {
                // Each read of the property builds a new Command wrapping BackClickedAction.
                return new Command(async () =>
                {
                    await BackClickedAction();
                });
            }
        }

        //Submit Button Event
        public ICommand SubmitCommand
        {
            get
            {
                // Each read builds a new Command wrapping SubmitCommandAction.
                return new Command(async () =>
                {
                    await SubmitCommandAction();
                });
            }
        }
        //Back Click
        async public Task BackClickedAction()
        {
            // Returns to the navigation root with animation, skipping any pages in between.
            await m_View.Navigation.PopToRootAsync(true);
        }
        /// <summary>
        /// Unlike BackClicked, this steps back one page, without animation.
        /// </summary>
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
        async public Task BackButtonCommandAction()
        {
            await m_View.Navigation.PopAsync(false);
        }

        //Submit Button Action
        async public Task SubmitCommandAction()
        {
            // Saves the assessment locally first. Only when online does it build a submit request
            // from RiskAssessmentModelData, the settings and HazardListSource, post it, and upload
            // pending photos. On success it deletes the local record and opens
            // SubmitAssessmentPage with the new reference. Offline, it opens that page with null
            // after saving. Failures show an alert and keep the local record.
            try
            {
                UserDialogs.Instance.ShowLoading();
                // The whole save-and-submit runs as one delegate passed to SingleRun.
                await SingleRun(async () =>
                {
                    // IsInComplete is cleared before the save, so the stored record counts as
                    // complete whether or not the upload succeeds.
                    RiskAssessmentModelData.IsInComplete = false;
                    if (RiskAssessmentModelData.IsEditMode)
                    {
                        //Update in DB
                        await App.Database.UpdateRiskAssessment(RiskAssessmentModelData);
                    }
                    else
                    {
                        //Save in db
                        await App.Database.SaveRiskAssessment(RiskAssessmentModelData);
                    }

                    // Connectivity.NetworkAccess must report full internet access. Local,
                    // constrained or no access takes the offline branch.
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        // The same token source serves the submit and all uploads, and it is
                        // disposed when this block ends.
                        using (cts = new CancellationTokenSource())
                        {
                            //Api to submit Assessment
                            SubmitAssessmentRequestModel submitRequestModel = new SubmitAssessmentRequestModel();

                            // Null or empty references are sent as empty strings. A reference
                            // stored by an earlier failed attempt in the failure branch below is
                            // sent here.
                            if (string.IsNullOrEmpty(RiskAssessmentModelData.AssessmentReferenceNumber))
                            {
                                submitRequestModel.AssessmentReference = string.Empty;
                            }
                            else
                            {
                                submitRequestModel.AssessmentReference = RiskAssessmentModelData.AssessmentReferenceNumber;
                            }
                            submitRequestModel.Title = RiskAssessmentModelData.AssessmentTitle;
                            if (!string.IsNullOrEmpty(RiskAssessmentModelData.TemplateReference))
                            {
                                submitRequestModel.TemplateReference = RiskAssessmentModelData.TemplateReference;
                            }
                            else
                            {
                                submitRequestModel.TemplateReference = string.Empty;
                            }
                            // The date goes to text and back to a DateTime. When it parses,
                            // fractions of a second are dropped.
                            var date = RiskAssessmentModelData.AssessmentDate.ToString("yyyy-MM-ddTHH:mm:ssK");
                            submitRequestModel.AssessmentDate = DateTime.ParseExact(date, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                            submitRequestModel.Description = RiskAssessmentModelData.AssessmentDescription;
                            submitRequestModel.Location = RiskAssessmentModelData.AssessmentLocation;
                            submitRequestModel.intRef = RiskAssessmentModelData.InternalReference;
                            submitRequestModel.Reviewer = RiskAssessmentModelData.ReviewedBy;
                            // ReviewedDate and SignedDate are read as text with an offset suffix
                            // and converted to the device's local time. They are then written
                            // without the offset and parsed back, so the request carries local
                            // wall time. An empty value sends null.
                            if (!string.IsNullOrEmpty(RiskAssessmentModelData.ReviewedDate))
                            {
                                var reviewDateText = DateTime.ParseExact(RiskAssessmentModelData.ReviewedDate, "yyyy-MM-ddTHH:mm:ssK", CultureInfo.InvariantCulture).ToString("yyyy-MM-ddTHH:mm:ss");
                                submitRequestModel.ReviewDate = DateTime.ParseExact(reviewDateText, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                submitRequestModel.ReviewDate = null;
                            }
                            submitRequestModel.SignOffBy = RiskAssessmentModelData.SignedBy;
                            if (!string.IsNullOrEmpty(RiskAssessmentModelData.SignedDate))
                            {
                                var signOffDateText = DateTime.ParseExact(RiskAssessmentModelData.SignedDate, "yyyy-MM-ddTHH:mm:ssK", CultureInfo.InvariantCulture).ToString("yyyy-MM-ddTHH:mm:ss");
                                submitRequestModel.SignOffDate = DateTime.ParseExact(signOffDateText, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                submitRequestModel.SignOffDate = null;
                            }

                            //Private Assessment
                            if (RiskAssessmentModelData.IsPrivateassessmentChecked == true)
                            {
                                // PrivateAssessmentData must hold a JSON array when the private
                                // option is checked. Each entry maps Username to Person and
                                // Permission to Restriction. An empty array adds nothing, leaving
                                // PrivateAssessment as the request model starts it.
                                var privatePostData = JsonConvert.DeserializeObject<List<PrivateAssessmentModel>>(RiskAssessmentModelData.PrivateAssessmentData);
                                foreach (var item in privatePostData)
                                {
                                    if (submitRequestModel.PrivateAssessment == null)
                                        submitRequestModel.PrivateAssessment = new List<PrivateAssessment>();
                                    submitRequestModel.PrivateAssessment.Add(new PrivateAssessment { Person = item.Username, Restriction = item.Permission });
                                }
                            }
                            else
                            {
                                submitRequestModel.PrivateAssessment = new List<PrivateAssessment>();
                            }

                            //Persons Affected
                            if (!string.IsNullOrEmpty(RiskAssessmentModelData.PersonAffected))
                            {
                                // Follows the same settings fallback as GetLocalData, except that
                                // only a successful response is saved, and empty lists are stored
                                // as empty strings rather than serialized empty arrays.
                                SettingsData = await App.Database.GetAppSettingsAsync();
                                if (SettingsData == null && Connectivity.NetworkAccess == NetworkAccess.Internet)
                                {
                                    using (var cts = new CancellationTokenSource())
                                    {
                                        RiskAppSettingsRequestModel requestData = new RiskAppSettingsRequestModel();
                                        var result = await UserManager.Instance.GetAppSettings(requestData, cts.Token);
                                        if (result.response != null && result.response.IsSuccess)
                                        {
                                            RiskAppSettingsModel settingsDataModel = new RiskAppSettingsModel();

                                            settingsDataModel.Lockout = result.response.Lockout;
                                            settingsDataModel.UseActivity = result.response.UseActivity;
                                            settingsDataModel.UseTemplates = result.response.UseTemplates;
                                            settingsDataModel.SeverityTitle = result.response.SeverityTitle;
                                            settingsDataModel.LikelihoodTitle = result.response.LikelihoodTitle;

                                            if (result.response.Severity != null && result.response.Severity.Count > 0)
                                            {
                                                settingsDataModel.Severity = JsonConvert.SerializeObject(result.response.Severity);
                                            }
                                            else
                                            {
                                                settingsDataModel.Severity = string.Empty;
                                            }

                                            if (result.response.Likelihood != null && result.response.Likelihood.Count > 0)
                                            {
                                                settingsDataModel.Likelihood = JsonConvert.SerializeObject(result.response.Likelihood);
                                            }
                                            else
                                            {
                                                settingsDataModel.Likelihood = string.Empty;
                                            }

                                            if (result.response.Matrix != null && result.response.Matrix.Count > 0)
                                            {
                                                settingsDataModel.Matrix = JsonConvert.SerializeObject(result.response.Matrix);
                                            }
                                            else
                                            {
                                                settingsDataModel.Matrix = string.Empty;
                                            }

                                            if (result.response.PersonsAffected != null && result.response.PersonsAffected.Count > 0)
                                            {
                                                settingsDataModel.PersonsAffected = JsonConvert.SerializeObject(result.response.PersonsAffected);
                                            }
                                            else
                                            {
                                                settingsDataModel.PersonsAffected = string.Empty;
                                            }

                                            settingsDataModel.PersonsAffectedAsCheckbox = result.response.PersonsAffectedAsCheckbox;

                                            if (result.response.HazardTypes != null && result.response.HazardTypes.Count > 0)
                                            {
                                                settingsDataModel.HazardTypes = JsonConvert.SerializeObject(result.response.HazardTypes);
                                            }
                                            else
                                            {
                                                settingsDataModel.HazardTypes = string.Empty;
                                            }

                                            await App.Database.SaveAppSettingsAsync(settingsDataModel);
                                            SettingsData = settingsDataModel;
                                        }
                                    }
                                }

                                // Counts and checks come from the submitted record's own
                                // PersonAffected JSON. Only the setting decides which of them are
                                // used.
                                var personsAffectedList = JsonConvert.DeserializeObject<List<PersonsAffectedModel>>(RiskAssessmentModelData.PersonAffected);
                                foreach (var item in personsAffectedList)
                                {
                                    // In n mode, only people with a count above zero are sent,
                                    // each with that count. In y mode, every person is sent, with
                                    // count 1 if checked and 0 if not. Example: three people, two
                                    // of them checked, in y mode send counts 1, 1 and 0. Any other
                                    // setting value sends no one.
                                    if (SettingsData.PersonsAffectedAsCheckbox.ToLower() == "n")
                                    {
                                        if (item.optionValueCount > 0)
                                        {
                                            if (submitRequestModel.PersonsAffected == null)
                                                submitRequestModel.PersonsAffected = new List<PersonsAffected>();

                                            PersonsAffected personAffected = new PersonsAffected();
                                            personAffected.OptionValue = item.optionValue;
                                            personAffected.OptionCount = item.optionValueCount;
                                            submitRequestModel.PersonsAffected.Add(personAffected);
                                        }
                                    }
                                    else if (SettingsData.PersonsAffectedAsCheckbox.ToLower() == "y")
                                    {
                                        if (submitRequestModel.PersonsAffected == null)
                                            submitRequestModel.PersonsAffected = new List<PersonsAffected>();

                                        PersonsAffected personAffected = new PersonsAffected();
                                        personAffected.OptionValue = item.optionValue;
                                        personAffected.OptionCount = item.IsChecked ? 1 : 0;
                                        submitRequestModel.PersonsAffected.Add(personAffected);
                                    }
                                }
                            }
                            else
                            {
                                submitRequestModel.PersonsAffected = new List<PersonsAffected>();
                            }

                            //Post Activities List
                            List<HazardRequestModel> hazardRequests = new List<HazardRequestModel>();
                            List<Activity> activityList = new List<Activity>();
                            int attachmentCount = 0;
                            // Each activity's id is TemplateActivityId when set, 0 when the
                            // activity has no name, and otherwise its own ActivityId; its hazards
                            // take the same id. Activities with id 0 are left out of the activity
                            // list, but their hazards are still sent.
                            foreach (var item in HazardListSource.ToList())
                            {
                                Activity activity = new Activity();
                                if (item.TemplateActivityId.HasValue)
                                {
                                    activity.ActivityId = item.TemplateActivityId.Value;
                                }
                                else if (string.IsNullOrWhiteSpace(item.ActivityName))
                                {
                                    activity.ActivityId = 0;
                                }
                                else
                                {
                                    activity.ActivityId = item.ActivityId;
                                }
                                activity.ActivityTitle = item.ActivityName;
                                if (activity.ActivityId != 0)
                                {
                                    activityList.Add(activity);
                                }
                                foreach (var hazard in item.HazardList)
                                {
                                    HazardRequestModel hazardRequest = new HazardRequestModel();
                                    // HazardID is SubId as text, the same value later used to tie
                                    // uploaded attachments to this hazard.
                                    hazardRequest.HazardID = hazard.SubId.ToString();
                                    if (item.TemplateActivityId.HasValue)
                                    {
                                        hazardRequest.ActivityId = item.TemplateActivityId.Value;
                                    }
                                    else if (string.IsNullOrWhiteSpace(item.ActivityName))
                                    {
                                        hazardRequest.ActivityId = 0;
                                    }
                                    else
                                    {
                                        hazardRequest.ActivityId = item.ActivityId;
                                    }
                                    hazardRequest.CurrentControls = hazard.ControlMeasure;
                                    hazardRequest.CurrentLikelihood = hazard.CLikelyHoodOptionValue;
                                    hazardRequest.CurrentSeverity = hazard.CSaverityOptionValue;
                                    hazardRequest.Description = hazard.subtitle;
                                    hazardRequest.HazardType = hazard.HazardTypeOptionValue;
                                    hazardRequest.PotentialLikelihood = hazard.PLikelyHoodOptionValue;
                                    hazardRequest.PotentialSeverity = hazard.PSaverityOptionValue;
                                    hazardRequest.RemedialActions = new List<RemedialAction>();
                                    // Each action sends its text, its person and HazardDueDate,
                                    // which GetHazardListData parsed from the stored text or set
                                    // to today.
                                    foreach (var actionItem in hazard.HazardActionList)
                                    {
                                        hazardRequest.RemedialActions.Add(new RemedialAction { ActionText = actionItem.HazardAction, DueDate = actionItem.HazardDueDate, IssuedTo = actionItem.HazardPerson });
                                    }
                                    // attachmentCount counts every media item of every hazard,
                                    // whatever its type or upload state.
                                    if (hazard.HazardMediaList != null)
                                        attachmentCount = attachmentCount + hazard.HazardMediaList.Count;
                                    hazardRequests.Add(hazardRequest);
                                }
                            }
                            submitRequestModel.Hazards = new List<HazardRequestModel>(hazardRequests);

                            // activityList already excludes id 0, so the list is sent whenever it
                            // has any entry.
                            if (activityList != null && activityList.Any(x => x.ActivityId != 0))
                            {
                                submitRequestModel.Activities = new List<Activity>(activityList);
                            }
                            else
                            {
                                submitRequestModel.Activities = new List<Activity>();
                            }


                            submitRequestModel.AttachmentCount = attachmentCount;
                            var submitResult = await UserManager.Instance.SubmitAssessment(submitRequestModel, cts.Token);
                            // Success means a non-null response with IsSuccess true. Anything else
                            // takes the failure branch below.
                            if (submitResult.response != null && submitResult.response.IsSuccess == true)
                            {
                                var userList = await App.Database.GetUsersAsync();
                                // With no stored users, the uploads, listing updates and deletion
                                // are skipped, and only the loading dialog is hidden.
                                if (userList != null && userList.Count > 0)
                                {
                                    foreach (var item in HazardListSource)
                                    {
                                        //Post second API
                                        foreach (var hazard in item.HazardList)
                                        {
                                            foreach (var attachment in hazard.HazardMediaList)
                                            {
                                                var currentMedia = attachment.UploadedFileType;
                                                // Only photos not yet marked as uploaded are sent,
                                                // each tagged with the new assessment reference and
                                                // its hazard's SubId. Other media types are not sent
                                                // here.
                                                if (currentMedia == MediaType.photo.ToString() && attachment.IsUploaded == false)
                                                {
                                                    AttachmentRequestModel attachmentRequestModel = new AttachmentRequestModel();
                                                    attachmentRequestModel.AssessmentReference = submitResult.response?.newAssessmentRef ?? string.Empty;
                                                    attachmentRequestModel.HazardId = hazard.SubId.ToString();
                                                    attachmentRequestModel.AttachmentTitle = attachment.UploadedFileName;
                                                    attachmentRequestModel.AttachmentType = attachment.UploadedFileType;
                                                    attachmentRequestModel.AttachmentFile = attachment.UploadedFileData;

                                                    var postAttachmentResponse = await UserManager.Instance.SendImages(attachmentRequestModel, cts.Token);
                                                    // An upload failure shows up either as an exception
                                                    // on responseHeader or as IsSuccess false on response.
                                                    // Both hide the loading dialog before alerting, then
                                                    // stop.
                                                    if (postAttachmentResponse.responseHeader != null && postAttachmentResponse.responseHeader.ErrorException != null)
                                                    {
                                                        UserDialogs.Instance.HideLoading();
                                                        await UserDialogs.Instance.AlertAsync(postAttachmentResponse.responseHeader.ErrorException.Message, "Alert", "OK");
                                                        return;
                                                    }
                                                    if (postAttachmentResponse.response != null && postAttachmentResponse.response.IsSuccess == false)
                                                    {
                                                        UserDialogs.Instance.HideLoading();
                                                        await UserDialogs.Instance.AlertAsync("Error in uploading attachment", "Alert", "OK");
                                                        return;
                                                    }
                                                    // Marking the attachment lets the listing saved
                                                    // below record it, so a later submit skips it.
                                                    attachment.IsUploaded = true;
                                                }
                                            }
                                        }
                                        // Each activity's hazards, upload flags included, are
                                        // written back to its listing once its attachments are
                                        // processed.
                                        item.HazardJsonList = JsonConvert.SerializeObject(item.HazardList);
                                        await App.Database.UpdateHazardListing(item);
                                    }
                                    // The submit count rises, the local assessment is deleted and
                                    // SubmitAssessmentPage opens only when the AccountID app
                                    // property matches a stored user's AccountId. Otherwise the
                                    // record stays stored.
                                    if (Xamarin.Forms.Application.Current.Properties.ContainsKey("AccountID"))
                                    {
                                        string accountId = Xamarin.Forms.Application.Current.Properties["AccountID"].ToString();
                                        var currentUser = userList.Where(x => x.AccountId == accountId).FirstOrDefault();
                                        if (currentUser != null)
                                        {
                                            currentUser.SubmitAssessmnetCount = currentUser.SubmitAssessmnetCount + 1;
                                            await App.Database.SaveUserAsync(currentUser);
                                            // The local record is deleted only after the raised
                                            // user count has been saved.
                                            await App.Database.DeleteRiskAssessment(RiskAssessmentModelData);

                                            UserDialogs.Instance.HideLoading();
                                            await m_View.Navigation.PushAsync(new SubmitAssessmentPage(submitResult.response.newAssessmentRef));
                                        }
                                    }
                                }
                                // Reached both after navigation and when no user matched.
                                UserDialogs.Instance.HideLoading();
                            }
                            else
                            {
                                // Both failure branches show an alert, then store the response's
                                // newAssessmentRef as AssessmentReferenceNumber and update the
                                // record, so the next submit sends that reference. The stored
                                // value is null when there is no response.
                                if (submitResult.responseHeader != null && submitResult.responseHeader.ErrorException != null)
                                {
                                    UserDialogs.Instance.HideLoading();
                                    await m_View.DisplayAlert("Alert", submitResult.responseHeader.ErrorException.Message, "OK");
                                    RiskAssessmentModelData.AssessmentReferenceNumber = submitResult.response?.newAssessmentRef;
                                    await App.Database.UpdateRiskAssessment(RiskAssessmentModelData);
                                    return;
                                }

                                UserDialogs.Instance.HideLoading();
                                await m_View.DisplayAlert("Alert", "Something went wrong", "OK");
                                RiskAssessmentModelData.AssessmentReferenceNumber = submitResult.response?.newAssessmentRef;
                                await App.Database.UpdateRiskAssessment(RiskAssessmentModelData);
                                return;
                            }

                        }
                    }
                    else
                    {
                        // Offline, the saved record waits locally and SubmitAssessmentPage opens
                        // with no reference.
                        UserDialogs.Instance.HideLoading();
                        await m_View.Navigation.PushAsync(new SubmitAssessmentPage(null));
                    }
                });
            }
            catch (Exception ex)
            {
                // Any exception reaching here hides the loading dialog before HandleException
                // deals with it.
                UserDialogs.Instance.HideLoading();
                HandleException(ex);
            }
        }
    }
}
