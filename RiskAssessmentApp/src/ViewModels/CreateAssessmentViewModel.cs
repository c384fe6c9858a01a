/*
 * Drives the first of four pages of a risk assessment form, either for a new assessment or for
 * editing one passed in by the caller. A new assessment gets a fresh Guid and the signed-in user's
 * full name as assessor, while an edited one is flagged IsEditMode. The constructor finds the
 * "location" and "datePicker" controls by name and hooks the picker's Unfocused event. It then
 * reloads any saved fields from the local database by the model's Id. The next-page action
 * validates five fields, copies them into the model, updates or inserts it according to
 * IsEditMode, and pushes the PersonsAffected page with that same model.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Acr.UserDialogs;
using RiskAssessmentApp.Views;
using RiskAssessmentApp.Models;
using System.ComponentModel;
using System.Threading.Tasks;

namespace RiskAssessmentApp.ViewModels
{
    public class CreateAssessmentViewModel : BaseViewModel
    {
        private Entry location;
        private DatePicker datePicker;
        private string assessor;
        private string internalReference;
        private DateTime date;
        private string assessmentDate;
        private string assessmentLocation;
        private string assessmentTitle;
        private string assessmentDescription;
        private string currentPage;
        private string totalPages;
        public Guid SelectedDraftId { get; set; }
        public CreateAssessmentViewModel(ContentPage view, RiskAssessmentModel selectedData) : base(view)
        {
            try
            {
                CurrentPage = "1";
                TotalPages = "4";
                // Date starts at now but AssessmentDate stays null, so Validation rejects the form
                // until the user leaves the date picker or saved data is loaded.
                Date = DateTime.Now;
                location = m_View.FindByName<Entry>("location");
                datePicker = m_View.FindByName<DatePicker>("datePicker");
                // The handler is attached once here and never removed; every time the picker loses
                // focus, Date and AssessmentDate are rewritten from it.
                datePicker.Unfocused += DatePicker_Unfocused;
                RiskAssessmentModelData = new RiskAssessmentModel();
                if (selectedData != null)
                {
                    // The caller's instance is kept, not copied, so values written on this page
                    // also change the object the caller holds.
                    RiskAssessmentModelData = selectedData;
                    RiskAssessmentModelData.IsEditMode = true;
                }
                else
                {
                    RiskAssessmentModelData.Id = Guid.NewGuid();
                    RiskAssessmentModelData.IsEditMode = false;
                    // Only new assessments get the assessor prefilled; the call is not awaited, so
                    // Assessor fills in after construction.
                    DisplayUserName();
                }
                // Not awaited. A new Guid matches no saved row, so nothing changes; in edit mode
                // the stored values replace whatever the bindings hold.
                GetLocalData();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }      
       
        /// <summary>
        /// Sets Assessor to FirstName, a space and LastName of the user whose AccountId equals the
        /// "AccountID" application property; exceptions are not caught here.
        /// </summary>
        private async void DisplayUserName()
        {
            var users = await App.Database.GetUsersAsync();
            if (users != null)
            {
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("AccountID"))
                {
                    var accountId = Xamarin.Forms.Application.Current.Properties["AccountID"].ToString();
                    var userModelData = users.Where(x => x.AccountId == accountId).FirstOrDefault();
                    if(userModelData != null) 
                    {
                        Assessor = userModelData.FirstName + " " + userModelData.LastName;
                    }
                }
            }
        }
        private async Task GetLocalData()
        {
            try
            {
            var draftData = await App.Database.GetRiskAssessment();
            if (draftData != null)
            {
                // Matches on the model's Id and uses the first saved row if several share it.
                var result = draftData.Where(x => x.Id == RiskAssessmentModelData.Id).ToList();
                if (result != null && result.Count > 0)
                {
                    var data = result.FirstOrDefault();
                    Assessor = data.AssessorName;
                    InternalReference = data.InternalReference;
                    // The display string uses Constants.DateFormat, while Date keeps the full
                    // stored DateTime including its time of day.
                    AssessmentDate = data.AssessmentDate.ToString(Constants.DateFormat);
                    Date = data.AssessmentDate;

                    AssessmentLocation = data.AssessmentLocation;
                    AssessmentTitle = data.AssessmentTitle;
                    AssessmentDescription = data.AssessmentDescription;

                }

            }
            }catch(Exception ex)
            {
                HandleException(ex);
            }
        }
        private void DatePicker_Unfocused(object sender, FocusEventArgs e)
        {
            // Keeps the picked day but takes the time of day from the clock. For example, picking
            // the 3rd at 14:05:09 gives the 3rd at 14:05:09, while AssessmentDate shows only the
            // date part in Constants.DateFormat.
            DateTime dt = new DateTime(datePicker.Date.Year, datePicker.Date.Month, datePicker.Date.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            AssessmentDate = dt.Date.ToString(Constants.DateFormat);
            Date = dt;
        }
        /// <summary>
        /// The model being created or edited; it is filled from the page fields on save and handed
        /// on to the next page.
        /// </summary>
        private RiskAssessmentModel RiskAssessmentModelData { get; set; }
        /// <summary>
        /// Checks assessor, date, location, title and description in that order and alerts only on
        /// the first empty one. Strings made only of spaces pass, and InternalReference is never
        /// required.
        /// </summary>
        public bool Validation()
        {
            if (string.IsNullOrEmpty(Assessor))
            {
                UserDialogs.Instance.Alert("Please provide assessor name", "Alert", "OK");
                return false;
            }
            if (string.IsNullOrEmpty(AssessmentDate))
            {
                UserDialogs.Instance.Alert("Please select date", "Alert", "OK");
                return false;
            }
            if (string.IsNullOrEmpty(AssessmentLocation))
            {
                UserDialogs.Instance.Alert("Please provide location", "Alert", "OK");
                return false;
            }
            if (string.IsNullOrEmpty(AssessmentTitle))
            {
                UserDialogs.Instance.Alert("Please provide assessment title", "Alert", "OK");
                return false;
            }
            if (string.IsNullOrEmpty(AssessmentDescription))
            {
                UserDialogs.Instance.Alert("Please provide assessment description", "Alert", "OK");
                return false;
            }
            return true;
        }
        /// <summary>
        /// The parameter names the next control to focus, letting the keyboard's next action move
        /// through the form.
        /// </summary>
        public ICommand NextCommand => new Command<string>(async (param) =>
        {
            await NextCommandAction(param);
        });
        public ICommand OpenDatePickerCommand => new Command(async () =>
        {
            await OpenDatePickerCommandAction();
        });
        public ICommand BackClicked => new Command(async () =>
        {
            await BackClickedAction();
        });
        public ICommand NextPageCommand => new Command(async () =>
        {
            await NextPageCommandAction();
        });
        public async Task NextPageCommandAction()
        {
            try
            {
                await SingleRun(async () =>
                {
                    // Shown before validation, so each branch below and the catch must hide it; a
                    // failed validation hides it and leaves the page in place.
                    UserDialogs.Instance.ShowLoading();
                    if (Validation())
                    {
                        RiskAssessmentModelData.AssessorName = Assessor;
                        // Every save from this page marks the assessment incomplete, because the
                        // remaining pages still have to be filled.
                        RiskAssessmentModelData.IsInComplete = true;

                        RiskAssessmentModelData.InternalReference = InternalReference;
                        // The time of day is taken again at save, so the stored time is the moment
                        // of saving, not the moment of picking.
                        RiskAssessmentModelData.AssessmentDate = new DateTime(Date.Year, Date.Month, Date.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                        RiskAssessmentModelData.AssessmentLocation = AssessmentLocation;
                        RiskAssessmentModelData.AssessmentTitle = AssessmentTitle;
                        RiskAssessmentModelData.AssessmentDescription = AssessmentDescription;
                        // New models get IsEditMode false in the constructor and are inserted;
                        // models passed in are updated in place in the database.
                        if (RiskAssessmentModelData.IsEditMode)
                        {
                            await App.Database.UpdateRiskAssessment(RiskAssessmentModelData);
                        }
                        else
                        {
                            await App.Database.SaveRiskAssessment(RiskAssessmentModelData);
                        }
                        UserDialogs.Instance.HideLoading();
                        await m_View.Navigation.PushAsync(new Views.PersonsAffected(RiskAssessmentModelData));
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();
                    }
                });
            }
            catch (Exception exception)
            {
                UserDialogs.Instance.HideLoading();
                HandleException(exception);
            }
        }
        public async Task BackClickedAction()
        {
            // Returns all the way to the root page, not just one page back, and does not save.
            await m_View.Navigation.PopToRootAsync();
        }
        /// <summary>
        /// Maps control names to their types: Entry for internalReference and assessmentTitle,
        /// DatePicker for datePicker, and Editor for assessmentDescription. Any other name does
        /// nothing, and a lookup that fails makes Focus throw, which is caught and logged.
        /// </summary>
        public async Task NextCommandAction(string param)
        {
            try
            {
                if (param == "internalReference")
                {
                    m_View.FindByName<Entry>(param).Focus();
                }
                else if (param == "datePicker")
                {
                    m_View.FindByName<DatePicker>(param).Focus();
                }
                else if (param == "assessmentTitle")
                {
                    m_View.FindByName<Entry>(param).Focus();
                }
                else if (param == "assessmentDescription")
                {
                    m_View.FindByName<Editor>(param).Focus();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Unfocused Event Error:- " + e.Message);
            }
        }

        /// <summary>
        /// After the picker gains focus, its Unfocused handler writes the chosen date back into
        /// Date and AssessmentDate.
        /// </summary>
        public async Task OpenDatePickerCommandAction()
        {
            m_View.FindByName<DatePicker>("datePicker").Focus();
        }
        /// <summary>
        /// These properties raise change notifications under literal names, so renaming one means
        /// updating its string too, or bindings stop refreshing.
        /// </summary>
        public string Assessor
        {
            get => assessor;
            set
            {
                assessor = value;
                OnPropertyChanged("Assessor");
            }
        }
        public string InternalReference
        {
            get => internalReference;
            set
            {
                internalReference = value;
                OnPropertyChanged("InternalReference");
            }
        }
        public DateTime Date
        {
            get => date;
            set
            {
                date = value;
                OnPropertyChanged("Date");
            }
        }
        public string AssessmentDate
        {
            get => assessmentDate;
            set
            {
                assessmentDate = value;
                OnPropertyChanged("AssessmentDate");
            }
        }
        public string AssessmentLocation
        {
            get => assessmentLocation;
            set
            {
                assessmentLocation = value;
                OnPropertyChanged("AssessmentLocation");
            }
        }
        public string AssessmentTitle
        {
            get => assessmentTitle;
            set
            {
                assessmentTitle = value;
                OnPropertyChanged("AssessmentTitle");
            }
        }
        public string AssessmentDescription
        {
            get => assessmentDescription;
            set
            {
                assessmentDescription = value;
                OnPropertyChanged("AssessmentDescription");
            }
        }
        /// <summary>
        /// CurrentPage and TotalPages are strings for the page indicator and are set only in the
        /// constructor.
        /// </summary>
        public string CurrentPage
        {
            get => currentPage;
            set
            {
                currentPage = value;
                OnPropertyChanged("CurrentPage");
            }
        }
        public string TotalPages
        {
            get => totalPages;
            set
            {
                totalPages = value;
                OnPropertyChanged("TotalPages");
            }
        }
    }
}
