/*
 * Drives the hazard step of a risk assessment: it loads the rating settings and the stored hazard
 * records for one assessment, shows them grouped by activity, and runs the add, edit and delete
 * flows for activities, hazards, remedial actions and media attachments. On creation it reads app
 * settings (matrix, severity, likelihood and hazard types) and then the hazard records whose
 * ReferenceId matches the assessment's Id, giving each hazard a status text and image from the
 * matrix. The hazard page and every popup it opens bind to this one instance, so form fields such
 * as HazardDescription, HazardActionSource and UploadedMediaSource are shared state that the Clear
 * methods reset between uses. Each change is written through App.Database as a HazardMainModel
 * whose hazards are serialized to JSON in HazardJsonList, and GetLocalData then rebuilds
 * HazardListSource from storage.
 */
using RiskAssessmentApp.Models;
using RiskAssessmentApp.Views;
using RiskAssessmentApp.Views.popup;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace RiskAssessmentApp.ViewModels
{
    /// <summary>
    /// One instance is passed into AddHazardPopup, AddActivityPopup, AddRemedialActionPopup,
    /// MediaOptionPopup and the edit/delete popups. Those views therefore read and write the same
    /// fields, so a value left over from one flow stays visible in the next until
    /// ClearAddHazardPopUpData, ClearAddActivityPopUpData or ClearAddHazardActionData resets it.
    /// </summary>
    public class HazardListViewModel : BaseViewModel
    {
        #region Properties
        /// <summary>
        /// Public so the view can hand over its DatePicker. It must be set before
        /// OpenDatePickerCommand or DatePicker_Unfocused runs, because both use it directly.
        /// </summary>
        public DatePicker datePicker;
        /// <summary>
        /// Caption of the hazard form's save button. EditHazardCommandAction switches it to
        /// "UPDATE" and ClearAddHazardPopUpData puts it back to "SAVE". It is display text only:
        /// SaveHazardCommandEvent picks add or edit from SelectedHazard, not from this value.
        /// </summary>
        private string saveBtnAddingHazardText = "SAVE";
        public string SaveBtnAddingHazardText
        {
            get { return saveBtnAddingHazardText; }
            set
            {
                saveBtnAddingHazardText = value;
                this.RaisePropertyChanged(() => SaveBtnAddingHazardText);
            }
        }

        /// <summary>
        /// Hazard picked for edit or delete. When it is null, SaveHazardCommandEvent creates a
        /// hazard with a new SubId. When it is set, the save replaces the listed hazard that has
        /// the same SubId. Each add flow therefore sets it to null first.
        /// </summary>
        private HazardListModel selectedHazard;
        public HazardListModel SelectedHazard
        {
            get { return selectedHazard; }
            set
            {
                selectedHazard = value;
                this.RaisePropertyChanged(() => SelectedHazard);
            }
        }
        /// <summary>
        /// Set only by GetLocalSettingData. It is true when the UseActivity setting equals "y" in
        /// any letter case, and false for "n", for blank text or for any other value.
        /// </summary>
        private bool isActivityEnabled;
        public bool IsActivityEnabled
        {
            get { return isActivityEnabled; }
            set
            {
                isActivityEnabled = value;
                this.RaisePropertyChanged(() => IsActivityEnabled);
            }
        }
        private bool isHazardExist;
        public bool IsHazardExist
        {
            get { return isHazardExist; }
            set
            {
                isHazardExist = value;
                this.RaisePropertyChanged(() => IsHazardExist);
            }
        }
        /// <summary>
        /// Height in units for the grouped hazard list, recomputed at the end of each GetLocalData
        /// run; see the worked numbers there.
        /// </summary>
        private int hazardListHeight;
        public int HazardListHeight
        {
            get { return hazardListHeight; }
            set
            {
                hazardListHeight = value;
                this.RaisePropertyChanged(() => HazardListHeight);
            }
        }
        /// <summary>
        /// Name of the activity the hazard form saves into. An empty value sends
        /// SaveHazardCommandEvent down the path that stores the hazard in a record of its own, with
        /// no activity name.
        /// </summary>
        public string ActivityNameToAddHazard { get; set; }

        /// <summary>
        /// The assessment these hazards belong to. Its Id is the ReferenceId that GetLocalData
        /// filters on and that every new record gets, and the whole model is handed on to
        /// AssessmentReviewPage.
        /// </summary>
        private RiskAssessmentModel RiskAssessmentModelData { get; set; }

        /// <summary>
        /// Wizard position shown by the view. The constructor fixes this screen at page 3 of 4, and
        /// nothing else here changes it.
        /// </summary>
        private int currentPage;
        public int CurrentPage
        {
            get { return currentPage; }
            set
            {
                currentPage = value;
                this.RaisePropertyChanged(() => CurrentPage);
            }
        }
        private int totalPages;
        public int TotalPages
        {
            get { return totalPages; }
            set
            {
                totalPages = value;
                this.RaisePropertyChanged(() => TotalPages);
            }
        }

        /// <summary>
        /// One HazardMainModel per stored record: either a named activity or an activity-less
        /// entry, each holding its hazards in HazardList. GetLocalData clears and refills it, and
        /// command handlers also add and remove entries directly before the next reload.
        /// </summary>
        private ObservableCollection<HazardMainModel> hazardListSource;
        public ObservableCollection<HazardMainModel> HazardListSource
        {
            get { return hazardListSource; }
            set
            {
                hazardListSource = value;
                this.RaisePropertyChanged(() => HazardListSource);
            }
        }
        private string activityName;
        public string ActivityName
        {
            get { return activityName; }
            set
            {
                activityName = value;
                this.RaisePropertyChanged(() => ActivityName);
            }
        }
        /// <summary>
        /// Activity chosen in the edit/delete activity popup. DeleteActivityCommandAction matches
        /// it against ActivityId, skips the delete when it is 0, and sets it back to 0 afterwards.
        /// </summary>
        private int selectedActivityId;
        public int SelectedActivityId
        {
            get { return selectedActivityId; }
            set
            {
                selectedActivityId = value;
                this.RaisePropertyChanged(() => SelectedActivityId);
            }
        }

        private string addHazardTitle = "Add Hazard";
        public string AddHazardTitle
        {
            get { return addHazardTitle; }
            set
            {
                addHazardTitle = value;
                this.RaisePropertyChanged(() => AddHazardTitle);
            }
        }
        /// <summary>
        /// Whether the hazard form has any remedial actions to list. It tracks HazardActionSource:
        /// set true on add, recomputed on edit and delete, and cleared by ClearAddHazardPopUpData.
        /// </summary>
        private bool isHazardActionExist;
        public bool IsHazardActionExist
        {
            get { return isHazardActionExist; }
            set
            {
                isHazardActionExist = value;
                this.RaisePropertyChanged(() => IsHazardActionExist);
            }
        }
        /// <summary>
        /// Filled from the stored hazard's title when editing. The save path does not read it: the
        /// title is taken from SelectedHazardType.optionTitle instead.
        /// </summary>
        private string hazardType;
        public string HazardType
        {
            get { return hazardType; }
            set
            {
                hazardType = value;
                this.RaisePropertyChanged(() => HazardType);
            }
        }
        private string hazardDescription;
        public string HazardDescription
        {
            get { return hazardDescription; }
            set
            {
                hazardDescription = value;
                this.RaisePropertyChanged(() => HazardDescription);
            }
        }
        private string controlMeasure;
        public string ControlMeasure
        {
            get { return controlMeasure; }
            set
            {
                controlMeasure = value;
                this.RaisePropertyChanged(() => ControlMeasure);
            }
        }
        /// <summary>
        /// Options for the C-prefixed likelihood picker, the one the validation alerts call
        /// "current". After GetLocalSettingData it is the same collection object as
        /// PLikelyHoodSource.
        /// </summary>
        private ObservableCollection<LikelihoodModel> _CLikelyHoodSource;
        public ObservableCollection<LikelihoodModel> CLikelyHoodSource
        {
            get { return _CLikelyHoodSource; }
            set
            {
                _CLikelyHoodSource = value;
                this.RaisePropertyChanged(() => CLikelyHoodSource);
            }
        }

        /// <summary>
        /// -1 means nothing is chosen. Both AddRemedialActionCommandAction and
        /// SaveHazardCommandEvent refuse to go on while it is -1.
        /// </summary>
        private int _CLikelyHoodIndex;
        public int CLikelyHoodIndex
        {
            get { return _CLikelyHoodIndex; }
            set
            {
                _CLikelyHoodIndex = value;
                this.RaisePropertyChanged(() => CLikelyHoodIndex);
            }
        }

        /// <summary>
        /// Bound selected item of the C likelihood picker. Its optionValue is stored as
        /// CLikelyHoodOptionValue, which, together with the C severity value, is the key used to
        /// look up the matrix rating.
        /// </summary>
        private LikelihoodModel _CSelectedLikelyHood;
        public LikelihoodModel CSelectedLikelyHood
        {
            get { return _CSelectedLikelyHood; }
            set
            {
                _CSelectedLikelyHood = value;
                this.RaisePropertyChanged(() => CSelectedLikelyHood);
            }
        }

        /// <summary>
        /// After GetLocalSettingData this and PSaveritySource refer to one collection object, so a
        /// change made to one list shows in the other.
        /// </summary>
        private ObservableCollection<SeverityModel> _CSaveritySource;
        public ObservableCollection<SeverityModel> CSaveritySource
        {
            get { return _CSaveritySource; }
            set
            {
                _CSaveritySource = value;
                this.RaisePropertyChanged(() => CSaveritySource);
            }
        }

        /// <summary>
        /// -1 means no choice. AddHazardActionToListEventAction copies this index into
        /// PSaverityIndex when an action is added.
        /// </summary>
        private int _CSaverityIndex;
        public int CSaverityIndex
        {
            get { return _CSaverityIndex; }
            set
            {
                _CSaverityIndex = value;
                this.RaisePropertyChanged(() => CSaverityIndex);
            }
        }

        /// <summary>
        /// Its optionValue becomes CSaverityOptionValue, the second half of the matrix lookup key.
        /// </summary>
        private SeverityModel _SelectedCSaverity;
        public SeverityModel SelectedCSaverity
        {
            get { return _SelectedCSaverity; }
            set
            {
                _SelectedCSaverity = value;
                this.RaisePropertyChanged(() => SelectedCSaverity);
            }
        }
        private string action;
        public string Action
        {
            get { return action; }
            set
            {
                action = value;
                this.RaisePropertyChanged(() => Action);
            }
        }
        private string person;
        public string Person
        {
            get { return person; }
            set
            {
                person = value;
                this.RaisePropertyChanged(() => Person);
            }
        }
        private DateTime dueDate;
        public DateTime DueDate
        {
            get { return dueDate; }
            set
            {
                dueDate = value;
                this.RaisePropertyChanged(() => DueDate);
            }
        }

        /// <summary>
        /// Options for the P-prefixed likelihood picker. It shares one collection object with
        /// CLikelyHoodSource.
        /// </summary>
        private ObservableCollection<LikelihoodModel> _PLikelyHoodSource;
        public ObservableCollection<LikelihoodModel> PLikelyHoodSource
        {
            get { return _PLikelyHoodSource; }
            set
            {
                _PLikelyHoodSource = value;
                this.RaisePropertyChanged(() => PLikelyHoodSource);
            }
        }

        private int _PLikelyHoodIndex;
        public int PLikelyHoodIndex
        {
            get { return _PLikelyHoodIndex; }
            set
            {
                _PLikelyHoodIndex = value;
                this.RaisePropertyChanged(() => PLikelyHoodIndex);
            }
        }

        /// <summary>
        /// May stay null. The save then stores 0 as PLikelyHoodOptionValue rather than reading a
        /// value from it.
        /// </summary>
        private LikelihoodModel _SelectedPLikelyHood;
        public LikelihoodModel SelectedPLikelyHood
        {
            get { return _SelectedPLikelyHood; }
            set
            {
                _SelectedPLikelyHood = value;
                this.RaisePropertyChanged(() => SelectedPLikelyHood);
            }
        }

        private ObservableCollection<SeverityModel> _PSaveritySource;
        public ObservableCollection<SeverityModel> PSaveritySource
        {
            get { return _PSaveritySource; }
            set
            {
                _PSaveritySource = value;
                this.RaisePropertyChanged(() => PSaveritySource);
            }
        }

        private int _PSaverityIndex;
        public int PSaverityIndex
        {
            get { return _PSaverityIndex; }
            set
            {
                _PSaverityIndex = value;
                this.RaisePropertyChanged(() => PSaverityIndex);
            }
        }

        /// <summary>
        /// As with SelectedPLikelyHood, a null value here is saved as PSaverityOptionValue 0.
        /// </summary>
        private SeverityModel _SelectedPSaverity;
        public SeverityModel SelectedPSaverity
        {
            get { return _SelectedPSaverity; }
            set
            {
                _SelectedPSaverity = value;
                this.RaisePropertyChanged(() => SelectedPSaverity);
            }
        }

        /// <summary>
        /// Attachments on the hazard form. In edit mode this is the very HazardMediaList object of
        /// the listed hazard, so adding or deleting media changes that hazard in memory before any
        /// save.
        /// </summary>
        private ObservableCollection<HazardMediaModel> uploadedMediaSource;
        public ObservableCollection<HazardMediaModel> UploadedMediaSource
        {
            get { return uploadedMediaSource; }
            set
            {
                uploadedMediaSource = value;
                this.RaisePropertyChanged(() => UploadedMediaSource);
            }
        }

        /// <summary>
        /// Due date for the action being entered. It is kept next to AddedDueDateText because only
        /// the text form is parsed back when records load.
        /// </summary>
        private DateTime addedDueDate;
        public DateTime AddedDueDate
        {
            get { return addedDueDate; }
            set
            {
                addedDueDate = value;
                this.RaisePropertyChanged(() => AddedDueDate);
            }
        }
        /// <summary>
        /// Date-only text in Constants.DateFormat. It is copied into HazardDueDateText when an
        /// action is added or updated.
        /// </summary>
        private string addedDueDateText;
        public string AddedDueDateText
        {
            get { return addedDueDateText; }
            set
            {
                addedDueDateText = value;
                this.RaisePropertyChanged(() => AddedDueDateText);
            }
        }

        private string addedPerson;
        public string AddedPerson
        {
            get { return addedPerson; }
            set
            {
                addedPerson = value;
                this.RaisePropertyChanged(() => AddedPerson);
            }
        }
        private string addedAction;
        public string AddedAction
        {
            get { return addedAction; }
            set
            {
                addedAction = value;
                this.RaisePropertyChanged(() => AddedAction);
            }
        }

        /// <summary>
        /// Remedial actions on the hazard form. In edit mode this is the listed hazard's own
        /// HazardActionList object, which is why GetLocalData runs before ClearAddHazardPopUpData
        /// clears it.
        /// </summary>
        private ObservableCollection<HazardActionModel> hazardActionSource;
        public ObservableCollection<HazardActionModel> HazardActionSource
        {
            get { return hazardActionSource; }
            set
            {
                hazardActionSource = value;
                this.RaisePropertyChanged(() => HazardActionSource);
            }
        }

        /// <summary>
        /// Action currently being edited. The "Update" branch of AddHazardActionToListEventAction
        /// uses its HazardActionId to find the entry to overwrite, and PickerControl_Unfocused
        /// writes the picked date into it.
        /// </summary>
        private HazardActionModel hazardActionModelData;
        public HazardActionModel HazardActionModelData
        {
            get { return hazardActionModelData; }
            set
            {
                hazardActionModelData = value;
                this.RaisePropertyChanged(() => HazardActionModelData);
            }
        }
        /// <summary>
        /// Set only by CalculateActionListHeight (341 per action) and to 0 when the list empties or
        /// the form is cleared.
        /// </summary>
        private int hazardActionListHeight;
        public int HazardActionListHeight
        {
            get { return hazardActionListHeight; }
            set
            {
                hazardActionListHeight = value;
                this.RaisePropertyChanged(() => HazardActionListHeight);
            }
        }
        /// <summary>
        /// Switches AddHazardActionToListEventAction between its two modes: "Save" appends a new
        /// action and "Update" rewrites the one in HazardActionModelData. Any other value makes
        /// that command do nothing.
        /// </summary>
        private string actionSaveButtonText;
        public string ActionSaveButtonText
        {
            get { return actionSaveButtonText; }
            set
            {
                actionSaveButtonText = value;
                this.RaisePropertyChanged(() => ActionSaveButtonText);
            }
        }
        /// <summary>
        /// 65 units per attachment, set by CalculateMediaListHeight.
        /// </summary>
        private int mediaListHeight;
        public int MediaListHeight
        {
            get { return mediaListHeight; }
            set
            {
                mediaListHeight = value;
                this.RaisePropertyChanged(() => MediaListHeight);
            }
        }
        /// <summary>
        /// Set true when the attachment button is tapped and back to false by
        /// ClearAddHazardPopUpData.
        /// </summary>
        private bool isAddAttachmentTapped;
        public bool IsAddAttachmentTapped
        {
            get
            {
                return isAddAttachmentTapped;
            }

            set
            {
                isAddAttachmentTapped = value;
                this.RaisePropertyChanged(() => IsAddAttachmentTapped);
            }
        }

        /// <summary>
        /// Rating table read from settings. A hazard's status text and image come from the first
        /// entry whose likelihoodValue and severityValue equal the hazard's C likelihood and C
        /// severity option values.
        /// </summary>
        private ObservableCollection<MatrixModel> matrixList;
        public ObservableCollection<MatrixModel> MatrixList
        {
            get { return matrixList; }
            set
            {
                matrixList = value;
                this.RaisePropertyChanged(() => MatrixList);
            }
        }

        /// <summary>
        /// Hazard type options. The selected entry supplies the saved hazard's title and
        /// HazardTypeOptionValue.
        /// </summary>
        private ObservableCollection<HazardTypesModel> hazardTypeList;
        public ObservableCollection<HazardTypesModel> HazardTypeList
        {
            get { return hazardTypeList; }
            set
            {
                hazardTypeList = value;
                this.RaisePropertyChanged(() => HazardTypeList);
            }
        }

        /// <summary>
        /// -1 means no type chosen, and both validation chains check this first.
        /// </summary>
        private int selectedHazardTypeIndex;
        public int SelectedHazardTypeIndex
        {
            get { return selectedHazardTypeIndex; }
            set
            {
                selectedHazardTypeIndex = value;
                this.RaisePropertyChanged(() => SelectedHazardTypeIndex);
            }

        }

        private HazardTypesModel selectedHazardType;
        public HazardTypesModel SelectedHazardType
        {
            get { return selectedHazardType; }
            set
            {
                selectedHazardType = value;
                this.RaisePropertyChanged(() => SelectedHazardType);
            }
        }
        #endregion  Properties

        #region Constructor
        /// <summary>
        /// selectedData is the assessment being edited, or null to start a new one. Every list is
        /// created empty before LoadData runs, so bindings never see null collections.
        /// </summary>
        public HazardListViewModel(ContentPage view, RiskAssessmentModel selectedData)
        {
            m_View = view;
            // Fixed wizard position for this screen: page 3 of 4.
            CurrentPage = 3;
            TotalPages = 4;
            // -1 marks the pickers as unselected, the state the validation chains look for.
            CSaverityIndex = -1;
            CLikelyHoodIndex = -1;
            PLikelyHoodIndex = -1;
            PSaverityIndex = -1;
            SelectedHazardTypeIndex = -1;
            HazardActionSource = new ObservableCollection<HazardActionModel>();
            HazardListSource = new ObservableCollection<HazardMainModel>();
            UploadedMediaSource = new ObservableCollection<HazardMediaModel>();
            CLikelyHoodSource = new ObservableCollection<LikelihoodModel>();
            PLikelyHoodSource = new ObservableCollection<LikelihoodModel>();
            CSaveritySource = new ObservableCollection<SeverityModel>();
            PSaveritySource = new ObservableCollection<SeverityModel>();
            MatrixList = new ObservableCollection<MatrixModel>();
            HazardTypeList = new ObservableCollection<HazardTypesModel>();
            AddedDueDate = DateTime.Now.Date;
            DueDate = DateTime.Now.Date;
            // AddedDueDateText is always written with Constants.DateFormat and the invariant
            // culture, the format GetLocalData parses back.
            AddedDueDateText = DateTime.Now.Date.ToString(Constants.DateFormat, CultureInfo.InvariantCulture);
            RiskAssessmentModelData = new RiskAssessmentModel();
            // A passed-in assessment is reused and marked as being edited, so its existing Id
            // selects its stored hazards. A new assessment gets a fresh Guid, which matches no
            // stored records yet.
            if (selectedData != null)
            {
                RiskAssessmentModelData = selectedData;
                RiskAssessmentModelData.IsEditMode = true;
            }
            else
            {
                RiskAssessmentModelData.Id = Guid.NewGuid();
                RiskAssessmentModelData.IsEditMode = false;
            }
            // Started without await, so the constructor returns before settings and hazards are
            // loaded and the lists fill in once the database calls finish.
            LoadData();
        }
        #endregion Constructor
        #region Methods
        /// <summary>
        /// Handler for the form's due-date picker. It stores the picked day with the current time
        /// of day in AddedDueDate and writes only the date part, formatted, into AddedDueDateText.
        /// </summary>
        public void DatePicker_Unfocused(object sender, FocusEventArgs e)
        {
            // Year, month and day come from the picker and the hour, minute and second from now. A
            // pick of 5 March at 14:20:09 gives 5 March 14:20:09, while the stored text keeps only
            // 5 March.
            DateTime selectedDate = new DateTime(datePicker.Date.Year, datePicker.Date.Month, datePicker.Date.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            AddedDueDateText = selectedDate.Date.ToString(Constants.DateFormat, CultureInfo.InvariantCulture);
            AddedDueDate = selectedDate;
        }

        /// <summary>
        /// Works like DatePicker_Unfocused but writes into HazardActionModelData, the action being
        /// edited, using the DatePicker that raised the event. It is attached in
        /// OpenActionDatePickerCommand.
        /// </summary>
        private void PickerControl_Unfocused(object sender, FocusEventArgs e)
        {
            DatePicker picker = sender as DatePicker;
            DateTime selectedDate = new DateTime(picker.Date.Year, picker.Date.Month, picker.Date.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            HazardActionModelData.HazardDueDateText = selectedDate.Date.ToString(Constants.DateFormat, CultureInfo.InvariantCulture);
            HazardActionModelData.HazardDueDate = selectedDate;
        }

        /// <summary>
        /// Settings must load before local data. Hazard ratings and status images are looked up in
        /// MatrixList, which GetLocalSettingData fills.
        /// </summary>
        private async Task LoadData()
        {
            await GetLocalSettingData();
            await GetLocalData();
        }
        /// <summary>
        /// Reads the single settings object and fills IsActivityEnabled, MatrixList, the severity
        /// and likelihood sources and HazardTypeList. When no settings exist, the lists stay as the
        /// constructor left them, empty. A JSON error is passed to HandleException, and any lists
        /// not yet reached keep their earlier contents.
        /// </summary>
        async Task GetLocalSettingData()
        {
            try
            {
                var data = await App.Database.GetAppSettingsAsync();
                if (data != null)
                {
                    // Only "y" in either case enables activities. Null, blank, "n" and any other
                    // text all leave them off.
                    if (string.IsNullOrWhiteSpace(data.UseActivity))
                    {
                        IsActivityEnabled = false;
                    }
                    else if (data.UseActivity.ToLower() == "n")
                    {
                        IsActivityEnabled = false;
                    }
                    else if (data.UseActivity.ToLower() == "y")
                    {
                        IsActivityEnabled = true;
                    }
                    else
                    {
                        IsActivityEnabled = false;
                    }
                    // Each JSON setting follows the same rule: blank text gives an empty list,
                    // otherwise the deserialized list is copied into a new ObservableCollection,
                    // so the view always receives a non-null collection.
                    ObservableCollection<MatrixModel> Matrixdata = !string.IsNullOrWhiteSpace(data.Matrix) ? JsonConvert.DeserializeObject<ObservableCollection<MatrixModel>>(data.Matrix) : null;
                    if (Matrixdata != null)
                    {
                        MatrixList = new ObservableCollection<MatrixModel>(Matrixdata);
                    }
                    else
                    {
                        MatrixList = new ObservableCollection<MatrixModel>();
                    }
                    ObservableCollection<SeverityModel> Severitydata = !string.IsNullOrWhiteSpace(data.Severity) ? JsonConvert.DeserializeObject<ObservableCollection<SeverityModel>>(data.Severity) : null;
                    if (Severitydata != null)
                    {
                        // The chained assignment gives PSaveritySource and CSaveritySource the
                        // same collection object.
                        PSaveritySource = CSaveritySource = new ObservableCollection<SeverityModel>(Severitydata);
                    }
                    else
                    {
                        PSaveritySource = CSaveritySource = new ObservableCollection<SeverityModel>();
                    }
                    ObservableCollection<LikelihoodModel> Likelihooddata = !string.IsNullOrWhiteSpace(data.Likelihood) ? JsonConvert.DeserializeObject<ObservableCollection<LikelihoodModel>>(data.Likelihood) : null;
                    if (Likelihooddata != null)
                    {
                        PLikelyHoodSource = CLikelyHoodSource = new ObservableCollection<LikelihoodModel>(Likelihooddata);
                    }
                    else
                    {
                        PLikelyHoodSource = CLikelyHoodSource = new ObservableCollection<LikelihoodModel>();
                    }
                    ObservableCollection<HazardTypesModel> HazardTypesData = !string.IsNullOrWhiteSpace(data.HazardTypes) ? JsonConvert.DeserializeObject<ObservableCollection<HazardTypesModel>>(data.HazardTypes) : null;
                    if (HazardTypesData != null)
                    {
                        HazardTypeList = new ObservableCollection<HazardTypesModel>(HazardTypesData);
                    }
                    else
                    {
                        HazardTypeList = new ObservableCollection<HazardTypesModel>();
                    }
                }

            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
        /// <summary>
        /// Rebuilds HazardListSource from the database for the current assessment, then recomputes
        /// HazardListHeight, each hazard's IsMediaAvailable and IsHazardExist. Nearly every save
        /// and delete calls it afterwards, so the screen shows stored state rather than edits held
        /// in memory. It relies on MatrixList already being filled, which LoadData's order ensures
        /// on first load.
        /// </summary>
        async Task GetLocalData()
        {
            try
            {
                // A non-empty collection is cleared in place so the bound list keeps the same
                // object. Otherwise a new one is assigned, which raises the property change.
                if (HazardListSource != null && HazardListSource.Count > 0)
                {
                    HazardListSource.Clear();
                }
                else
                {
                    HazardListSource = new ObservableCollection<HazardMainModel>();
                }



                var data = await App.Database.GetHazardListing();
                int totalHazardActionListCount = 0;
                if (data != null)
                {
                    // Only records whose ReferenceId equals this assessment's Id are shown;
                    // records of other assessments are ignored.
                    var assessmentRecords = data.Where(x => x.ReferenceId == RiskAssessmentModelData.Id).ToList();
                    if (assessmentRecords != null && assessmentRecords.Count > 0)
                    {
                        foreach (var item in assessmentRecords)
                        {
                            var record = new HazardMainModel();
                            record.MainId = item.MainId;
                            record.ActivityId = item.ActivityId;
                            record.TemplateActivityId = item.TemplateActivityId;
                            record.ReferenceId = item.ReferenceId;
                            record.ActivityName = item.ActivityName;
                            // An empty HazardJsonList, which new activities are saved with, gives
                            // no hazards, and the record gets an empty HazardList.
                            var storedHazards = string.IsNullOrEmpty(item.HazardJsonList) ? null : JsonConvert.DeserializeObject<List<HazardListModel>>(item.HazardJsonList);
                            if (storedHazards != null && storedHazards.Count > 0)
                            {
                                var hazardList = record.HazardList = new ObservableCollection<HazardListModel>();
                                foreach (var subitem in storedHazards)
                                {
                                    // Status image: look up the matrix entry keyed by the C option
                                    // values and, if one matches, store what HazardStatusImage
                                    // returns for its scoreValue in both StatusImage and
                                    // StatusImageName. With no match, the values read from JSON
                                    // remain.
                                    if (MatrixList != null && MatrixList.Count > 0)
                                    {
                                        var CalculatedRating = MatrixList.Where(a => a.likelihoodValue == subitem.CLikelyHoodOptionValue && a.severityValue == subitem.CSaverityOptionValue).FirstOrDefault();
                                        if (CalculatedRating != null)
                                        {
                                            subitem.StatusImage = subitem.StatusImageName = await HazardStatusImage(CalculatedRating.scoreValue);
                                        }
                                    }
                                    // Status text is recomputed from the current matrix on every
                                    // load rather than trusted from storage.
                                    subitem.Status = await GetStatusOfHazard(subitem);
                                    foreach (var hazardAction in subitem.HazardActionList ?? new ObservableCollection<HazardActionModel>())
                                    {
                                        // Due dates are persisted only as text and rebuilt here
                                        // with the same Constants.DateFormat and invariant culture
                                        // used when they are written. A change to either side must
                                        // be made on both. An empty text becomes today's date.
                                        hazardAction.HazardDueDate = string.IsNullOrEmpty(hazardAction.HazardDueDateText) ? DateTime.Now.Date : DateTime.ParseExact(hazardAction.HazardDueDateText, Constants.DateFormat, CultureInfo.InvariantCulture);
                                    }
                                    // Each hazard is copied into a fresh HazardListModel with null
                                    // action and media lists replaced by empty ones. StatusImage
                                    // is taken from StatusImageName, so the image is driven by the
                                    // stored or recomputed name.
                                    hazardList.Add(new HazardListModel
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
                                record.HazardList = hazardList;
                            }
                            else
                            {
                                record.HazardList = new ObservableCollection<HazardListModel>();
                            }
                            HazardListSource.Add(record);
                        }
                    }
                }
                // Height rule: a hazard with actions sets the height to 180 times the running
                // count of actions seen so far, replacing any earlier total, and a hazard without
                // actions adds 75. Hazards with 2, 0 and 1 actions, in that order, give 360, then
                // 435, then 540.
                totalHazardActionListCount = 0;
                HazardListHeight = 0;
                if (HazardListSource != null && HazardListSource.Count > 0)
                {
                    foreach (var item in HazardListSource.ToList())
                    {
                        if (item.HazardList.ToList() != null)
                        {
                            foreach (var subitem in item.HazardList)
                            {
                                if (subitem.HazardActionList != null && subitem.HazardActionList.ToList().Count > 0)
                                {
                                    totalHazardActionListCount += subitem.HazardActionList.ToList().Count;
                                    HazardListHeight = totalHazardActionListCount * 180;
                                }
                                else
                                {
                                    HazardListHeight = HazardListHeight + 75;
                                }
                                // Drives whether the view shows the hazard's attachment indicator:
                                // true only when HazardMediaList has at least one entry.
                                if (subitem.HazardMediaList != null && subitem.HazardMediaList.Count > 0)
                                {
                                    subitem.IsMediaAvailable = true;
                                }
                                else
                                {
                                    subitem.IsMediaAvailable = false;
                                }
                            }
                        }
                        else
                        {
                            HazardListHeight = HazardListHeight + 75;
                        }
                    }
                    // True when the assessment has at least one record, including an activity with
                    // no hazards yet.
                    IsHazardExist = true;
                }
                else
                {
                    IsHazardExist = false;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Returns the hazard form to its empty "Add Hazard" state: no type, empty texts, -1
        /// indices, no actions or media and no selected hazard. It also empties
        /// ActivityNameToAddHazard, so the next save without a chosen activity goes to the
        /// activity-less path.
        /// </summary>
        async Task ClearAddHazardPopUpData()
        {
            SelectedHazardType = null;
            HazardActionModelData = null;
            SelectedHazardTypeIndex = -1;
            HazardDescription = string.Empty;
            ControlMeasure = string.Empty;
            CLikelyHoodIndex = -1;
            CSaverityIndex = -1;
            AddedAction = string.Empty;
            AddedDueDate = DateTime.Now.Date;
            AddedPerson = string.Empty;
            PLikelyHoodIndex = -1;
            PSaverityIndex = -1;
            HazardActionListHeight = 0;
            ActivityNameToAddHazard = string.Empty;
            // Clear empties the collection object in place. In edit mode that object belongs to a
            // hazard, so callers run GetLocalData first, which replaces HazardListSource with
            // newly deserialized hazards and leaves only the detached old list to be cleared.
            if (HazardActionSource != null && HazardActionSource.Count > 0)
            {
                HazardActionSource.Clear();
            }
            else
            {
                HazardActionSource = new ObservableCollection<HazardActionModel>();
            }
            if (UploadedMediaSource != null && UploadedMediaSource.Count > 0)
            {
                UploadedMediaSource.Clear();
            }
            else
            {
                UploadedMediaSource = new ObservableCollection<HazardMediaModel>();
            }
            IsHazardActionExist = false;
            IsAddAttachmentTapped = false;
            SaveBtnAddingHazardText = "SAVE";
            AddHazardTitle = "Add Hazard";
            SelectedHazard = null;
            CSelectedLikelyHood = null;
            SelectedCSaverity = null;
            SelectedPLikelyHood = null;
            SelectedPSaverity = null;

        }

        /// <summary>
        /// Empties the name typed in the add-activity popup.
        /// </summary>
        async Task ClearAddActivityPopUpData()
        {
            ActivityName = string.Empty;
        }


        /// <summary>
        /// Resets the action fields after an action is saved or updated: empty action and person,
        /// and today's date in both the date and its formatted text.
        /// </summary>
        async Task ClearAddHazardActionData()
        {
            AddedAction = string.Empty;
            AddedPerson = string.Empty;
            AddedDueDate = DateTime.Now.Date;
            AddedDueDateText = DateTime.Now.Date.ToString(Constants.DateFormat, CultureInfo.InvariantCulture);
        }

        #endregion Methods

        #region ICommand Events

        /// <summary>
        /// This command show hazard edit / del option popup
        /// </summary>
        public ICommand OpenEditDelHazardOptionCommand => new Command(OpenEditDelHazardOptionAction);

        /// <summary>
        /// Handles a tap on a hazard row. It looks up the listed hazard with the same SubId in
        /// every activity, keeps that listed object (not the tapped one) as SelectedHazard, and
        /// opens the edit/delete popup. If no hazard matches, SelectedHazard is set to null and no
        /// popup opens.
        /// </summary>
        async void OpenEditDelHazardOptionAction(object sender)
        {
            try
            {
                var hazardItem = sender as HazardListModel;
                foreach (var item in HazardListSource.ToList())
                {
                    foreach (var subitem in item.HazardList.ToList())
                    {
                        if (subitem.SubId == hazardItem.SubId)
                        {
                            SelectedHazard = subitem;
                            await SingleRun(async () =>
                            {
                                await PopupNavigation.Instance.PushAsync(new OpenEditDelHazardPopup(this));
                            });
                            // Returning here stops the search after the first match; the null
                            // assignment below runs only when nothing matched.
                            return;
                        }
                    }
                }
                SelectedHazard = null;

            }
            catch (System.Exception ex)
            {
                WriteExceptionToConsole(ex);
            }
        }


        /// <summary>
        /// This command is associated with back tap
        /// </summary>
        public ICommand BackClicked => new Command(async () => await BackClickedAction());
        /// <summary>
        /// This command is associated with back tap
        /// </summary>
        public async Task BackClickedAction()
        {
            // Leaves the whole wizard by popping back to the root page with animation.
            await SingleRun(async () => await m_View.Navigation.PopToRootAsync(true));
        }
        /// <summary>
        /// This command is associated with back tap
        /// </summary>
        public ICommand BackButtonCommand => new Command(async () => await BackButtonCommandAction());
        /// <summary>
        /// This command is associated with back tap
        /// </summary>
        public async Task BackButtonCommandAction()
        {
            // Goes back one page without animation.
            await SingleRun(async () => await m_View.Navigation.PopAsync(false));
        }
        /// <summary>
        /// This command is associated with next tap
        /// </summary>
        public ICommand NextPageCommand => new Command(async () => await NextPageCommandAction());
        /// <summary>
        /// This function is navigate to next page
        /// </summary>
        public async Task NextPageCommandAction()
        {
            // Moves to the review page, passing the assessment model on. It is blocked with an
            // alert while HazardListSource is empty.
            try
            {
                await SingleRun(async () =>
                {
                    // The check counts records, not hazards, so one activity with an empty
                    // HazardList is enough to continue.
                    if (HazardListSource != null && HazardListSource.Count > 0)
                    {
                        await m_View.Navigation.PushAsync(new AssessmentReviewPage(RiskAssessmentModelData));
                    }
                    else
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Alert("Please provide at least one Hazard in order to complete this risk assessment", "Required", "Ok");
                    }


                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
        public ICommand EditDeleteActivityCommand
        {
            get
            {
                return new Command<object>(async (object sender) => await EditDeleteActivityCommandAction(sender));
            }
        }

        /// <summary>
        /// Closes any open popups, opens the edit/delete activity popup, then records which
        /// activity was tapped. SelectedActivityId is set after the push, so the popup's commands
        /// read it only once the user acts.
        /// </summary>
        private async Task EditDeleteActivityCommandAction(object parameter)
        {
            try
            {
                await SingleRun(async () =>
                {
                    var hazardModel = parameter as HazardMainModel;
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                    {
                        await PopupNavigation.Instance.PopAllAsync();
                    }
                    await PopupNavigation.Instance.PushAsync(new OpenEditDeleteActivityPopup(this));
                    SelectedActivityId = hazardModel.ActivityId;
                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        public ICommand DeleteActivityCommand
        {
            get
            {
                return new Command(DeleteActivityCommandAction);
            }
        }

        /// <summary>
        /// Deletes the chosen activity record: it removes it from the list, deletes it from the
        /// database, reloads, resets SelectedActivityId to 0 and closes the top popup. Nothing
        /// happens while the list is empty or no activity is selected.
        /// </summary>
        async void DeleteActivityCommandAction(object parameter)
        {
            if (HazardListSource != null && HazardListSource.Count > 0 && SelectedActivityId != 0)
            {
                var activityRecord = HazardListSource.Where(x => x.ActivityId == SelectedActivityId).FirstOrDefault();
                if (activityRecord != null)
                {
                    HazardListSource.Remove(activityRecord);
                }
                await App.Database.DeleteHazardListing(activityRecord);
                await GetLocalData();
                SelectedActivityId = 0;
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await PopupNavigation.Instance.PopAsync();
                }
            }
        }
        /// <summary>
        /// This command is to add new hazard in already existing activity
        /// </summary>
        public ICommand AddHazardCommand => new Command(AddHazardCommandEvent);
        /// <summary>
        /// This command is to add new hazard in already existing activity
        /// </summary>
        async void AddHazardCommandEvent(object sender)
        {
            // The parameter is the name of an activity that already exists. Any popups are closed
            // and the hazard form opens with SelectedHazard null, so the form saves a new hazard
            // into that activity.
            try
            {
                await SingleRun(async () =>
                {
                    var activity = sender as string;
                    SelectedHazard = null;
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                    {
                        await PopupNavigation.Instance.PopAllAsync();
                    }
                    await m_View.Navigation.PushAsync(new AddHazardPopup(this));
                    // Set after the page push; SaveHazardCommandEvent reads it only when the user
                    // saves, by which time it holds the name.
                    ActivityNameToAddHazard = activity;
                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// This command is to Edit Hazard Detail
        /// </summary>
        public ICommand EditHazardCommand => new Command(EditHazardCommandAction);
        /// <summary>
        /// This command is to edit hazard detail
        /// </summary>
        async void EditHazardCommandAction(object sender)
        {
            // Opens the hazard form for SelectedHazard, then copies the stored hazard's values
            // into the form fields. Actions and media are bound to the hazard's own collections
            // rather than copies. Nothing happens when SelectedHazard is null or its SubId is no
            // longer listed.
            try
            {
                await SingleRun(async () =>
                {
                    if (SelectedHazard != null)
                    {
                        SaveBtnAddingHazardText = "UPDATE";
                        foreach (var item in HazardListSource.ToList())
                        {
                            foreach (var subitem in item.HazardList)
                            {
                                if (subitem.SubId == SelectedHazard.SubId)
                                {
                                    // The form page is pushed first and the edit/delete popup is
                                    // dismissed after; the fields are filled last, and the open
                                    // form picks them up through property change notifications.
                                    await m_View.Navigation.PushAsync(new AddHazardPopup(this));
                                    await PopupNavigation.Instance.PopAllAsync();
                                    AddHazardTitle = "Edit Hazard";
                                    HazardType = subitem.title;
                                    HazardDescription = subitem.subtitle;
                                    ControlMeasure = subitem.ControlMeasure;
                                    CLikelyHoodIndex = subitem.CLikelyHoodIndex;
                                    CSaverityIndex = subitem.CSaverityIndex;
                                    // Shared collection objects: edits to actions in the form
                                    // change this hazard's list directly. ActivityNameToAddHazard
                                    // below is set from the owning record, so saving goes back to
                                    // the same activity, or to the activity-less path when the
                                    // name is empty.
                                    HazardActionSource = subitem.HazardActionList;
                                    if (HazardActionSource != null && HazardActionSource.Count > 0)
                                    {
                                        IsHazardActionExist = true;
                                    }
                                    else
                                    {
                                        IsHazardActionExist = false;
                                    }
                                    PLikelyHoodIndex = subitem.PLikelyHoodIndex;
                                    PSaverityIndex = subitem.PSaverityIndex;
                                    SelectedHazardTypeIndex = subitem.SelectedHazardTypeIndex;
                                    UploadedMediaSource = subitem.HazardMediaList;
                                    ActivityNameToAddHazard = item.ActivityName;
                                    await CalculateActionListHeight(HazardActionSource, false);
                                    await CalculateMediaListHeight(UploadedMediaSource);
                                    return;
                                }
                            }
                        }
                    }

                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
        /// <summary>
        /// This command is to Delete Hazard Detail
        /// </summary>
        public ICommand DeleteHazardCommand => new Command(DeleteHazardCommandAction);
        /// <summary>
        /// This command is to delete hazard detail
        /// </summary>
        async void DeleteHazardCommandAction(object sender)
        {
            // Removes SelectedHazard from its record, writes the remaining hazards back as
            // indented JSON, and then either updates or deletes the record. Afterwards it reloads,
            // clears the selection and closes all popups.
            try
            {
                await SingleRun(async () =>
                {
                    if (SelectedHazard != null)
                    {
                        foreach (var item in HazardListSource.ToList())
                        {
                            foreach (var subitem in item.HazardList)
                            {
                                if (subitem.SubId == SelectedHazard.SubId)
                                {
                                    // The inner loop enumerates HazardList itself, so the return
                                    // after this removal is needed: going on with the loop after
                                    // changing the collection would throw.
                                    item.HazardList.Remove(subitem);
                                    item.HazardJsonList = JsonConvert.SerializeObject(item.HazardList, Formatting.Indented);
                                    // A named activity is kept while it still has hazards and
                                    // deleted once its last hazard goes. A record without an
                                    // activity name is always deleted, since the save path creates
                                    // such records with one hazard each.
                                    if (!string.IsNullOrEmpty(item.ActivityName))
                                    {
                                        if (item.HazardList.Count > 0)
                                        {
                                            await App.Database.UpdateHazardListing(item);
                                        }
                                        else
                                        {
                                            await App.Database.DeleteHazardListing(item);
                                        }
                                    }
                                    else
                                    {
                                        await App.Database.DeleteHazardListing(item);
                                    }
                                    await GetLocalData();
                                    SelectedHazard = null;
                                    await PopupNavigation.Instance.PopAllAsync();
                                    return;
                                }
                            }
                        }
                    }

                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
        /// <summary>
        /// This command is to add new hazard
        /// </summary>
        public ICommand OpenAddHazardCommand => new Command(async () => await OpenAddHazardCommandAction());
        /// <summary>
        /// This command is to add new hazard
        /// </summary>
        async Task OpenAddHazardCommandAction()
        {
            // Opens an empty hazard form in add mode and then dismisses any popups.
            // ActivityNameToAddHazard is left as it is, so it decides which activity the save goes
            // to.
            try
            {
                await SingleRun(async () =>
                {
                    SelectedHazard = null;
                    AddHazardTitle = "Add Hazard";
                    await m_View.Navigation.PushAsync(new AddHazardPopup(this));
                    await PopupNavigation.Instance.PopAllAsync();
                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
        /// <summary>
        /// This command is to add new activity where we add hazard list
        /// </summary>
        public ICommand OpenActivityCommand => new Command(async () => await OpenActivityAction());
        /// <summary>
        /// This command is to open add activity popup
        /// </summary>
        async Task OpenActivityAction()
        {
            // Opens the add-activity popup with no hazard selected.
            try
            {
                await SingleRun(async () =>
                {
                    SelectedHazard = null;
                    await PopupNavigation.Instance.PushAsync(new AddActivityPopup(this));
                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
        /// <summary>
        /// This command is to close all open popups
        /// </summary>
        public ICommand CloseButtonClicked => new Command(CloseButtonClickedAction);
        /// <summary>
        /// This command is to close all open popups
        /// </summary>
        async void CloseButtonClickedAction()
        {
            // Closes every open popup at once.
            await SingleRun(async () =>
            {
                await PopupNavigation.Instance.PopAllAsync();
            });
        }


        /// <summary>
        /// This command is associated with due date tap
        /// </summary>
        public ICommand OpenDatePickerCommand => new Command(async () => await OpenDatePickerCommandAction());
        /// <summary>
        /// This command is associated with due date tap
        /// </summary>
        private async Task OpenDatePickerCommandAction()
        {
            // Focusing the DatePicker set by the view opens its dialog; DatePicker_Unfocused then
            // stores the result.
            await SingleRun(async () =>
            {
                datePicker.Focus();
            });

        }

        /// <summary>
        /// This command is to add new Activity
        /// </summary>
        public ICommand AddActivityCommand => new Command(async () => await AddActivityCommandEvent());
        /// <summary>
        /// This command is to add new Activity
        /// </summary>
        async Task AddActivityCommandEvent()
        {
            // Entry point for adding: it rereads UseActivity from the database rather than using
            // IsActivityEnabled. "y" opens the activity popup and "n" goes straight to the hazard
            // form. Any other value does nothing, and a null value throws, which ends in
            // HandleException.
            try
            {
                await SingleRun(async () =>
                {
                    SelectedHazard = null;
                    var appSettings = await App.Database.GetAppSettingsAsync();
                    if (appSettings != null)
                    {
                        if (appSettings.UseActivity.ToLower() == "y")
                        {
                            await PopupNavigation.Instance.PushAsync(new AddActivityPopup(this));
                        }
                        else if (appSettings.UseActivity.ToLower() == "n")
                        {
                            await m_View.Navigation.PushAsync(new AddHazardPopup(this));
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// This command is to Save New Activity
        /// </summary>
        public ICommand SaveActivityCommand => new Command(SaveActivityCommandEvent);
        /// <summary>
        /// This command is to Save New Activity
        /// </summary>
        async void SaveActivityCommandEvent(object sender)
        {
            // The parameter is the typed activity name. A non-empty, unused name is saved as a new
            // record with an empty hazard list, the list is reloaded, the popups are closed, and
            // the hazard form opens already targeting the new activity.
            try
            {
                await SingleRun(async () =>
                {
                    var newActivity = sender as string;
                    if (!string.IsNullOrEmpty(newActivity))
                    {
                        // Duplicate check compares names ignoring case against records that have a
                        // name. With "Welding" already present, "welding" is refused.
                        if (HazardListSource.Where(x => !string.IsNullOrEmpty(x.ActivityName)).ToList().Where(x => x.ActivityName.ToLower() == newActivity.ToLower()).FirstOrDefault() != null)
                        {
                            Acr.UserDialogs.UserDialogs.Instance.Alert("Activity already exist with same name, please provide new activity name", "Already exist", "Ok");
                            return;
                        }
                        // New activity record: a new MainId, the assessment's Id as ReferenceId,
                        // and empty hazard JSON, which GetLocalData reads back as no hazards.
                        var record = new HazardMainModel();
                        record.ActivityName = newActivity;
                        record.MainId = Guid.NewGuid();
                        record.ReferenceId = RiskAssessmentModelData.Id;
                        record.HazardJsonList = string.Empty;
                        record.HazardList = new ObservableCollection<HazardListModel>();
                        HazardListSource.Add(record);
                        await App.Database.SaveHazardListing(record);
                        await GetLocalData();
                        // Popups are closed without animation before the form page is pushed. The
                        // second check only acts if a popup is still open at that point.
                        if (PopupNavigation.Instance.PopupStack.Count > 0)
                        {
                            await PopupNavigation.Instance.PopAllAsync(false);
                        }
                        await ClearAddActivityPopUpData();
                        // Set after ClearAddActivityPopUpData so the hazard form saves into the
                        // activity just created.
                        ActivityNameToAddHazard = newActivity;
                        if (PopupNavigation.Instance.PopupStack.Count > 0)
                        {
                            await PopupNavigation.Instance.PopAllAsync();
                        }
                        await m_View.Navigation.PushAsync(new AddHazardPopup(this));

                    }
                    else
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Alert("Please add activity name", "Required field", "Ok");
                    }
                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// This command is to close popup of add activity popup
        /// </summary>
        public ICommand CloseActivityPopupCommand => new Command(async () => await CloseActivityPopupCommandEvent());
        /// <summary>
        /// This command is to close popup add activity popup
        /// </summary>
        async Task CloseActivityPopupCommandEvent()
        {
            // Discards the typed name and closes all popups.
            try
            {
                await SingleRun(async () =>
                {
                    await ClearAddActivityPopUpData();
                    await PopupNavigation.Instance.PopAllAsync();
                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
        /// <summary>
        /// This command is to close add hazard page
        /// </summary>
        public ICommand CloseAddHazardCommand => new Command(async () => await CloseAddHazardCommandEvent());
        /// <summary>
        /// This command is to close add hazard page
        /// </summary>
        async Task CloseAddHazardCommandEvent()
        {
            // Cancels the hazard form. The reload runs before the clear: in edit mode the form's
            // action and media lists are the listed hazard's own collections, and reloading first
            // swaps in hazards from storage, so the clear discards only the unsaved edits.
            try
            {
                await SingleRun(async () =>
                {
                    await GetLocalData();
                    await ClearAddHazardPopUpData();
                    await m_View.Navigation.PopAsync();
                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
        /// <summary>
        /// This command is to show attachment options
        /// </summary>
        public ICommand AddAttachmentCommand => new Command(async () => await AddAttachmentCommandEvent());
        /// <summary>
        /// This command is to show attachment options
        /// </summary>
        async Task AddAttachmentCommandEvent()
        {
            // Sets the attachment flag and initialises the media plugin ahead of a capture or
            // pick.
            try
            {
                IsAddAttachmentTapped = true;
                await CrossMedia.Current.Initialize();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// This command is to close popup of hazard media option
        /// </summary>
        public ICommand ClosePopupCommand => new Command(async () => await ClosePopupCommandAction());
        /// <summary>
        /// This command is to close popup of set hazard media option
        /// </summary>
        async Task ClosePopupCommandAction()
        {
            // Closes only the top popup, unlike the close commands that pop all.
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// This command is to open popup of set hazard media option
        /// </summary>
        public ICommand OpenMediaPopupCommand => new Command(async () => await OpenMediaPopupCommandAction());
        /// <summary>
        /// This command is to open popup of hazard media option
        /// </summary>
        async Task OpenMediaPopupCommandAction()
        {
            // Opens the popup offering the media sources; its choice comes back through
            // AddPhotoCommand or AddVideoCommand.
            await PopupNavigation.Instance.PushAsync(new MediaOptionPopup(this));
        }

        /// <summary>
        /// This command is to add photo
        /// </summary>
        public ICommand AddPhotoCommand => new Command<string>(async (param) => await AddPhotoCommandEvent(param));

        /// <summary>
        /// This command is to add photo
        /// </summary>
        async Task AddPhotoCommandEvent(string param)
        {
            // The parameter comes from the media popup: "Capture" uses the camera and "Select"
            // uses the gallery. Any other value only closes the popups.
            await SingleRun(async () =>
            {
                await PopupNavigation.Instance.PopAllAsync();
                await CrossMedia.Current.Initialize();
                if (param == "Capture")
                {
                    await TakePhoto();
                }
                else if (param == "Select")
                {
                    await PickPhoto();
                }

            });
        }


        /// <summary>
        /// Method to Pick photo from gallery
        /// </summary>
        /// <returns></returns>
        async Task PickPhoto()
        {
            // Lets the user pick a gallery photo at compression quality 25 and stores it in full
            // as a base64 string in a new HazardMediaModel, under the file name taken from the
            // path. Cancelling the picker returns without change.
            try
            {
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await m_View.DisplayAlert("Unable to pick photo", "Permission denied", "OK");
                    return;
                }
                // App.IsMedia is true only while the picker is open. An exception from the plugin
                // skips the reset to false and goes to HandleException.
                App.IsMedia = true;
                using var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    CompressionQuality = 25
                });
                App.IsMedia = false;
                if (file == null)
                    return;
                // The picked file's stream is copied into memory and base64-encoded, so the image
                // itself travels with the hazard's JSON.
                using var streamImage = file.GetStream();
                var fileName = Path.GetFileName(file.Path);
                string base64StringImage = string.Empty;

                using (MemoryStream memory = new MemoryStream())
                {
                    streamImage.CopyTo(memory);
                    var bytes = memory.ToArray();

                    base64StringImage = Convert.ToBase64String(bytes);
                }
                // A non-empty list is appended to in place, which keeps a shared hazard collection
                // in edit mode. A null or empty list is replaced with a new collection, and either
                // way the media height is recalculated.
                if (UploadedMediaSource != null && UploadedMediaSource.Count > 0)
                {
                    UploadedMediaSource.Add(new HazardMediaModel
                    {
                        MediaId = Guid.NewGuid(),
                        MediaTypeImage = ImageSource.FromFile("mediaPhoto.png"),
                        UploadedFileName = fileName,
                        UploadedFileData = base64StringImage,
                        UploadedFileType = MediaType.photo.ToString()
                    });
                    await CalculateMediaListHeight(UploadedMediaSource);
                }
                else
                {
                    UploadedMediaSource = new ObservableCollection<HazardMediaModel>();
                    UploadedMediaSource.Add(new HazardMediaModel
                    {
                        MediaId = Guid.NewGuid(),
                        MediaTypeImage = ImageSource.FromFile("mediaPhoto.png"),
                        UploadedFileName = fileName,
                        UploadedFileData = base64StringImage,
                        UploadedFileType = MediaType.photo.ToString()
                    });
                    await CalculateMediaListHeight(UploadedMediaSource);
                }

            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
        /// <summary>
        /// Method to take photo from camera
        /// </summary>
        /// <returns></returns>
        async Task TakePhoto()
        {
            // Same flow as PickPhoto but using the camera. The new entry is likewise typed as a
            // photo with the photo icon.
            try
            {
                if (!CrossMedia.Current.IsTakePhotoSupported)
                {
                    await m_View.DisplayAlert("Unable to pick photo", "Permission denied", "OK");
                    return;
                }
                App.IsMedia = true;
                using var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    CompressionQuality = 25
                });
                App.IsMedia = false;
                if (file == null)
                    return;

                using var streamImage = file.GetStream();
                var fileName = Path.GetFileName(file.Path);
                string base64StringImage = string.Empty;

                using (MemoryStream memory = new MemoryStream())
                {
                    streamImage.CopyTo(memory);
                    var bytes = memory.ToArray();

                    base64StringImage = Convert.ToBase64String(bytes);
                }

                if (UploadedMediaSource != null && UploadedMediaSource.Count > 0)
                {
                    UploadedMediaSource.Add(new HazardMediaModel
                    {
                        MediaId = Guid.NewGuid(),
                        MediaTypeImage = ImageSource.FromFile("mediaPhoto.png"),
                        UploadedFileName = fileName,
                        UploadedFileData = base64StringImage,
                        UploadedFileType = MediaType.photo.ToString()
                    });
                    await CalculateMediaListHeight(UploadedMediaSource);
                }
                else
                {
                    UploadedMediaSource = new ObservableCollection<HazardMediaModel>();
                    UploadedMediaSource.Add(new HazardMediaModel
                    {
                        MediaId = Guid.NewGuid(),
                        MediaTypeImage = ImageSource.FromFile("mediaPhoto.png"),
                        UploadedFileName = fileName,
                        UploadedFileData = base64StringImage,
                        UploadedFileType = MediaType.photo.ToString()
                    });
                    await CalculateMediaListHeight(UploadedMediaSource);
                }


            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// This command is to add video
        /// </summary>
        public ICommand AddVideoCommand => new Command(async () => await AddVideoCommandEvent());

        /// <summary>
        /// This command is to add video
        /// </summary>
        async Task AddVideoCommandEvent()
        {
            // Picks a video and stores it the same way as a photo, as base64 data with the video
            // icon and video type. Unlike the photo paths it always adds to the existing
            // UploadedMediaSource.
            try
            {
                await SingleRun(async () =>
                {
                    if (!CrossMedia.Current.IsPickVideoSupported)
                    {
                        await m_View.DisplayAlert("Unable to pick video", "Permission denied", "OK");
                        return;
                    }
                    App.IsMedia = true;
                    using var file = await CrossMedia.Current.PickVideoAsync();
                    App.IsMedia = false;
                    if (file == null)
                        return;
                    using var streamImage = file.GetStream();
                    var fileName = Path.GetFileName(file.Path);
                    string base64StringImage = string.Empty;

                    using (MemoryStream memory = new MemoryStream())
                    {
                        streamImage.CopyTo(memory);
                        var bytes = memory.ToArray();

                        base64StringImage = Convert.ToBase64String(bytes);
                    }

                    UploadedMediaSource.Add(new HazardMediaModel
                    {
                        MediaId = Guid.NewGuid(),
                        MediaTypeImage = ImageSource.FromFile("mediaVideo.png"),
                        UploadedFileName = fileName,
                        UploadedFileData = base64StringImage,
                        UploadedFileType = MediaType.video.ToString()
                    });
                    await CalculateMediaListHeight(UploadedMediaSource);

                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// This command is to delete media from list
        /// </summary>
        public ICommand DeleteMediaCommand => new Command<HazardMediaModel>(async (HazardMediaModel model) =>
        {
            // Removes the attachment whose MediaId matches the tapped entry and recalculates the
            // height. If no entry matches, Remove receives null and the list is unchanged.
            try
            {
                await SingleRun(async () =>
                {
                    if (model != null)
                    {
                        UploadedMediaSource.Remove(UploadedMediaSource.Where(x => x.MediaId == model.MediaId).FirstOrDefault());
                        await CalculateMediaListHeight(UploadedMediaSource);
                    }

                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        });
        /// <summary>
        /// This command is to add remedial action popup
        /// </summary>
        public ICommand AddRemedialActionCommand => new Command(async () => await AddRemedialActionCommandAction());

        /// <summary>
        /// Opens the remedial-action popup in add mode only when the hazard form already has a
        /// type, description, control measure and current likelihood and severity. The checks run
        /// in that order and the first one that fails shows its alert.
        /// </summary>
        async Task AddRemedialActionCommandAction()
        {
            if (SelectedHazardTypeIndex == -1)
            {
                Acr.UserDialogs.UserDialogs.Instance.Alert("Please select hazard type", "Required field", "Ok");
                return;
            }
            if (string.IsNullOrEmpty(HazardDescription))
            {
                Acr.UserDialogs.UserDialogs.Instance.Alert("Please provide hazard description", "Required field", "Ok");
                return;
            }

            if (string.IsNullOrEmpty(ControlMeasure))
            {
                Acr.UserDialogs.UserDialogs.Instance.Alert("Please provide control measure", "Required field", "Ok");
                return;
            }

            if (CLikelyHoodIndex == -1)
            {
                Acr.UserDialogs.UserDialogs.Instance.Alert("Please select current likelyhood", "Required field", "Ok");
                return;
            }

            if (CSaverityIndex == -1)
            {
                Acr.UserDialogs.UserDialogs.Instance.Alert("Please select current saverity", "Required field", "Ok");
                return;
            }
            // "Save" puts AddHazardActionToListEventAction in append mode; EditHazardActionCommand
            // sets "Update" instead.
            ActionSaveButtonText = "Save";
            await PopupNavigation.Instance.PushAsync(new AddRemedialActionPopup(this));
        }

        /// <summary>
        /// This command is to save hazard
        /// </summary>
        public ICommand SaveHazardCommand => new Command(SaveHazardCommandEvent);
        /// <summary>
        /// This command is to save hazard detail
        /// </summary>
        async void SaveHazardCommandEvent(object sender)
        {
            // Validates the form, builds a HazardListModel from it and stores it. With an activity
            // name the hazard is added to or replaced in that activity's record. Without one it
            // either replaces the hazard wherever its SubId is found or creates a new
            // activity-less record. Each path then reloads, clears the form and closes the page.
            try
            {
                await SingleRun(async () =>
                {

                    if (SelectedHazardTypeIndex == -1)
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Alert("Please select hazard type", "Required field", "Ok");
                        return;
                    }
                    if (string.IsNullOrEmpty(HazardDescription))
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Alert("Please provide hazard description", "Required field", "Ok");
                        return;
                    }

                    if (string.IsNullOrEmpty(ControlMeasure))
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Alert("Please provide control measure", "Required field", "Ok");
                        return;
                    }

                    if (CLikelyHoodIndex == -1)
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Alert("Please select current likelyhood", "Required field", "Ok");
                        return;
                    }

                    if (CSaverityIndex == -1)
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Alert("Please select current saverity", "Required field", "Ok");
                        return;
                    }

                    // The checks above look at the index fields only. The values below are read
                    // from the selected objects, so the pickers' SelectedItem bindings and indexes
                    // have to agree.
                    HazardMainModel hazardmodel = new HazardMainModel();
                    HazardListModel tempListItem = new HazardListModel();

                    tempListItem.title = SelectedHazardType.optionTitle;
                    tempListItem.subtitle = HazardDescription;
                    tempListItem.ControlMeasure = ControlMeasure;
                    tempListItem.CLikelyHoodIndex = CLikelyHoodIndex;
                    tempListItem.CSaverityIndex = CSaverityIndex;
                    tempListItem.PLikelyHoodIndex = PLikelyHoodIndex;
                    tempListItem.PSaverityIndex = PSaverityIndex;
                    // The P ratings are optional: an unselected picker saves option value 0, while
                    // its index keeps whatever value it holds.
                    tempListItem.PLikelyHoodOptionValue = SelectedPLikelyHood != null ? SelectedPLikelyHood.optionValue : 0;
                    tempListItem.PSaverityOptionValue = SelectedPSaverity != null ? SelectedPSaverity.optionValue : 0;
                    tempListItem.CLikelyHoodOptionValue = CSelectedLikelyHood.optionValue;
                    tempListItem.CSaverityOptionValue = SelectedCSaverity.optionValue;
                    tempListItem.SelectedHazardTypeIndex = SelectedHazardTypeIndex;
                    tempListItem.HazardTypeOptionValue = SelectedHazardType.optionValue;
                    tempListItem.HazardActionList = new ObservableCollection<HazardActionModel>();
                    // The form's action and media collections are stored by reference, not copied,
                    // and they are serialized before ClearAddHazardPopUpData empties them.
                    if (HazardActionSource != null && HazardActionSource.Count > 0)
                    {
                        tempListItem.HazardActionList = HazardActionSource;
                    }
                    if (UploadedMediaSource != null && UploadedMediaSource.Count > 0)
                    {
                        tempListItem.HazardMediaList = UploadedMediaSource;
                    }

                    // An edit keeps the existing SubId, which is how the stored hazard is found
                    // and replaced. An add gets a new Guid.
                    if (SelectedHazard == null)
                    {
                        tempListItem.SubId = Guid.NewGuid();
                    }
                    else
                    {
                        tempListItem.SubId = SelectedHazard.SubId;
                    }
                    // Status text and image come from the same matrix lookup GetLocalData uses, so
                    // a new hazard shows its rating before the reload.
                    tempListItem.Status = await GetStatusOfHazard(tempListItem);
                    if (MatrixList != null && MatrixList.Count > 0)
                    {
                        var CalculatedRating = MatrixList.Where(a => a.likelihoodValue == tempListItem.CLikelyHoodOptionValue && a.severityValue == tempListItem.CSaverityOptionValue).FirstOrDefault();
                        if (CalculatedRating != null)
                        {
                            tempListItem.StatusImage = tempListItem.StatusImageName = await HazardStatusImage(CalculatedRating.scoreValue);
                        }
                    }
                    if (!string.IsNullOrEmpty(ActivityNameToAddHazard))
                    {
                        // Activity lookup by exact, case-sensitive name. If no record matches,
                        // nothing is stored, but the reload, clear and pop at the end still run.
                        var ActivityOfCurrentItem = HazardListSource.Where(a => a.ActivityName == ActivityNameToAddHazard).FirstOrDefault();
                        if (ActivityOfCurrentItem != null)
                        {
                            hazardmodel = ActivityOfCurrentItem;
                            if (SelectedHazard != null)
                            {
                                // Keeps the edited hazard at its old position. If the SubId is not
                                // in this activity, the index -1 becomes 0, Remove gets null and
                                // changes nothing, and the hazard is inserted at the top as an
                                // extra entry.
                                var itemindex = ActivityOfCurrentItem.HazardList.IndexOf(ActivityOfCurrentItem.HazardList.Where(x => x.SubId == SelectedHazard.SubId).FirstOrDefault());
                                itemindex = itemindex == -1 ? 0 : itemindex;
                                ActivityOfCurrentItem.HazardList.Remove(ActivityOfCurrentItem.HazardList.Where(x => x.SubId == SelectedHazard.SubId).FirstOrDefault());
                                ActivityOfCurrentItem.HazardList.Insert(itemindex, new HazardListModel
                                {
                                    HazardActionList = tempListItem.HazardActionList,
                                    title = tempListItem.title,
                                    subtitle = tempListItem.subtitle,
                                    Status = tempListItem.Status,
                                    SubId = tempListItem.SubId,
                                    ControlMeasure = tempListItem.ControlMeasure,
                                    CLikelyHoodIndex = tempListItem.CLikelyHoodIndex,
                                    CSaverityIndex = tempListItem.CSaverityIndex,
                                    PLikelyHoodIndex = tempListItem.PLikelyHoodIndex,
                                    PSaverityIndex = tempListItem.PSaverityIndex,
                                    HazardMediaList = tempListItem.HazardMediaList,
                                    CLikelyHoodOptionValue = tempListItem.CLikelyHoodOptionValue,
                                    CSaverityOptionValue = tempListItem.CSaverityOptionValue,
                                    SelectedHazardTypeIndex = tempListItem.SelectedHazardTypeIndex,
                                    HazardTypeOptionValue = tempListItem.HazardTypeOptionValue,
                                    PLikelyHoodOptionValue = tempListItem.PLikelyHoodOptionValue,
                                    PSaverityOptionValue = tempListItem.PSaverityOptionValue,
                                    StatusImage = tempListItem.StatusImage,
                                    StatusImageName = tempListItem.StatusImageName,
                                });
                            }
                            else
                            {
                                ActivityOfCurrentItem.HazardList.Add(new HazardListModel
                                {
                                    HazardActionList = tempListItem.HazardActionList,
                                    title = tempListItem.title,
                                    subtitle = tempListItem.subtitle,
                                    Status = tempListItem.Status,
                                    SubId = tempListItem.SubId,
                                    ControlMeasure = tempListItem.ControlMeasure,
                                    CLikelyHoodIndex = tempListItem.CLikelyHoodIndex,
                                    CSaverityIndex = tempListItem.CSaverityIndex,
                                    PLikelyHoodIndex = tempListItem.PLikelyHoodIndex,
                                    PSaverityIndex = tempListItem.PSaverityIndex,
                                    HazardMediaList = tempListItem.HazardMediaList,
                                    CLikelyHoodOptionValue = tempListItem.CLikelyHoodOptionValue,
                                    CSaverityOptionValue = tempListItem.CSaverityOptionValue,
                                    SelectedHazardTypeIndex = tempListItem.SelectedHazardTypeIndex,
                                    HazardTypeOptionValue = tempListItem.HazardTypeOptionValue,
                                    PLikelyHoodOptionValue = tempListItem.PLikelyHoodOptionValue,
                                    PSaverityOptionValue = tempListItem.PSaverityOptionValue,
                                    StatusImage = tempListItem.StatusImage,
                                    StatusImageName = tempListItem.StatusImageName,
                                });
                            }
                            // The whole updated hazard list of the activity is serialized back
                            // into its record, which replaces the stored JSON.
                            hazardmodel.HazardJsonList = JsonConvert.SerializeObject(ActivityOfCurrentItem.HazardList);
                            await App.Database.UpdateHazardListing(hazardmodel);
                            HazardListSource.Where(a => a.ActivityName == ActivityNameToAddHazard).FirstOrDefault().HazardList = ActivityOfCurrentItem.HazardList;

                        }
                    }
                    else
                    {
                        // Activity-less path: the record has an empty ActivityName and belongs to
                        // this assessment.
                        hazardmodel.ActivityName = string.Empty;
                        hazardmodel.ReferenceId = RiskAssessmentModelData.Id;

                        if (SelectedHazard != null)
                        {
                            // The edit searches every record, named or not, for the SubId. On a
                            // match it replaces that hazard in place, updates the record and
                            // returns early, so the shared reload/clear/pop below is not reached
                            // twice.
                            foreach (var subitem in HazardListSource.ToList())
                            {
                                hazardmodel.HazardList = new ObservableCollection<HazardListModel>();
                                foreach (var item in subitem.HazardList.ToList())
                                {
                                    if (item.SubId == SelectedHazard.SubId)
                                    {
                                        var itemindex = subitem.HazardList.IndexOf(item);
                                        itemindex = itemindex == -1 ? 0 : itemindex;
                                        subitem.HazardList.Remove(item);
                                        subitem.HazardList.Insert(itemindex, new HazardListModel
                                        {
                                            HazardActionList = tempListItem.HazardActionList,
                                            title = tempListItem.title,
                                            subtitle = tempListItem.subtitle,
                                            Status = tempListItem.Status,
                                            SubId = tempListItem.SubId,
                                            ControlMeasure = tempListItem.ControlMeasure,
                                            CLikelyHoodIndex = tempListItem.CLikelyHoodIndex,
                                            CSaverityIndex = tempListItem.CSaverityIndex,
                                            PLikelyHoodIndex = tempListItem.PLikelyHoodIndex,
                                            PSaverityIndex = tempListItem.PSaverityIndex,
                                            HazardMediaList = tempListItem.HazardMediaList,
                                            CLikelyHoodOptionValue = tempListItem.CLikelyHoodOptionValue,
                                            CSaverityOptionValue = tempListItem.CSaverityOptionValue,
                                            SelectedHazardTypeIndex = tempListItem.SelectedHazardTypeIndex,
                                            HazardTypeOptionValue = tempListItem.HazardTypeOptionValue,
                                            PLikelyHoodOptionValue = tempListItem.PLikelyHoodOptionValue,
                                            PSaverityOptionValue = tempListItem.PSaverityOptionValue,
                                            StatusImage = tempListItem.StatusImage,
                                            StatusImageName = tempListItem.StatusImageName,
                                        });
                                        hazardmodel.HazardList = subitem.HazardList;
                                        hazardmodel.HazardJsonList = JsonConvert.SerializeObject(hazardmodel.HazardList, Formatting.Indented);
                                        // The record's existing MainId and ActivityId are copied
                                        // onto the new model passed to UpdateHazardListing, along
                                        // with the rebuilt JSON.
                                        hazardmodel.MainId = subitem.MainId;
                                        hazardmodel.ActivityId = subitem.ActivityId;
                                        await App.Database.UpdateHazardListing(hazardmodel);
                                        await GetLocalData();
                                        await ClearAddHazardPopUpData();
                                        await m_View.Navigation.PopAsync();
                                        return;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A new hazard without an activity becomes a record of its own with a
                            // new MainId and one hazard, the shape DeleteHazardCommandAction
                            // relies on when it deletes such records outright.
                            hazardmodel.MainId = Guid.NewGuid();
                            hazardmodel.HazardList = new ObservableCollection<HazardListModel>();
                            hazardmodel.HazardList.Add(new HazardListModel
                            {
                                HazardActionList = tempListItem.HazardActionList,
                                title = tempListItem.title,
                                subtitle = tempListItem.subtitle,
                                Status = tempListItem.Status,
                                SubId = tempListItem.SubId,
                                ControlMeasure = tempListItem.ControlMeasure,
                                CLikelyHoodIndex = tempListItem.CLikelyHoodIndex,
                                CSaverityIndex = tempListItem.CSaverityIndex,
                                PLikelyHoodIndex = tempListItem.PLikelyHoodIndex,
                                PSaverityIndex = tempListItem.PSaverityIndex,
                                HazardMediaList = tempListItem.HazardMediaList,
                                CLikelyHoodOptionValue = tempListItem.CLikelyHoodOptionValue,
                                CSaverityOptionValue = tempListItem.CSaverityOptionValue,
                                SelectedHazardTypeIndex = tempListItem.SelectedHazardTypeIndex,
                                HazardTypeOptionValue = tempListItem.HazardTypeOptionValue,
                                PLikelyHoodOptionValue = tempListItem.PLikelyHoodOptionValue,
                                PSaverityOptionValue = tempListItem.PSaverityOptionValue,
                                StatusImage = tempListItem.StatusImage,
                                StatusImageName = tempListItem.StatusImageName,
                            });
                            hazardmodel.HazardJsonList = JsonConvert.SerializeObject(hazardmodel.HazardList, Formatting.Indented);
                            await App.Database.SaveHazardListing(hazardmodel);
                            HazardListSource.Add(hazardmodel);
                        }
                    }
                    // Reload comes before the clear so the cleared collections are no longer
                    // attached to listed hazards; see CloseAddHazardCommandEvent.
                    await GetLocalData();
                    await ClearAddHazardPopUpData();
                    await m_View.Navigation.PopAsync();
                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Returns the scoreTitle of the first matrix entry whose likelihoodValue equals the
        /// hazard's CLikelyHoodOptionValue and whose severityValue equals its CSaverityOptionValue.
        /// For option values 3 and 4, the entry with likelihoodValue 3 and severityValue 4 gives
        /// its title. An empty matrix, no match or an exception gives an empty string.
        /// </summary>
        async Task<string> GetStatusOfHazard(HazardListModel modelItem)
        {
            try
            {
                if (MatrixList != null && MatrixList.Count > 0)
                {
                    var CalculatedRating = MatrixList.Where(x => x.likelihoodValue == modelItem.CLikelyHoodOptionValue && x.severityValue == modelItem.CSaverityOptionValue).FirstOrDefault();
                    if (CalculatedRating != null)
                    {
                        return CalculatedRating.scoreTitle;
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


        /// <summary>
        /// This command is to add Hazard Action to List
        /// </summary>
        public ICommand AddHazardActionToListEvent => new Command(async () => await AddHazardActionToListEventAction());
        /// <summary>
        /// This command is to add Hazard Action to List
        /// </summary>
        async Task AddHazardActionToListEventAction()
        {
            // Saves the popup's action fields. Action text and person are required, and
            // ActionSaveButtonText chooses between appending a new action and rewriting the one
            // being edited. Both paths close the popups and reset the action fields.
            try
            {
                await SingleRun(async () =>
                {
                    if (string.IsNullOrEmpty(AddedAction))
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Alert("Please provide action", "Required field", "Ok");
                        return;
                    }
                    if (string.IsNullOrEmpty(AddedPerson))
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Alert("Please provide person name", "Required field", "Ok");
                        return;
                    }
                    if (ActionSaveButtonText == "Save")
                    {
                        HazardActionSource.Add(new HazardActionModel
                        {
                            HazardActionId = Guid.NewGuid(),
                            HazardAction = AddedAction,
                            HazardPerson = AddedPerson,
                            HazardDueDate = AddedDueDate,
                            HazardDueDateText = AddedDueDateText
                        });
                        // Adding an action sets the P indices to the current C ones, so the P
                        // pickers start from the current rating.
                        PSaverityIndex = CSaverityIndex;
                        PLikelyHoodIndex = CLikelyHoodIndex;
                        IsHazardActionExist = true;
                        await CalculateActionListHeight(HazardActionSource, false);
                        await PopupNavigation.Instance.PopAllAsync();

                        await ClearAddHazardActionData();
                    }
                    else if (ActionSaveButtonText == "Update")
                    {
                        // Overwrites the action whose id matches HazardActionModelData, taking the
                        // popup's values and turning its edit controls off. The edited object
                        // lives in HazardActionSource, which in edit mode is also the hazard's
                        // stored list.
                        foreach (var item in HazardActionSource)
                        {
                            if (item.HazardActionId == HazardActionModelData.HazardActionId)
                            {
                                item.HazardAction = AddedAction;
                                item.HazardPerson = AddedPerson;
                                item.HazardDueDate = AddedDueDate;
                                item.HazardDueDateText = AddedDueDateText;
                                item.IsActionControlEnabled = false;
                            }
                        }
                        HazardActionModelData = null;
                        await PopupNavigation.Instance.PopAllAsync();

                        await ClearAddHazardActionData();
                    }
                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
        /// <summary>
        /// This command is to Cancel button event
        /// </summary>
        public ICommand CancelActionButtonCommand => new Command(async () => await CancelActionButtonCommandAction());

        /// <summary>
        /// Closes the action popup without saving; the typed values stay until the next clear.
        /// </summary>
        async Task CancelActionButtonCommandAction()
        {
            await PopupNavigation.Instance.PopAllAsync();
        }

        /// <summary>
        /// This command is to close remedial action popup
        /// </summary>
        public ICommand CloseRemedialActionPopup => new Command(async () => await CloseRemedialActionPopupAction());
        /// <summary>
        /// This command is to close remedial action popup
        /// </summary>
        async Task CloseRemedialActionPopupAction()
        {
            await PopupNavigation.Instance.PopAllAsync();
        }


        /// <summary>
        /// This command is to edit  Hazard action step
        /// </summary>
        public ICommand EditHazardActionCommand => new Command<HazardActionModel>(async (HazardActionModel model) =>
        {
            // Loads the tapped action into the popup fields, remembers it in HazardActionModelData
            // and opens the popup. "Update" is set after the push, and
            // AddHazardActionToListEventAction reads it only when the popup is saved.
            try
            {
                await SingleRun(async () =>
                {
                    if (model == null)
                    {
                        return;
                    }
                    await CalculateActionListHeight(HazardActionSource, true);
                    HazardActionModelData = model;
                    AddedAction = model.HazardAction;
                    AddedDueDate = model.HazardDueDate;
                    AddedDueDateText = model.HazardDueDateText;
                    AddedPerson = model.HazardPerson;
                    await PopupNavigation.Instance.PushAsync(new AddRemedialActionPopup(this));
                    ActionSaveButtonText = "Update";
                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        });
        /// <summary>
        /// This command is to cancel hazard action step
        /// </summary>
        public ICommand CancelHazardActionCommand => new Command<HazardActionModel>(async (HazardActionModel model) =>
        {
            // Ends inline editing of one action: the matching entry's edit controls are turned off
            // and the remembered action is dropped, with no field values changed.
            try
            {
                await SingleRun(async () =>
                {
                    if (model == null)
                    {
                        return;
                    }
                    if (HazardActionSource != null && HazardActionSource.Count > 0)
                    {
                        foreach (var item in HazardActionSource.ToList())
                        {
                            if (item.HazardActionId == model.HazardActionId)
                            {
                                HazardActionModelData = null;
                                item.IsActionControlEnabled = false;
                            }
                        }
                    }
                    await CalculateActionListHeight(HazardActionSource, false);
                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        });

        /// <summary>
        /// This command is to delete  Hazard action step
        /// </summary>
        public ICommand DeleteHazardActionCommand => new Command<HazardActionModel>(async (HazardActionModel model) =>
        {
            // Removes the action with the tapped id. The loop walks a ToList snapshot, so removing
            // from HazardActionSource during it is allowed. An empty list afterwards resets the
            // flag and the height to 0.
            try
            {
                await SingleRun(async () =>
                {
                    if (model == null)
                    {
                        return;
                    }
                    if (HazardActionSource != null && HazardActionSource.Count > 0)
                    {
                        foreach (var item in HazardActionSource.ToList())
                        {
                            if (item.HazardActionId == model.HazardActionId)
                            {
                                HazardActionModelData = null;
                                HazardActionSource.Remove(item);
                            }
                        }
                        if (HazardActionSource != null && HazardActionSource.Count > 0)
                        {
                            IsHazardActionExist = true;
                            await CalculateActionListHeight(HazardActionSource, false);
                        }
                        else
                        {
                            IsHazardActionExist = false;
                            HazardActionListHeight = 0;
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        });

        /// <summary>
        /// 341 units per action: 3 actions give 1023, and null or empty gives 0. The count is taken
        /// from HazardActionSource, the collection every caller passes in, and editEnable has no
        /// effect on the result.
        /// </summary>
        async Task CalculateActionListHeight(ObservableCollection<HazardActionModel> hazardActionSourceList, bool editEnable)
        {
            if (hazardActionSourceList != null && hazardActionSourceList.Count > 0)
            {
                HazardActionListHeight = hazardActionSource.Count * 341;
            }
            else
            {
                HazardActionListHeight = 0;
            }
        }

        /// <summary>
        /// 65 units per attachment: 4 attachments give 260, and null or empty gives 0.
        /// </summary>
        async Task CalculateMediaListHeight(ObservableCollection<HazardMediaModel> hazardMediaSourceList)
        {
            if (hazardMediaSourceList != null && hazardMediaSourceList.Count > 0)
            {
                MediaListHeight = hazardMediaSourceList.Count * 65;

            }
            else
            {
                MediaListHeight = 0;
            }
        }
        /// <summary>
        /// This command is to update  Hazard action step
        /// </summary>
        public ICommand UpdateHazardActionCommand => new Command<HazardActionModel>(async (HazardActionModel model) =>
        {
            // Copies action, person, due date and its text from the given model onto the listed
            // action with the same HazardActionId, turns its edit controls off and drops the
            // remembered action.
            try
            {
                await SingleRun(async () =>
                {
                    if (model == null)
                    {
                        return;
                    }
                    if (HazardActionSource != null && HazardActionSource.Count > 0)
                    {
                        foreach (var item in HazardActionSource.ToList())
                        {
                            if (item.HazardActionId == model.HazardActionId)
                            {
                                item.HazardAction = model.HazardAction;
                                item.HazardPerson = model.HazardPerson;
                                item.HazardDueDate = model.HazardDueDate;
                                item.HazardDueDateText = model.HazardDueDateText;
                                HazardActionModelData = null;
                                item.IsActionControlEnabled = false;
                            }
                        }
                    }
                    await CalculateActionListHeight(HazardActionSource, false);
                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        });

        /// <summary>
        /// This command is associated with open action date picker tap
        /// </summary>
        public ICommand OpenActionDatePickerCommand => new Command<DatePicker>(async (DatePicker picker) =>
        {
            // Opens the given DatePicker and attaches PickerControl_Unfocused, so the date picked
            // for an action in the list is written into HazardActionModelData. Nothing happens
            // when no picker is passed.
            try
            {
                await SingleRun(async () =>
                {
                    if (picker == null)
                    {
                        return;
                    }
                    picker.Focus();
                    picker.Unfocused += PickerControl_Unfocused;
                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        });
        #endregion ICommand Events
    }
}
