/*
 * Backs the forgot-password page. Both its back and reset commands pass their work to SingleRun,
 * and each one pops the current page off the navigation stack.
 */
using RiskAssessmentApp.Services;
using RiskAssessmentApp.Views;
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using System.Net.Http;

namespace RiskAssessmentApp.ViewModels
{
    public class ForgetPasswordViewModel : BaseViewModel
    {
        public ForgetPasswordViewModel(ContentPage view) : base(view)
        {

        }

        #region Commands
        public ICommand ResetPasswordCommand
        {
            get
            {
                // Wraps the handler in a lambda because ResetPasswordCommandEvent takes no
                // parameter.
                return new Command(() => ResetPasswordCommandEvent());
            }
        }

        public ICommand BackCommand
        {
            get
            {
                return new Command(BackCommandAction);
            }
        }
        #endregion

        #region Delegates
        async void BackCommandAction(object parameter)
        {
            await SingleRun(async () =>
            {
                await m_View.Navigation.PopAsync();
            });
        }

        /// <summary>
        /// Performs the same navigation pop as BackCommandAction, returning to the previous page.
        /// </summary>
        async void ResetPasswordCommandEvent()
        {
            await SingleRun(async () =>
            {
                await m_View.Navigation.PopAsync();
            });
        }
        #endregion
    }
}
