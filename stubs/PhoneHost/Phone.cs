// Stands in for the Android activity and Xamarin.Forms' Android Platform: loads the application and
// sends its start, sleep and resume; shows the top page (popup, modal, navigation page, flyout
// detail) with the alerts and action sheets pages ask for; enables, lays out and sends appearing to
// the pages shown; and takes the user's typed commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public sealed class Phone
    {
        static readonly Rectangle ScreenArea = new Rectangle(0, 0, 360, 640);
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(500);

        readonly Platform _platform;
        readonly TextWriter _out;
        readonly Screen _screen;
        readonly List<object> _dialogs = new List<object>();
        readonly List<Page> _history = new List<Page>();
        readonly HashSet<string> _reported = new HashSet<string>();
        readonly HashSet<FlyoutPage> _drawers = new HashSet<FlyoutPage>();
        List<Page> _appeared = new List<Page>();
        List<ScreenLine> _lines = new List<ScreenLine>();
        string _drawn = "", _printed = "";
        Page _printedPage;
        DateTime _drawnAt = DateTime.UtcNow;
        Timer _refresh;
        int _refreshing;
        bool _asleep;

        public Application App { get; private set; }
        public WebPages Web { get; } = new WebPages();
        public bool HasQuit { get; private set; }

        /// <summary>Exceptions nothing caught on the UI thread: on a phone each would close the app.</summary>
        public List<Exception> Crashes { get; } = new List<Exception>();

        Phone(Platform platform, TextWriter output)
        {
            _platform = platform;
            _out = output ?? TextWriter.Null;
            _screen = new Screen(Web);
        }

        /// <summary>Loads the application as an activity does, then starts it.</summary>
        public static Phone Start(Func<Phone, Application> createApp, string storageDir, TextWriter output)
        {
            HttpWatch.Start();
            var platform = Platform.Init(storageDir);
            var phone = new Phone(platform, output);
            platform.Crashed += phone.Crash;
            platform.UriOpened += phone.Opened;
            platform.QuitRequested += phone.Quit;
            Xamarin.Essentials.Launcher.Opened += phone.Opened;
            platform.Invoke(() =>
            {
                MessagingCenter.Subscribe<Page, AlertArguments>(phone, Page.AlertSignalName, (page, args) => phone.Show(args));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(phone, Page.ActionSheetSignalName, (page, args) => phone.Show(args));
                phone.App = createApp(phone);
                phone.Record();
                phone.App.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                    {
                        // A phone's platform takes a new main page at once, so an alert sent to it is shown.
                        Enable(Contained(phone.App.MainPage));
                        phone.Record();
                    }
                };
                phone.App.SendStart();
            });
            phone._refresh = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref phone._refreshing, 1) == 0)
                    platform.BeginInvokeOnMainThread(phone.Refresh);
            }, null, 0, 100);
            return phone;
        }

        void Show(object dialog)
        {
            lock (_dialogs)
                _dialogs.Add(dialog);
        }

        void Crash(Exception e)
        {
            Crashes.Add(e);
            Print($"!! unhandled exception: {e}");
        }

        void Opened(Uri uri) => Print($"-> opens {uri}");

        /// <summary>Prints a line of what the phone does outside the app's pages (a file or address opened).</summary>
        public void Say(string text) => Print(text);

        void PrintScreen(string text)
        {
            _printed = text;
            _printedPage = Top();
            Print(text);
        }

        void Print(string text)
        {
            lock (_out)
            {
                _out.WriteLine(text);
                _out.Flush();
            }
        }

        /// <summary>The pages that have been on top, in the order shown.</summary>
        public IReadOnlyList<Page> History => _platform.Invoke(() => _history.ToList());

        /// <summary>Notes a page newly on top, and prints it at once, however briefly it stays.</summary>
        void Record()
        {
            var top = Top();
            if (top == null || _history.LastOrDefault() == top)
                return;
            _history.Add(top);
            PrintScreen(_drawn = Draw());
            _drawnAt = DateTime.UtcNow;
        }

        /// <summary>Runs code on the UI thread, as the app's own code runs, and waits for it.</summary>
        public T OnUi<T>(Func<T> function) => _platform.Invoke(function);

        public void OnUi(Action action) => _platform.Invoke(action);

        /// <summary>The page on top: the last popup, else the top modal page, else the main page, down through its containers.</summary>
        public Page CurrentPage => _platform.Invoke(Top);

        Page Top()
        {
            var popups = PopupNavigation.Instance.PopupStack;
            return popups.Count > 0 ? popups[popups.Count - 1] : Inner(TopLevel());
        }

        Page TopLevel()
        {
            var modals = App?.NavigationProxy.ModalStack;
            return modals?.Count > 0 ? modals[modals.Count - 1] : App?.MainPage;
        }

        static Page Inner(Page page)
        {
            switch (page)
            {
                case FlyoutPage flyout: return Inner(flyout.IsPresented ? flyout.Flyout : flyout.Detail);
                case NavigationPage navigation when navigation.CurrentPage != null: return Inner(navigation.CurrentPage);
                case TabbedPage tabs when tabs.CurrentPage != null: return Inner(tabs.CurrentPage);
                default: return page;
            }
        }

        static void Enable(IEnumerable<Page> pages)
        {
            foreach (var page in pages.ToList())
            {
                page.IsPlatformEnabled = true;
                foreach (var element in page.Descendants().OfType<VisualElement>())
                    element.IsPlatformEnabled = true;
            }
        }

        /// <summary>The pages a phone has on screen: the top-level page with the pages it contains, and the popups.</summary>
        static IEnumerable<Page> Contained(Page page)
        {
            if (page == null)
                yield break;
            yield return page;
            var inner = page is FlyoutPage flyout ? new[] { flyout.Flyout, flyout.Detail }
                : page is NavigationPage navigation ? new[] { navigation.CurrentPage }
                : page is TabbedPage tabs ? new[] { tabs.CurrentPage }
                : new Page[0];
            foreach (var shown in inner.SelectMany(Contained))
                yield return shown;
        }

        void Refresh()
        {
            try
            {
                if (App == null || HasQuit)
                    return;
                var roots = new[] { TopLevel() }.Concat(PopupNavigation.Instance.PopupStack).Where(p => p != null).ToList();
                var shown = roots.SelectMany(Contained).ToList();
                Enable(shown);

                foreach (var root in roots)
                    Lay(root);
                foreach (var page in _appeared.Except(shown).ToList())
                    Guard(((IPageController)page).SendDisappearing);
                foreach (var page in shown.Except(_appeared).ToList())
                    Guard(((IPageController)page).SendAppearing);
                _appeared = shown;

                Record();
                // A page newly on top is printed at once; a change on the same page once it has settled.
                var text = Draw();
                if (text != _drawn)
                {
                    _drawn = text;
                    _drawnAt = DateTime.UtcNow;
                }

                if (text != _printed && (Top() != _printedPage || DateTime.UtcNow - _drawnAt >= Quiet))
                    PrintScreen(text);
            }
            finally
            {
                Interlocked.Exchange(ref _refreshing, 0);
            }
        }

        /// <summary>Gives a page the whole screen, as its renderer does, and its flyout and detail their parts.</summary>
        void Lay(Page root)
        {
            foreach (var flyout in Contained(root).OfType<FlyoutPage>())
            {
                var controller = (IFlyoutPageController)flyout;
                controller.DetailBounds = ScreenArea;
                controller.FlyoutBounds = new Rectangle(0, 0, ScreenArea.Width * 0.8, ScreenArea.Height);
                if (_drawers.Add(flyout))
                {
                    controller.BackButtonPressed += (sender, e) =>
                    {
                        // The drawer closes on the back key before anything else hears it.
                        if (flyout.IsPresented)
                        {
                            flyout.IsPresented = false;
                            e.Handled = true;
                        }
                    };
                    // A menu choice that changes the detail closes the drawer, as the platform's drawer does.
                    flyout.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName == nameof(FlyoutPage.Detail))
                            flyout.IsPresented = false;
                    };
                }
            }

            if (root.Bounds != ScreenArea)
                Guard(() => root.Layout(ScreenArea));
            else if (Contained(root).Any(page => page.Bounds.IsEmpty))
                Guard(root.ForceLayout);
        }

        /// <summary>Runs a step of the platform's own work; a failure is reported once and the rest goes on.</summary>
        void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                if (_reported.Add(e.GetType() + e.Message + e.StackTrace))
                    Crash(e);
            }
        }

        string Draw()
        {
            var page = Top();
            _lines = page == null ? new List<ScreenLine>() : _screen.Draw(page);
            var text = new StringBuilder();
            var back = page?.Navigation.NavigationStack.Count > 1 ? "< " : "";
            text.AppendLine($"== {back}{page?.GetType().Name}{(string.IsNullOrEmpty(page?.Title) ? "" : ": " + page.Title)}{(page?.IsBusy == true ? " (busy)" : "")} ==");
            foreach (var line in _lines)
                text.AppendLine(line.ToString());
            lock (_dialogs)
            {
                foreach (var dialog in _dialogs)
                {
                    if (dialog is AlertArguments alert)
                        text.AppendLine($"-- alert: {alert.Title}: {alert.Message}").AppendLine($"   answer: {string.Join(" | ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null))}");
                    else if (dialog is ActionSheetArguments sheet)
                        text.AppendLine($"-- choose: {sheet.Title}").AppendLine($"   answer: {string.Join(" | ", sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(b => b != null))}");
                }
            }

            if (_asleep)
                text.AppendLine("(in the background: the next command brings it back)");
            return text.ToString().TrimEnd();
        }

        /// <summary>Runs one typed command when the screen has settled, and returns the screen it leads to.</summary>
        public string Run(string command)
        {
            var verb = command.Trim().Split(' ')[0].ToLowerInvariant();
            WaitSettled();
            var result = _platform.Invoke(() =>
            {
                try
                {
                    _drawnAt = DateTime.UtcNow;
                    return Execute(command.Trim());
                }
                catch (FormatException e)
                {
                    return e.Message;
                }
                catch (Exception e)
                {
                    Crash(e);
                    return null;
                }
            });
            if (result is Task task)
            {
                try
                {
                    task.GetAwaiter().GetResult();
                }
                catch (Exception e)
                {
                    result = e.Message;
                }
            }

            if (result is string error)
                Print("?? " + error);
            if (HasQuit)
                return _printed;
            WaitSettled();
            return _platform.Invoke(() =>
            {
                var text = _drawn = Draw();
                if (text != _printed || verb == "show")
                    PrintScreen(text);
                return text;
            });
        }

        /// <summary>Reads commands until quit or the end of the input, echoing those that come from a script.</summary>
        public void RunCommands(TextReader input, bool echo)
        {
            WaitSettled();
            string line;
            while (!HasQuit && (line = input.ReadLine()) != null)
            {
                if (string.IsNullOrWhiteSpace(line) || line.TrimStart().StartsWith("#"))
                    continue;
                if (echo)
                    Print("> " + line);
                Run(line);
            }

            if (!HasQuit)
                Quit();
        }

        /// <summary>Waits until no request is out, no work waits for a thread and the screen has not changed for a moment (or the wait runs out).</summary>
        public bool WaitSettled(TimeSpan? timeout = null)
        {
            var until = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(30));
            while (DateTime.UtcNow < until)
            {
                if (HttpWatch.InFlight == 0 && ThreadPool.PendingWorkItemCount == 0 && _platform.IsIdle && DateTime.UtcNow - _drawnAt >= Quiet)
                    return true;
                Thread.Sleep(50);
            }

            return false;
        }

        /// <summary>Waits until the page on top is a T.</summary>
        public T WaitFor<T>(TimeSpan? timeout = null) where T : Page
        {
            var until = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(30));
            while (DateTime.UtcNow < until)
            {
                if (CurrentPage is T page)
                    return page;
                Thread.Sleep(50);
            }

            throw new TimeoutException($"{typeof(T).Name} was not shown; the screen is:\n{_drawn}");
        }

        /// <summary>The screen as last drawn.</summary>
        public string ScreenText => _drawn;

        object Execute(string command)
        {
            var parts = command.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            var verb = parts.Length > 0 ? parts[0].ToLowerInvariant() : "";
            if (_asleep && verb != "quit")
            {
                _asleep = false;
                App.SendResume();
            }

            Draw();
            lock (_dialogs)
                if (_dialogs.Count > 0 && verb != "answer" && verb != "back" && verb != "show" && verb != "quit")
                    return "an alert is open: answer BUTTON, or back to cancel it";
            switch (verb)
            {
                case "show":
                    return null;
                case "tap":
                    return Line(parts, 2, out var tapped) ?? Act(tapped.Tap, () => tapped.Tap());
                case "type":
                    return Line(parts, 2, out var typed) ?? Act(typed.Type, () => typed.Type(parts.Length > 2 ? parts[2] : ""));
                case "pick":
                    return Line(parts, 3, out var picked) ?? Act(picked.Pick, () => picked.Pick(parts[2]));
                case "submit":
                    return Line(parts, 2, out var web) ?? (web.Element is WebView view
                        ? Web.Submit(view, Fields(parts.Length > 2 ? parts[2] : ""))
                        : (object)$"line {web.Number} is no web view");
                case "back":
                    Back();
                    return null;
                case "menu":
                    var flyout = Contained(TopLevel()).OfType<FlyoutPage>().FirstOrDefault();
                    if (flyout == null)
                        return "this page has no menu";
                    flyout.IsPresented = !flyout.IsPresented;
                    return null;
                case "answer":
                    return Answer(command.Substring(verb.Length).Trim());
                case "quit":
                    Quit();
                    return null;
                default:
                    return "commands: show, tap N, type N TEXT, pick N ITEM, back, menu, answer BUTTON, submit N field=value ..., quit";
            }
        }

        string Line(string[] parts, int count, out ScreenLine line)
        {
            line = null;
            if (parts.Length < count || !int.TryParse(parts[1], out var number))
                return $"{parts[0]} needs a line number{(count > 2 ? " and a value" : "")}";
            line = _lines.FirstOrDefault(l => l.Number == number);
            return line == null ? $"there is no line {number}" : null;
        }

        static string Act(Delegate can, Action action)
        {
            if (can == null)
                return "that line does not take this command";
            action();
            return null;
        }

        /// <summary>field=value pairs; a value with spaces goes in double quotes.</summary>
        static Dictionary<string, string> Fields(string text)
        {
            var fields = new Dictionary<string, string>();
            var tokens = new List<string>();
            var token = new StringBuilder();
            var quoted = false;
            foreach (var c in text + " ")
            {
                if (c == '"')
                    quoted = !quoted;
                else if (c == ' ' && !quoted)
                {
                    if (token.Length > 0)
                        tokens.Add(token.ToString());
                    token.Clear();
                }
                else
                    token.Append(c);
            }

            foreach (var pair in tokens)
            {
                var equals = pair.IndexOf('=');
                if (equals > 0)
                    fields[pair.Substring(0, equals)] = pair.Substring(equals + 1);
            }

            return fields;
        }

        /// <summary>The back key: a dialog is cancelled, a popup asked then closed, a page asked; at the root the app goes to the background.</summary>
        void Back()
        {
            lock (_dialogs)
            {
                if (_dialogs.Count > 0)
                {
                    Close(_dialogs[_dialogs.Count - 1], null);
                    return;
                }
            }

            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                if (!popups[popups.Count - 1].SendBackButtonPressed())
                    PopupNavigation.Instance.PopAsync();
                return;
            }

            if (TopLevel()?.SendBackButtonPressed() != true)
            {
                _asleep = true;
                App.SendSleep();
            }
        }

        string Answer(string button)
        {
            lock (_dialogs)
            {
                if (_dialogs.Count == 0)
                    return "no alert is open";
                var dialog = _dialogs[_dialogs.Count - 1];
                var buttons = dialog is AlertArguments alert ? new[] { alert.Accept, alert.Cancel }
                    : ((ActionSheetArguments)dialog).Buttons.Concat(new[] { ((ActionSheetArguments)dialog).Destruction, ((ActionSheetArguments)dialog).Cancel });
                var chosen = buttons.FirstOrDefault(b => b != null && string.Equals(b, button, StringComparison.OrdinalIgnoreCase));
                if (chosen == null)
                    return $"the alert has no button '{button}'";
                Close(dialog, chosen);
                return null;
            }
        }

        /// <summary>Closes a dialog with the button chosen, or cancels it (null) as the back key does.</summary>
        void Close(object dialog, string button)
        {
            _dialogs.Remove(dialog);
            if (dialog is AlertArguments alert)
                alert.SetResult(button != null && button == alert.Accept);
            else
                ((ActionSheetArguments)dialog).SetResult(button);
        }

        /// <summary>The app is closed: it is sent to sleep first, as a phone does before ending it. The UI thread stays for the next start.</summary>
        public void Quit()
        {
            if (HasQuit)
                return;
            _platform.Invoke(() =>
            {
                HasQuit = true;
                if (!_asleep)
                    App?.SendSleep();
                // The app's window goes, and its pages and popups with it.
                foreach (var page in _appeared)
                    Guard(((IPageController)page).SendDisappearing);
                _appeared = new List<Page>();
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                    PopupNavigation.Instance.PopAllAsync();
                MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
                MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            });
            _refresh?.Dispose();
            _platform.Crashed -= Crash;
            _platform.UriOpened -= Opened;
            _platform.QuitRequested -= Quit;
            Xamarin.Essentials.Launcher.Opened -= Opened;
        }

        /// <summary>Counts the HTTP requests out, so a script waits for their answers before its next command.</summary>
        static class HttpWatch
        {
            static int _inFlight;
            static IDisposable _subscription;

            public static int InFlight => Volatile.Read(ref _inFlight);

            public static void Start()
            {
                if (_subscription != null)
                    return;
                _subscription = DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
                {
                    if (listener.Name == "HttpHandlerDiagnosticListener")
                        listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                        {
                            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                                Interlocked.Increment(ref _inFlight);
                            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop" && Interlocked.Decrement(ref _inFlight) < 0)
                                Interlocked.Exchange(ref _inFlight, 0);
                        }));
                }));
            }

            sealed class Observer<T> : IObserver<T>
            {
                readonly Action<T> _next;
                public Observer(Action<T> next) => _next = next;
                public void OnNext(T value) => _next(value);
                public void OnError(Exception error) { }
                public void OnCompleted() { }
            }
        }
    }
}
