/*
 * Backs the review step of a risk assessment form. It shows or hides view sections from three
 * checkbox flags, tracks reviewer and sign-off names and dates, and keeps a list of username and
 * permission entries. The constructor needs a view holding the named grid, stack layouts and date
 * pickers, because the flag setters and picker lookups go through FindByName on it. GetLocalData
 * restores the fields from the stored assessment with the same Id, or fills the reviewer from the
 * logged-in user. NextPageCommandAction checks the inputs, copies them into the shared
 * RiskAssessmentModelData, inserts or updates it in App.Database, and opens the summary page with
 * that same model.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using RiskAssessmentApp.Models;
using RiskAssessmentApp.Views;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace RiskAssessmentApp.ViewModels
{
    public class AssessmentReviewViewModel : BaseViewModel
    {
        public Guid SelectedDraftId { get; set; }
        private string currentPage;
        private string totalPages;
        private bool isPrivateassessmentChecked;
        private bool isOnOffAssessmentChecked;
        private bool isSignOffUserChecked;
        private string reviewedBy;
        private DateTime reviewedDate;
        private string reviewedDateLabel;
        private string signedBy;
        private DateTime signedByDate;
        private string signedByDateLabel;
        private ObservableCollection<PrivateAssessmentModel> _privateAssessmentData;
        private string username;
        private string permission;
        /// <summary>
        /// Picker controls are looked up once in the constructor. OpenDatePickerCommandAction
        /// focuses them, and their Unfocused handlers copy the chosen day back into the date
        /// properties and labels.
        /// </summary>
        private DatePicker reviewDatePicker;
        private DatePicker signedOffDatePicker;
        /// <summary>
        /// The model that gets saved. It is either the instance passed to the constructor, changed
        /// in place, or a new one with a fresh Id.
        /// </summary>
        private RiskAssessmentModel RiskAssessmentModelData { get; set; }

        public string CurrentPage
        {
            get { return currentPage; }
            set
            {
                currentPage = value;
                OnPropertyChanged("CurrentPage");
            }
        }

        public string TotalPages
        {
            get { return totalPages; }
            set
            {
                totalPages = value;
                OnPropertyChanged("TotalPages");
            }
        }

        public bool IsPrivateassessmentChecked
        {
            get
            {
                return isPrivateassessmentChecked;
            }
            set
            {
                isPrivateassessmentChecked = value;
                RaisePropertyChanged(() => IsPrivateassessmentChecked);

                // The setter shows the privateAssessmentData grid when true and hides it when
                // false, so m_View must already be set before the first write; the constructor
                // assigns it first for this reason.
                if (IsPrivateassessmentChecked)
                    m_View.FindByName<Grid>("privateAssessmentData").IsVisible = true;
                else
                    m_View.FindByName<Grid>("privateAssessmentData").IsVisible = false;
            }
        }

        public bool IsOnOffAssessmentChecked
        {
            get
            {
                return isOnOffAssessmentChecked;
            }
            set
            {
                isOnOffAssessmentChecked = value;
                RaisePropertyChanged(() => IsOnOffAssessmentChecked);

                // This flag works the other way round from the other two: checking it hides the
                // review details section.
                if (IsOnOffAssessmentChecked)
                    m_View.FindByName<StackLayout>("ReviewDetails").IsVisible = false;
                else
                    m_View.FindByName<StackLayout>("ReviewDetails").IsVisible = true;


            }
        }

        public bool IsSignOffUserChecked
        {
            get
            {
                return isSignOffUserChecked;
            }
            set
            {
                isSignOffUserChecked = value;
                RaisePropertyChanged(() => IsSignOffUserChecked);

                // When checked, the sign-off details section is shown.
                if (IsSignOffUserChecked)
                    m_View.FindByName<StackLayout>("SignedOffDetails").IsVisible = true;
                else
                    m_View.FindByName<StackLayout>("SignedOffDetails").IsVisible = false;

            }
        }

        public string ReviewedBy
        {
            get { return reviewedBy; }
            set
            {
                reviewedBy = value;
                RaisePropertyChanged(() => ReviewedBy);
            }
        }

        public DateTime ReviewedDate
        {
            get { return reviewedDate; }
            set
            {
                reviewedDate = value;
                RaisePropertyChanged(() => ReviewedDate);
            }
        }

        public string ReviewedDateLabel
        {
            get { return reviewedDateLabel; }
            set
            {
                reviewedDateLabel = value;
                RaisePropertyChanged(() => ReviewedDateLabel);
            }
        }

        public string SignedBy
        {
            get { return signedBy; }
            set
            {
                signedBy = value;
                RaisePropertyChanged(() => SignedBy);
            }
        }

        public DateTime SignedByDate
        {
            get { return signedByDate; }
            set
            {
                signedByDate = value;
                RaisePropertyChanged(() => SignedByDate);
            }
        }

        public string SignedByDateLabel
        {
            get { return signedByDateLabel; }
            set
            {
                signedByDateLabel = value;
                RaisePropertyChanged(() => SignedByDateLabel);
            }
        }

        public ObservableCollection<PrivateAssessmentModel> privateAssessmentData
        {
            get { return _privateAssessmentData; }
            set { _privateAssessmentData = value; RaisePropertyChanged(() => privateAssessmentData); }
        }

        public string Username
        {
            get { return username; }
            set
            {
                username = value;
                RaisePropertyChanged(() => Username);
            }
        }

        public string Permission
        {
            get { return permission; }
            set { permission = value; RaisePropertyChanged(() => Permission); }
        }
        public AssessmentReviewViewModel(ContentPage view, RiskAssessmentModel riskAssessmentModel)
        {
            m_View = view;
            privateAssessmentData = new ObservableCollection<PrivateAssessmentModel>();
            // The page indicator for this view is fixed at page 4 of 4.
            CurrentPage = "4";
            TotalPages = "4";
            // Writing each flag here runs its setter, so the view starts with the private grid
            // hidden, review details shown and sign-off details hidden.
            IsPrivateassessmentChecked = false;
            IsOnOffAssessmentChecked = false;
            IsSignOffUserChecked = false;
            reviewDatePicker = m_View.FindByName<DatePicker>("reviewDatePicker");
            // The handler runs when the native picker closes, which is the point where a chosen
            // day becomes the stored date.
            reviewDatePicker.Unfocused += ReviewDatePicker_Unfocused;
            signedOffDatePicker = m_View.FindByName<DatePicker>("signedOffDatePicker");
            signedOffDatePicker.Unfocused += SignedOffDatePicker_Unfocused;

            // Both dates default to now. Their labels use day/month/year, and the '/' in the
            // pattern is replaced by the current culture's date separator.
            ReviewedDate = DateTime.Now;
            SignedByDate = DateTime.Now;

            ReviewedDateLabel = ReviewedDate.ToString("dd/MM/yyyy");
            SignedByDateLabel = SignedByDate.ToString("dd/MM/yyyy");



            RiskAssessmentModelData = new RiskAssessmentModel();
            // A passed model sets edit mode, so NextPageCommandAction calls UpdateRiskAssessment.
            // Without one, a new Guid identifies the record that SaveRiskAssessment will insert,
            // and GetLocalData finds no stored match for it.
            if (riskAssessmentModel != null)
            {
                RiskAssessmentModelData = riskAssessmentModel;
                RiskAssessmentModelData.IsEditMode = true;
            }
            else
            {
                RiskAssessmentModelData.Id = Guid.NewGuid();
                RiskAssessmentModelData.IsEditMode = false;
            }
        }

        /// <summary>
        /// Keeps the picked day but takes the time of day from the clock. Closing the picker at
        /// 14:05:09 gives the chosen day at 14:05:09, and the label shows only the day. The handler
        /// also runs when the picker closes without a change.
        /// </summary>
        private void SignedOffDatePicker_Unfocused(object sender, FocusEventArgs e)
        {
            var now = DateTime.Now;
            var signDate = new DateTime(signedOffDatePicker.Date.Year, signedOffDatePicker.Date.Month, signedOffDatePicker.Date.Day,
                now.Hour,
                    now.Minute, now.Second);

            SignedByDateLabel = signDate.Date.ToString("dd/MM/yyyy");
            SignedByDate = signDate;
        }
        /// <summary>
        /// Works like the sign-off handler, but for the review date and its label.
        /// </summary>
        private void ReviewDatePicker_Unfocused(object sender, FocusEventArgs e)
        {
            var now = DateTime.Now;
            var date = new DateTime(reviewDatePicker.Date.Year, reviewDatePicker.Date.Month, reviewDatePicker.Date.Day, now.Hour,
                       now.Minute, now.Second);

            ReviewedDateLabel = date.Date.ToString("dd/MM/yyyy");
            ReviewedDate = date;
        }


        /// <summary>
        /// Declared async void, so callers cannot await it, and ReviewedBy may be set after they
        /// return. It finds the user whose AccountId equals the AccountID in
        /// Application.Current.Properties and joins first and last name with a space. A missing id
        /// or no matching user leaves ReviewedBy unchanged.
        /// </summary>
        private async void DisplayUserName()
        {
            List<UserModel> userModels = await App.Database.GetUsersAsync();
            if (userModels != null && Application.Current.Properties.ContainsKey("AccountID"))
            {
                string accountId = Application.Current.Properties["AccountID"].ToString();

                var loggedInUser = userModels.Where(x => x.AccountId == accountId).FirstOrDefault();

                if (loggedInUser != null)
                {
                    ReviewedBy = loggedInUser.FirstName + " " + loggedInUser.LastName;
                }
            }
        }


        #region Local DB

        /// <summary>
        /// Must run after the constructor, because it matches stored assessments on
        /// RiskAssessmentModelData.Id. All assessments are loaded and then filtered in memory.
        /// </summary>
        public async Task GetLocalData()
        {
            try
            {
                List<RiskAssessmentModel> riskAssessments = await App.Database.GetRiskAssessment();
                if (riskAssessments != null)
                {
                    var riskAssessment = riskAssessments.Where(x => x.Id == RiskAssessmentModelData.Id).FirstOrDefault();
                    if (riskAssessment != null)
                    {
                        // Restoring the flags first also restores section visibility through their
                        // setters.
                        IsPrivateassessmentChecked = riskAssessment.IsPrivateassessmentChecked;
                        IsOnOffAssessmentChecked = riskAssessment.IsOnOffAssessmentChecked;
                        IsSignOffUserChecked = riskAssessment.IsSignOffUserChecked;

                        // An empty stored reviewer falls back to the logged-in user's name.
                        if (string.IsNullOrEmpty(riskAssessment.ReviewedBy))
                        {
                            DisplayUserName();

                        }
                        else
                        {
                            ReviewedBy = riskAssessment.ReviewedBy;
                        }
                        if (!string.IsNullOrEmpty(riskAssessment.ReviewedDate))
                        {
                            // Parsed with the same invariant pattern that NextPageCommandAction
                            // writes; K carries the time zone offset. Empty strings, as saved for
                            // unchecked sections, keep the constructor's current-time defaults.
                            ReviewedDate = DateTime.ParseExact(riskAssessment.ReviewedDate, "yyyy-MM-ddTHH:mm:ssK", CultureInfo.InvariantCulture);
                            ReviewedDateLabel = ReviewedDate.ToString("dd/MM/yyyy");
                        }

                        // Copied even when empty, unlike the dates.
                        SignedBy = riskAssessment.SignedBy;

                        if (!string.IsNullOrEmpty(riskAssessment.SignedDate))
                        {
                            SignedByDate = DateTime.ParseExact(riskAssessment.SignedDate, "yyyy-MM-ddTHH:mm:ssK", CultureInfo.InvariantCulture);
                            SignedByDateLabel = SignedByDate.ToString("dd/MM/yyyy");
                        }


                        if (!string.IsNullOrEmpty(riskAssessment.PrivateAssessmentData))
                        {
                            // The JSON is the list serialized by NextPageCommandAction. Replacing
                            // the collection, rather than adding to it, drops any entries added
                            // before this call.
                            privateAssessmentData = new ObservableCollection<PrivateAssessmentModel>(JsonConvert.DeserializeObject<List<PrivateAssessmentModel>>(riskAssessment.PrivateAssessmentData));
                        }
                    }
                    else
                    {
                        // With no stored record, as for a new assessment, only the reviewer name
                        // is filled.
                        DisplayUserName();
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure here is only reported, including a date string that does not match
                // the pattern. Fields set before the failure keep their new values.
                HandleException(ex);
            }
        }

        #endregion



        #region Commands

        /// <summary>
        /// Each read of these properties builds a new Command wrapping its action.
        /// </summary>
        public ICommand ReadMorePopUpCommand => new Command<String>(async (topic) => await ReadMorePopUpCommandAction(topic));
        public ICommand SavePrivateAssessmentCommand => new Command(async () => await SavePrivateAssessmentCommandAction());
        public ICommand DeletePrivateAssessmentDataCommand => new Command<PrivateAssessmentModel>(async (user) => await DeletePrivateAssessmentDataCommandAction(user));

        public ICommand OpenDatePickerCommand => new Command<string>(async (pickerName) => await OpenDatePickerCommandAction(pickerName));

        public ICommand BackClicked => new Command(async () => await BackClickedAction());
        public ICommand NextPageCommand => new Command(async () => await NextPageCommandAction());
        /// <summary>
        /// Returns to the navigation root and drops every page above it. BackButtonCommandAction
        /// pops only this page, without animation.
        /// </summary>
        public async Task BackClickedAction()
        {
            await m_View.Navigation.PopToRootAsync(true);
        }

        public ICommand BackButtonCommand => new Command(async () => await BackButtonCommandAction());
        public async Task BackButtonCommandAction()
        {
            await m_View.Navigation.PopAsync(false);
        }

        /// <summary>
        /// The reviewer name is required unless the one-off flag is set. The signer name is required
        /// only when sign-off is checked. A failed check shows an alert and returns without saving.
        /// Fields of unchecked sections are blanked before the save.
        /// </summary>
        public async Task NextPageCommandAction()
        {
            try
            {
                // SingleRun ignores this call while an earlier run is still in progress, so a
                // double tap cannot save twice or push two summary pages. Exceptions inside the
                // operation are caught by SingleRun, so the outer catch sees only failures outside
                // it.
                await SingleRun(async () =>
                {
                    if (!IsOnOffAssessmentChecked)
                    {
                        if (string.IsNullOrEmpty(ReviewedBy))
                        {
                            await m_View.DisplayAlert("Review Alert", "Please provide reviewed by details", "OK");
                            return;
                        }
                    }

                    if (IsSignOffUserChecked)
                    {
                        if (string.IsNullOrEmpty(SignedBy))
                        {
                            await m_View.DisplayAlert("Review Alert", "Please provide signed off by details", "OK");
                            return;
                        }
                    }

                    // The flags are stored as they are; each section's fields are then written or
                    // blanked according to them.
                    RiskAssessmentModelData.IsPrivateassessmentChecked = IsPrivateassessmentChecked;
                    RiskAssessmentModelData.IsOnOffAssessmentChecked = IsOnOffAssessmentChecked;
                    RiskAssessmentModelData.IsSignOffUserChecked = IsSignOffUserChecked;

                    if (IsPrivateassessmentChecked)
                    {
                        // The whole list is stored as one JSON string, which GetLocalData
                        // deserializes.
                        RiskAssessmentModelData.PrivateAssessmentData = JsonConvert.SerializeObject(privateAssessmentData);
                    }
                    else
                    {
                        // An unchecked private section also clears the in-memory list and the
                        // entry fields, not only the model.
                        privateAssessmentData = new ObservableCollection<PrivateAssessmentModel>();
                        RiskAssessmentModelData.PrivateAssessmentData = "";
                        Username = "";
                        Permission = "";
                    }

                    if (!IsOnOffAssessmentChecked)
                    {
                        RiskAssessmentModelData.ReviewedBy = ReviewedBy;
                        // The invariant culture and this pattern are what GetLocalData parses
                        // back.
                        RiskAssessmentModelData.ReviewedDate = ReviewedDate.ToString("yyyy-MM-ddTHH:mm:ssK", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        RiskAssessmentModelData.ReviewedBy = "";
                        RiskAssessmentModelData.ReviewedDate = "";
                    }

                    if (IsSignOffUserChecked)
                    {
                        RiskAssessmentModelData.SignedBy = SignedBy;
                        RiskAssessmentModelData.SignedDate = SignedByDate.ToString("yyyy-MM-ddTHH:mm:ssK", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        RiskAssessmentModelData.SignedBy = "";
                        RiskAssessmentModelData.SignedDate = "";
                    }


                    // IsEditMode was set in the constructor, from whether a model was passed in.
                    if (RiskAssessmentModelData.IsEditMode)
                        await App.Database.UpdateRiskAssessment(RiskAssessmentModelData);
                    else
                        await App.Database.SaveRiskAssessment(RiskAssessmentModelData);



                    // The summary page gets the same model instance that was just saved.
                    await m_View.Navigation.PushAsync(new AssessmentSummary(RiskAssessmentModelData));

                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private async Task ReadMorePopUpCommandAction(String topic)
        {
            try
            {
                // A second tap while this push is still awaited is ignored.
                await SingleRun(async () =>
                {
                    await PopupNavigation.Instance.PushAsync(new RiskAssessmentApp.Views.popup.ReviewReadMorePopupPage(topic));

                });
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                HandleException(ex);
            }
        }

        /// <summary>
        /// The parameter is a command name, not a control name: ReviewedBy opens the review picker
        /// and SignedOff the sign-off picker, and any other value does nothing. The chosen date is
        /// applied later, by the Unfocused handlers when the picker closes.
        /// </summary>
        public async Task OpenDatePickerCommandAction(string pickerName)
        {
            if (pickerName == "ReviewedBy")
            {
                reviewDatePicker.Focus();
            }
            else if (pickerName == "SignedOff")
            {
                signedOffDatePicker.Focus();
            }
        }


        private async Task SavePrivateAssessmentCommandAction()
        {
            try
            {
                // Adds one entry from the Username and Permission fields. The text "Select
                // Permission" counts as no choice and is rejected like an empty value. Duplicates
                // are not checked, so adding the same username twice makes two entries.
                if (string.IsNullOrEmpty(Username))
                {
                    UserDialogs.Instance.Alert("Please enter username", "Alert", "OK");
                    return;
                }
                if (string.IsNullOrEmpty(Permission) || Permission == "Select Permission")
                {
                    UserDialogs.Instance.Alert("Please select permission", "Alert", "OK");
                    return;
                }

                if (privateAssessmentData != null)
                {
                    PrivateAssessmentModel privateAssessmentModel = new PrivateAssessmentModel();
                    privateAssessmentModel.Username = Username;
                    privateAssessmentModel.Permission = Permission;

                    privateAssessmentData.Add(privateAssessmentModel);

                    // The fields are cleared so the next entry starts empty.
                    Username = string.Empty;
                    Permission = string.Empty;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// The class has no Equals override, so Remove matches by reference and user must be the
        /// instance held in the list.
        /// </summary>
        private async Task DeletePrivateAssessmentDataCommandAction(PrivateAssessmentModel user)
        {
            privateAssessmentData.Remove(user);
        }

        #endregion
    }

    /// <summary>
    /// One row of the private assessment list, stored inside the JSON string PrivateAssessmentData.
    /// </summary>
    public class PrivateAssessmentModel
    {
        public string Username { get; set; }
        public string Permission { get; set; }

    }

}
