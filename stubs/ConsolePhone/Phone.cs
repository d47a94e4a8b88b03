// Stand-in for the phone (Xamarin.Forms' platform and renderers are not rebuilt): starts the platform, shows pages (Appearing/Disappearing, alerts) and runs the screen loop's commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using ScreenPoint = OxyPlot.ScreenPoint;
using OxyTouchEventArgs = OxyPlot.OxyTouchEventArgs;
using OxyPlot.Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ConsolePhone
{
    public static partial class Phone
    {
        /// <summary>How long the main-thread queue must stay empty before the screen is printed.</summary>
        public static TimeSpan QuietTime { get; set; } = TimeSpan.FromSeconds(0.5);
        /// <summary>The longest a command waits for the app to finish its work.</summary>
        public static TimeSpan MaxSettle { get; set; } = TimeSpan.FromSeconds(5);
        /// <summary>The phone's storage: $XDG_DATA_HOME/Dinghy on Linux.</summary>
        public static string StorageFolder => Path.Combine(Environment.GetFolderPath(
            Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Dinghy");
        /// <summary>Exceptions the app left unhandled on the main thread (each also printed as CRASH).</summary>
        public static List<Exception> Crashes { get; } = new List<Exception>();
        /// <summary>Alerts shown and not answered yet, oldest first.</summary>
        public static List<AlertArguments> Alerts { get; } = new List<AlertArguments>();
        public static bool HasQuit { get; private set; }

        /// <summary>The storage folder when the running app started (its Application.Properties stay there).</summary>
        internal static string AppStorage { get; private set; }
        internal static readonly MainQueue Queue = new MainQueue();
        private static readonly StringBuilder Events = new StringBuilder();
        private static readonly object Subscriber = new object();
        private static List<Page> _shown = new List<Page>();
        private static TextWriter _output;
        private static bool _platformSet, _loaded;

        /// <summary>Starts the phone on the calling thread (its main thread); closes an app an earlier Init ran.</summary>
        public static void Init(TextWriter output)
        {
            if (_loaded && !HasQuit) Quit();
            _output = output;
            // GetFolderPath gives "" for a missing folder, so the storage is made before anything looks for it.
            Directory.CreateDirectory(AppStorage = StorageFolder);
            Queue.Attach(true);
            if (!_platformSet)
            {
                Device.PlatformServices = new PlatformServices();
                Device.Info = new PhoneInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
                DependencyService.RegisterSingleton<IDeserializer>(new PropertiesStore());
                MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, "Xamarin.SendAlert", (page, args) => Alerts.Add(args));
                _platformSet = true;
            }
            PopupNavigation.PopAllAsync(false);
            lock (Events) Events.Clear();
            Alerts.Clear();
            Crashes.Clear();
            Dialog = null;
            _shown = new List<Page>();
            HasQuit = _loaded = false;
        }

        /// <summary>Shows the app (as the head's activity does after creating it): OnStart, then settles.</summary>
        public static void Load(Application app)
        {
            _loaded = true;
            app.SendStart();
            Settle();
        }

        /// <summary>The app goes away: OnSleep (which saves Application.Properties), then the queue runs out.</summary>
        public static void Quit()
        {
            if (HasQuit) return;
            HasQuit = true;
            Application.Current?.SendSleep();
            Settle();
        }

        /// <summary>Runs the main-thread queue until it stays empty for QuietTime (async void work done or an alert
        /// waiting for the user), at most MaxSettle; <paramref name="seconds"/> is the least time to run.</summary>
        public static void Settle(double seconds = 0)
        {
            SyncPages();
            Queue.Run(TimeSpan.FromSeconds(seconds), QuietTime, MaxSettle, () => Queue.Operations > 0 && Alerts.Count == 0, RunOne);
        }

        private static void RunOne(Action action)
        {
            Guard(action);
            SyncPages();
        }

        private static void Crash(Exception e)
        {
            Crashes.Add(e);
            Event("CRASH " + e);
        }

        internal static void Event(string line) { lock (Events) Events.AppendLine(line); }

        /// <summary>Runs commands from <paramref name="input"/> (one a line) until quit or its end, printing each screen.</summary>
        public static void Run(TextReader input, TextWriter output = null)
        {
            if (output != null) _output = output;
            Execute(null);
            string line;
            while (!HasQuit && (line = input.ReadLine()) != null)
                if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#")) Execute(line);
            if (!HasQuit) Execute("quit");
        }

        /// <summary>Runs one command, settles, and returns (and prints) the command, what happened and the new screen;
        /// null: only settles and shows the screen, without echoing a command.</summary>
        public static string Execute(string command)
        {
            var text = new StringBuilder(command == null ? "" : "> " + command.Trim() + "\n");
            command ??= "show";
            double wait = 0;
            try { wait = Do(command.Trim()); }
            catch (CommandError e) { Event("ERROR " + e.Message); }
            catch (Exception e) { Crash(e); }
            if (!HasQuit) Settle(wait);
            lock (Events) { text.Append(Events); Events.Clear(); }
            if (!HasQuit) text.Append(Screen());
            _output?.Write(text.ToString());
            _output?.Flush();
            return text.ToString();
        }

        private static double Do(string command)
        {
            var parts = command.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string Arg(int i) => parts.Length > i ? parts[i] : throw new CommandError($"'{parts[0]}' needs more arguments");
            switch (parts.Length == 0 ? "show" : parts[0].ToLowerInvariant())
            {
                case "show": return 0;
                case "quit": Quit(); return 0;
                case "wait": return double.TryParse(Arg(1), NumberStyles.Float, CultureInfo.InvariantCulture, out var s) ? s : throw new CommandError("wait SECONDS");
                case "alert":
                    if (Alerts.Count == 0) throw new CommandError("no alert is open");
                    Answer(Arg(1) == "accept");
                    return 0;
                case "back": Back(); return 0;
            }
            if (Alerts.Count > 0) throw new CommandError("an alert is open: answer it with 'alert accept|cancel'");
            switch (parts[0].ToLowerInvariant())
            {
                case "tap": Tap(Target(Arg(1))); break;
                case "type":
                    var input = Target(Arg(1)) as InputView ?? throw new CommandError($"[{parts[1]}] is not an entry or editor");
                    input.Text = parts.Length > 2 ? parts[2] : "";
                    (input as Entry)?.SendCompleted();
                    (input as Editor)?.SendCompleted();
                    break;
                case "pick":
                    var picker = Target(Arg(1)) as Picker ?? throw new CommandError($"[{parts[1]}] is not a picker");
                    if (!int.TryParse(Arg(2), out var index) || index < -1 || index >= picker.Items.Count) throw new CommandError($"picker [{parts[1]}] has no item {parts[2]}");
                    picker.SelectedIndex = index;
                    if (picker == Dialog) Dialog = null;
                    break;
                case "date":
                    var datePicker = Target(Arg(1)) as DatePicker ?? throw new CommandError($"[{parts[1]}] is not a date picker");
                    datePicker.Date = DateTime.TryParseExact(Arg(2), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                        ? date : throw new CommandError("date N YYYY-MM-DD");
                    if (datePicker == Dialog) Dialog = null;
                    break;
                case "swipe":
                    var direction = Arg(1).ToLowerInvariant() switch
                    {
                        "left" => SwipeDirection.Left, "right" => SwipeDirection.Right, "up" => SwipeDirection.Up,
                        "down" => SwipeDirection.Down, _ => throw new CommandError("swipe left|right N"),
                    };
                    Swipe(direction, parts.Length > 2 ? Target(parts[2]) : null);
                    break;
                default: throw new CommandError($"unknown command '{parts[0]}' (tap, type, pick, date, swipe, back, alert, wait, show, quit)");
            }
            return 0;
        }

        private static void Answer(bool accept)
        {
            var alert = Alerts[Alerts.Count - 1];
            Alerts.RemoveAt(Alerts.Count - 1);
            alert.SetResult(accept && alert.Accept != null);
        }

        private static void Back()
        {
            if (Alerts.Count > 0) { Answer(false); return; }
            if (Dialog != null) { Dialog = null; return; }
            if (PopupNavigation.PopupStack.Count > 0)
            {
                var popup = PopupNavigation.PopupStack[PopupNavigation.PopupStack.Count - 1];
                // Page's own back handling would pop a modal page; only a popup's own override may keep it open.
                var own = popup.GetType().GetMethod("OnBackButtonPressed", BindingFlags.NonPublic | BindingFlags.Instance);
                if (!(own.DeclaringType.IsSubclassOf(typeof(PopupPage)) && popup.SendBackButtonPressed()))
                    PopupNavigation.RemovePageAsync(popup);
                return;
            }
            if (!TopPage()?.SendBackButtonPressed() ?? true) Event("BACK: nothing to go back to (the app would close)");
        }

        private static void Tap(Element element)
        {
            if (element is VisualElement visual && !visual.IsEnabled) throw new CommandError("that element is disabled");
            switch (element)
            {
                case Button button: button.SendClicked(); return;
                case Page tab when tab.Parent is TabbedPage tabs: tabs.CurrentPage = tab; return;
                case PlotView plot: Touch(plot, 180, 150, 180, 150); return;
            }
            var taps = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            if (taps == null || taps.Count == 0) throw new CommandError("that element can't be tapped (type, pick or date it)");
            foreach (var tap in taps) tap.SendTapped((View)element);
        }

        private static void Swipe(SwipeDirection direction, Element element)
        {
            if (element is PlotView plot)
            {
                var (dx, dy) = direction switch { SwipeDirection.Left => (-1, 0), SwipeDirection.Right => (1, 0), SwipeDirection.Up => (0, -1), _ => (0, 1) };
                Touch(plot, 180 - 120 * dx, 150 - 100 * dy, 180 + 120 * dx, 150 + 100 * dy);
                return;
            }
            for (var e = element; e != null; e = e.Parent)
            {
                var swipes = (e as View)?.GestureRecognizers.OfType<SwipeGestureRecognizer>().Where(s => (s.Direction & direction) != 0).ToList();
                if (swipes?.Count > 0) { foreach (var s in swipes) s.SendSwiped((View)e, direction); return; }
            }
            var carousel = Chain(TopPage()).OfType<CarouselPage>().LastOrDefault();
            if (carousel == null) throw new CommandError("nothing there takes that swipe");
            var index = carousel.Children.IndexOf(carousel.CurrentPage) + (direction == SwipeDirection.Left ? 1 : -1);
            if (index >= 0 && index < carousel.Children.Count) carousel.CurrentPage = carousel.Children[index];
        }

        /// <summary>A finger on the plot (360 x 300 screen points) from one point to another.</summary>
        private static void Touch(PlotView plot, double x0, double y0, double x1, double y1)
        {
            var model = plot.Model ?? throw new CommandError("the plot is empty");
            model.HandleTouchStarted(plot, new OxyTouchEventArgs { Position = new ScreenPoint(x0, y0) });
            model.HandleTouchDelta(plot, new OxyTouchEventArgs { Position = new ScreenPoint(x1, y1) });
            model.HandleTouchCompleted(plot, new OxyTouchEventArgs { Position = new ScreenPoint(x1, y1) });
        }

        private static Element Target(string number)
        {
            Screen();
            if (!int.TryParse(number.Trim('[', ']'), out var n) || n < 1 || n > _targets.Count)
                throw new CommandError($"no element [{number}] on the screen");
            return _targets[n - 1];
        }

        /// <summary>The page the user sees under any popups: the top modal page, else MainPage.</summary>
        private static Page TopPage()
        {
            var app = Application.Current;
            var modals = app?.MainPage?.Navigation.ModalStack;
            return modals?.Count > 0 ? modals[modals.Count - 1] : app?.MainPage;
        }

        /// <summary>A page and, down through navigation, tabbed and carousel pages, the one each shows.</summary>
        private static List<Page> Chain(Page page)
        {
            var chain = new List<Page>();
            for (; page != null; page = (page as IPageContainer<Page>)?.CurrentPage ?? (page as FlyoutPage)?.Detail)
                chain.Add(page);
            return chain;
        }

        /// <summary>As the platform's page renderers do: pages that stop being shown get Disappearing (innermost
        /// first), pages newly shown become platform-enabled and get Appearing (outermost first).</summary>
        private static void SyncPages()
        {
            foreach (var popup in PopupNavigation.PopupStack) popup.IsPlatformEnabled = true;
            for (var round = 0; round < 10; round++)
            {
                var chain = Chain(TopPage());
                var same = 0;
                while (same < chain.Count && same < _shown.Count && chain[same] == _shown[same]) same++;
                if (same == chain.Count && same == _shown.Count) return;
                var gone = _shown;
                _shown = chain;
                for (var i = gone.Count - 1; i >= same; i--) Guard(gone[i].SendDisappearing);
                foreach (var page in chain) page.IsPlatformEnabled = true;
                for (var i = same; i < chain.Count; i++) Guard(chain[i].SendAppearing);
            }
        }

        private static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Crash(e); }
        }
    }

    /// <summary>A command the phone can't carry out (printed as ERROR; the app is not touched).</summary>
    public sealed class CommandError : Exception
    {
        public CommandError(string message) : base(message) { }
    }
}
