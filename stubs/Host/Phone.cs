// The phone's finger: starts the app as the platform project does and carries out one command at a time (also used by the tests).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    /// <summary>
    /// Commands: tap, type, done, pick, check, select, action, menu, back, answer, link, network, location, wait, show.
    /// Start() and Do() return the screen as text.
    /// </summary>
    public sealed partial class Phone
    {
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(50), Limit = TimeSpan.FromSeconds(15);
        static Phone s_current;
        static bool s_hooked;

        MainLoop _loop;
        readonly List<string> _messages = new List<string>();
        readonly List<string> _opened = new List<string>();

        public Application App { get; private set; }

        /// <summary>Starts the app (MelbeNor.App unless <paramref name="createApp"/> is given) and returns the first screen.</summary>
        public string Start(bool tablet = false, Func<Application> createApp = null)
        {
            Hook();
            s_current = this;
            foreach (var item in Overlay.Open) item.Close(null);
            Device.Idiom = tablet ? TargetIdiom.Tablet : TargetIdiom.Phone;
            _loop = new MainLoop { OnError = Report };
            return OnLoop(() =>
            {
                App = createApp != null ? createApp() : (Application)Activator.CreateInstance(Type.GetType("MelbeNor.App, MelbeNor", true));
            }, Quiet);
        }

        /// <summary>Carries out one command line, waits until the app is idle and returns the screen.</summary>
        public string Do(string command)
        {
            var line = (command ?? "").Trim();
            int space = line.IndexOf(' ');
            var verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            var arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            return OnLoop(() =>
            {
                var error = Run(verb, arg);
                if (error != null) _messages.Add("Error: " + error);
            }, verb == "wait" ? TimeSpan.FromSeconds(1) : Quiet);
        }

        string OnLoop(Action action, TimeSpan quiet)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(_loop);
            try
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Report(e);
                }
                if (!_loop.RunUntilIdle(quiet, Limit, () => Overlay.Open.Count > 0))
                    _messages.Add("(still busy after 15 s)");
                return Screen;
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        void Report(Exception e)
        {
            while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null) e = e.InnerException;
            _messages.Add($"Exception: {e.GetType().FullName}: {e.Message}");
        }

        static void Hook()
        {
            if (s_hooked) return;
            s_hooked = true;
            HttpWatch.Install();
            Overlay.Reported += (kind, value) => s_current?.Opened(kind, value);
            Type.GetType("Xamarin.Essentials.Platform, Xamarin.Essentials")?.GetEvent("Reported")
                ?.AddEventHandler(null, new Action<string, string>((kind, value) => s_current?.Opened(kind, value)));
            Type.GetType("Plugin.StoreReview.CrossStoreReview, Plugin.StoreReview")?.GetEvent("ReviewRequested")
                ?.AddEventHandler(null, new Action(() => s_current?.Opened("review", "")));
        }

        void Opened(string kind, string value)
        {
            lock (_opened) _opened.Add($"Opened: {kind} {value}".TrimEnd());
        }

        string Run(string verb, string arg)
        {
            if (Alert != null && !new[] { "answer", "show", "wait", "network", "location", "quit" }.Contains(verb))
                return $"a dialog is open: answer {Buttons(Alert)}";
            switch (verb)
            {
                case "show":
                case "wait": return null;
                case "tap": return Tap(arg);
                case "type": return TypeText(arg);
                case "done": return Done(arg);
                case "pick": return Pick(arg);
                case "check": return Check(arg);
                case "select": return Select(arg);
                case "action": return MenuAction(arg);
                case "menu": return Menu(arg);
                case "back": return Back();
                case "answer": return Answer(arg);
                case "link":
                    App.SendOnAppLinkRequestReceived(new Uri(arg));
                    return null;
                case "network":
                    return arg == "on" || arg == "off"
                        ? SetDevice("Connectivity", "NetworkAccess", Enum.Parse(Type.GetType("Xamarin.Essentials.NetworkAccess, Xamarin.Essentials", true), arg == "on" ? "Internet" : "None"))
                        : "usage: network on|off";
                case "location": return Location(arg);
                default: return $"unknown command '{verb}'";
            }
        }

        static string SetDevice(string type, string property, object value)
        {
            var t = Type.GetType($"Xamarin.Essentials.{type}, Xamarin.Essentials");
            if (t == null) return "Xamarin.Essentials is not loaded";
            t.GetProperty(property).SetValue(null, value);
            return null;
        }

        string Location(string arg)
        {
            if (arg == "off") return SetDevice("Geolocation", "Current", null);
            var p = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (p.Length != 2 || !double.TryParse(p[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                || !double.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lng))
                return "usage: location LAT LNG|off";
            var type = Type.GetType("Xamarin.Essentials.Location, Xamarin.Essentials");
            return type == null ? "Xamarin.Essentials is not loaded" : SetDevice("Geolocation", "Current", Activator.CreateInstance(type, lat, lng));
        }

        string Tap(string target)
        {
            var nodes = Nodes().ToList();
            if (target.StartsWith("#") && target.IndexOf(' ') > 1 && int.TryParse(target.Substring(1, target.IndexOf(' ') - 1), out int row))
            {
                target = target.Substring(target.IndexOf(' ') + 1).Trim();
                nodes = nodes.Where(n => RowOf(n) == row).ToList();
            }
            var item = ShownPage?.ToolbarItems.FirstOrDefault(t => Same(t.Text, target) || Same(t.IconImageSource?.ToString(), target));
            if (item != null)
            {
                item.Activate();
                return null;
            }
            foreach (bool ignoreCase in new[] { false, true })
                foreach (var n in nodes.Where(n => Same(NameOf(n.E), target, ignoreCase) || Same(TextOf(n.E), target, ignoreCase)))
                    if (Disabled(n.E)) return $"'{target}' is disabled";
                    else if (TapAt(n)) return null;
            return $"nothing to tap named '{target}'";
        }

        static bool TapAt(Node n)
        {
            for (var x = n; x != null; x = x.Up)
                switch (x.E)
                {
                    case Button b:
                        b.SendClicked();
                        return true;
                    case RadioButton r:
                        r.IsChecked = true;
                        return true;
                    case CheckBox c:
                        c.IsChecked = !c.IsChecked;
                        return true;
                    case View v when v.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                        v.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped();
                        return true;
                    case Cell c when c.Parent is ListView lv:
                        lv.NotifyRowTapped(lv.Cells.ToList().IndexOf(c));
                        return true;
                }
            return false;
        }

        static int RowOf(Node n)
        {
            for (var x = n; x != null; x = x.Up)
                if (x.E.Parent is ListView lv && x.E is Cell c) return lv.Cells.ToList().IndexOf(c);
                else if (x.E.Parent is CollectionView cv && x.E is View v) return cv.ItemViews.ToList().IndexOf(v);
            return -1;
        }

        /// <summary>Splits "name words… rest" at the longest leading name that <paramref name="find"/> accepts.</summary>
        static (T, string) Split<T>(string arg, Func<string, T> find) where T : class
        {
            var words = arg.Split(' ');
            for (int k = words.Length; k >= 1; k--)
            {
                var found = find(string.Join(" ", words.Take(k)));
                if (found != null) return (found, string.Join(" ", words.Skip(k)));
            }
            return (null, null);
        }

        T Named<T>(IEnumerable<T> elements, string name, Func<T, string> label = null) where T : Element
        {
            foreach (bool ignoreCase in new[] { false, true })
            {
                var e = elements.FirstOrDefault(x => Same(NameOf(x), name, ignoreCase) || Same(label?.Invoke(x), name, ignoreCase));
                if (e != null) return e;
            }
            return null;
        }

        IEnumerable<Element> Inputs() => Nodes().Select(n => n.E).Where(IsInput);

        string TypeText(string arg)
        {
            var (input, text) = Split(arg, name => Named(Inputs(), name, Placeholder) ?? ByLabel(Nodes().ToList(), name, IsInput));
            if (input == null) return $"no input field for '{arg}'";
            if (Disabled(input)) return $"'{NameOf(input) ?? Placeholder(input)}' is disabled";
            Prop(input, "Text").SetValue(input, text.Replace("\\n", "\n"));
            return null;
        }

        string Done(string arg)
        {
            var input = Named(Inputs(), arg, Placeholder);
            if (input == null) return $"no input field '{arg}'";
            var target = Walk(input, null).Select(n => n.E)
                .FirstOrDefault(e => e.GetType().GetMethod("SendCompleted") != null);
            if (target == null) return $"'{arg}' has no return key";
            var send = target.GetType().GetMethod("SendCompleted");
            send.Invoke(target, null);
            return null;
        }

        string Pick(string arg)
        {
            var pickers = Nodes().Select(n => n.E).OfType<Picker>().ToList();
            var (picker, text) = Split(arg, name => Named(pickers, name, p => p.Title));
            if (picker == null) return $"no picker for '{arg}'";
            if (Disabled(picker)) return $"'{NameOf(picker) ?? picker.Title}' is disabled";
            int i = picker.Items.IndexOf(text);
            if (i < 0) i = picker.Items.ToList().FindIndex(x => Same(x, text, true));
            if (i < 0) return $"'{text}' is not in {NameOf(picker) ?? picker.Title}: {string.Join(", ", picker.Items)}";
            picker.SelectedIndex = i;
            return null;
        }

        string Check(string arg)
        {
            var nodes = Nodes().ToList();
            bool IsToggle(Element e) => e is CheckBox || e is Switch || e is RadioButton;
            var toggle = Named(nodes.Select(n => n.E).Where(IsToggle), arg);
            toggle ??= ByLabel(nodes, arg, IsToggle);
            if (Disabled(toggle)) return $"'{arg}' is disabled";
            switch (toggle)
            {
                case CheckBox c: c.IsChecked = !c.IsChecked; return null;
                case Switch s: s.IsToggled = !s.IsToggled; return null;
                case RadioButton r: r.IsChecked = true; return null;
            }
            return $"nothing to check for '{arg}'";
        }

        /// <summary>The element <paramref name="wanted"/> accepts that the label with this text captions: a check box or radio button just before it, else the field after it.</summary>
        static Element ByLabel(List<Node> nodes, string text, Func<Element, bool> wanted)
        {
            var label = nodes.FirstOrDefault(n => n.E is Label l && Same(l.Text, text, true));
            Element found = null;
            int at = nodes.IndexOf(label);
            for (var scope = label?.Up; found == null && scope != null && scope != label.Up?.Up?.Up; scope = scope.Up)
            {
                var near = nodes.Where(n => wanted(n.E) && Under(n, scope)).ToList();
                var before = near.LastOrDefault(n => nodes.IndexOf(n) < at);
                found = (before?.E is CheckBox || before?.E is RadioButton ? before : near.FirstOrDefault(n => nodes.IndexOf(n) > at) ?? before)?.E;
            }
            return found;
        }

        static bool Under(Node n, Node scope)
        {
            for (var x = n; x != null; x = x.Up)
                if (x == scope) return true;
            return false;
        }

        string Select(string arg)
        {
            var words = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || !int.TryParse(words.Last(), out int index)) return "usage: select [list] index";
            var name = string.Join(" ", words.Take(words.Length - 1));
            var lists = Nodes().Select(n => n.E).OfType<ItemsViewBase>().ToList();
            var list = name.Length == 0 ? lists.FirstOrDefault() : Named(lists, name);
            if (list == null) return name.Length == 0 ? "no list on this screen" : $"no list '{name}'";
            if (Disabled(list)) return "the list is disabled";
            if (index < 0 || index >= list.Items.Count) return $"no row {index} (the list has {list.Items.Count})";
            if (list is ListView lv) lv.NotifyRowTapped(index);
            else return "this list does not select (tap something in the row instead)";
            return null;
        }

        string MenuAction(string arg)
        {
            var words = arg.Split(' ', 2);
            if (words.Length < 2 || !int.TryParse(words[0], out int row)) return "usage: action row menu-text";
            var list = Nodes().Select(n => n.E).OfType<ListView>().FirstOrDefault();
            if (list == null || row < 0 || row >= list.Cells.Count) return $"no row {row}";
            var item = list.Cells[row].ContextActions.FirstOrDefault(m => Same(m.Text, words[1].Trim(), true));
            if (item == null) return $"row {row} has no action '{words[1]}'";
            item.Activate();
            return null;
        }

        string Menu(string arg)
        {
            if (!(App?.MainPage is FlyoutPage flyout) || TopModal != null) return "this screen has no menu";
            flyout.IsPresented = true;
            if (arg.Length == 0) return null;
            var list = Walk(flyout.Flyout, null).Select(n => n.E).OfType<ListView>().FirstOrDefault();
            if (list != null)
                foreach (bool ignoreCase in new[] { false, true })
                    for (int i = 0; i < list.Cells.Count; i++)
                        if (RowParts(list.Cells[i]).Any(p => Same(p, arg, ignoreCase)))
                        {
                            list.NotifyRowTapped(i);
                            return null;
                        }
            return Tap(arg);
        }

        string Back()
        {
            var top = TopModal ?? App?.MainPage;
            if (top == null) return "no page";
            if (!top.SendBackButtonPressed()) _messages.Add("(back on the first page: the app would close)");
            return null;
        }

        string Answer(string arg)
        {
            var item = Overlay.Open.LastOrDefault();
            if (item == null) return "no dialog is open";
            var button = item.Buttons.FirstOrDefault(b => Same(b, arg)) ?? item.Buttons.FirstOrDefault(b => Same(b, arg, true));
            if (button == null && item.Buttons.Count > 0) return $"no button '{arg}': {Buttons(item)}";
            item.Close(button);
            return null;
        }

        static bool Same(string a, string b, bool ignoreCase = false)
            => a != null && b != null && string.Equals(Clean(a), b.Trim(), ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
    }
}
