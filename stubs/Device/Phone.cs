// The device: a stand-in for an Android phone running the app. It starts the activity marked
// MainLauncher = true, runs the app's UI code on one UI thread, shows the page on top as numbered
// text lines and carries out a user's commands on it. Program.cs reads the commands from standard
// input; the tests drive this class directly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Log = Android.Util.Log;
using CarouselView.FormsPlugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using XFApplication = Xamarin.Forms.Application;

namespace Mileren.DeviceHost
{
    public class Phone : IDisposable
    {
        readonly object _Lock = new object();
        readonly List<string> _Log = new List<string>();
        readonly List<string> _Errors = new List<string>();
        readonly List<object> _Dialogs = new List<object>();
        int _Printed;
        int _AsyncBaseline;
        UiThread _Ui;
        List<ScreenItem> _Items = new List<ScreenItem>();
        Page _ShownRoot, _ShownPage;

        static Phone() { HttpTracker.Init(); }

        /// <summary>Longest wait for the work of one command (default 60 s).</summary>
        public TimeSpan IdleTimeout { get; set; } = TimeSpan.FromSeconds(60);

        /// <summary>If true (default) a command's work includes services started and not yet stopped (the sync).</summary>
        public bool WaitForServices { get; set; } = true;

        public bool IsRunning { get; private set; }

        public XFApplication App => XFApplication.Current;

        /// <summary>The page on top (innermost: a navigation page's current page).</summary>
        public Page CurrentPage => IsRunning ? Run(() => ScreenReader.TopPage(App)) : null;

        /// <summary>Every line written to Android's log since Start, as "[Tag] message".</summary>
        public IReadOnlyList<string> LogLines { get { lock (_Lock) return _Log.ToList(); } }

        /// <summary>The toasts shown since Start.</summary>
        public IReadOnlyList<string> Toasts => LogLines.Where(l => l.StartsWith("[Toast] ")).Select(l => l.Substring(8)).ToList();

        /// <summary>Exceptions that reached the UI thread unhandled (the app would crash on a phone).</summary>
        public IReadOnlyList<string> Errors { get { lock (_Lock) return _Errors.ToList(); } }

        /// <summary>The items of the screen as last read (Screen() reads it again).</summary>
        public IReadOnlyList<ScreenItem> Items => _Items;

        /// <summary>The alert (AlertArguments) or action sheet (ActionSheetArguments) waiting for an answer, or null.</summary>
        public object Dialog { get { lock (_Lock) return _Dialogs.FirstOrDefault(); } }

        /// <summary>
        /// Starts the app as Android does: the activity marked MainLauncher = true in the app assembly
        /// is created and its OnCreate called. appDataDir: the app's private folder (else Context.AppDataDir).
        /// </summary>
        public void Start(string appDataDir = null, string appAssembly = "Mileren.Droid")
        {
            if (IsRunning)
                throw new InvalidOperationException("Already running");
            if (appDataDir != null)
                Android.Content.Context.AppDataDir = Path.GetFullPath(appDataDir);
            Directory.CreateDirectory(Android.Content.Context.AppDataDir);
            var launcher = Assembly.Load(appAssembly).GetTypes().FirstOrDefault(t =>
                typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("No activity with MainLauncher = true in " + appAssembly);

            lock (_Lock)
            {
                _Log.Clear(); _Errors.Clear(); _Dialogs.Clear(); _Printed = 0;
            }
            _Items = new List<ScreenItem>();
            _ShownRoot = _ShownPage = null;
            _AsyncBaseline = 0;
            Log.Logged += OnLogged;
            _Ui = new UiThread(OnError);
            IsRunning = true;
            Run(() =>
            {
                // A phone starts with a fresh process: no subscriptions, no application from an earlier run.
                typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(null, null);
                XFApplication.Current = null;
                ResetApplicationStatics(launcher.Assembly);
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => AddDialog(args));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => AddDialog(args));
                new Android.Content.Context().StartActivity(launcher);
            });
            WaitIdle();
        }

        /// <summary>
        /// A phone starts the app in a fresh process; here the process goes on, so the static fields
        /// of the app's Application class (such as its database instance) are emptied, disposing what they hold.
        /// </summary>
        static void ResetApplicationStatics(Assembly appAssembly)
        {
            var assemblies = new[] { appAssembly }.Concat(appAssembly.GetReferencedAssemblies().Select(Assembly.Load));
            foreach (var type in assemblies.SelectMany(TypesOf).Where(t => t.IsSubclassOf(typeof(XFApplication))))
            {
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => !f.IsLiteral && !f.IsInitOnly && !f.FieldType.IsValueType))
                {
                    (field.GetValue(null) as IDisposable)?.Dispose();
                    field.SetValue(null, null);
                }
            }
        }

        static IEnumerable<Type> TypesOf(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        /// <summary>Ends the app (after its running work), like closing it on a phone.</summary>
        public void Quit()
        {
            if (!IsRunning)
                return;
            WaitIdle();
            Run(() =>
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
                MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            });
            IsRunning = false;
            Log.Logged -= OnLogged;
            _Ui.Stop();
        }

        public void Dispose() => Quit();

        #region UI thread and idle

        /// <summary>Runs code on the app's UI thread and returns its result.</summary>
        public T Run<T>(Func<T> func)
        {
            if (!IsRunning)
                throw new InvalidOperationException("The app is closed");
            T result = default;
            _Ui.Send(_ => result = func(), null);
            return result;
        }

        public void Run(Action action) => Run(() => { action(); return true; });

        /// <summary>
        /// Waits until the work started so far has finished: nothing queued on the UI thread, no async
        /// handler still running (unless it waits for a dialog), no HTTP request in flight, no service
        /// running (WaitForServices). Shows a page that came on top (appearing events). False on timeout.
        /// </summary>
        public bool WaitIdle()
        {
            if (!IsRunning)
                return true;
            var deadline = DateTime.UtcNow + IdleTimeout;
            int quiet = 0;
            while (DateTime.UtcNow < deadline)
            {
                // Async handlers still running from before the last idle (stuck, or waiting for a dialog) don't count.
                _AsyncBaseline = Math.Min(_AsyncBaseline, _Ui.AsyncOperations);
                bool busy = _Ui.Pending > 0 || HttpTracker.InFlight > 0
                    || (WaitForServices && Android.Content.Context.RunningServiceCount > 0)
                    || (_Ui.AsyncOperations > _AsyncBaseline && Dialog == null);
                if (busy)
                    quiet = 0;
                else if (Run(ShowTopPage))
                    quiet = 0;
                else if (++quiet >= 3)
                    break;
                Thread.Sleep(busy ? 5 : 15);
            }
            TimedOut = quiet < 3;
            _AsyncBaseline = _Ui.AsyncOperations;
            return !TimedOut;
        }

        /// <summary>True when the last WaitIdle gave up after IdleTimeout.</summary>
        public bool TimedOut { get; private set; }

        /// <summary>
        /// What the platform renderers would do: pages shown are platform-enabled (queued alerts are
        /// sent then), and a page coming on top appears while the one it covers disappears.
        /// </summary>
        bool ShowTopPage()
        {
            var main = App?.MainPage;
            if (main == null)
                return false;
            foreach (var page in new[] { main }.Concat(main.Navigation.ModalStack).ToList().SelectMany(AllPages))
                EnablePlatform(page);
            var root = main.Navigation.ModalStack.LastOrDefault() ?? main;
            var top = ScreenReader.TopPage(App);
            if (root == _ShownRoot && top == _ShownPage)
                return false;
            if (root != _ShownRoot)
            {
                _ShownRoot?.SendDisappearing();
                _ShownRoot = root;
                _ShownPage = top;
                root.SendAppearing();
            }
            else
            {
                _ShownPage?.SendDisappearing();
                _ShownPage = top;
                top?.SendAppearing();
            }
            return true;
        }

        static IEnumerable<Page> AllPages(Page page)
        {
            yield return page;
            var children = page is NavigationPage nav ? nav.Navigation.NavigationStack
                : page is MultiPage<ContentPage> multi ? (IEnumerable<Page>)multi.Children : Enumerable.Empty<Page>();
            foreach (var child in children.ToList())
                foreach (var p in AllPages(child))
                    yield return p;
        }

        static readonly PropertyInfo _IsPlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        static void EnablePlatform(Page page)
        {
            if (!(bool)_IsPlatformEnabled.GetValue(page))
                _IsPlatformEnabled.SetValue(page, true);
        }

        void OnLogged(string tag, string message)
        {
            lock (_Lock) _Log.Add("[" + tag + "] " + message);
        }

        void OnError(Exception e)
        {
            lock (_Lock)
            {
                _Errors.Add(e.ToString());
                _Log.Add("[Error] " + e.GetType().Name + ": " + e.Message);
            }
        }

        void AddDialog(object args)
        {
            lock (_Lock) _Dialogs.Add(args);
        }

        void CloseDialog(Action<object> answer)
        {
            object dialog;
            lock (_Lock)
            {
                dialog = _Dialogs.FirstOrDefault() ?? throw new InvalidOperationException("No alert or action sheet is open");
                _Dialogs.RemoveAt(0);
            }
            Run(() => answer(dialog));
            WaitIdle();
            Screen();
        }

        #endregion

        #region Screen

        /// <summary>Reads the page on top again; returns its numbered items.</summary>
        public IReadOnlyList<ScreenItem> Screen()
        {
            _Items = IsRunning ? Run(() => ScreenReader.Read(ScreenReader.TopPage(App))) : new List<ScreenItem>();
            return _Items;
        }

        /// <summary>The screen as text: page name, numbered items, then the open dialog if any.</summary>
        public string ScreenText()
        {
            var sb = new StringBuilder();
            if (!IsRunning)
                return "(the app is closed)\n";
            Screen();
            var page = CurrentPage;
            sb.AppendLine("=== " + (page?.GetType().Name ?? "(no page)") + " ===");
            foreach (var item in _Items)
                sb.AppendLine(item.ToString());
            switch (Dialog)
            {
                case AlertArguments alert:
                    sb.AppendLine("--- alert: " + alert.Title);
                    if (!string.IsNullOrEmpty(alert.Message))
                        sb.AppendLine("    " + alert.Message);
                    sb.AppendLine("    answer: " + string.Join(" / ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null)));
                    break;
                case ActionSheetArguments sheet:
                    sb.AppendLine("--- action sheet: " + sheet.Title);
                    var options = SheetOptions(sheet);
                    for (int i = 0; i < options.Count; i++)
                        sb.AppendLine($"    {i + 1}) {options[i]}");
                    break;
            }
            return sb.ToString();
        }

        /// <summary>Log lines written since the last call (for printing).</summary>
        public IReadOnlyList<string> NewLogLines()
        {
            lock (_Lock)
            {
                var lines = _Log.Skip(_Printed).ToList();
                _Printed = _Log.Count;
                return lines;
            }
        }

        static List<string> SheetOptions(ActionSheetArguments sheet)
        {
            var options = new List<string>();
            if (sheet.Destruction != null)
                options.Add(sheet.Destruction);
            options.AddRange(sheet.Buttons ?? Enumerable.Empty<string>());
            if (sheet.Cancel != null)
                options.Add(sheet.Cancel);
            return options;
        }

        /// <summary>The item with this number on the screen as last read.</summary>
        public ScreenItem Item(int number)
        {
            if (!IsRunning)
                throw new InvalidOperationException("The app is closed");
            if (_Items.Count == 0)
                Screen();
            return _Items.FirstOrDefault(i => i.Number == number) ?? throw new ArgumentException("No item " + number + " on the screen");
        }

        /// <summary>The first item whose text is this text (ignoring case), else the first that contains it; kinds limits the search.</summary>
        public ScreenItem Find(string text, params string[] kinds)
        {
            if (!IsRunning)
                throw new InvalidOperationException("The app is closed");
            var items = Screen().Where(i => kinds.Length == 0 || kinds.Contains(i.Kind)).ToList();
            return items.FirstOrDefault(i => string.Equals(i.Text, text, StringComparison.OrdinalIgnoreCase))
                ?? items.FirstOrDefault(i => i.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? throw new ArgumentException("Nothing on the screen reads \"" + text + "\"");
        }

        #endregion

        #region Commands

        /// <summary>
        /// Taps the item: a button, a tappable view (its TapGestureRecognizer, or the one of the nearest
        /// tappable parent), a radio button, a list row, a toolbar item, a switch, an entry (no effect).
        /// </summary>
        public void Tap(int number) => Do(Item(number), "tap");

        public void Tap(string text) => Do(Find(text, "button", "tap", "radio", "toolbar", "row", "switch", "checkbox", "label"), "tap");

        public void Type(int number, string text) => Do(Item(number), "type", text);

        /// <summary>Types into the entry, search bar or editor whose placeholder or text reads target.</summary>
        public void Type(string target, string text) => Do(Find(target, "entry", "search", "editor"), "type", text);

        /// <summary>Selects a list row (ItemSelected, ItemTapped), as a tap on a row does.</summary>
        public void Select(int number) => Do(Item(number), "select");

        public void Select(string text) => Do(Find(text, "row"), "select");

        public void Toggle(int number) => Do(Item(number), "toggle");

        /// <summary>Presses a toolbar item.</summary>
        public void Press(int number) => Do(Item(number), "tap");

        public void Press(string text) => Do(Find(text, "toolbar"), "tap");

        /// <summary>Swipes a carousel (number 0: the first on the screen) to the next item, or back with next false.</summary>
        public void Swipe(int number = 0, bool next = true)
        {
            var item = number == 0 ? Screen().FirstOrDefault(i => i.Kind == "carousel") ?? throw new ArgumentException("No carousel on the screen") : Item(number);
            Do(item, next ? "swipe" : "swipeback");
        }

        /// <summary>Android's back key: closes the open dialog, else goes back a page; at the first page the app closes (returns false).</summary>
        public bool Back()
        {
            var dialog = Dialog;
            if (dialog is AlertArguments)
                Answer(false);
            else if (dialog is ActionSheetArguments sheet)
                CloseDialog(d => ((ActionSheetArguments)d).SetResult(sheet.Cancel));
            else
            {
                bool handled = Run(() =>
                {
                    var main = App?.MainPage;
                    if (main == null)
                        return false;
                    if (main.Navigation.ModalStack.Count > 0)
                    {
                        main.Navigation.PopModalAsync();
                        return true;
                    }
                    return main.SendBackButtonPressed();
                });
                if (!handled)
                {
                    Quit();
                    return false;
                }
                WaitIdle();
                Screen();
            }
            return true;
        }

        /// <summary>Chooses an option of the open action sheet by its text or its 1-based number.</summary>
        public void Choose(string option)
        {
            var sheet = Dialog as ActionSheetArguments ?? throw new InvalidOperationException("No action sheet is open");
            var options = SheetOptions(sheet);
            var chosen = options.FirstOrDefault(o => string.Equals(o, option, StringComparison.OrdinalIgnoreCase))
                ?? (int.TryParse(option, out int n) && n >= 1 && n <= options.Count ? options[n - 1] : null)
                ?? options.FirstOrDefault(o => o.IndexOf(option, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? throw new ArgumentException("The action sheet has no option \"" + option + "\"");
            CloseDialog(d => ((ActionSheetArguments)d).SetResult(chosen));
        }

        public void Choose(int number) => Choose(number.ToString());

        /// <summary>Answers the open alert: true = its accept button, false = its cancel button.</summary>
        public void Answer(bool accept)
        {
            if (!(Dialog is AlertArguments))
                throw new InvalidOperationException("No alert is open");
            CloseDialog(d => ((AlertArguments)d).SetResult(accept && ((AlertArguments)d).Accept != null));
        }

        /// <summary>Answers the open alert by a button's text, or yes/ok/true (accept) and no/false (cancel).</summary>
        public void Answer(string button)
        {
            var alert = Dialog as AlertArguments ?? throw new InvalidOperationException("No alert is open");
            if (string.Equals(button, alert.Accept, StringComparison.OrdinalIgnoreCase))
                Answer(true);
            else if (string.Equals(button, alert.Cancel, StringComparison.OrdinalIgnoreCase))
                Answer(false);
            else if (new[] { "yes", "ok", "true", "accept", "y" }.Contains(button.ToLowerInvariant()))
                Answer(true);
            else if (new[] { "no", "false", "cancel", "n" }.Contains(button.ToLowerInvariant()))
                Answer(false);
            else
                throw new ArgumentException("The alert has no button \"" + button + "\"");
        }

        void Do(ScreenItem item, string action, string text = null)
        {
            if (!IsRunning)
                throw new InvalidOperationException("The app is closed");
            if (Dialog != null)
                throw new InvalidOperationException("An alert or action sheet is open: answer it first");
            var touch = Run(() => Plan(item, action, text));
            // What the app does with the touch may throw: on a phone the app would crash; here it is an error line.
            Run(() =>
            {
                try { touch(); }
                catch (Exception e) { OnError(e); }
            });
            WaitIdle();
            Screen();
        }

        /// <summary>Checks the item can take the action; returns what the user's touch does to the app.</summary>
        static Action Plan(ScreenItem item, string action, string text)
        {
            var element = item.Element;
            if (element is VisualElement visual && !visual.IsEnabled)
                throw new InvalidOperationException("Item " + item.Number + " is disabled");
            switch (action)
            {
                case "type":
                    if (!(element is InputView input))
                        throw new InvalidOperationException("Item " + item.Number + " is not a text field");
                    return () => input.Text = text;
                case "toggle":
                    if (element is Switch toggle)
                        return () => toggle.IsToggled = !toggle.IsToggled;
                    if (element is CheckBox check)
                        return () => check.IsChecked = !check.IsChecked;
                    throw new InvalidOperationException("Item " + item.Number + " is not a switch");
                case "swipe":
                case "swipeback":
                    int step = action == "swipe" ? 1 : -1;
                    if (element is CarouselViewControl carousel)
                        return () => carousel.Position += step;
                    if (element is CarouselPage pages)
                    {
                        int index = pages.Children.IndexOf(pages.CurrentPage) + step;
                        return () => { if (index >= 0 && index < pages.Children.Count) pages.CurrentPage = pages.Children[index]; };
                    }
                    throw new InvalidOperationException("Item " + item.Number + " is not a carousel");
                case "select":
                    if (item.Kind != "row")
                        throw new InvalidOperationException("Item " + item.Number + " is not a list row");
                    return () => SelectRow(item);
            }
            // tap
            switch (element)
            {
                case ToolbarItem toolbarItem:
                    return () => ((IMenuItemController)toolbarItem).Activate();
                case Button button:
                    return () => ((IButtonController)button).SendClicked();
                case Switch _:
                case CheckBox _:
                    return Plan(item, "toggle", null);
                case RadioButton radio:
                    return () => radio.IsChecked = true;
                case InputView _:
                    return () => { }; // a tap only focuses the field
                case ViewCell cell when cell.View != null && ScreenReader.TapOf(cell.View) != null:
                    return () => ScreenReader.TapOf(cell.View).SendTapped(cell.View);
                case Cell _:
                    return () => SelectRow(item);
            }
            // A tappable view, or a view inside one: the nearest tap recognizer takes the tap.
            for (var e = element as Element; e != null; e = e.Parent)
            {
                if (e is View view && ScreenReader.TapOf(view) is TapGestureRecognizer tap)
                    return () => tap.SendTapped(view);
            }
            throw new InvalidOperationException("Item " + item.Number + " (" + item.Kind + ") does nothing when tapped");
        }

        static void SelectRow(ScreenItem item)
        {
            if (item.List.IsGroupingEnabled)
                item.List.NotifyRowTapped(item.GroupIndex, item.RowIndex, (Cell)item.Element);
            else
                item.List.NotifyRowTapped(item.RowIndex, (Cell)item.Element);
        }

        /// <summary>
        /// Runs one command line (see README: tap, type, select, toggle, swipe, press, back, choose,
        /// answer, show, wait, quit) and returns what the screen shows after it: new log lines, then the screen.
        /// </summary>
        public string Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                return "";
            var parts = line.Split(new[] { ' ' }, 2);
            string verb = parts[0].ToLowerInvariant(), rest = parts.Length > 1 ? parts[1].Trim() : "";
            string error = null;
            TimedOut = false;
            try
            {
                switch (verb)
                {
                    case "tap":
                        if (int.TryParse(rest, out int n)) Tap(n); else Tap(rest);
                        break;
                    case "type":
                        var typeArgs = rest.Split(new[] { ' ' }, 2);
                        if (!int.TryParse(typeArgs[0], out int field))
                            throw new ArgumentException("usage: type N TEXT");
                        Type(field, typeArgs.Length > 1 ? typeArgs[1] : "");
                        break;
                    case "select":
                        if (int.TryParse(rest, out int row)) Select(row); else Select(rest);
                        break;
                    case "toggle":
                        Toggle(int.Parse(rest));
                        break;
                    case "swipe":
                        var swipeArgs = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        int carousel = swipeArgs.Select(a => int.TryParse(a, out int c) ? c : 0).FirstOrDefault(c => c > 0);
                        Swipe(carousel, !swipeArgs.Any(a => a.Equals("back", StringComparison.OrdinalIgnoreCase) || a.Equals("right", StringComparison.OrdinalIgnoreCase)));
                        break;
                    case "press":
                        if (int.TryParse(rest, out int tool)) Press(tool); else Press(rest);
                        break;
                    case "back":
                        Back();
                        break;
                    case "choose":
                        Choose(rest);
                        break;
                    case "answer":
                        Answer(rest.Length == 0 ? "yes" : rest);
                        break;
                    case "show":
                        WaitIdle();
                        break;
                    case "wait":
                        Thread.Sleep(TimeSpan.FromSeconds(rest.Length == 0 ? 1 : double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)));
                        WaitIdle();
                        break;
                    case "quit":
                        Quit();
                        break;
                    default:
                        throw new ArgumentException("unknown command \"" + verb + "\" (tap, type, select, toggle, swipe, press, back, choose, answer, show, wait, quit)");
                }
            }
            catch (Exception e) when (e is ArgumentException || e is InvalidOperationException || e is FormatException)
            {
                error = "! " + e.Message;
            }
            var sb = new StringBuilder();
            if (error != null)
                sb.AppendLine(error);
            if (TimedOut)
                sb.AppendLine("! still busy after " + IdleTimeout.TotalSeconds + " s");
            foreach (var logLine in NewLogLines())
                sb.AppendLine(logLine);
            sb.Append(ScreenText());
            return sb.ToString();
        }

        #endregion
    }
}
