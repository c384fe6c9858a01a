/*
 * Lets a signed-in user answer a stored security question, and when the server accepts the answer
 * it flags their local user record and opens the PIN login page. The constructor starts a load it
 * does not wait for, which finds the local user whose AccountId matches the "AccountID"
 * application property and shows that user's MemInfoQuestion. The validate command first checks
 * for a non-empty answer. It then sends the answer through UserManager with a fresh cancellation
 * token and branches on the header error, on IsSuccess and on the credentialsValid flag. Both the
 * back and validate actions run their work through SingleRun from the base class.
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

namespace RiskAssessmentApp.ViewModels
{
    public class CheckMemInfoViewModel : BaseViewModel
    {
        private string answerText;
        private string questionText;
        /// <summary>
        /// Each check replaces this source and the using block disposes it, so after a check
        /// finishes it still refers to a disposed source.
        /// </summary>
        public CancellationTokenSource cts { get; set; }
        public CheckMemInfoViewModel(ContentPage view) : base(view)
        {
            // Not awaited, so the view model is returned before the question arrives; QuestionText
            // is filled in later and raises its change notification through SetProperty.
            GetQuestionFromDB();
        }
        public string AnswerText
        {
            get => answerText;
            set => SetProperty(ref answerText, value);
        }
        public string QuestionText
        {
            get => questionText;
            set => SetProperty(ref questionText, value);
        }

        /// <summary>
        /// A new Command is built every time the property is read, so a binding gets a fresh
        /// instance each time it reads it.
        /// </summary>
        public ICommand BackCommand => new Command(() =>
        {
            BackCommandAction();
        });

        public ICommand ValidateAnswerCommand => new Command(async () =>
        {
            await ValidateAnswerCommandAction();
        });

        /// <summary>
        /// Declared async void, so no caller can observe failures; all exceptions are caught and
        /// logged here. If the "AccountID" property is missing or no user matches it, QuestionText
        /// stays unset.
        /// </summary>
        private async void GetQuestionFromDB()
        {
            try
            {
                var users = await App.Database.GetUsersAsync();
                if (users != null)
                {
                    if (Xamarin.Forms.Application.Current.Properties.ContainsKey("AccountID"))
                    {
                        var accountId = Xamarin.Forms.Application.Current.Properties["AccountID"].ToString();
                        // When several users share the account id, the first one returned by the
                        // database wins.
                        var userModelData = users.Where(x => x.AccountId == accountId).FirstOrDefault();
                        if (userModelData != null)
                        {
                            QuestionText = userModelData.MemInfoQuestion;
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
        private async Task ValidateAnswerCommandAction()
        {
            // Reads the backing field written by the AnswerText setter; an answer of only spaces
            // counts as non-empty and is sent.
            if (!string.IsNullOrEmpty(answerText))
            {
                await CheckMemInfoForSettings(answerText);
            }
            else
            {
                await m_View.DisplayAlert("Answer Alert", "Please enter answer first.", "Ok");
            }
        }
        private async Task CheckMemInfoForSettings(string memInfoAnswer)
        {
            try
            {
                await SingleRun(async () =>
                {
                    // The loading overlay is hidden as soon as the reply arrives, so the alerts
                    // below show without it; the call after the catch also hides it when the
                    // request throws.
                    UserDialogs.Instance.ShowLoading();
                    using (cts = new CancellationTokenSource())
                    {
                        var requestModelData = new CheckMemInfoRequestModel
                        {                        
                            memInfo = memInfoAnswer,
                        };
                        var checkMemInfoResult = await UserManager.Instance.CheckMemInfo(requestModelData, cts.Token);
                        UserDialogs.Instance.HideLoading();
                        if (checkMemInfoResult.ResponseHeaderData.ErrorException != null)
                        {
                            await m_View.DisplayAlert("Security Info Alert", checkMemInfoResult.ResponseHeaderData.ErrorException.Message, "Ok");
                        }
                        else
                        {
                            if (checkMemInfoResult.ResponseData.IsSuccess)
                            {
                                // The comparison ignores case, so "y" and "Y" both pass; any other
                                // value leads to the generic "provide valid details" alert.
                                if (checkMemInfoResult.ResponseData.credentialsValid.ToLower() == "y")
                                {
                                    var users = await App.Database.GetUsersAsync();
                                    var accountId = Xamarin.Forms.Application.Current.Properties["AccountID"].ToString();
                                    var existUser = users.Where(x => x.AccountId == accountId).FirstOrDefault();
                                    // The flag is saved to the local database before navigating,
                                    // so the PIN page and later launches can see the answer was
                                    // accepted.
                                    existUser.IsMemInfoAnswerValid = true;
                                    await App.Database.SaveUserAsync(existUser);
                                    await m_View.Navigation.PushAsync(new PinLoginPage());
                                }
                                else
                                {
                                    await m_View.DisplayAlert("Security Info Alert.", "Please provide valid details.", "OK");
                                }
                            }
                            else
                            {
                                // Shows the server's ErrorMessage and, when that is null, the
                                // message of the response's exception instead.
                                await m_View.DisplayAlert("Security Info Alert.", checkMemInfoResult.ResponseData.ErrorMessage ?? checkMemInfoResult.ResponseData.ErrorException?.Message, "Ok");
                            }
                        }                    
                    }
                });
            }
            catch (Exception ex)
            {
                WriteExceptionToConsole(ex);
            }
            // Placed after the try/catch so the overlay is cleared on every path, including when
            // SingleRun or the request throws.
            UserDialogs.Instance.HideLoading();
        }
    }
}
