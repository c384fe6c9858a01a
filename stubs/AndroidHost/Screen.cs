// The phone's screen as text, and the user's touches: what a person holding the phone sees and
// does. Each action runs on the UI thread and returns once the app has settled.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Acr.UserDialogs;
using Android.App;
using Android.Host;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost
{
    public class Screen
    {
        // Longest wait for the app to settle after an action.
        public static TimeSpan SettleTimeout { get; set; } = TimeSpan.FromSeconds(20);

        // How long the app must stay idle to count as settled.
        public static TimeSpan QuietSpell { get; set; } = TimeSpan.FromMilliseconds(100);

        Screen()
        {
        }

        // Starts the app as the launcher does: the activity marked MainLauncher = true.
        public static Screen Start(Type launcher = null)
        {
            HttpWatch.Start();
            launcher = launcher ?? FindLauncher();
            UiThread.Invoke(() =>
            {
                PopupNavigation.Instance.PopAllAsync(false);
                UserDialogs.Instance.HideLoading();
                foreach (var alert in UserDialogs.Instance.OpenAlerts.ToList())
                    alert.Answer();
            });
            DeviceScreen.StartActivity(launcher);
            var screen = new Screen();
            screen.Settle();
            return screen;
        }

        // The image file the device user hands to the camera or the gallery.
        public static void SetMediaFile(string path)
        {
            Environment.SetEnvironmentVariable("RISKAPP_MEDIA_FILE", path);
        }

        public bool IsRunning => UiThread.Invoke(() => DeviceScreen.Foreground != null && DeviceScreen.Application != null);

        // The page on top (or the top popup's type name).
        public string PageName => UiThread.Invoke(() => (TopPopup ?? (Page)DeviceScreen.TopPage)?.GetType().Name);

        public string Text()
        {
            return UiThread.Invoke(() =>
            {
                if (!IsRunning)
                    return "(the app is not running)\n";
                var text = new StringBuilder();
                var page = DeviceScreen.TopPage;
                var popup = TopPopup;
                text.AppendLine("== " + Describe(page) + (popup != null ? " / popup " + Describe(popup) : "") + " ==");
                foreach (var line in Lines(popup ?? (Element)page))
                    text.AppendLine(line);
                if (DeviceScreen.Focused is DatePicker date)
                    text.AppendLine($"(date dialog {Name(date)}: {date.Date.ToString(date.Format)})");
                if (DeviceScreen.Focused is Picker picker)
                    text.AppendLine($"(choice dialog {Name(picker)}: {string.Join(" / ", picker.Items)})");
                foreach (var alert in UserDialogs.Instance.OpenAlerts)
                    text.AppendLine($"!! {alert.Title}: {alert.Message} [{alert.OkText}]");
                foreach (var alert in DeviceScreen.Alerts)
                    text.AppendLine($"!! {alert.Title}: {alert.Message} [{string.Join("] [", alert.Buttons)}]");
                if (UserDialogs.Instance.IsLoading)
                    text.AppendLine($"(loading{(UserDialogs.Instance.LoadingTitle != null ? " " + UserDialogs.Instance.LoadingTitle : "")})");
                foreach (var error in DeviceScreen.Errors)
                    text.AppendLine($"(app error {error.GetType().Name}: {error.Message})");
                return text.ToString();
            });
        }

        // Taps the index-th visible thing (from 0) whose x:Name or text is target: an alert
        // button, a Button, an ImageButton, a view with a TapGestureRecognizer, a list row.
        public void Tap(string target, int index = 0)
        {
            Act(() =>
            {
                if (AnswerAlert(target))
                    return;
                Touch(Find<Element>(target, index));
            });
        }

        // Types text into an entry or editor (found by x:Name or placeholder), replacing what it
        // held, and presses its Return key if asked.
        public void Type(string target, string text, bool pressReturn = false)
        {
            Act(() =>
            {
                var input = Find<InputView>(target, 0);
                DeviceScreen.SetFocus(input);
                if (input.MaxLength >= 0 && text.Length > input.MaxLength)
                    text = text.Substring(0, input.MaxLength);
                // The whole text is set in one change, so TextChanged fires once with the old and
                // new text; typing key by key on a device raises it for each key.
                input.SetValueFromRenderer(InputView.TextProperty, text);
                if (pressReturn && input is Entry entry)
                    entry.SendCompleted();
            });
        }

        // Picks an item in a picker (by x:Name or title; none: the open choice dialog).
        public void Pick(string target, string item)
        {
            Act(() =>
            {
                var picker = Dialog<Picker>(target);
                var index = picker.Items.ToList().FindIndex(i => Same(i, item));
                if (index < 0)
                    throw new InvalidOperationException($"{Name(picker)} has no item {item}");
                DeviceScreen.SetFocus(picker);
                picker.SetValueFromRenderer(Picker.SelectedIndexProperty, index);
                DeviceScreen.SetFocus(null);
            });
        }

        // Sets a date picker's date (by x:Name; none: the open date dialog) and closes its dialog.
        public void SetDate(string target, DateTime date)
        {
            Act(() =>
            {
                var picker = Dialog<DatePicker>(target);
                DeviceScreen.SetFocus(picker);
                picker.SetValueFromRenderer(DatePicker.DateProperty, date.Date);
                DeviceScreen.SetFocus(null);
            });
        }

        public void Toggle(string target, int index = 0)
        {
            Act(() =>
            {
                var toggle = Find<Switch>(target, index);
                toggle.SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
            });
        }

        // The back key: closes an open dialog, else goes to the activity.
        public void Back()
        {
            Act(() =>
            {
                var alert = DeviceScreen.Alerts.LastOrDefault();
                var dialog = UserDialogs.Instance.OpenAlerts.LastOrDefault();
                // With no alert or dialog open, a focused entry keeps its focus and the press goes
                // straight to the activity; on a device with the soft keyboard shown, the first
                // back press only hides the keyboard.
                if (alert != null)
                    alert.Answer(null);
                else if (dialog != null)
                    dialog.Answer();
                else if (DeviceScreen.Focused is Picker || DeviceScreen.Focused is DatePicker)
                    DeviceScreen.SetFocus(null);
                else
                    DeviceScreen.Foreground?.OnBackPressed();
            });
        }

        // The user leaves the app and comes back to it.
        public void Resume()
        {
            // Only the Forms application's Sleep and Resume are sent; the activity gets none of
            // the pause, stop, restart and resume calls Android makes when the user leaves and
            // returns.
            Act(() => DeviceScreen.Application.SendSleep());
            Act(() => DeviceScreen.Application.SendResume());
        }

        // The user closes the app (whatever it shows).
        public void Quit()
        {
            UiThread.Invoke(() =>
            {
                while (DeviceScreen.Foreground != null)
                    DeviceScreen.Foreground.Finish();
            });
            Settle();
        }

        static PopupPage TopPopup => PopupNavigation.Instance.PopupStack.LastOrDefault();

        void Act(Action action)
        {
            UiThread.Invoke(() =>
            {
                if (!IsRunning)
                    throw new InvalidOperationException("the app is not running");
                if (UserDialogs.Instance.IsLoading)
                    throw new InvalidOperationException("the screen is busy (loading)");
                action();
            });
            Settle();
        }

        // Waits until the UI queue, the thread pool's queue and HTTP have been idle for QuietSpell.
        public void Settle()
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            var quietSince = TimeSpan.Zero;
            long last = -1;
            while (watch.Elapsed < SettleTimeout)
            {
                Thread.Sleep(10);
                var done = UiThread.Done;
                var idle = UiThread.Pending == 0 && ThreadPool.PendingWorkItemCount == 0 && HttpWatch.InFlight == 0 && done == last;
                last = done;
                if (!idle)
                    quietSince = watch.Elapsed;
                else if (watch.Elapsed - quietSince >= QuietSpell)
                    return;
            }
        }

        bool AnswerAlert(string button)
        {
            var alert = DeviceScreen.Alerts.LastOrDefault();
            var dialog = UserDialogs.Instance.OpenAlerts.LastOrDefault();
            if (alert == null && dialog == null)
                return false;
            var match = alert?.Buttons.FirstOrDefault(b => b == button) ?? alert?.Buttons.FirstOrDefault(b => Same(b, button));
            if (match != null)
                alert.Answer(match);
            else if (dialog != null && Same(dialog.OkText, button))
                dialog.Answer();
            else
                throw new InvalidOperationException($"an alert is open; it has no button {button}");
            return true;
        }

        // A disabled view takes no touch: it reaches the enabled view around it.
        static void Touch(Element element)
        {
            var start = element;
            while (!(start is Page) && !Enabled(start))
                start = start.Parent;
            for (var e = start; e != null && !(e is Page); e = e.Parent)
            {
                switch (e)
                {
                    case Button button:
                        button.SendClicked();
                        return;
                    case ImageButton imageButton:
                        imageButton.SendClicked();
                        return;
                    case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                        // Each tap recognizer fires on this single tap whatever its
                        // NumberOfTapsRequired; on the device one that needs 2 fires only on a
                        // double tap.
                        foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                            tap.SendTapped(view);
                        return;
                    case InputView _:
                    case Picker _:
                    case DatePicker _:
                        DeviceScreen.SetFocus((VisualElement)e);
                        return;
                    case Switch toggle:
                        toggle.SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
                        return;
                    case Cell cell when cell.Parent is ListView list:
                        var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                        list.NotifyRowTapped(Enumerable.Range(0, items.Count).First(i => items[i] == cell), cell);
                        return;
                }
            }
            throw new InvalidOperationException(start == element ? $"nothing happens when {Label(element)} is tapped" : $"{Label(element)} is disabled");
        }

        // The element for an action: the open dialog's picker if target is null or names it, else
        // a visible one.
        T Dialog<T>(string target) where T : View
        {
            if (DeviceScreen.Focused is T focused && (target == null || Matches(focused, target)))
                return focused;
            if (target == null)
                throw new InvalidOperationException($"no {typeof(T).Name} dialog is open");
            return Find<T>(target, 0);
        }

        T Find<T>(string target, int index) where T : Element
        {
            var root = (Element)TopPopup ?? DeviceScreen.TopPage;
            var shown = Visible(root).OfType<T>().ToList();
            var found = shown.Where(e => Matches(e, target, StringComparison.Ordinal)).Skip(index).FirstOrDefault()
                ?? shown.Where(e => Matches(e, target, StringComparison.OrdinalIgnoreCase)).Skip(index).FirstOrDefault();
            return found ?? throw new InvalidOperationException($"no {typeof(T).Name} {target} (#{index}) is shown");
        }

        static bool Matches(Element element, string target, StringComparison comparison = StringComparison.OrdinalIgnoreCase)
        {
            if (string.Equals(element.StyleId, target, comparison) || string.Equals(Label(element), target, comparison))
                return true;
            for (var e = element; e != null; e = e.Parent)
                if (NameScope.GetNameScope(e) is INameScope scope)
                    return scope.FindByName(target) == element;
            return false;
        }

        // Visible elements in screen order, with the rows of list views.
        static IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            foreach (var child in Children(element))
                foreach (var e in Visible(child))
                    yield return e;
        }

        static IEnumerable<Element> Children(Element element)
        {
            if (element is ListView list)
            {
                var header = ((IListViewController)list).HeaderElement;
                if (header != null)
                    yield return header;
                var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                for (var i = 0; i < items.Count; i++)
                    yield return items[i];
            }
            else if (element is ViewCell cell)
            {
                if (cell.View != null)
                    yield return cell.View;
            }
            else
            {
                foreach (var child in ((IElementController)element).LogicalChildren)
                    yield return child;
            }
        }

        static IEnumerable<string> Lines(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            if (element is Cell cell)
            {
                yield return "- " + string.Join(" | ", Children(cell).SelectMany(Lines).Append(CellText(cell)).Where(l => l != null));
                yield break;
            }
            var line = Line(element);
            if (line != null)
                yield return line;
            foreach (var child in Children(element))
                foreach (var l in Lines(child))
                    yield return l;
        }

        static string CellText(Cell cell)
        {
            return cell is TextCell text ? Clean(text.Text + " " + text.Detail) : null;
        }

        static string Line(Element element)
        {
            var name = element.StyleId != null ? " " + element.StyleId : "";
            var disabled = Enabled(element) ? "" : " (disabled)";
            switch (element)
            {
                case Label label:
                    return string.IsNullOrEmpty(Label(label)) ? null : Label(label);
                case InputView input:
                    var shown = input is Entry entry && entry.IsPassword ? new string('*', input.Text?.Length ?? 0) : input.Text;
                    var placeholder = string.IsNullOrEmpty(input.Placeholder) ? "" : $" ({input.Placeholder})";
                    return $"[{(input is Editor ? "editor" : "entry")}{name}{placeholder}: \"{shown}\"]{disabled}";
                case Button button:
                    return $"[{button.Text ?? element.StyleId ?? Label(button)}]{disabled}";
                case ImageButton _:
                case Image _ when Tappable(element):
                    return $"[image {element.StyleId ?? Label(element)}]{disabled}";
                case Switch toggle:
                    return $"[switch{name}: {(toggle.IsToggled ? "on" : "off")}]{disabled}";
                case DatePicker date:
                    return $"[date{name}: {date.Date.ToString(date.Format)}]{disabled}";
                case Picker picker:
                    var value = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : $"({picker.Title})";
                    return $"[picker{name}: {value}]{disabled}";
                case ActivityIndicator indicator when indicator.IsRunning:
                    return "(busy)";
                default:
                    return null;
            }
        }

        // A disabled view takes no touches, nor does anything inside it.
        static bool Enabled(Element element)
        {
            for (var e = element; e != null && !(e is Page); e = e.Parent)
                if (e is VisualElement visual && !visual.IsEnabled)
                    return false;
            return true;
        }

        // Whether a tap on the element (or a view around it) does something.
        static bool Tappable(Element element)
        {
            for (var e = element; e != null && !(e is Page) && !(e is Cell); e = e.Parent)
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    return true;
            return false;
        }

        // The text a user sees on an element, or the file an image shows.
        static string Label(Element element)
        {
            switch (element)
            {
                case Label label:
                    return Clean(label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text);
                case Button button:
                    return Clean(button.Text) ?? (button.ImageSource as FileImageSource)?.File;
                case Image image:
                    return (image.Source as FileImageSource)?.File;
                case ImageButton imageButton:
                    return (imageButton.Source as FileImageSource)?.File;
                case InputView input:
                    return input.Placeholder;
                case Picker picker:
                    return picker.Title;
                default:
                    return element.StyleId;
            }
        }

        // Text matches regardless of case too (Android may show it in capitals); a match in the
        // same case comes first.
        static bool Same(string text, string target)
        {
            return string.Equals(text, target, StringComparison.OrdinalIgnoreCase);
        }

        static string Name(Element element)
        {
            return element.StyleId ?? Label(element);
        }

        static string Describe(Page page)
        {
            if (page == null)
                return "(no page)";
            return page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title);
        }

        static string Clean(string text)
        {
            return text == null ? null : Regex.Replace(text, @"\s+", " ").Trim();
        }

        static Type FindLauncher()
        {
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.Load(AssemblyName.GetAssemblyName(file));
                }
                catch (BadImageFormatException)
                {
                    continue;
                }
                if (!assembly.GetReferencedAssemblies().Any(r => r.Name == typeof(Activity).Assembly.GetName().Name))
                    continue;
                // Android gives each activity marked MainLauncher its own launcher icon; here only
                // the first one found in the base directory's assemblies is started.
                var launcher = assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                if (launcher != null)
                    return launcher;
            }
            throw new InvalidOperationException("no activity is marked MainLauncher = true");
        }
    }
}
