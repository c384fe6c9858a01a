/*
 * Backs a PIN entry screen. On construction it reads the locally stored users and shows the logout
 * option only when the first stored user already has a PIN. The login command checks that the
 * entered PIN has four characters and finds the local user whose AccountId matches the "AccountID"
 * application property. For that user it either saves the PIN as a first-time PIN or compares it
 * with the stored one. On success it refreshes the app settings from the server when online, sets
 * Constants.UserName and replaces the main page with the master page; logout drops the local
 * database and returns to the login page.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using RiskAssessmentApp.Models;
using RiskAssessmentApp.Services;
using RiskAssessmentApp.ViewModels;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RiskAssessmentApp.ViewModels
{
    public class PinLoginViewModel : BaseViewModel
    {
        #region private fields
        private bool isLogoutVisible;
        #endregion

        #region Constructor
        public PinLoginViewModel(ContentPage view) : base(view)
        {
            // A constructor cannot await, so the query is waited on synchronously; a null or empty
            // list leaves IsLogoutVisible at its default of false.
            var localUsers = App.Database.GetUsersAsync().Result;

            if (localUsers != null && localUsers.Count > 0)
            {
                // Only the first stored user decides logout visibility, whatever its AccountId.
                var localUser = localUsers.FirstOrDefault();

                if (string.IsNullOrEmpty(localUser.LoginPin))
                {
                    IsLogoutVisible = false;
                }
                else
                {
                    IsLogoutVisible = true;
                }
            }
        }
        #endregion

        #region public properties
        /// <summary>
        /// Bound PIN text; login accepts it only when it is non-empty and exactly four characters
        /// long.
        /// </summary>
        public string LoginPin { get; set; }
        public ICommand LoginByPinCommand
        {
            // Each read of a command property builds a new Command instance.
            get { return (new Command(LoginByPinCommandAction)); }
        }

        public ICommand LogoutCommand
        {
            get { return (new Command(LogoutCommandAction)); }
        }

        public ICommand BackCommand
        {
            get { return (new Command(BackCommandAction)); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets the Location, if not already set
        /// </summary>
        private async void GetLocation()
        {
            if (Constants.CurrentLocation == null)
            {
                try
                {
                    Constants.CurrentLocation = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.High, TimeSpan.FromSeconds(10)));
                }

                // Catch one of the following exceptions:
                //   FeatureNotSupportedException
                //   FeatureNotEnabledException
                //   PermissionException
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }


        }

        /// <summary>
        /// Because this handler is async void, no caller can observe its task, so exceptions have
        /// to be caught here.
        /// </summary>
        private async void BackCommandAction(object parameter)
        {
            try
            {
                await SingleRun(async () =>
                {
                    await m_View.Navigation.PopAsync();
                });
            }
            catch (Exception ex)
            {
                WriteExceptionToConsole(ex);
            }
        }

        /// <summary>
        /// Copies the UserDeviceGuid of the local user matching the "AccountID" application
        /// property into Constants. Any exception, such as a missing property key, is only written
        /// to the console.
        /// </summary>
        public void GetSetting()
        {
            try
            {
                var localUsers = App.Database.GetUsersAsync().Result;
                if (localUsers != null)
                {
                    var accountID = Application.Current.Properties["AccountID"].ToString();
                    Constants.UserDeviceGuid = localUsers.Where(x => x.AccountId == accountID).FirstOrDefault().UserDeviceGuid;
                }
            }
            catch (Exception ex)
            {
                WriteExceptionToConsole(ex);
            }
        }

        /// <summary>
        /// Downloads the app settings and saves them locally. Without internet access it hides the
        /// loading dialog and returns, so the settings already stored stay as they are.
        /// </summary>
        public async Task GetApplicationSettings()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    UserDialogs.Instance.HideLoading();
                    return;
                }
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // The token source is exposed through the cts property while the request runs
                    // and is disposed when the using block ends.
                    using (cts = new CancellationTokenSource())
                    {
                        RiskAppSettingsRequestModel requestInput = new RiskAppSettingsRequestModel
                        {
                        };

                        var (responseHeader, result) = await UserManager.Instance.GetAppSettings(requestInput, cts.Token);

                        // An error reported in the response header ends the call without saving
                        // anything.
                        if (responseHeader != null && responseHeader.ErrorException != null)
                        {
                            UserDialogs.Instance.HideLoading();
                            return;
                        }


                        if (result != null && result.IsSuccess)
                        {

                            // Collection-valued settings are stored as JSON strings, so code that
                            // reads RiskAppSettingsModel must deserialize them again.
                            RiskAppSettingsModel appSettings = new RiskAppSettingsModel()
                            {
                                Lockout = result.Lockout,
                                UseActivity = result.UseActivity,
                                UseTemplates = result.UseTemplates,
                                SeverityTitle = result.SeverityTitle,
                                LikelihoodTitle = result.LikelihoodTitle,
                                Severity = JsonConvert.SerializeObject(result.Severity),
                                Likelihood = JsonConvert.SerializeObject(result.Likelihood),
                                Matrix = JsonConvert.SerializeObject(result.Matrix),
                                PersonsAffected = JsonConvert.SerializeObject(result.PersonsAffected),
                                PersonsAffectedAsCheckbox = result.PersonsAffectedAsCheckbox,
                                HazardTypes = JsonConvert.SerializeObject(result.HazardTypes)
                            };

                            await App.Database.SaveAppSettingsAsync(appSettings);
                        }
                        // The dialog is hidden on every path that does not throw, including a null
                        // or unsuccessful result, in which case nothing is saved.
                        UserDialogs.Instance.HideLoading();
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                UserDialogs.Instance.HideLoading();
            }
        }

        private async void LogoutCommandAction()
        {
            try
            {
                // Logout does nothing unless the constructor set IsLogoutVisible, that is, unless
                // the first stored user has a PIN.
                if (IsLogoutVisible)
                {
                    UserDialogs.Instance.ShowLoading();
                    await SingleRun(async () =>
                    {
                        // The database is dropped before the main page is replaced, so the login
                        // page starts with no local users.
                        await App.Database.DropDataBase();
                        Application.Current.MainPage = new NavigationPage(new Views.LoginPage());
                    });
                    UserDialogs.Instance.HideLoading();
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                WriteExceptionToConsole(ex);
            }
        }

        private async void LoginByPinCommandAction()
        { 
            try
            {
                await SingleRun(async () =>
                {
                    if (string.IsNullOrEmpty(LoginPin))
                    {
                        await m_View.DisplayAlert("Login Alert", "Please enter Pin!", "Ok");
                        return;
                    }

                    // Length is counted in characters, so "12a4" passes this check and "123" does
                    // not.
                    if (LoginPin.Length != 4)
                    {
                        await m_View.DisplayAlert("Login Alert", "Please enter valid Pin!", "Ok");
                        return;
                    }
                    var localUsers = await App.Database.GetUsersAsync();
                    var accountID = Application.Current.Properties["AccountID"].ToString();
                    // The matching user is found by comparing AccountId with the "AccountID"
                    // application property, which the login flow must have set before this page is
                    // used.
                    var user = localUsers.Where(x => x.AccountId == accountID).FirstOrDefault();
                    // First PIN login: if the stored PIN is empty, the entered value, for example
                    // "1234", is saved as the user's PIN without any comparison.
                    if (string.IsNullOrEmpty(user.LoginPin))
                    {
                        user.LoginPin = LoginPin;
                        await App.Database.SaveUserAsync(user);
                        await GetApplicationSettings();
                        Constants.UserName = user.UserName;
                        Application.Current.MainPage = new NavigationPage(new Views.MasterPage());
                    }
                    else if (user.LoginPin == LoginPin)
                    {
                        // A returning user loads the device GUID through GetSetting before the
                        // settings are refreshed; the first-login branch does not call it.
                        GetSetting();
                        await GetApplicationSettings();
                        Constants.UserName = user.UserName;
                        Application.Current.MainPage = new NavigationPage(new Views.MasterPage());
                    }
                    else
                    {

                        // Wrong PIN: after the alert, the view's CustomEntry controls named Pin1
                        // to Pin4 are cleared and Pin1 gets focus, so the view must define those
                        // four names.
                        await UserDialogs.Instance.AlertAsync("Invalid Pin Entered", "Pin Alert", "OK");
                        (m_View.FindByName("Pin1") as CustomControls.CustomEntry).Text = "";
                        (m_View.FindByName("Pin2") as CustomControls.CustomEntry).Text = "";
                        (m_View.FindByName("Pin3") as CustomControls.CustomEntry).Text = "";
                        (m_View.FindByName("Pin4") as CustomControls.CustomEntry).Text = "";
                        (m_View.FindByName("Pin1") as CustomControls.CustomEntry).Focus();
                    }
                });
            }
            catch (Exception ex)
            {
                WriteExceptionToConsole(ex);
            }
        }
        #endregion

        #region Properties
        public CancellationTokenSource cts { get; set; }
        public bool IsLogoutVisible
        {
            get { return isLogoutVisible; }
            set
            {
                SetProperty(ref isLogoutVisible, value);
            }
        }
        #endregion
    }
}
