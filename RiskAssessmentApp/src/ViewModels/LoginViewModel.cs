/*
 * Drives the login screen in two steps, with a third method that checks scanned text. First,
 * UserManager.CheckUsername sends the typed name and device ID; its account details are cached in
 * UserModelResponse, the device GUID goes into Constants and AccountID goes into the application
 * properties. Second, UserManager.Login checks the password, replaces the local user record and
 * opens CheckMemInfoPage. The username check runs from the field's return key and again inside
 * login whenever the cache no longer matches the typed name or the current device GUID. On
 * construction, a stored AccountID whose local user has IsMemInfoAnswerValid sends the app
 * straight to PinLoginPage.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using RiskAssessmentApp.Models;
using RiskAssessmentApp.Services;
using RiskAssessmentApp.Views;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace RiskAssessmentApp.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        private string username;
        private string password;

        public LoginViewModel(Xamarin.Forms.ContentPage view) : base(view)
        {
            try
            {
                // The constructor does not await this call. It returns at the method's first
                // await, and the rest runs later, with its own try block.
                ValidateFirstLogin();
            }
            catch (Exception e)
            {
                WriteExceptionToConsole(e);
            }
        }

        /// <summary>
        /// Each request replaces this source inside a using block, which disposes it when the
        /// request ends. Only its Token is passed to UserManager, and nothing in this class calls
        /// Cancel.
        /// </summary>
        public CancellationTokenSource cts { get; set; }

        public string Username
        {
            get { return username; }
            set { SetProperty(ref username, value); }
        }

        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value); }
        }

        public string MemInfoString { get; set; }

        /// <summary>
        /// Holds the result of the last successful username check. CheckPasswordAction compares
        /// against it to decide whether to skip a repeat check.
        /// </summary>
        UserModel UserModelResponse { get; set; }

        

        public ICommand LoginCommand
        {
            get { return new Command(async () => await LoginCommandEvent()); }
        }

        public ICommand CheckUsernameCommand
        {
            get { return new Command(async () => await CheckUsernameCommandEvent()); }
        }

        /// <summary>
        /// The string parameter is the name of the page element that receives focus after the
        /// username check.
        /// </summary>
        public ICommand ReturnCommand
        {
            get { return new Command<string>(ReturnCommandEvent); }
        }

        public ICommand CreateAccount
        {
            get { return new Command(() => CreateAccountAction()); }
        }

        public ICommand BackCommand
        {
            get { return new Command(() => BackCommandAction()); }
        }

        public ICommand ScanResultCommand
        {
            get { return new Command<object>(ScanResultCommandAction); }
        }

        private async void ValidateFirstLogin()
        {
            try
            {
                // Runs from the login page's constructor while App is still being built: yield
                // first, so the PIN page set below is not overwritten by App's own MainPage.
                await Task.Yield();
                // Any stored AccountID was written by an earlier username check. The login path
                // saves it to disk with SavePropertiesAsync.
                var users = await App.Database.GetUsersAsync();
                if (users != null)
                {
                    if (Xamarin.Forms.Application.Current.Properties.ContainsKey("AccountID"))
                    {
                        var accountId = Xamarin.Forms.Application.Current.Properties["AccountID"].ToString();

                        // Matches AccountId by exact string comparison. FirstOrDefault yields null
                        // when no user matches, and then the login page stays.
                        var userModel = users.Where(x => x.AccountId == accountId).FirstOrDefault();

                        if (userModel != null && userModel.IsMemInfoAnswerValid)
                        {
                            // Setting MainPage to a new NavigationPage replaces the whole login
                            // navigation stack.
                            Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new PinLoginPage());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteExceptionToConsole(ex);
            }
        }

        private async void BackCommandAction()
        {
            try
            {
                // PopToRootAsync returns to the first page on this view's navigation stack.
                await SingleRun(async () =>
                {
                    await m_View.Navigation.PopToRootAsync();
                });
            }
            catch (Exception e)
            {
                WriteExceptionToConsole(e);
            }
        }

        private void CreateAccountAction()
        {
            try
            {
                // A badly formed Constants.CreateAccountURL makes the Uri constructor throw, and
                // the catch below logs it.
                Device.OpenUri(new Uri(Constants.CreateAccountURL));
            }
            catch (Exception ex)
            {

                WriteExceptionToConsole(ex);
            }
        }

        /// <summary>
        /// The final HideLoading closes the loader even if an exception escaped CheckPasswordAction
        /// after ShowLoading.
        /// </summary>
        private async Task LoginCommandEvent()
        {
            try
            {
                await SingleRun(async () =>
                {
                    await CheckPasswordAction();
                });
            }
            catch (Exception e)
            {
                WriteExceptionToConsole(e);
            }
            UserDialogs.Instance.HideLoading();
        }

        private async Task CheckPasswordAction()
        {
            try
            {
                // Validation shows its alert and returns before the loader is shown.
                if (!ValidateAction())
                    return;

                UserDialogs.Instance.ShowLoading();
                using (cts = new CancellationTokenSource())
                {
                    //check if username is different or guid is different or
                    if (UserModelResponse == null || UserModelResponse.UserName.ToLower() != Username.ToLower() ||
                        UserModelResponse.UserDeviceGuid != Constants.UserDeviceGuid)
                    {
                        // The check runs when there is no cached check, when the typed name
                        // differs ignoring case ("Ann" and "ann" count as the same), or when
                        // Constants.UserDeviceGuid has changed since the cache was filled.
                        var checkUserNameRequestModel = new CheckUserNameRequestModel()
                        {
                            userName = Username,
                            deviceId = Constants.DeviceID
                        };

                        // The first element of the tuple is checked for ErrorException, and the
                        // second for IsSuccess and the account fields.
                        var (checkUserResult, checkUserResponse) =
                            await UserManager.Instance.CheckUsername(checkUserNameRequestModel, cts.Token);

                        // The loader is hidden before any alert below and is not shown again, so
                        // the Login request that follows runs without it.
                        UserDialogs.Instance.HideLoading();

                        if (checkUserResult.ErrorException != null)
                        {
                            // A TaskCanceledException gets a fixed message, and any other
                            // exception shows its own Message. Both paths return before Login is
                            // called.
                            if (checkUserResult.ErrorException is TaskCanceledException)
                            {
                                await m_View.DisplayAlert("Login Alert",
                                    "Login task has been cancelled", "OK");
                            }
                            else
                            {
                                await m_View.DisplayAlert("Login Alert", checkUserResult.ErrorException.Message,
                                    "OK");
                            }
                            return;
                        }
                        else
                        if (checkUserResponse.IsSuccess)
                        {
                            // The literal "Invalid" in accountId ends the attempt: failReason is
                            // shown and no password check is made.
                            if (checkUserResponse.accountId == "Invalid")
                            {
                                await m_View.DisplayAlert("Error", checkUserResponse.failReason, "Ok");
                                return;
                            }
                            else 
                            { 
                                UserModelResponse = new UserModel()
                                {
                                    AccountId = checkUserResponse.accountId,
                                    MemInfoQuestion = checkUserResponse.memInfoQuestion,
                                    SSOUser = checkUserResponse.ssoUser,
                                    UserDeviceGuid = checkUserResponse.userDeviceGuid,
                                    EmailID = checkUserResponse.emailAddress,
                                    UserName = checkUserResponse.userName,
                                    FirstName = checkUserResponse.firstName,
                                    LastName = checkUserResponse.lastName
                                };
                                // Storing the returned GUID makes the cache comparison above match
                                // on the next attempt, so the check is skipped.
                                Constants.UserDeviceGuid = checkUserResponse.userDeviceGuid;

                                //save account ID
                                Xamarin.Forms.Application.Current.Properties["AccountID"] = checkUserResponse.accountId;
                                // Saving persists AccountID, so ValidateFirstLogin can find it on
                                // the next launch.
                                await Xamarin.Forms.Application.Current.SavePropertiesAsync();
                            }
                                
                        }
                        else
                        {
                            // If ErrorMessage is null, the message falls back to the exception's
                            // Message.
                            await m_View.DisplayAlert("Login Alert", checkUserResponse.ErrorMessage ?? checkUserResponse.ErrorException?.Message, "Ok");
                            return;
                        }
                    }

                    var loginRequestModel = new LoginRequestModel()
                    {
                        userName = Username,
                        password = Password
                    };

                    // The same token source as the username check is used, because both requests
                    // run inside one using block.
                    var (loginResult, loginResponse) =
                        await UserManager.Instance.Login(loginRequestModel, cts.Token);
                    
                    UserDialogs.Instance.HideLoading();

                    if (loginResult.ErrorException != null)
                    {
                        if (loginResult.ErrorException is TaskCanceledException)
                        {
                            await m_View.DisplayAlert("Login Alert",
                                "Login task has been cancelled", "Ok");
                        }
                        else
                        {
                            await m_View.DisplayAlert("Login Alert", loginResult.ErrorException.Message,
                                "Ok");
                        }
                    }
                    else
                    if (loginResponse.IsSuccess && loginResponse.credentialsValid == "Y")
                    {
                        // Success needs both IsSuccess and credentialsValid exactly "Y". The
                        // record starts with the typed name; the cached details then overwrite
                        // every field, UserName included, with the server's values.
                        var user = new UserModel()
                        {
                            UserName = Username,
                        };
                        if (UserModelResponse != null)
                        {
                            user.AccountId =  UserModelResponse.AccountId;
                            user.MemInfoQuestion =  UserModelResponse.MemInfoQuestion;
                            user.SSOUser =  UserModelResponse.SSOUser;
                            user.UserDeviceGuid =  UserModelResponse.UserDeviceGuid;
                            user.EmailID =  UserModelResponse.EmailID;
                            user.UserName =  UserModelResponse.UserName;
                            user.FirstName =  UserModelResponse.FirstName;
                            user.LastName =  UserModelResponse.LastName;
                        }

                        // DeleteUserAsync runs whenever any user is stored, before the new user is
                        // saved.
                        var users = await App.Database.GetUsersAsync();
                        if (users != null && users.Count > 0)
                        {
                            await App.Database.DeleteUserAsync();
                        }
                        await App.Database.SaveUserAsync(user);
                        // After a stored user is saved, CheckMemInfoPage is the next step.
                        await m_View.Navigation.PushAsync(new CheckMemInfoPage());
                    }
                    else
                    if (!loginResponse.IsSuccess && loginResponse.ErrorException == null)
                    {
                        // The failure branches are ordered. A failed response without an exception
                        // shows ErrorMessage. Any response exception shows its Message. The final
                        // else covers a successful response whose credentialsValid is not "Y",
                        // such as "N", and shows the generic invalid-credentials text.
                        await m_View.DisplayAlert("Login Alert", loginResponse.ErrorMessage,
                            "Ok");
                    }
                    else if (loginResponse.ErrorException != null)
                    {
                        await m_View.DisplayAlert("Login Alert", loginResponse.ErrorException.Message,
                            "Ok");
                    }
                    else
                    {
                        await m_View.DisplayAlert("Login Alert", "Username/Password is invalid",
                            "Ok");
                    }
                }
            }
            catch (Exception e)
            {
                WriteExceptionToConsole(e);
            }
            // This call also closes the loader on the early returns inside the using block.
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Runs the same username check as login but never continues to the password step. Failures
        /// only show an alert.
        /// </summary>
        private async Task CheckUsernameCommandEvent()
        {
            try
            {
                if (!ValidateUserNameAction())
                    return;

                UserDialogs.Instance.ShowLoading();
                using (cts = new CancellationTokenSource())
                {
                    //check if username is different or guid is different or
                    if (UserModelResponse == null || UserModelResponse.UserName.ToLower() != Username.ToLower() ||
                        UserModelResponse.UserDeviceGuid != Constants.UserDeviceGuid)
                    {
                        var checkUserNameRequestModel = new CheckUserNameRequestModel()
                        {
                            userName = Username,
                            deviceId = Constants.DeviceID
                        };

                        var (checkUserResult, checkUserResponse) =
                            await UserManager.Instance.CheckUsername(checkUserNameRequestModel, cts.Token);

                        UserDialogs.Instance.HideLoading();

                        if (checkUserResult.ErrorException != null)
                        {
                            if (checkUserResult.ErrorException is TaskCanceledException)
                            {
                                await m_View.DisplayAlert("Login Alert",
                                    "Login task has been cancelled", "Ok");
                            }
                            else
                            {
                                await m_View.DisplayAlert("Login Alert", checkUserResult.ErrorException.Message,
                                    "Ok");
                            }
                        }
                        else
                        if (checkUserResponse.IsSuccess)
                        {
                            // Focus moves to txtPassword after any successful response, including
                            // the "Invalid" one.
                            if (checkUserResponse.accountId == "Invalid")
                            {
                                await m_View.DisplayAlert("Error", checkUserResponse.failReason, "Ok");
                            }
                            else
                            {
                                UserModelResponse = new UserModel()
                                {
                                    AccountId = checkUserResponse.accountId,
                                    MemInfoQuestion = checkUserResponse.memInfoQuestion,
                                    SSOUser = checkUserResponse.ssoUser,
                                    UserDeviceGuid = checkUserResponse.userDeviceGuid,
                                    EmailID = checkUserResponse.emailAddress,
                                    UserName = checkUserResponse.userName,
                                    FirstName = checkUserResponse.firstName,
                                    LastName = checkUserResponse.lastName
                                };
                                // On this path AccountID is set only in memory, because
                                // SavePropertiesAsync is not called here.
                                Constants.UserDeviceGuid = checkUserResponse.userDeviceGuid;

                                //save account ID
                                Xamarin.Forms.Application.Current.Properties["AccountID"] = checkUserResponse.accountId;
                            }

                            (m_View.FindByName("txtPassword") as Xamarin.Forms.View)?.Focus();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WriteExceptionToConsole(e);
            }
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// DisplayAlert is not awaited, so the method returns false while the alert is still open.
        /// When both fields are empty, one combined alert shows instead of two.
        /// </summary>
        public bool ValidateAction()
        {
            try
            {
                if (string.IsNullOrEmpty(Username) && string.IsNullOrEmpty(Password))
                {
                    m_View.DisplayAlert("Login Alert", "Please enter Username and password.", "Ok");
                    return false;
                }
                if (string.IsNullOrEmpty(Username))
                {
                    m_View.DisplayAlert("Login Alert", "Please enter username.", "Ok");
                    return false;
                }
                if (string.IsNullOrEmpty(Password))
                {
                    m_View.DisplayAlert("Login Alert", "Please enter password.", "Ok");
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                WriteExceptionToConsole(e);
                return false;
            }
        }

        /// <summary>
        /// Checks only the username, because the password is not needed for CheckUsername.
        /// </summary>
        bool ValidateUserNameAction()
        {
            try
            {
                if (string.IsNullOrEmpty(Username))
                {
                    m_View.DisplayAlert("Login Alert", "Please enter the username.", "Ok");
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                WriteExceptionToConsole(e);
                return false;
            }

        }

        /// <summary>
        /// The check itself may focus txtPassword. Focusing nextFocus afterwards means the named
        /// element gets focus last.
        /// </summary>
        private async void ReturnCommandEvent(string nextFocus)
        {
            await SingleRun(async () => { 
                await CheckUsernameCommandEvent();
                (m_View.FindByName(nextFocus) as Xamarin.Forms.View)?.Focus();
            });
        }

        /// <summary>
        /// Sends scannedText to UserManager.CheckMemInfo and opens PinLoginPage when
        /// credentialsValid is "y" in any case. Other values show a QR alert, and a failed response
        /// shows ErrorMessage or the exception's Message.
        /// </summary>
        private async Task CheckMemInfo(string scannedText)
        {
            try
            {
                await SingleRun(async () =>
                {
                    UserDialogs.Instance.ShowLoading();
                    using (cts = new System.Threading.CancellationTokenSource())
                    {
                        var checkMemInfoRequestModel = new CheckMemInfoRequestModel()
                        {
                            memInfo = scannedText
                        };

                        var (checkMemInfoResult, checkMemInfoResponse) = await UserManager.Instance.CheckMemInfo(checkMemInfoRequestModel, cts.Token);

                        UserDialogs.Instance.HideLoading();

                        if (checkMemInfoResult.ErrorException != null)
                        {
                            await m_View.DisplayAlert("Mem Info Alert", checkMemInfoResult.ErrorException.Message, "Ok");
                        }
                        else
                        {
                            if (checkMemInfoResponse.IsSuccess)
                            {
                                // ToLower makes "Y" and "y" both count as valid.
                                if (checkMemInfoResponse.credentialsValid.ToLower() == "y")
                                {
                                    await m_View.Navigation.PushAsync(new PinLoginPage());
                                } else
                                {
                                    //invalid mem info exit
                                    await m_View.DisplayAlert("Login Failed..!!",
                                       "There is a issue With Scanned QR please contact Admin",
                                       "OK");
                                }
                            }
                            else
                            {
                                await m_View.DisplayAlert("Mem Info Alert", checkMemInfoResponse.ErrorMessage ?? checkMemInfoResponse.ErrorException?.Message, "Ok");
                            }
                        }
                    }
                });
            }
            catch (Exception e)
            {
                WriteExceptionToConsole(e);
            }
            UserDialogs.Instance.HideLoading();
        }

        public async void ScanResultCommandAction(object parameter)
        {
        }
    }
}
