/*
 * Common base for the app's view models. It raises PropertyChanged for bound properties, guards
 * commands against running twice at once through CommandInitiated, and reports errors to App
 * Center Crashes. Pages pass themselves in as m_View or m_MasterView, which derived view models
 * use for navigation and control lookup.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Acr.UserDialogs;
using ModernHttpClient;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;
using System.Net.Http.Headers;
using Microsoft.AppCenter.Crashes;

namespace RiskAssessmentApp.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public ContentPage m_View { get; set; }

        public MasterDetailPage m_MasterView { get; set; }

        /// <summary>
        /// True while SingleRun is executing an operation.
        /// </summary>
        public bool CommandInitiated { get; set; }

        public BaseViewModel() { }

        public BaseViewModel(ContentPage view)
        {
            m_View = view;
        }

        public BaseViewModel(MasterDetailPage masterView)
        {
            m_MasterView = masterView;
        }

        protected void RaisePropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            // Takes the name from a lambda such as () => ReviewedBy. The body must be a property
            // or field access, because the name is read from the MemberExpression.
            var memberExpression = propertyExpression.Body as MemberExpression;
            RaisePropertyChanged(memberExpression.Member.Name);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Equal values leave storage untouched, raise nothing and return false. Otherwise the
        /// value is stored, the change is notified and true is returned.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        public async Task SingleRun(Func<Task> operation)
        {
            // A call made while CommandInitiated is true returns at once without running its
            // operation.
            lock (new object())
            {
                if (CommandInitiated)
                    return;
                CommandInitiated = true;
            }
            try
            {
                await operation.Invoke();
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                Console.WriteLine(ex.Message);
            }
            CommandInitiated = false;
        }

        public void WriteExceptionToConsole(Exception e, [CallerLineNumber] int lineNumber = 0, [CallerFilePath] string callerfile = null, [CallerMemberName] string caller = null)
        {
            Console.WriteLine("Exception thrown in: " + callerfile + " at position- Line No:" + lineNumber + ", Caller Member:" + caller + ", Message:" + e.Message);
        }

        /// <summary>
        /// Maps a score from 1 to 5 to a risk image, from low to high; any other score gives an
        /// empty string. It completes synchronously even though it returns a Task.
        /// </summary>
        public async Task<string> HazardStatusImage(int scoreValue)
        {
            switch (scoreValue)
            {

                case 1:
                    {
                        return "low.png";
                    }

                case 2:
                    {
                        return "LowMedium.png";
                    }

                case 3:
                    {
                        return "medium.png";
                    }

                case 4:
                    {
                        return "MediumHigh.png";
                    }

                case 5:
                    {
                        return "high.png";
                    }

                default:
                    {
                        return string.Empty;
                    }
            }

        }
        /// <summary>
        /// Sends the exception to App Center Crashes.
        /// </summary>
        public void HandleException(Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }



}
