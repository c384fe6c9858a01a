/*
 * Drives the app through its screen harness from start-up to sign-in, PIN re-entry, menu
 * navigation, dashboard counts and logout, checking both the rendered screen text and what
 * App.Database holds afterwards. Most tests begin with app.Start or app.SignIn on the injected
 * AppHarness and then act on the returned Screen by control label with Tap, Type and Text. An
 * alert shows in the text as a line beginning "!! " and is dismissed by tapping its button. The
 * "app" collection keeps these tests from running in parallel with the other classes in it, which
 * matters because they share the static database and process environment variables.
 */
using System.Linq;
using AndroidHost;
using RiskAssessmentApp.Models;
using Xunit;

namespace RiskAssessmentApp.Tests
{
    /// <summary>Start, sign-in chain, menu, dashboard and logout.</summary>
    [Collection("app")]
    public class CoreTests
    {
        /// <summary>
        /// The harness fixture that xUnit passes to the constructor; every test starts the app or
        /// signs in through it.
        /// </summary>
        readonly AppHarness app;

        public CoreTests(AppHarness app)
        {
            this.app = app;
        }

        [Fact]
        public void StartShowsLoginPageWithTheStatusBarThemed()
        {
            // The screen text renders an entry as [entry (Label): "value"], which is what the
            // Contains checks below match.
            var screen = app.Start();
            Assert.Equal("LoginPage", screen.PageName);
            screen.Type("Username", "someone");
            var text = screen.Text();
            Assert.Contains("[entry (Username): \"someone\"]", text);
            Assert.Contains("txtPassword", text);
            Assert.Contains("[NEXT]", text);
            // The status bar colour is read from the current activity's window after start-up and
            // compared with a fixed RGB value.
            Assert.Equal(Android.Graphics.Color.Rgb(117, 14, 14), Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.Window.StatusBarColor);
        }

        [Fact]
        public void ARefusedPermissionIsAlertedOnceAtStart()
        {
            // Set before Start so that the start-up permission check sees Photos as refused.
            System.Environment.SetEnvironmentVariable("RISKAPP_DENIED_PERMISSIONS", "Photos");
            try
            {
                var screen = app.Start();
                Assert.Contains("!! Permission Required: Photos permission is required", screen.Text());
                screen.Tap("OK");
                // Once OK is tapped no alert line is left, so the refusal is raised a single time
                // and not again on the login page.
                Assert.DoesNotContain("!! ", screen.Text());
                Assert.Equal("LoginPage", screen.PageName);
            }
            finally
            {
                // Cleared in finally, even when an assertion fails, so that later tests in the
                // collection start with no refused permission.
                System.Environment.SetEnvironmentVariable("RISKAPP_DENIED_PERMISSIONS", null);
            }
        }

        [Fact]
        public void UsernameCheckAsksTheServiceAndReportsFailures()
        {
            var screen = app.Start();
            // Pressing return on the username entry runs the check; an empty name already produces
            // an alert.
            screen.Type("Username", "", pressReturn: true);
            Assert.Contains("!! ", screen.Text());
            screen.Tap("OK");
            // A name the service does not know yields its not-recognised message rather than a
            // generic alert.
            screen.Type("Username", "nobody", pressReturn: true);
            Assert.Contains("The user name is not recognised.", screen.Text());
        }

        [Fact]
        public void WrongPasswordShowsTheLoginAlertAndStoresNoUser()
        {
            var screen = app.Start();
            screen.Type("Username", "jsmith", pressReturn: true);
            screen.Type("txtPassword", "wrong");
            screen.Tap("NEXT");
            Assert.Contains("!! Login Alert", screen.Text());
            // A failed password leaves the user table empty, so no half signed-in user survives.
            Assert.Empty(App.Database.GetUsersAsync().Result);
        }

        [Fact]
        public void SignInStoresTheUserSettingsAndPinThenOpensTheDashboard()
        {
            var screen = app.SignIn();
            Assert.Equal("DashboardPage", screen.PageName);
            var user = App.Database.GetUsersAsync().Result.Single();
            // Sign-in leaves exactly one stored user (Single throws otherwise) with the PIN the
            // harness entered, no saved password and the template setting the service supplied.
            Assert.True(user.IsMemInfoAnswerValid);
            Assert.Equal("1234", user.LoginPin);
            Assert.Null(user.Password);
            Assert.Equal("y", App.Database.GetAppSettingsAsync().Result.UseTemplates);
        }

        [Fact]
        public void EmptyMemorableAnswerShowsTheAlert()
        {
            var screen = app.Start();
            screen.Type("Username", "jsmith", pressReturn: true);
            screen.Type("txtPassword", "Passw0rd!");
            screen.Tap("NEXT");
            screen.Tap("Next");
            Assert.Equal("CheckMemInfoPage", screen.PageName);
            Assert.Contains("!! ", screen.Text());
        }

        [Fact]
        public void MemorableAnswerRefusedByTheServiceShowsItsMessage()
        {
            var screen = app.Start();
            screen.Type("Username", "jsmith", pressReturn: true);
            screen.Type("txtPassword", "Passw0rd!");
            screen.Tap("NEXT");
            // Changing the device id on the service's user record after the password step makes
            // the memorable-answer check fail on the device, so the message shown comes from the
            // service.
            app.Service.Users.Single(u => u.userName == "jsmith").userDeviceGuid = "revoked";
            screen.Type("Answer", "Riverside");
            screen.Tap("Next");
            Assert.Contains("The device is not recognised.", screen.Text());
        }

        [Fact]
        public void ResumeAndRestartAskForThePinAndOnlyTheRightOneLogsIn()
        {
            var screen = app.SignIn();
            // Resume after sign-in goes to the PIN page, not the dashboard.
            screen.Resume();
            Assert.Equal("PinLoginPage", screen.PageName);
            AppHarness.EnterPin(screen, "9999");
            Assert.Contains("Invalid Pin Entered", screen.Text());
            screen.Tap("OK");
            // After the wrong-PIN alert the PIN boxes are cleared, so no masked digit is left in
            // the first box.
            Assert.DoesNotContain("[entry Pin1: \"*\"]", screen.Text());
            // Quit and then Screen.Start simulate a cold restart; the stored user makes the app
            // open on the PIN page again instead of the login page.
            screen.Quit();
            screen = Screen.Start();
            Assert.Equal("PinLoginPage", screen.PageName);
            AppHarness.EnterPin(screen, "1234");
            Assert.Equal("DashboardPage", screen.PageName);
        }

        [Fact]
        public void MenuShowsTheUserAndOpensItsPages()
        {
            var screen = app.SignIn();
            screen.Tap("Menuicon");
            // The menu shows the signed-in user's full name.
            Assert.Contains("John Smith", screen.Text());
            screen.Tap("Template Manager");
            Assert.Equal("TemplateManagerList", screen.PageName);
            // Back closes the template page so the menu can be opened again from the dashboard.
            screen.Back();
            screen.Tap("Menuicon");
            screen.Tap("Create a Risk Assessment");
            Assert.Equal("CreateAssessmentPage", screen.PageName);
        }

        [Fact]
        public void DashboardCountsAndListsTheStoredAssessments()
        {
            var screen = app.SignIn();
            var user = App.Database.GetUsersAsync().Result.Single();
            // The submitted count is read from the stored user, so setting it here to 3 decides
            // the first figure on the dashboard.
            user.SubmitAssessmnetCount = 3;
            App.Database.SaveUserAsync(user).Wait();
            // One incomplete draft and one completed but unsubmitted assessment: both titles are
            // listed, but only the completed one counts, giving 1 unsubmitted.
            App.Database.SaveRiskAssessment(new RiskAssessmentModel { Id = System.Guid.NewGuid(), AssessmentTitle = "Draft one", IsInComplete = true }).Wait();
            App.Database.SaveRiskAssessment(new RiskAssessmentModel { Id = System.Guid.NewGuid(), AssessmentTitle = "Ready one", IsInComplete = false }).Wait();
            // Resume and the PIN reload the dashboard so that it reads the rows just written.
            screen.Resume();
            AppHarness.EnterPin(screen, "1234");
            var text = screen.Text();
            Assert.Contains("3\nSubmitted Risk Assessments\n1\nUnsubmitted Risk Assessments", text);
            Assert.Contains("Draft one", text);
            Assert.Contains("Ready one", text);
        }

        [Fact]
        public void LogoutFromThePinPageAndFromTheMenuWipesTheLocalData()
        {
            var screen = app.SignIn();
            screen.Resume();
            // Logout from the PIN page removes the stored user and the app settings as well.
            screen.Tap("Logout");
            Assert.Equal("LoginPage", screen.PageName);
            Assert.Empty(App.Database.GetUsersAsync().Result);
            Assert.Null(App.Database.GetAppSettingsAsync().Result);

            // A second sign-in checks the other logout route, from the menu.
            screen = app.SignIn();
            screen.Tap("Menuicon");
            screen.Tap("Logout");
            Assert.Equal("LoginPage", screen.PageName);
            Assert.Empty(App.Database.GetUsersAsync().Result);
        }
    }
}
