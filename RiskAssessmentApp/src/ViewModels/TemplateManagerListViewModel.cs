/*
 * Drives the template manager page. LoadData builds Templates from the service list or, offline,
 * from the stored copies, marks stored ones with Correct.png, and shortens descriptions to fit the
 * page width. Tapping a template sets SelectedTemplateData and opens an action popup, and the
 * popup's download, start and delete commands all act on that selection. Downloading saves the
 * full template locally; starting turns the stored copy into a new incomplete assessment with
 * hazard records and opens the assessment page. The popup actions run inside SingleRun and catch
 * their own exceptions.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using RiskAssessmentApp.Models;
using RiskAssessmentApp.Services;
using RiskAssessmentApp.Views;
using RiskAssessmentApp.Views.popup;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RiskAssessmentApp.ViewModels
{
    /// <summary>
    /// View model for the template list and its action popup. Templates come from the service and
    /// are marked when a copy is stored on the device; offline only the stored copies are listed.
    /// </summary>
    public class TemplateManagerListViewModel : BaseViewModel
    {
        /// <summary>
        /// Exactly one platform flag is true on iOS or Android, and both are false elsewhere. These
        /// flags and IsIncidentNotCompleted raise no change notice, so the view sees only the
        /// values set here.
        /// </summary>
        public TemplateManagerListViewModel(ContentPage view) : base(view)
        {
            ForIOSDescription = Device.RuntimePlatform == Device.iOS;
            ForAndroidDescription = Device.RuntimePlatform == Device.Android;
            IsIncidentNotCompleted = true;
        }

        /// <summary>
        /// LoadData replaces this collection whole; the setter raises the change so the list
        /// rebinds to the new collection.
        /// </summary>
        ObservableCollection<TemplateManagerResponseModel> templates;
        public ObservableCollection<TemplateManagerResponseModel> Templates
        {
            get
            {
                return templates;
            }
            set
            {
                templates = value;
                OnPropertyChanged(nameof(Templates));
            }
        }

        TemplateManagerResponseModel selectedTemplateData;
        public TemplateManagerResponseModel SelectedTemplateData
        {
            get
            {
                return selectedTemplateData;
            }
            set
            {
                // SelectedTemplateTitle is derived from this value, so its change is raised here
                // too. TemplateActionCommandAction sets the selection before opening the popup,
                // and the download, start and delete actions read it.
                selectedTemplateData = value;
                OnPropertyChanged(nameof(SelectedTemplateData));
                OnPropertyChanged(nameof(SelectedTemplateTitle));
            }
        }

        /// <summary>
        /// The popup header shows the title of the chosen template.
        /// </summary>
        public string SelectedTemplateTitle
        {
            get
            {
                return SelectedTemplateData?.Title;
            }
        }

        public bool ForIOSDescription { get; set; }

        public bool ForAndroidDescription { get; set; }

        public bool IsIncidentNotCompleted { get; set; }

        #region Commands
        public ICommand BackCommand
        {
            get
            {
                return new Command(async () => await m_View.Navigation.PopAsync());
            }
        }

        public ICommand TemplateActionCommand
        {
            get
            {
                // The tapped list item arrives as the parameter and becomes the popup's selection.
                return new Command<TemplateManagerResponseModel>(async (param) => await TemplateActionCommandAction(param));
            }
        }

        public ICommand TemplateReadMoreCommand
        {
            get
            {
                return new Command<TemplateManagerResponseModel>(TemplateReadMoreCommandAction);
            }
        }

        public ICommand CloseButtonClicked
        {
            get
            {
                // Closes the topmost popup, which is the action popup pushed when a template was
                // tapped.
                return new Command(async () => await SingleRun(async () => await PopupNavigation.Instance.PopAsync()));
            }
        }

        public ICommand DownloadTemplateAssessmentCommand
        {
            get
            {
                // The popup passes a mode string; DownloadTemplateAssessmentCommandAction decides
                // what each value does.
                return new Command<string>(async (param) => await DownloadTemplateAssessmentCommandAction(param));
            }
        }

        public ICommand StartTemplateAssessmentCommand
        {
            get
            {
                // Starts from the stored copy of the current selection.
                return new Command<string>(async (param) => await StartTemplateAssessmentCommandAction());
            }
        }

        public ICommand DeleteTemplateAssessmentCommand
        {
            get
            {
                return new Command(async () => await DeleteTemplateAssessmentCommandAction());
            }
        }
        #endregion

        #region Delegates
        /// <summary>
        /// The popup offers download for a template not stored yet, update for a stored copy older
        /// than the service's, and start for an up-to-date copy.
        /// </summary>
        async Task TemplateActionCommandAction(TemplateManagerResponseModel param)
        {
            try
            {
                await SingleRun(async () =>
                {
                    SelectedTemplateData = param;
                    // Stored templates are read on every tap, so a copy saved or deleted since
                    // LoadData is counted correctly.
                    var storedTemplate = (await App.Database.GetTemplates()).FirstOrDefault(x => x.TemplateReference == param.TemplateReference);
                    bool isDownloaded = storedTemplate != null;
                    // A stored LastUpdated earlier than the service's gives isDownloaded true and
                    // isUpToDate false. A copy saved by this class keeps the service list's
                    // LastUpdated, so right after a download the two are equal and the copy counts
                    // as up to date.
                    bool isUpToDate = isDownloaded && storedTemplate.LastUpdated >= param.LastUpdated;
                    await PopupNavigation.Instance.PushAsync(new TemplateManagerActionPopup(this, isDownloaded, isUpToDate), true);
                });
            }
            catch (Exception ex)
            {
                WriteExceptionToConsole(ex);
            }
        }

        /// <summary>
        /// Toggles an item between its full and shortened description using its link text. An item
        /// with empty link text, being short enough already, is left as it is.
        /// </summary>
        void TemplateReadMoreCommandAction(TemplateManagerResponseModel param)
        {
            if (param.readMoreText == "Read More")
            {
                // Shows the full text with no line limit (-1).
                param.smallDescription = param.Description + " ";
                param.readMoreText = "Read Less";
                param.MaxLinesDescription = -1;
            }
            else if (param.readMoreText == "Read Less")
            {
                // Shortens again at the current page width, so collapsing after a rotation fits
                // the new width.
                ShortenDescription(param, DescriptionLength());
            }
        }

        /// <summary>
        /// "download" only stores the template; "downloadAndStart" and "updateAndStart" then start
        /// an assessment from the stored copy.
        /// </summary>
        async Task DownloadTemplateAssessmentCommandAction(string param)
        {
            try
            {
                await SingleRun(async () =>
                {
                    // Captured once, so a change to the selection during the awaits below does not
                    // change which template is saved and marked.
                    var selectedTemplate = SelectedTemplateData;
                    // Offline, the method only shows an alert and stores nothing.
                    if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    {
                        UserDialogs.Instance.Alert("Check Your Internet connection and try again");
                        return;
                    }
                    // Every exit after this point hides the loading dialog, the catch below
                    // included.
                    UserDialogs.Instance.ShowLoading();
                    using (var cts = new CancellationTokenSource())
                    {
                        // Fetches the full template by its reference. A null or unsuccessful
                        // response stops here and alerts with the service's error message, or with
                        // the exception's message when there is none.
                        var requestResult = await UserManager.Instance.GetTemplate(new SingleTemplateRequestModel(), selectedTemplate.TemplateReference, cts.Token);
                        var response = requestResult.responseModel;
                        if (response == null || !response.IsSuccess)
                        {
                            UserDialogs.Instance.HideLoading();
                            UserDialogs.Instance.Alert(response?.ErrorMessage ?? response?.ErrorException?.Message, "Template Alert", "Ok");
                            return;
                        }
                        // The nested lists are stored as JSON text, and StartAssessment
                        // deserializes them. LastUpdated comes from the list entry, not from the
                        // response, so TemplateActionCommandAction treats this copy as up to date.
                        TemplateManagerModel template = new TemplateManagerModel
                        {
                            TemplateReference = selectedTemplate.TemplateReference,
                            Title = response.Title,
                            Description = response.Description,
                            LastUpdated = selectedTemplate.LastUpdated,
                            OverallScore = response.OverallScore,
                            PersonsAffected = JsonConvert.SerializeObject(response.PersonsAffected),
                            Activities = JsonConvert.SerializeObject(response.Activities),
                            Hazards = JsonConvert.SerializeObject(response.Hazards)
                        };
                        // SaveTemplate replaces a stored copy with the same reference, so an
                        // update overwrites the older copy.
                        await App.Database.SaveTemplate(template);
                        // Marks the list item as stored without reloading the list.
                        selectedTemplate.StatusImage = "Correct.png";
                        UserDialogs.Instance.HideLoading();
                        // The action popup is closed before StartAssessment pushes the assessment
                        // page.
                        await PopupNavigation.Instance.PopAsync();
                        // Any mode other than exactly "download", such as "downloadAndStart" or
                        // "updateAndStart", goes on to start an assessment.
                        if (param != "download")
                        {
                            await StartAssessment(template);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                // Hides the loading dialog in case the failure came after ShowLoading or inside
                // StartAssessment.
                UserDialogs.Instance.HideLoading();
                WriteExceptionToConsole(ex);
            }
        }

        async Task StartTemplateAssessmentCommandAction()
        {
            try
            {
                await SingleRun(async () =>
                {
                    var reference = SelectedTemplateData.TemplateReference;
                    // Uses the stored copy rather than the service entry, because only the stored
                    // copy holds the activities, hazards and persons that StartAssessment needs.
                    var template = (await App.Database.GetTemplates()).FirstOrDefault(x => x.TemplateReference == reference);
                    await PopupNavigation.Instance.PopAsync();
                    await StartAssessment(template);
                });
            }
            catch (Exception ex)
            {
                // StartAssessment shows its own loading dialog, so a failure inside it is hidden
                // here.
                UserDialogs.Instance.HideLoading();
                WriteExceptionToConsole(ex);
            }
        }

        async Task DeleteTemplateAssessmentCommandAction()
        {
            try
            {
                await SingleRun(async () =>
                {
                    await App.Database.DeleteTemplate(new TemplateManagerModel { TemplateReference = SelectedTemplateData.TemplateReference });
                    await PopupNavigation.Instance.PopAsync();
                });
                // Reloads after SingleRun completes, so the deleted template loses its stored mark
                // or, offline, drops out of the list.
                await LoadData();
            }
            catch (Exception ex)
            {
                WriteExceptionToConsole(ex);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Online the service's list is shown, each template marked when a copy is stored;
        /// offline, or when the service cannot be reached, the stored copies are listed.
        /// </summary>
        public async Task LoadData()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                // Read first, so both the online and the offline paths can mark stored templates.
                var storedTemplates = await App.Database.GetTemplates();
                List<TemplateManagerResponseModel> templates = null;
                // Without internet access, templates stays null and the stored copies are listed
                // instead.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    using (var cts = new CancellationTokenSource())
                    {
                        var requestResult = await UserManager.Instance.GetTemplateList(new TemplateManagerRequestModel(), cts.Token);
                        // A failed request shows the error and leaves templates null, so the
                        // stored copies are listed as the fallback.
                        if (requestResult.serviceResponse != null && requestResult.serviceResponse.ErrorException != null)
                        {
                            UserDialogs.Instance.HideLoading();
                            // The spinner is hidden before awaiting the alert, which waits for the
                            // user's answer, and it is hidden again at the end.
                            await m_View.DisplayAlert("Template Alert", requestResult.serviceResponse.ErrorException.Message, "Ok");
                        }
                        else
                        {
                            // A service reached without error that returns no model gives an empty
                            // list, not the stored copies, so the page shows the no-data label.
                            templates = requestResult.responseModel ?? new List<TemplateManagerResponseModel>();
                        }
                    }
                }
                if (templates == null)
                {
                    // Copies from each stored row only the fields the list shows.
                    templates = storedTemplates.Select(x => new TemplateManagerResponseModel { TemplateReference = x.TemplateReference, Title = x.Title, Description = x.Description, LastUpdated = x.LastUpdated }).ToList();
                }
                // If the service lists A, B and C and only A is stored, only A gets Correct.png.
                // In the offline path every item came from storage, so each one is marked.
                foreach (var item in templates)
                {
                    if (storedTemplates.Any(x => x.TemplateReference == item.TemplateReference))
                    {
                        item.StatusImage = "Correct.png";
                    }
                }
                Templates = new ObservableCollection<TemplateManagerResponseModel>(templates);
                // The label and the list are toggled as opposites: with 0 templates only the
                // templateData label is visible.
                m_View.FindByName<Label>("templateData").IsVisible = Templates.Count == 0;
                m_View.FindByName<ListView>("templateList").IsVisible = Templates.Count > 0;
                // Must follow the Templates assignment, since it shortens the items of the new
                // collection.
                ReadMoreTextMethod();
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                // Any failure above, a database read included, ends here; HandleException runs
                // before the loading dialog is hidden.
                HandleException(ex);
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Shortens each description that does not fit in the page width to about two lines,
        /// followed by "Read More". Runs on every size change, so expanded descriptions close.
        /// </summary>
        public void ReadMoreTextMethod()
        {
            // Returns early when LoadData has not yet filled Templates, as on a size change before
            // the first load.
            if (Templates == null)
            {
                return;
            }
            // Works out the length once, at the current page width, and uses it for every item.
            int length = DescriptionLength();
            foreach (var item in Templates)
            {
                ShortenDescription(item, length);
            }
        }

        /// <summary>
        /// About two lines of 14-point text at the page width; 100 characters before layout.
        /// </summary>
        int DescriptionLength()
        {
            // A page 360 units wide gives 90 characters. Before the first layout Width is not
            // positive, so 100 is used.
            return m_View.Width > 0 ? (int)(m_View.Width / 4) : 100;
        }

        void ShortenDescription(TemplateManagerResponseModel item, int length)
        {
            var description = item.Description ?? string.Empty;
            // At a length of 90, a 150-character description becomes its first 90 characters plus
            // "... " with a three-line limit. A description of exactly 90 characters is shown
            // whole, and its empty link text makes TemplateReadMoreCommandAction ignore it.
            if (description.Length > length)
            {
                item.smallDescription = description.Substring(0, length) + "... ";
                item.readMoreText = "Read More";
                item.MaxLinesDescription = 3;
            }
            else
            {
                item.smallDescription = description;
                item.readMoreText = string.Empty;
                item.MaxLinesDescription = -1;
            }
        }

        /// <summary>
        /// Saves a new incomplete assessment from the stored template, with its persons affected and
        /// one hazard record per template activity (or per hazard when it has no activity), then
        /// opens the details page on it.
        /// </summary>
        async Task StartAssessment(TemplateManagerModel template)
        {
            // Each step below writes to the database. The loading dialog stays up until the page
            // is pushed; on failure both callers' catch blocks hide it.
            UserDialogs.Instance.ShowLoading();
            // The new Guid ties this assessment to every hazard record saved below through
            // ReferenceId.
            RiskAssessmentModel model = new RiskAssessmentModel
            {
                Id = Guid.NewGuid(),
                TemplateReference = template.TemplateReference,
                AssessmentTitle = template.Title,
                AssessmentDescription = template.Description,
                AssessmentDate = DateTime.Now,
                IsInComplete = true
            };
            var users = await App.Database.GetUsersAsync();
            // The assessor name is filled in only when a stored user's AccountId matches the
            // AccountID application property; otherwise it stays unset.
            if (users != null && Application.Current.Properties.ContainsKey("AccountID"))
            {
                var user = users.FirstOrDefault(x => x.AccountId == Application.Current.Properties["AccountID"].ToString());
                if (user != null)
                {
                    model.AssessorName = user.FirstName + " " + user.LastName;
                }
            }
            // The template gives each count as text; the persons page edits optionValueCount.
            var persons = JsonConvert.DeserializeObject<List<PersonsAffectedModel>>(template.PersonsAffected ?? "null");
            // A missing PersonsAffected becomes the JSON text null, which deserializes to null, so
            // the assessment keeps no persons; an empty list is skipped in the same way.
            if (persons != null && persons.Count > 0)
            {
                foreach (var person in persons)
                {
                    // "3" gives 3 and a checked person; empty or non-numeric text fails TryParse,
                    // leaving 0 and unchecked.
                    int.TryParse(person.optionCount, out int count);
                    person.optionValueCount = count;
                    person.IsChecked = count > 0;
                }
                model.PersonAffected = JsonConvert.SerializeObject(persons);
            }
            // Saved before the hazard records, which point at model.Id.
            await App.Database.SaveRiskAssessment(model);

            var settings = await App.Database.GetAppSettingsAsync();
            // Missing settings or empty fields give empty lists, so the lookups below find nothing
            // instead of failing.
            var hazardTypes = string.IsNullOrWhiteSpace(settings?.HazardTypes) ? new List<HazardTypesModel>() : JsonConvert.DeserializeObject<List<HazardTypesModel>>(settings.HazardTypes);
            var severities = string.IsNullOrWhiteSpace(settings?.Severity) ? new List<SeverityModel>() : JsonConvert.DeserializeObject<List<SeverityModel>>(settings.Severity);
            var likelihoods = string.IsNullOrWhiteSpace(settings?.Likelihood) ? new List<LikelihoodModel>() : JsonConvert.DeserializeObject<List<LikelihoodModel>>(settings.Likelihood);
            var matrix = string.IsNullOrWhiteSpace(settings?.Matrix) ? new List<MatrixModel>() : JsonConvert.DeserializeObject<List<MatrixModel>>(settings.Matrix);
            // A missing activity or hazard list is treated as empty.
            var activities = JsonConvert.DeserializeObject<List<string>>(template.Activities ?? "null") ?? new List<string>();
            var hazards = JsonConvert.DeserializeObject<List<HazardTemplateModel>>(template.Hazards ?? "null") ?? new List<HazardTemplateModel>();

            // A hazard's ActivityId is the 1-based position of its activity in Activities; a hazard
            // outside them gets a record of its own with no activity name, as on the hazard page.
            var records = activities.Select((name, index) => (TemplateActivityId: (int?)(index + 1), ActivityName: name, Hazards: hazards.Where(h => h.ActivityId == index + 1).ToList()))
                .Concat(hazards.Where(h => h.ActivityId < 1 || h.ActivityId > activities.Count).Select(h => (TemplateActivityId: (int?)null, ActivityName: string.Empty, Hazards: new List<HazardTemplateModel> { h })));
            // records is a lazy query, enumerated once here. Activities [Lifting, Driving] with
            // hazards whose ActivityId is 1, 1, 2 and 0 give three records: Lifting with two
            // hazards, Driving with one, and a nameless record for the ActivityId 0 hazard. An
            // activity with no hazards still gets a record, saved with an empty JSON list.
            foreach (var record in records)
            {
                List<HazardListModel> hazardList = new List<HazardListModel>();
                foreach (var hazard in record.Hazards)
                {
                    // The rating is the matrix cell for the current likelihood and severity. With
                    // no matching cell, Status is empty and no status image is set.
                    var rating = matrix.FirstOrDefault(x => x.likelihoodValue == hazard.CurrentLikelihood && x.severityValue == hazard.CurrentSeverity);
                    // Each index is the option's position in the synced settings list, and is -1
                    // when the value is absent; title is then null. Remedial due dates use
                    // Constants.DateFormat under the invariant culture.
                    hazardList.Add(new HazardListModel
                    {
                        SubId = Guid.NewGuid(),
                        title = hazardTypes.FirstOrDefault(x => x.optionValue == hazard.HazardType)?.optionTitle,
                        subtitle = hazard.Description,
                        ControlMeasure = hazard.CurrentControls,
                        HazardTypeOptionValue = hazard.HazardType,
                        SelectedHazardTypeIndex = hazardTypes.FindIndex(x => x.optionValue == hazard.HazardType),
                        CSaverityOptionValue = hazard.CurrentSeverity,
                        CLikelyHoodOptionValue = hazard.CurrentLikelihood,
                        PSaverityOptionValue = hazard.PotentialSeverity,
                        PLikelyHoodOptionValue = hazard.PotentialLikelihood,
                        CSaverityIndex = severities.FindIndex(x => x.optionValue == hazard.CurrentSeverity),
                        CLikelyHoodIndex = likelihoods.FindIndex(x => x.optionValue == hazard.CurrentLikelihood),
                        PSaverityIndex = severities.FindIndex(x => x.optionValue == hazard.PotentialSeverity),
                        PLikelyHoodIndex = likelihoods.FindIndex(x => x.optionValue == hazard.PotentialLikelihood),
                        Status = rating != null ? rating.scoreTitle : string.Empty,
                        StatusImageName = rating != null ? await HazardStatusImage(rating.scoreValue) : null,
                        HazardActionList = new ObservableCollection<HazardActionModel>((hazard.RemedialActions ?? new List<RemedialAction>()).Select(a => new HazardActionModel
                        {
                            HazardActionId = Guid.NewGuid(),
                            HazardAction = a.ActionText,
                            HazardPerson = a.IssuedTo,
                            HazardDueDateText = a.DueDate.ToString(Constants.DateFormat, CultureInfo.InvariantCulture)
                        }))
                    });
                }
                // One HazardMainModel is saved per record, linked to the assessment by
                // ReferenceId. TemplateActivityId is null for a hazard outside the activity list.
                await App.Database.SaveHazardListing(new HazardMainModel
                {
                    MainId = Guid.NewGuid(),
                    TemplateActivityId = record.TemplateActivityId,
                    ReferenceId = model.Id,
                    ActivityName = record.ActivityName,
                    HazardJsonList = JsonConvert.SerializeObject(hazardList)
                });
            }
            UserDialogs.Instance.HideLoading();
            // The page opens on the same model that was saved, after the loading dialog is hidden.
            await m_View.Navigation.PushAsync(new CreateAssessmentPage(model));
        }
        #endregion
    }
}
