/*
 * Covers the first two steps of a new risk assessment, the details page and the persons-affected
 * page, and the reopening or deleting of stored assessments from the dashboard. Tests pass through
 * the dashboard chooser, fill the details with AppHarness.FillDetails, and then check the
 * RiskAssessmentModel the app saves in App.Database, including the persons-affected answers it
 * keeps as a JSON array in PersonAffected. Several tests give app.SignIn a lambda that changes the
 * settings before sign-in, or null the service's settings, to steer which chooser or
 * persons-affected layout appears. Other tests write rows straight into the database, then use
 * Resume and the PIN so the dashboard reloads and shows them.
 */
using System;
using System.Linq;
using AndroidHost;
using Newtonsoft.Json;
using RiskAssessmentApp.Models;
using Xunit;

namespace RiskAssessmentApp.Tests
{
    /// <summary>Create an assessment (details, persons affected) and resume or delete it from the dashboard.</summary>
    [Collection("app")]
    public class CreateTests
    {
        /// <summary>
        /// The shared harness fixture, supplied by xUnit through the constructor.
        /// </summary>
        readonly AppHarness app;

        public CreateTests(AppHarness app)
        {
            this.app = app;
        }

        /// <summary>
        /// Expects exactly one stored assessment; Single throws if there are none or several, which
        /// fails the test.
        /// </summary>
        static RiskAssessmentModel Stored() => App.Database.GetRiskAssessment().Result.Single();

        [Fact]
        public void ChooserFollowsTheUseTemplatesSetting()
        {
            // With UseTemplates set to "n" the create button goes straight to the details page;
            // with the default sign-in it opens a popup offering a template or a blank assessment.
            var screen = app.SignIn(settings => settings.UseTemplates = "n");
            screen.Tap("Create a new Risk Assessment");
            Assert.Equal("CreateAssessmentPage", screen.PageName);

            screen = app.SignIn();
            screen.Tap("Create a new Risk Assessment");
            Assert.Equal("CreateRiskAssessmentPopup", screen.PageName);
            screen.Tap("Select Template");
            Assert.Equal("TemplateManagerList", screen.PageName);
            screen.Back();
            screen.Tap("Create a new Risk Assessment");
            screen.Tap("Create a Risk Assessment");
            Assert.Equal("CreateAssessmentPage", screen.PageName);
            // The assessor entry is prefilled with the signed-in user's name.
            Assert.Contains("[entry assessor (Assessor): \"John Smith\"]", screen.Text());
        }

        [Fact]
        public void DetailsNextStoresTheIncompleteAssessmentAndOpensPersonsAffected()
        {
            var screen = app.SignIn();
            // FillDetails fills the details and taps Next, which saves the assessment as
            // incomplete before the persons page opens.
            AppHarness.FillDetails(screen);
            Assert.Equal("PersonsAffected", screen.PageName);
            var stored = Stored();
            Assert.True(stored.IsInComplete);
            Assert.Equal(("John Smith", "Depot", "Forklift loading", "Loading bay"),
                (stored.AssessorName, stored.AssessmentLocation, stored.AssessmentTitle, stored.AssessmentDescription));
            // Only the day is compared, so any time of day in the stored value is ignored.
            Assert.Equal(new DateTime(2026, 5, 4), stored.AssessmentDate.Date);
        }

        [Fact]
        public void DetailsNextWithAnEmptyTitleAlertsAndStoresNothing()
        {
            var screen = app.SignIn();
            // An empty title fails validation before anything is saved, so the page stays on the
            // details.
            AppHarness.FillDetails(screen, title: "");
            Assert.Equal("CreateAssessmentPage", screen.PageName);
            Assert.Contains("!! ", screen.Text());
            Assert.Empty(App.Database.GetRiskAssessment().Result);
        }

        [Fact]
        public void PersonsAffectedCountersStoreTheAnswersAndOpenTheHazardList()
        {
            var screen = app.SignIn();
            AppHarness.FillDetails(screen);
            // Next with every counter still at zero raises an alert and stays on the page.
            screen.Tap("Next");
            Assert.Equal("PersonsAffected", screen.PageName);
            Assert.Contains("!! ", screen.Text());
            screen.Tap("OK");
            // Counter trace for the Employees row: 0, then + gives 1, + gives 2 and - gives 1,
            // which both the row text and the stored optionValueCount show.
            screen.Tap("+", 1);
            screen.Tap("+", 1);
            screen.Tap("-", 1);
            Assert.Contains("- Employees | [-] | 1 | [+]", screen.Text());
            screen.Tap("Next");
            Assert.Equal("HazardListPage", screen.PageName);
            // Every option is stored, touched or not, so Visitors is kept with a count of 0.
            var persons = JsonConvert.DeserializeObject<PersonsAffectedModel[]>(Stored().PersonAffected);
            Assert.Equal(1, persons.Single(p => p.optionTitle == "Employees").optionValueCount);
            Assert.Equal(0, persons.Single(p => p.optionTitle == "Visitors").optionValueCount);
        }

        [Fact]
        public void PersonsAffectedWithoutOptionsFromTheServiceAsksForAPersonType()
        {
            // With no person options in the settings the page has nothing to count, so Next asks
            // for a person type.
            var screen = app.SignIn(settings => settings.PersonsAffected = null);
            AppHarness.FillDetails(screen);
            screen.Tap("Next");
            Assert.Contains("Please provide at least one person type", screen.Text());
        }

        [Fact]
        public void WithoutServiceSettingsSignInEndsAndAStoredDraftReachesPersonsAffected()
        {
            var screen = app.Start();
            // The service's settings are nulled after start-up but before sign-in, and sign-in
            // still reaches the dashboard.
            app.Service.Settings = null;
            AppHarness.SignIn(screen);
            Assert.Equal("DashboardPage", screen.PageName);
            // A draft written straight to the database is picked up once Resume and the PIN reload
            // the dashboard.
            App.Database.SaveRiskAssessment(new RiskAssessmentModel { Id = Guid.NewGuid(), AssessmentTitle = "Draft one", AssessorName = "John Smith", AssessmentLocation = "Yard", AssessmentDescription = "Bay", AssessmentDate = new DateTime(2026, 5, 4), IsInComplete = true }).Wait();
            screen.Resume();
            AppHarness.EnterPin(screen, "1234");
            screen.Tap("Draft one");
            screen.Tap("Edit this Assessment");
            // Next on the reopened details reaches the persons page, which has no options, so its
            // own Next gives the same alert.
            screen.Tap("Next");
            Assert.Equal("PersonsAffected", screen.PageName);
            screen.Tap("Next");
            Assert.Contains("Please provide at least one person type", screen.Text());
        }

        [Fact]
        public void PersonsAffectedAsCheckboxShowsSwitchesWhoseChoiceIsStored()
        {
            // In checkbox mode the counters are replaced by switches, so no "[+]" is rendered.
            var screen = app.SignIn(settings => settings.PersonsAffectedAsCheckbox = "y");
            AppHarness.FillDetails(screen);
            Assert.DoesNotContain("[+]", screen.Text());
            // The switch is chosen by position rather than by label; the stored result shows that
            // this one belongs to Visitors.
            screen.Toggle(null, 3);
            screen.Tap("Next");
            Assert.Equal("HazardListPage", screen.PageName);
            var persons = JsonConvert.DeserializeObject<PersonsAffectedModel[]>(Stored().PersonAffected);
            Assert.Equal("Visitors", persons.Single(p => p.IsChecked).optionTitle);
        }

        [Fact]
        public void IncompleteRowEditsWithTheStoredValuesAndDeletes()
        {
            var screen = app.SignIn();
            AppHarness.FillDetails(screen);
            // The back arrow leaves the persons page for the dashboard, where the draft is now
            // listed.
            screen.Tap("LeftArrow.png");
            screen.Tap("Forklift loading");
            Assert.Equal("IncompleteAssessmentAction", screen.PageName);
            // The popup text starts with its header line followed by the assessment title.
            Assert.Contains($"popup {screen.PageName} ==\nForklift loading\n", screen.Text());
            screen.Tap("Edit this Assessment");
            Assert.Equal("CreateAssessmentPage", screen.PageName);
            // Editing reopens the details page with the stored title filled in.
            Assert.Contains("[entry assessmentTitle (Assessment Title): \"Forklift loading\"]", screen.Text());
            screen.Tap("Back");
            screen.Tap("Forklift loading");
            screen.Tap("Delete this Assessment");
            // Delete removes the row from the database and from the dashboard list.
            Assert.Empty(App.Database.GetRiskAssessment().Result);
            Assert.DoesNotContain("Forklift loading", screen.Text());
        }

        [Fact]
        public void UnsubmittedRowEditsAndDeletes()
        {
            var screen = app.SignIn();
            // A completed assessment shows as unsubmitted and opens a different popup from a
            // draft.
            App.Database.SaveRiskAssessment(new RiskAssessmentModel { Id = Guid.NewGuid(), AssessmentTitle = "Ready one", AssessmentLocation = "Yard", IsInComplete = false }).Wait();
            screen.Resume();
            AppHarness.EnterPin(screen, "1234");
            Assert.Contains("1\nUnsubmitted Risk Assessments", screen.Text());
            screen.Tap("Ready one");
            Assert.Equal("UnSubmittedAssessmentAction", screen.PageName);
            Assert.Contains($"popup {screen.PageName} ==\nReady one\n", screen.Text());
            screen.Tap("Edit this Assessment");
            Assert.Contains("[entry location (Location of Assessment): \"Yard\"]", screen.Text());
            screen.Tap("Back");
            screen.Tap("Ready one");
            screen.Tap("Delete this Assessment");
            Assert.Empty(App.Database.GetRiskAssessment().Result);
            // After the delete the unsubmitted count falls from 1 to 0.
            Assert.Contains("0\nUnsubmitted Risk Assessments", screen.Text());
        }
    }
}
