// Stand-in for the Acr.UserDialogs package: the device's alert boxes and loading indicator.
// Open alerts and the loading state are kept here for the screen to show; the screen's user
// answers an alert with Answer().
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        /// <summary>
        /// Init ignores its argument and does nothing in this stub; on Android the package uses the
        /// activity given here to show its dialogs.
        /// </summary>
        public static void Init(object activity)
        {
        }

        readonly List<AlertBox> alerts = new List<AlertBox>();

        public IReadOnlyList<AlertBox> OpenAlerts
        {
            get { lock (alerts) return alerts.ToArray(); }
        }

        public bool IsLoading { get; private set; }
        public string LoadingTitle { get; private set; }

        public void Alert(string message, string title = null, string okText = null)
        {
            // Alert only records the box here, where the package shows a native dialog.
            Open(message, title, okText);
        }

        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            return Open(message, title, okText).Answered;
        }

        public void ShowLoading(string title = null)
        {
            LoadingTitle = title;
            IsLoading = true;
        }

        public void HideLoading()
        {
            IsLoading = false;
            LoadingTitle = null;
        }

        AlertBox Open(string message, string title, string okText)
        {
            var alert = new AlertBox(this, title, message, okText ?? "OK");
            lock (alerts) alerts.Add(alert);
            return alert;
        }

        internal void Close(AlertBox alert)
        {
            lock (alerts) alerts.Remove(alert);
        }
    }

    public class AlertBox
    {
        readonly UserDialogs owner;
        readonly TaskCompletionSource<bool> answer = new TaskCompletionSource<bool>();

        internal AlertBox(UserDialogs owner, string title, string message, string okText)
        {
            this.owner = owner;
            Title = title;
            Message = message;
            OkText = okText;
        }

        public string Title { get; }
        public string Message { get; }
        public string OkText { get; }
        internal Task Answered => answer.Task;

        public void Answer()
        {
            owner.Close(this);
            answer.TrySetResult(true);
        }
    }
}
