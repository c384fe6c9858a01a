/*
 * Backs the confirmation screen shown after an assessment is submitted. The constructor shows the
 * reference-number label only when a reference is passed in. LoadData warns that the assessment
 * was kept locally when the reference is empty, and the home command pops the navigation stack
 * back to its root page.
 */
using System;
using System.Security.Authentication;
using System.Threading.Tasks;
using System.Windows.Input;
using RiskAssessmentApp.Models;
using RiskAssessmentApp.Services;
using RiskAssessmentApp.Views;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RiskAssessmentApp.ViewModels
{
    public class SubmitAssessmentViewModel : BaseViewModel
    {
        private string assessmentReference;
        public string AssessmentReference
        {

            get
            {
                return assessmentReference;
            }
            set
            {
                assessmentReference = value;
                RaisePropertyChanged(() => AssessmentReference);
            }
        }

        /// <summary>
        /// Sets m_View directly and needs the view to contain a Label named "refNumberLabel", whose
        /// visibility follows whether a reference was given.
        /// </summary>
        public SubmitAssessmentViewModel(ContentPage view, string newReferenceNumber)
        {
            this.m_View = view;
            if (!string.IsNullOrEmpty(newReferenceNumber))
            {
                AssessmentReference = newReferenceNumber;
                m_View.FindByName<Label>("refNumberLabel").IsVisible = true;
            }
            else
            {
                m_View.FindByName<Label>("refNumberLabel").IsVisible = false;
            }
        }

        public async Task LoadData(string refNumber)
        {
            // A null or empty reference means the submission did not reach the server, so the user
            // is told to submit it manually later.
            if (string.IsNullOrEmpty(refNumber))
            {
                await m_View.DisplayAlert("No Internet connection", "Data Saved locally. Check your Internet and submit it manually", "OK");
            }
        }

        public ICommand HomeBtnCommand
        {
            get {
                // Each read returns a new Command that awaits the navigation back to the root
                // page.
                return (new Command(async () =>
                {
                    await HomeBtnCommandAction();
                }));
            }
        }

        private async Task HomeBtnCommandAction()
        {
            await m_View.Navigation.PopToRootAsync();
        }
    }
}
