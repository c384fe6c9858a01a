/*
 * Exercises step 3 of a new assessment, the hazard list: adding activities, adding hazards with
 * likelihood and severity picks, remedial actions and photos, then editing and deleting them. The
 * helpers lay the path: HazardList signs in and gets through details and persons affected,
 * AddActivity fills the activity popup, and FillHazard and AddHazard fill the hazard popup.
 * Results are checked in the rendered list text and in App.Database, where each activity is a
 * HazardMainModel row whose hazards are kept as a JSON list in HazardJsonList; Stored flattens
 * those lists across all rows. Model reaches the top page's view model to read the computed list
 * height.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using AndroidHost;
using Newtonsoft.Json;
using RiskAssessmentApp.Models;
using RiskAssessmentApp.ViewModels;
using Xunit;

namespace RiskAssessmentApp.Tests
{
    /// <summary>Step 3 of 4: activities, hazards and their scores, remedial actions, photos.</summary>
    [Collection("app")]
    public class HazardTests
    {
        /// <summary>
        /// The shared harness fixture, supplied by xUnit through the constructor.
        /// </summary>
        readonly AppHarness app;

        public HazardTests(AppHarness app)
        {
            this.app = app;
        }

        // Signs in and fills steps 1 and 2 of a new assessment: the hazard list shows.
        Screen HazardList()
        {
            var screen = app.SignIn();
            AppHarness.FillDetails(screen);
            // Raising a persons-affected counter lets Next pass the check that at least one person
            // is affected.
            screen.Tap("+");
            screen.Tap("Next");
            Assert.Equal("HazardListPage", screen.PageName);
            return screen;
        }

        static Screen AddActivity(Screen screen, string name)
        {
            // The white plus opens the activity popup while activities are in use; a SAVE that
            // passes validation goes on to the hazard popup.
            screen.Tap("plusWhite.png");
            screen.Type("Activity Name", name);
            screen.Tap("SAVE");
            return screen;
        }

        /// <summary>
        /// The defaults Possible and Major make a hazard that the list renders as Medium-High.
        /// </summary>
        static void FillHazard(Screen screen, string type, string description, string likelihood = "Possible", string severity = "Major")
        {
            screen.Pick("Hazard Type", type);
            screen.Type("Hazard description", description);
            screen.Type("Control measures", "Keep clear");
            screen.Pick("Current likelihood", likelihood);
            screen.Pick("Current severity", severity);
        }

        static void AddHazard(Screen screen, string description)
        {
            // Taps the first "+ Add Hazard", which is the one under the first activity.
            screen.Tap("+ Add Hazard");
            FillHazard(screen, "Fire", description);
            screen.Tap("SAVE");
        }

        /// <summary>
        /// A row with no JSON is read as an empty string, and a null result is replaced by an empty
        /// list, so such a row adds no hazards.
        /// </summary>
        static List<HazardListModel> Stored() => App.Database.GetHazardListing().Result
            .SelectMany(r => JsonConvert.DeserializeObject<List<HazardListModel>>(r.HazardJsonList ?? "") ?? new List<HazardListModel>()).ToList();

        /// <summary>
        /// Casts the binding context of whatever page is on top, so this only works while the
        /// hazard list itself is showing.
        /// </summary>
        static HazardListViewModel Model => (HazardListViewModel)Android.Host.DeviceScreen.TopPage.BindingContext;

        [Fact]
        public void ListShowsTheEmptyTextThenActivitiesWithScoredHazardsAndActions()
        {
            var screen = HazardList();
            // With no activities stored, the list shows its empty-state subtitle.
            Assert.Contains(Constants.HazardListSubTitle, screen.Text());
            // A hazard with current scores 3 and 4 and one action is built here and stored under
            // the assessment's id as the activity "Lifting".
            var hazard = new HazardListModel
            {
                SubId = Guid.NewGuid(), title = "Fire", subtitle = "Boxes near heater", CLikelyHoodOptionValue = 3, CSaverityOptionValue = 4,
                HazardActionList = new ObservableCollection<HazardActionModel> { new HazardActionModel { HazardAction = "Move boxes", HazardPerson = "Bob", HazardDueDateText = "20/07/2025" } }
            };
            var id = App.Database.GetRiskAssessment().Result.Single().Id;
            App.Database.SaveHazardListing(new HazardMainModel { MainId = Guid.NewGuid(), ReferenceId = id, ActivityName = "Lifting", HazardJsonList = JsonConvert.SerializeObject(new[] { hazard }) }).Wait();
            // Going back and then Next again reloads the hazard list from the database.
            screen.Back();
            screen.Tap("Next");
            var text = screen.Text();
            // Scores 3 and 4 render as Medium-High, with the status image shown twice, followed by
            // the action's text, due date and person.
            Assert.Contains("- Lifting | + Add Hazard | Fire | Boxes near heater | Medium-High | [image MediumHigh.png] | [image MediumHigh.png] | - Action | Move boxes | Due Date | 20/07/2025 | Person | Bob", text);
            Assert.DoesNotContain(Constants.HazardListSubTitle, text);
        }

        [Fact]
        public void AddActivityNeedsANewNameThenOpensTheHazardPageAndWithoutActivitiesPlusOpensItDirectly()
        {
            var screen = AddActivity(HazardList(), "");
            Assert.Contains("!! Required field: Please add activity name", screen.Text());
            screen.Tap("Ok");
            screen.Type("Activity Name", "Lifting");
            screen.Tap("SAVE");
            // A valid name stores the activity row at once and opens the hazard popup for it.
            Assert.Equal("AddHazardPopup", screen.PageName);
            Assert.Equal("Lifting", App.Database.GetHazardListing().Result.Single().ActivityName);
            screen.Tap("CANCEL");
            // The name differs from the existing one only in case, and it is still rejected as a
            // duplicate.
            AddActivity(screen, "LIFTING");
            Assert.Contains("!! Already exist: Activity already exist with same name", screen.Text());
            screen.Tap("Ok");
            screen.Tap("redClose.PNG");

            // Switching UseActivity off in the stored settings makes the white plus open the
            // hazard popup directly.
            var settings = App.Database.GetAppSettingsAsync().Result;
            settings.UseActivity = "n";
            App.Database.SaveAppSettingsAsync(settings).Wait();
            screen.Tap("plusWhite.png");
            Assert.Equal("AddHazardPopup", screen.PageName);
            FillHazard(screen, "Electrical", "Loose cable");
            screen.Tap("SAVE");
            Assert.Contains("- Electrical | Loose cable | Medium-High | [image MediumHigh.png]", screen.Text());
            // A hazard added without an activity is kept in its own row with an empty activity
            // name, after the "Lifting" row.
            Assert.Equal(new[] { "Lifting", "" }, App.Database.GetHazardListing().Result.Select(r => r.ActivityName));
        }

        [Fact]
        public void AddHazardChecksEachFieldThenStoresItWithItsScore()
        {
            var screen = AddActivity(HazardList(), "Lifting");
            // Each SAVE is refused on the first field still missing, in this order; after each
            // alert the loop fills that field, so the next SAVE reports the next one and the sixth
            // SAVE succeeds.
            var steps = new Action[]
            {
                () => screen.Pick("Hazard Type", "Fire"),
                () => screen.Type("Hazard description", "Boxes near heater"),
                () => screen.Type("Control measures", "Keep clear"),
                () => screen.Pick("Current likelihood", "Rare"),
                () => screen.Pick("Current severity", "Catastrophic"),
            };
            var alerts = new[] { "Please select hazard type", "Please provide hazard description", "Please provide control measure", "Please select current likelyhood", "Please select current saverity" };
            for (int i = 0; i < steps.Length; i++)
            {
                screen.Tap("SAVE");
                Assert.Contains("!! Required field: " + alerts[i], screen.Text());
                screen.Tap("Ok");
                steps[i]();
            }
            screen.Tap("SAVE");
            Assert.Contains("- Lifting | + Add Hazard | Fire | Boxes near heater | Low-Medium | [image LowMedium.png]", screen.Text());
            var stored = Stored().Single();
            // Rare and Catastrophic are stored as 1 and 5, and the type keeps an upper-case option
            // value; with no remedial actions the post-action scores stay 0.
            Assert.Equal(("Fire", "FIRE", 1, 5, 0, 0), (stored.title, stored.HazardTypeOptionValue, stored.CLikelyHoodOptionValue, stored.CSaverityOptionValue, stored.PLikelyHoodOptionValue, stored.PSaverityOptionValue));
            // The text and image of the rating are saved with the hazard, not only shown on
            // screen.
            Assert.Equal(("Low-Medium", "LowMedium.png"), (stored.Status, stored.StatusImageName));
        }

        [Fact]
        public void RemedialActionsAreAddedEditedAndDeletedBeforeTheHazardIsSaved()
        {
            var screen = AddActivity(HazardList(), "Lifting");
            FillHazard(screen, "Fire", "Boxes near heater");
            screen.Tap("+ Add Actions");
            // A person without an action text is refused by the action popup's Save.
            screen.Type("Person to action works", "Bob");
            screen.Tap("Save");
            Assert.Contains("!! Required field: Please provide action", screen.Text());
            screen.Tap("Ok");
            screen.Type("Remedial action(Leave blank if N/A)", "Move boxes");
            screen.Tap("Due Date");
            screen.SetDate(null, new DateTime(2025, 7, 20));
            screen.Tap("Save");
            screen.Tap("+ Add Actions");
            screen.Type("Remedial action(Leave blank if N/A)", "Fit guard");
            screen.Type("Person to action works", "Ann");
            screen.Tap("Save");
            // The edit icon at index 0 opens the first action and the button becomes Update, which
            // replaces that action in place.
            screen.Tap("editAction.png", 0);
            Assert.Contains("[Update]", screen.Text());
            screen.Type("Remedial action(Leave blank if N/A)", "Move boxes away");
            screen.Tap("Update");
            // The bin icon at index 1 removes the second action, so only the edited first one is
            // saved.
            screen.Tap("DustbinIcon.png", 1);
            screen.Tap("SAVE");
            var hazard = Stored().Single();
            var action = hazard.HazardActionList.Single();
            // The due date comes back as text in day/month/year form.
            Assert.Equal(("Move boxes away", "Bob", "20/07/2025"), (action.HazardAction, action.HazardPerson, action.HazardDueDateText));
            // With actions present, the post-action indexes are copied from the current ones.
            Assert.Equal((hazard.CLikelyHoodIndex, hazard.CSaverityIndex), (hazard.PLikelyHoodIndex, hazard.PSaverityIndex));
        }

        [Fact]
        public void PhotosFromCameraAndGalleryAreShownRemovableAndStoredWithTheHazard()
        {
            var screen = AddActivity(HazardList(), "Lifting");
            // The harness hands this small temporary file to both Capture Image and Select From
            // Gallery.
            var image = Path.Combine(Path.GetTempPath(), "site-photo.png");
            File.WriteAllBytes(image, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
            Screen.SetMediaFile(image);
            FillHazard(screen, "Fire", "Boxes near heater");
            screen.Tap("+ Add Files");
            screen.Tap("Capture Image");
            // A camera capture is listed under a generated IMG_ name made of two digit groups, not
            // under the source file's name.
            Assert.Matches(@"\n- IMG_\d{8}_\d{6}\.png \| \[image DustbinIcon\.png\]", screen.Text());
            screen.Tap("+ Add Files");
            screen.Tap("Select From Gallery");
            Assert.Contains("- site-photo.png | [image DustbinIcon.png]", screen.Text());
            // Deleting at index 0 drops the camera photo and keeps the gallery one.
            screen.Tap("DustbinIcon.png", 0);
            Assert.DoesNotContain("IMG_", screen.Text());
            screen.Tap("SAVE");
            var media = Stored().Single().HazardMediaList.Single();
            Assert.Equal(("site-photo.png", "photo"), (media.UploadedFileName, media.UploadedFileType));
            // The stored data is the file's bytes in base64, unchanged.
            Assert.Equal(File.ReadAllBytes(image), Convert.FromBase64String(media.UploadedFileData));
            // A hazard with media gets an attachment icon in its row.
            Assert.Contains("Medium-High | [image MediumHigh.png] | [image MediumHigh.png] | [image AttachmentIcon.png]", screen.Text());
        }

        [Fact]
        public void EditAndDeleteHazardAndDeleteActivity()
        {
            var screen = AddActivity(HazardList(), "Lifting");
            FillHazard(screen, "Fire", "Boxes near heater");
            screen.Tap("SAVE");
            AddHazard(screen, "Loose cable");
            // Tapping a hazard opens its options popup, from which it can be edited.
            screen.Tap("Boxes near heater");
            screen.Tap("Edit Hazard");
            var text = screen.Text();
            // The edit popup opens with the stored type and description filled in.
            Assert.Contains("Edit Hazard\n[picker: Fire]", text);
            Assert.Contains("\"Boxes near heater\"]", text);
            screen.Type("Hazard description", "Boxes moved");
            screen.Pick("Current severity", "Negligible");
            screen.Tap("UPDATE");
            // Possible with Negligible renders as Low, and the edited hazard stays ahead of the
            // other one in the stored order.
            Assert.Contains("| Fire | Boxes moved | Low | [image low.png] | [image low.png] | Fire | Loose cable |", screen.Text());
            Assert.Equal(new[] { "Boxes moved", "Loose cable" }, Stored().Select(h => h.subtitle));
            screen.Tap("Loose cable");
            screen.Tap("Delete Hazard");
            Assert.Equal("Boxes moved", Stored().Single().subtitle);
            screen.Tap("Lifting");
            // Deleting the activity removes its row with all its hazards, so the empty-state text
            // returns.
            screen.Tap("Delete Activity");
            Assert.Contains(Constants.HazardListSubTitle, screen.Text());
            Assert.Empty(App.Database.GetHazardListing().Result);
        }

        [Fact]
        public void NextNeedsAHazardThenOpensTheReview()
        {
            var screen = HazardList();
            // Next with no hazard at all is refused.
            screen.Tap("Next");
            Assert.Contains("!! Required: Please provide at least one Hazard", screen.Text());
            screen.Tap("Ok");
            AddActivity(screen, "Lifting");
            FillHazard(screen, "Fire", "Boxes near heater");
            screen.Tap("SAVE");
            screen.Tap("Next");
            Assert.Equal("AssessmentReviewPage", screen.PageName);
        }

        // After a hazard's options are opened and closed, or after an edit, "+ Add Hazard" adds a
        // new hazard under its own title, and the list height is recomputed, not grown, on reload.
        [Fact]
        public void AddAfterOptionsOrEditAddsANewHazardAndReloadsKeepTheListHeight()
        {
            var screen = AddActivity(HazardList(), "Lifting");
            FillHazard(screen, "Fire", "Boxes near heater");
            screen.Tap("SAVE");
            // Opening and closing the options is the first case that the later add must not be
            // confused by.
            screen.Tap("Boxes near heater");
            screen.Tap("Close");
            AddHazard(screen, "Loose cable");
            Assert.Equal(new[] { "Boxes near heater", "Loose cable" }, Stored().Select(h => h.subtitle));
            screen.Tap("Loose cable");
            screen.Tap("Edit Hazard");
            // Cancelling an edit is the second case; the popup that follows must open in add mode.
            screen.Tap("CANCEL");
            screen.Tap("+ Add Hazard");
            Assert.Contains("\nAdd Hazard\n", screen.Text());
            Assert.DoesNotContain("Edit Hazard", screen.Text());
            screen.Tap("CANCEL");
            // After the reloads, the height is the recomputed 150, not a value grown by repeated
            // loads.
            Assert.Equal(150, Model.HazardListHeight);
        }
    }
}
