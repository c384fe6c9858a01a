/*
 * Covers step 4 of an assessment, the review page, then the summary that follows it and the final
 * submit, with the harness's service as the other side. OpenReview builds each case from a
 * downloaded template, optionally adding a captured photo to one hazard, and stops on the review
 * page. Tests then set the private user list, one-off, sign-off and reviewer fields, and check the
 * single stored RiskAssessmentModel and the summary text. The submit tests read what the service
 * received through app.Service.Submissions and app.Service.Images, and also cover the offline and
 * rejected paths, in which the assessment stays stored.
 */
using System;
using System.IO;
using System.Linq;
using AndroidHost;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RiskAssessmentApp.Tests
{
    /// <summary>Step 4 of 4 (review), the summary and the submit, online and offline.</summary>
    [Collection("app")]
    public class SummaryTests
    {
        /// <summary>
        /// The shared harness fixture, supplied by xUnit through the constructor.
        /// </summary>
        readonly AppHarness app;

        public SummaryTests(AppHarness app)
        {
            this.app = app;
        }

        // An assessment from template TPL-001 (two activities, three hazards, three actions), with a
        // photo on its first hazard when asked, up to the review page.
        Screen OpenReview(bool photo = false)
        {
            var screen = app.SignIn();
            screen.Tap("Create a new Risk Assessment");
            screen.Tap("Select Template");
            screen.Tap("Office workstation assessment");
            screen.Tap("Download and Start the Assessment");
            // Only the location is typed; the remaining details come from the template.
            screen.Type("location", "Head office");
            // The two Next taps pass the details page and the persons page that the template
            // filled.
            screen.Tap("Next");
            screen.Tap("Next");
            if (photo)
            {
                // This small temporary file becomes the image that Capture Image returns.
                var file = Path.Combine(Path.GetTempPath(), "summary-photo.png");
                File.WriteAllBytes(file, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
                Screen.SetMediaFile(file);
                // Tapping the Electrical hazard opens its options, and UPDATE saves it with the
                // new photo.
                screen.Tap("Electrical");
                screen.Tap("Edit Hazard");
                screen.Tap("+ Add Files");
                screen.Tap("Capture Image");
                screen.Tap("UPDATE");
            }
            screen.Tap("Next");
            Assert.Equal("AssessmentReviewPage", screen.PageName);
            return screen;
        }

        /// <summary>
        /// Expects exactly one stored assessment; Single fails the test on none or several.
        /// </summary>
        static Models.RiskAssessmentModel Stored() => App.Database.GetRiskAssessment().Result.Single();

        [Fact]
        public void NamedUsersAreAddedWithAPermissionRemovedAndStored()
        {
            var screen = OpenReview();
            // The private switch shows the username and permission inputs.
            screen.Toggle("privateSwitch");
            foreach (var (user, permission) in new[] { ("akhan", "Edit"), ("bjones", "View") })
            {
                screen.Type("Username", user);
                screen.Pick("permissionPicker", permission);
                screen.Tap("Add");
            }
            Assert.Contains("- bjones | View | [image DustbinIcon.png]", screen.Text());
            // The bin at index 1 removes the second user added.
            screen.Tap("DustbinIcon.png", 1);
            Assert.DoesNotContain("bjones", screen.Text());
            screen.Tap("Next");
            Assert.Equal("AssessmentSummary", screen.PageName);
            Assert.Contains("- akhan | Edit", screen.Text());
            // Only the remaining user is stored, as a JSON array of Username and Permission pairs.
            Assert.Equal("[{\"Username\":\"akhan\",\"Permission\":\"Edit\"}]", Stored().PrivateAssessmentData);
        }

        [Fact]
        public void AUserNeedsANameAndAPermission()
        {
            var screen = OpenReview();
            screen.Toggle("privateSwitch");
            screen.Tap("Add");
            Assert.Contains("!! Alert: Please enter username", screen.Text());
            screen.Tap("OK");
            screen.Type("Username", "akhan");
            // The placeholder entry counts as no permission chosen.
            screen.Pick("permissionPicker", "Select Permission");
            screen.Tap("Add");
            Assert.Contains("!! Alert: Please select permission", screen.Text());
            screen.Tap("OK");
            Assert.DoesNotContain("- akhan", screen.Text());
        }

        [Fact]
        public void OneOffBlanksTheReviewerAndSignOffStoresItsNameAndDate()
        {
            var screen = OpenReview();
            // One-off hides the reviewer field.
            screen.Toggle("oneOffSwitch");
            Assert.DoesNotContain("reviewedBy", screen.Text());
            screen.Toggle("signOffSwitch");
            screen.Type("signedBy", "Ann Lee");
            // Tapping the date label opens the date picker; the chosen date then shows in
            // day/month/year form.
            screen.Tap("signedByDateLabel");
            screen.SetDate(null, new DateTime(2025, 1, 5));
            Assert.Contains("05/01/2025", screen.Text());
            screen.Tap("Next");
            var stored = Stored();
            // One-off stores the reviewer and the review date as empty strings, not null.
            Assert.Equal(("", "", "Ann Lee"), (stored.ReviewedBy, stored.ReviewedDate, stored.SignedBy));
            // The sign-off date is stored as an ISO-style date-time string, while the summary
            // shows it as day/month/year.
            Assert.StartsWith("2025-01-05T", stored.SignedDate);
            Assert.Contains("Sign Off Date: 05/01/2025", screen.Text());
        }

        [Fact]
        public void NextNeedsAReviewerUnlessOneOffAndASignerWithSignOff()
        {
            var screen = OpenReview();
            // With the reviewer cleared, Next is refused.
            screen.Type("reviewedBy", "");
            screen.Tap("Next");
            Assert.Contains("!! Review Alert: Please provide reviewed by details", screen.Text());
            screen.Tap("OK");
            // One-off lifts the need for a reviewer, but sign-off with no signer name is refused
            // in its turn.
            screen.Toggle("oneOffSwitch");
            screen.Toggle("signOffSwitch");
            screen.Tap("Next");
            Assert.Contains("!! Review Alert: Please provide signed off by details", screen.Text());
            screen.Tap("OK");
            Assert.Equal("AssessmentReviewPage", screen.PageName);
            // Nothing was stored by the refused taps, so the review date is still null.
            Assert.Null(Stored().ReviewedDate);
        }

        [Fact]
        public void ReadMoreShowsEachExplanationAndOkClosesIt()
        {
            var screen = OpenReview();
            foreach (var (link, text) in new[] { ("privateReadMore", "restricted to selected users"), ("oneOffReadMore", "on-off activity"), ("signedOffReadMore", "sign this assessment off") })
            {
                screen.Tap(link);
                Assert.Equal("ReviewReadMorePopupPage", screen.PageName);
                Assert.Contains(text, screen.Text());
                // Each explanation popup has exactly one OK line, and tapping it returns to the
                // review page.
                Assert.Single(screen.Text().Split('\n'), l => l == "[OK]");
                screen.Tap("OK");
                Assert.Equal("AssessmentReviewPage", screen.PageName);
            }
        }

        [Fact]
        public void NextStoresTheReviewAndTheSummaryShowsTheWholeAssessment()
        {
            var screen = OpenReview();
            screen.Type("reviewedBy", "Ray Viewer");
            screen.Tap("reviewedDateLabel");
            screen.SetDate(null, new DateTime(2025, 2, 3));
            screen.Toggle("signOffSwitch");
            screen.Type("signedBy", "Ann Lee");
            screen.Tap("Next");
            // The review date chosen in the picker is stored as an ISO-style date-time string.
            Assert.StartsWith("2025-02-03T", Stored().ReviewedDate);
            var text = screen.Text();
            Assert.Contains("Title: Office workstation assessment", text);
            Assert.Contains("Location: Head office", text);
            Assert.Contains("- Employees | [entry: \"4\"]", text);
            // The summary lists each activity with its hazards in order, each hazard's rating and
            // its actions with due date and person.
            Assert.Contains("- Desk work | Electrical | Overloaded extension leads under desks | Low-Medium | - Action | Replace daisy-chained leads with a fixed socket | Due Date | 30/06/2024 | Person | Facilities | Slips, trips and falls | Trailing cables across the walkway | Low-Medium", text);
            Assert.Contains("- Filing and storage | Manual handling | Lifting boxes of paper to high shelves | Medium | - Action | Move heavy boxes to lower shelves", text);
            Assert.Contains("Reviewed By: Ray Viewer\nReview Date: 03/02/2025\nSigned Off By: Ann Lee", text);
        }

        [Fact]
        public void SubmitSendsEveryHazardActionAndPhotoOnceAndShowsTheReference()
        {
            var screen = OpenReview(photo: true);
            screen.Tap("Next");
            // The id of the first hazard in the "Desk work" activity, the one that was given the
            // photo in OpenReview.
            var photoHazard = Newtonsoft.Json.JsonConvert.DeserializeObject<Models.HazardListModel[]>(App.Database.GetHazardListing().Result.First(x => x.ActivityName == "Desk work").HazardJsonList)[0].SubId.ToString();
            screen.Tap("Submit");
            // The reference number shown comes from the service's reply.
            Assert.Contains("Assessment Reference Number RA-000001", screen.Text());
            var sent = JObject.Parse(app.Service.Submissions["RA-000001"]);
            var hazards = (JArray)sent["Hazards"];
            // Hazards are sent in activity order; activities are numbered 1 and 2, and the action
            // counts per hazard are 1, 0 and 2.
            Assert.Equal(new[] { "Overloaded extension leads under desks", "Trailing cables across the walkway", "Lifting boxes of paper to high shelves" }, hazards.Select(h => (string)h["Description"]));
            Assert.Equal(new[] { 1, 1, 2 }, hazards.Select(h => (int)h["ActivityId"]));
            Assert.Equal(new[] { 1, 0, 2 }, hazards.Select(h => ((JArray)h["RemedialActions"]).Count));
            Assert.Equal(new[] { 1, 2 }, sent["Activities"].Select(a => (int)a["ActivityId"]));
            // Exactly one image is uploaded, tied to the returned reference and to the
            // photographed hazard's id.
            var image = Assert.Single(app.Service.Images);
            Assert.Equal(("RA-000001", photoHazard), (image.AssessmentReference, image.HazardId));
            screen.Tap("BACK TO HOME");
            // After a successful submit the submitted count is 1 and the assessment leaves the
            // list and the database.
            Assert.Contains("1\nSubmitted Risk Assessments\n0\nUnsubmitted", screen.Text());
            Assert.DoesNotContain("Office workstation", screen.Text());
            Assert.Empty(App.Database.GetRiskAssessment().Result);
            // The activity rows stay in the database, each with its template activity id.
            Assert.Equal(new int?[] { 1, 2 }, App.Database.GetHazardListing().Result.Select(x => x.TemplateActivityId));
        }

        [Fact]
        public void SubmitOfflineKeepsTheAssessmentAsUnsubmitted()
        {
            var screen = OpenReview();
            screen.Tap("Next");
            // Set after the summary is reached, so only the submit sees no network access.
            Environment.SetEnvironmentVariable("RISKAPP_NETWORK_ACCESS", "None");
            screen.Tap("Submit");
            Assert.Equal("SubmitAssessmentPage", screen.PageName);
            Assert.Contains("!! No Internet connection: Data Saved locally.", screen.Text());
            Assert.DoesNotContain("Reference Number", screen.Text());
            screen.Tap("OK");
            screen.Tap("BACK TO HOME");
            // The assessment is kept and listed under UnSubmitted, and the unsubmitted count is 1.
            Assert.Matches("1\nUnsubmitted Risk Assessments(.|\n)*UnSubmitted\n- .*Office workstation assessment", screen.Text());
            Assert.False(Stored().IsInComplete);
            Assert.Empty(app.Service.Submissions);
        }

        [Fact]
        public void ARejectedSubmitAlertsAndKeepsTheAssessment()
        {
            var screen = OpenReview();
            screen.Tap("Next");
            // With the service's hazard types emptied, the submit ends in an alert, no submission
            // is recorded, and the page stays on the summary.
            app.Service.Settings.HazardTypes.Clear();
            screen.Tap("Submit");
            Assert.Equal("AssessmentSummary", screen.PageName);
            Assert.Contains("!! Alert:", screen.Text());
            Assert.Empty(app.Service.Submissions);
            Assert.False(Stored().IsInComplete);
        }
    }
}
