/*
 * Starts the app on a login page and, at construction, asks in turn for photo, camera and storage
 * permissions, each through the same check-then-request pattern that records the latest answer in
 * the shared status field. A lazily built static database handle is used on resume to choose the
 * page to show. A stored AccountID that matches a saved user with a valid memory-info answer leads
 * to the PIN login page, and any other case with a stored AccountID leads back to the login page.
 * The IsMedia flag stops that switch while it is true.
 */
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RiskAssessmentApp.DataAccess;
using Acr.UserDialogs;
using Plugin.Permissions;
using Xamarin.Essentials;
using Plugin.Permissions.Abstractions;
using RiskAssessmentApp.Views;
using Rg.Plugins.Popup.Services;

namespace RiskAssessmentApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// When true, OnResume leaves the current page in place; in this file it is only reset to
        /// false, inside OnResume after a page is chosen.
        /// </summary>
        public static bool IsMedia = false;

        public enum ScreenModes { Landscape = 1, Portrait = 2 }

        /// <summary>
        /// ScreenModes starts at 1, so this field's default value of 0 matches neither Landscape
        /// nor Portrait until something assigns it.
        /// </summary>
        public static ScreenModes ScreenMode;
        public static int ScreenWidth = 0;
        public static int ScreenHeight = 0;
        public static int ScreenWidthPoints = 0;
        public static int ScreenHeightPoints = 0;

        public static double ScreenDensity = 0;

        /// <summary>
        /// Backing field for Database; stays null until a construction succeeds.
        /// </summary>
        static RiskAssessmentDatabaseAccess database;

        public static RiskAssessmentDatabaseAccess Database
        {
            // Creates the database access object on first read, using a file in the platform's
            // local application data folder. If construction throws, the message goes to the
            // console and null is returned; the field stays null, so the next read tries again.
            get
            {
                try
                {
                    if (database == null)
                    {
                        database = new RiskAssessmentDatabaseAccess(Path.Combine(
                            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RiskAssessmentDataBase.db1"));
                    }
                    return database;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    return null;
                }
            }
        }
        /// <summary>
        /// Shared by all permission methods, each of which overwrites it with the latest checked or
        /// requested status, so after GetPermission it normally holds the storage answer.
        /// </summary>
        Plugin.Permissions.Abstractions.PermissionStatus status = Plugin.Permissions.Abstractions.PermissionStatus.Unknown;
        public App()
        {
            // Not awaited: the permission chain runs until its first pending await, then
            // construction carries on, so the login page is set while permission prompts may still
            // be open.
            TakePermission();
            InitializeComponent();
            MainPage = new NavigationPage(new LoginPage());
        }

        private async void GetLocation()
        {
            try
            {
                // Asks for a high-accuracy fix with a ten-second timeout; on any exception it is
                // logged and Constants.CurrentLocation keeps its previous value.
                Constants.CurrentLocation = await Xamarin.Essentials.Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.High, TimeSpan.FromSeconds(10)));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
        private async System.Threading.Tasks.Task LocationPermission()
        {
            // Every path through the body breaks, so the loop runs once: an already granted
            // permission returns at once, otherwise one request is made and a refusal shows a
            // single alert.
            while (true)
            {
                status = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.LocationWhenInUse);
                if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    break;
                }
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.LocationWhenInUse);
                // The request returns a map keyed by permission; only the entry for the permission
                // just requested is read.
                status = results[Plugin.Permissions.Abstractions.Permission.LocationWhenInUse];
                if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    break;
                }
                else
                {
                    // Unlike the other permission methods, this one has no try/catch, so
                    // exceptions from the plugin reach the caller.
                    await UserDialogs.Instance.AlertAsync("Location Permission is required", "Permission Required");
                    break;
                }
            }
        }

        private async System.Threading.Tasks.Task CameraPermission()
        {
            try
            {
                // Same single-pass shape as LocationPermission, but any exception is swallowed by
                // the empty catch, leaving status at whatever it last held.
                while (true)
                {
                    status = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                    if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        break;
                    }
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                    status = results[Plugin.Permissions.Abstractions.Permission.Camera];

                    if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        break;
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync("Camera permission is required please give permission", "Permission Required");
                        break;
                    }
                }
            }
            catch (Exception ) { }
        }

        /// <summary>
        /// Returns once the permission is granted, refused or an exception is thrown, which the
        /// empty catch swallows. A refusal shows an alert once; the app goes on without it.
        /// </summary>
        private async System.Threading.Tasks.Task PhotoPermission()
        {
            try
            {
                while (true)
                {
                    status = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Photos);
                    if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        break;
                    }
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Photos);
                    status = results[Plugin.Permissions.Abstractions.Permission.Photos];

                    if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        break;
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync("Photos permission is required please give permission", "Permission Required");
                        break;
                    }
                }
            }
            catch (Exception ) { }
        }

        private async System.Threading.Tasks.Task StoragePermission()
        {
            try
            {
                while (true)
                {
                    // Checking first means an already granted permission skips the system prompt
                    // entirely.
                    status = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                    if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        break;
                    }
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                    status = results[Plugin.Permissions.Abstractions.Permission.Storage];
                    if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        break;
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync("Storage permission is required please give permission", "Permission Required");
                        break;
                    }
                }
            }
            catch (Exception ) { }
        }

        protected override void OnStart() { }

        protected override void OnSleep() { }

        protected override async void OnResume()
        {
            // The user list is loaded before the AccountID check, so it is read even when no
            // account is stored.
            if (!IsMedia)
            {
                var users = await Database.GetUsersAsync();
                // With no AccountID in the application properties, the current page is left as it
                // is.
                if (Application.Current.Properties.ContainsKey("AccountID"))
                {
                    var accountId = Application.Current.Properties["AccountID"].ToString();
                    // Matching is by exact string: a stored AccountID of 42 finds a user whose
                    // AccountId is "42"; if several match, the first in the list wins.
                    var user = users.Where(x => x.AccountId == accountId).FirstOrDefault();
                    if (user != null)
                    {
                        // PIN login is offered only to a known user with a valid memory-info
                        // answer; an unknown user or an invalid answer goes back to full login.
                        if (user.IsMemInfoAnswerValid)
                        {
                            // Assigning a new NavigationPage replaces the whole navigation stack,
                            // so pages open before the app went to sleep are dropped.
                            MainPage = new NavigationPage(new PinLoginPage());
                        }
                        else
                        {
                            MainPage = new NavigationPage(new LoginPage());
                        }

                    }
                    else
                    {
                        MainPage = new NavigationPage(new LoginPage());
                    }
                    IsMedia = false;
                }
            }
        }

        /// <summary>
        /// Lets the constructor start the permission chain as a task it does not wait on.
        /// </summary>
        private async  System.Threading.Tasks.Task TakePermission()
        {
            await GetPermission();
        }

        public async System.Threading.Tasks.Task GetPermission()
        {
            // Runs the requests one after another so only one system prompt shows at a time:
            // photos, then camera, then storage. Each step finishes even when refused, so a
            // refusal never blocks the later requests.
            await PhotoPermission();
            await CameraPermission();
            await StoragePermission();
        }
    }
}
