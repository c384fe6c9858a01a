/*
 * These xUnit tests drive the template manager through the harness's Screen and then check what
 * reached App.Database. OpenTemplates signs in and navigates to the template list, and Choose taps
 * a row and then an action in its popup. Records reads back the hazard records that an assessment
 * produced. Every test shares the "app" collection fixture, and some tests change the harness's
 * service templates or the network environment variable to set up their case. The Single and Empty
 * checks on the database expect no templates or assessments left from earlier tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidHost;
using Newtonsoft.Json;
using RiskAssessmentApp.Models;
using Xunit;

namespace RiskAssessmentApp.Tests
{
    /// <summary>Template manager: list, download, start, update and remove a template.</summary>
    [Collection("app")]
    public class TemplateTests
    {
        /// <summary>
        /// Fixture shared across the "app" collection; it supplies SignIn and the Service whose
        /// template list the tests edit.
        /// </summary>
        readonly AppHarness app;

        public TemplateTests(AppHarness app)
        {
            this.app = app;
        }

        /// <summary>
        /// With no screen, this signs in fresh. Passing an existing screen reuses it after the test
        /// has navigated back. Either way it asserts that the list page was reached before
        /// returning.
        /// </summary>
        Screen OpenTemplates(Screen screen = null)
        {
            screen = screen ?? app.SignIn();
            screen.Tap("Create a new Risk Assessment");
            screen.Tap("Select Template");
            Assert.Equal("TemplateManagerList", screen.PageName);
            return screen;
        }

        /// <summary>
        /// Taps the template row, asserts that the action popup opened, then taps the action. It
        /// returns the same screen so callers can chain another Choose on it.
        /// </summary>
        static Screen Choose(Screen screen, string title, string action)
        {
            screen.Tap(title);
            Assert.Equal("TemplateManagerActionPopup", screen.PageName);
            screen.Tap(action);
            return screen;
        }

        /// <summary>
        /// Blocks on Result and keeps only hazard records whose ReferenceId is the assessment's Id.
        /// Ordering by ActivityId makes index 0 the first activity's record.
        /// </summary>
        static List<HazardMainModel> Records(RiskAssessmentModel assessment) =>
            App.Database.GetHazardListing().Result.Where(x => x.ReferenceId == assessment.Id).OrderBy(x => x.ActivityId).ToList();

        [Fact]
        public void ListShowsTheServiceTemplatesAndReadMoreExpandsTheLongDescription()
        {
            var screen = OpenTemplates();
            var text = screen.Text();
            // A template not yet on the device shows IncompleteIcon.png before its title and
            // description.
            Assert.Contains("[image IncompleteIcon.png] | Warehouse loading bay | Loading and unloading of deliveries at the bay.", text);
            Assert.Contains("... Read More", text);
            Assert.DoesNotContain("who work in the office", text);
            // Tapping the description toggles the long text, and the link changes from Read More
            // to Read Less.
            screen.Tap("iOStemplateDescription");
            Assert.Contains("staff who work in the office. Read Less", screen.Text());
        }

        [Fact]
        public void DownloadStoresTheTemplateAndMarksItsRow()
        {
            var screen = Choose(OpenTemplates(), "Warehouse loading bay", "Download this Template");
            Assert.Equal("TemplateManagerList", screen.PageName);
            // After a download the popup closes and the row's icon becomes Correct.png.
            Assert.Contains("[image Correct.png] | Warehouse loading bay", screen.Text());
            var stored = App.Database.GetTemplates().Result.Single();
            Assert.Equal("TPL-002", stored.TemplateReference);
            // The stored timestamp equals the service's value; the update test changes that value
            // to make the service's copy newer.
            Assert.Equal(new DateTime(2024, 4, 10, 14, 30, 0), stored.LastUpdated);
            Assert.Contains("Fall from the dock edge", stored.Hazards);
        }

        [Fact]
        public void DownloadAndStartCreatesTheAssessmentWithActivitiesHazardsAndActions()
        {
            var screen = Choose(OpenTemplates(), "Office workstation assessment", "Download and Start the Assessment");
            Assert.Equal("CreateAssessmentPage", screen.PageName);
            Assert.Contains("[entry assessmentTitle (Assessment Title): \"Office workstation assessment\"]", screen.Text());
            var assessment = App.Database.GetRiskAssessment().Result.Single();
            Assert.Equal("TPL-001", assessment.TemplateReference);
            Assert.Equal("John Smith", assessment.AssessorName);
            var records = Records(assessment);
            Assert.Equal(new[] { "Desk work", "Filing and storage" }, records.Select(x => x.ActivityName));
            Assert.Equal(new int?[] { 1, 2 }, records.Select(x => x.TemplateActivityId));
            var lead = JsonConvert.DeserializeObject<List<HazardListModel>>(records[0].HazardJsonList)[0];
            // One tuple compares the hazard type, severity and likelihood indexes together with
            // the resulting status text and image.
            Assert.Equal((2, 2, 1, "Low-Medium", "LowMedium.png"), (lead.SelectedHazardTypeIndex, lead.CSaverityIndex, lead.CLikelyHoodIndex, lead.Status, lead.StatusImageName));

            screen.Type("location", "Head office");
            screen.Tap("Next");
            Assert.Contains("- Employees | [-] | 4 | [+]", screen.Text());
            screen.Tap("Next");
            var text = screen.Text();
            Assert.Equal("HazardListPage", screen.PageName);
            Assert.Contains("- Desk work | + Add Hazard | Electrical | Overloaded extension leads under desks | Low-Medium", text);
            Assert.Contains("Replace daisy-chained leads with a fixed socket | Due Date | 30/06/2024 | Person | Facilities", text);
            Assert.Contains("Book manual handling training", text);
        }

        [Fact]
        public void StartFromAStoredTemplateWithoutActivitiesGivesEachHazardItsOwnRecord()
        {
            var screen = Choose(OpenTemplates(), "Staff kitchen", "Download this Template");
            // The download returned to the list, so the same screen can open the popup again and
            // start from the stored copy.
            Choose(screen, "Staff kitchen", "Start the Assessment");
            Assert.Equal("CreateAssessmentPage", screen.PageName);
            var records = Records(App.Database.GetRiskAssessment().Result.Single());
            Assert.Equal(2, records.Count);
            // With no activities in the template, each record has an empty ActivityName and a null
            // TemplateActivityId.
            Assert.All(records, x => Assert.True(x.ActivityName == "" && x.TemplateActivityId == null));
            Assert.Contains("Cleaning products stored under the sink", records[1].HazardJsonList);
        }

        [Fact]
        public void UpdateAndStartDownloadsTheNewerTemplateAgain()
        {
            var screen = Choose(OpenTemplates(), "Warehouse loading bay", "Download this Template");
            // The service copy gets a LastUpdated one day newer and a new title, so the test can
            // tell which version ends up stored.
            var template = app.Service.Templates.Single(x => x.TemplateReference == "TPL-002");
            template.LastUpdated = template.LastUpdated.AddDays(1);
            template.Title = "Loading bay v2";
            // Leaving the list and reopening it through OpenTemplates(screen) makes it show the
            // changed title from the service.
            screen.Tap("BlackArrowIcon.png");
            Choose(OpenTemplates(screen), "Loading bay v2", "Update and start the assessment");
            Assert.Equal("CreateAssessmentPage", screen.PageName);
            var stored = App.Database.GetTemplates().Result.Single();
            // Single confirms that the stored template was replaced rather than added alongside
            // the old one.
            Assert.Equal(("Loading bay v2", template.LastUpdated), (stored.Title, stored.LastUpdated));
            Assert.Equal("Loading bay v2", App.Database.GetRiskAssessment().Result.Single().AssessmentTitle);
        }

        [Fact]
        public void RemoveDeletesTheStoredTemplateAndOffersDownloadAgain()
        {
            var screen = Choose(OpenTemplates(), "Staff kitchen", "Download this Template");
            Choose(screen, "Staff kitchen", "Remove the template from device");
            Assert.Empty(App.Database.GetTemplates().Result);
            Assert.Contains("[image IncompleteIcon.png] | Staff kitchen", screen.Text());
            screen.Tap("Staff kitchen");
            Assert.Contains("Download this Template", screen.Text());
        }

        [Fact]
        public void OfflineListsOnlyStoredTemplatesAndCannotDownload()
        {
            var screen = Choose(OpenTemplates(), "Staff kitchen", "Download this Template");
            // With RISKAPP_NETWORK_ACCESS set to None, the list shows only templates already
            // stored on the device.
            Environment.SetEnvironmentVariable("RISKAPP_NETWORK_ACCESS", "None");
            screen.Tap("BlackArrowIcon.png");
            OpenTemplates(screen);
            var text = screen.Text();
            Assert.Contains("[image Correct.png] | Staff kitchen", text);
            Assert.DoesNotContain("Warehouse loading bay", text);
            // Deleting the stored copy directly in the database means starting needs a download,
            // which fails offline.
            App.Database.DeleteTemplate(new TemplateManagerModel { TemplateReference = "TPL-003" }).Wait();
            Choose(screen, "Staff kitchen", "Download and Start the Assessment");
            Assert.Contains("Check Your Internet connection", screen.Text());
            Assert.Empty(App.Database.GetRiskAssessment().Result);
            screen.Tap("OK");
        }

        [Fact]
        public void ATemplateTheServiceNoLongerHasShowsItsErrorAndStoresNothing()
        {
            var screen = OpenTemplates();
            // Removing the template from the service after the list loaded keeps its row visible,
            // but the download then fails with the service's error.
            app.Service.Templates.RemoveAll(x => x.TemplateReference == "TPL-002");
            Choose(screen, "Warehouse loading bay", "Download and Start the Assessment");
            Assert.Contains("No template has the reference 'TPL-002'.", screen.Text());
            Assert.Empty(App.Database.GetTemplates().Result);
            Assert.Empty(App.Database.GetRiskAssessment().Result);
            screen.Tap("OK");
        }
    }
}
