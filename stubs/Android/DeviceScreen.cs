// Stand-in for the Android system and the Forms platform renderer: what the phone's screen
// holds. Activities started and not finished; the Forms application shown; the pages that have
// appeared (each change of MainPage, navigation stack, flyout detail or IsPresented sends
// Disappearing and Appearing, after each piece of UI work); pages laid out to the screen size;
// the element with focus; open Forms alerts; crashes. All of it lives on the UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.App;
using Xamarin.Forms;

namespace Android.Host
{
    public static class DeviceScreen
    {
        static readonly List<Activity> activities = new List<Activity>();
        static readonly List<DeviceAlert> alerts = new List<DeviceAlert>();
        static readonly List<Exception> errors = new List<Exception>();
        static readonly ConditionalWeakTable<VisualElement, object> attached = new ConditionalWeakTable<VisualElement, object>();
        static List<Page> shown = new List<Page>();

        static DeviceScreen()
        {
            UiThread.WorkDone += Refresh;
        }

        // A phone screen in device-independent units.
        public static Rectangle Bounds { get; } = new Rectangle(0, 0, 411, 731);

        public static Activity Foreground => activities.LastOrDefault();
        public static Application Application { get; private set; }
        public static VisualElement Focused { get; private set; }
        public static IReadOnlyList<DeviceAlert> Alerts => alerts.ToArray();
        public static IReadOnlyList<Exception> Errors => errors.ToArray();
        public static Uri OpenedUri { get; internal set; }

        // The page on top: the flyout when it is presented, else the current page of each container.
        public static Page TopPage
        {
            get
            {
                var page = Application?.MainPage;
                while (true)
                {
                    if (page is FlyoutPage flyout)
                        page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                    else if (page is IPageContainer<Page> container && container.CurrentPage != null)
                        page = container.CurrentPage;
                    else
                        return page;
                }
            }
        }

        public static void StartActivity(Type type)
        {
            UiThread.Post(() =>
            {
                foreach (var old in activities.Where(a => a.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true).ToList())
                    old.Finish();
                var activity = (Activity)Activator.CreateInstance(type);
                activities.Add(activity);
                activity.Create(null);
            });
        }

        // The user's touch or the app's Focus()/Unfocus(): one element has focus at a time.
        public static void SetFocus(VisualElement element)
        {
            var old = Focused;
            if (old == element)
                return;
            Focused = element;
            old?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            element?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
        }

        internal static void Finished(Activity activity)
        {
            activities.Remove(activity);
        }

        internal static void Load(Application application)
        {
            Application = application;
            shown = new List<Page>();
            alerts.Clear();
            errors.Clear();
            Focused = null;
            application.PageAppearing += (sender, page) => Attach(page);
        }

        internal static void Open(DeviceAlert alert)
        {
            alerts.Add(alert);
        }

        internal static void Close(DeviceAlert alert)
        {
            alerts.Remove(alert);
        }

        internal static void Crashed(Exception error)
        {
            errors.Add(error);
            Console.Error.WriteLine("app error: " + error);
        }

        static void Refresh()
        {
            for (var round = 0; round < 10; round++)
            {
                var now = new List<Page>();
                AddShown(Application?.MainPage, now);
                if (now.SequenceEqual(shown))
                    return;
                var old = shown;
                shown = now;
                foreach (var page in old.Where(p => !now.Contains(p)).Reverse())
                    page.SendDisappearing();
                foreach (var page in now.Where(p => !old.Contains(p)))
                    page.SendAppearing();
            }
        }

        static void AddShown(Page page, List<Page> list)
        {
            if (page == null)
                return;
            list.Add(page);
            if (page is FlyoutPage flyout)
            {
                if (flyout.IsPresented)
                    AddShown(flyout.Flyout, list);
                AddShown(flyout.Detail, list);
            }
            else if (page is IPageContainer<Page> container)
            {
                AddShown(container.CurrentPage, list);
            }
        }

        // As renderers do when a page (or popup) appears: size it, enable its elements (so pending
        // alerts open) and take their focus requests.
        static void Attach(Page page)
        {
            if (page is IFlyoutPageController flyout)
            {
                flyout.FlyoutBounds = Bounds;
                flyout.DetailBounds = Bounds;
            }
            if (page.Width <= 0)
                page.Layout(Bounds);
            if (!attached.TryGetValue(page, out _))
                page.DescendantAdded += (sender, e) => AttachElement(e.Element);
            AttachElement(page);
            foreach (var element in page.Descendants())
                AttachElement(element);
        }

        static void AttachElement(Element element)
        {
            if (element is VisualElement visual && !attached.TryGetValue(visual, out _))
            {
                attached.Add(visual, null);
                visual.IsPlatformEnabled = true;
                visual.FocusChangeRequested += OnFocusChangeRequested;
            }
        }

        static void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            var element = (VisualElement)sender;
            if (e.Focus)
                SetFocus(element);
            else if (Focused == element)
                SetFocus(null);
            e.Result = true;
        }
    }

    // An alert or action sheet that Page.DisplayAlert / DisplayActionSheet opened.
    public class DeviceAlert
    {
        readonly Action<string> answer;

        internal DeviceAlert(string title, string message, IEnumerable<string> buttons, Action<string> answer)
        {
            Title = title;
            Message = message;
            Buttons = buttons.Where(b => b != null).ToArray();
            this.answer = answer;
        }

        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }

        public void Answer(string button)
        {
            DeviceScreen.Close(this);
            answer(button);
        }
    }
}
