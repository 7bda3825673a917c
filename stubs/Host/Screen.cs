// The phone's screen as text: title, toolbar, each visible element in tree order, list rows, dialogs and what the app opened.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;

namespace Host
{
    public sealed partial class Phone
    {
        sealed class Node
        {
            public Element E;
            public Node Up;
        }

        static readonly Type StateLayout = Type.GetType("Xamarin.CommunityToolkit.UI.Views.StateLayout, Xamarin.CommunityToolkit");
        Dictionary<Element, string> _fieldNames = new Dictionary<Element, string>();

        Page TopModal => App?.MainPage?.Navigation.ModalStack.LastOrDefault();

        /// <summary>The page the user sees (the flyout's page while the menu is open).</summary>
        Page ShownPage => Leaf(TopModal ?? App?.MainPage);

        static Page Leaf(Page p)
            => p is NavigationPage n ? Leaf(n.CurrentPage) : p is FlyoutPage f ? Leaf(f.IsPresented ? f.Flyout : f.Detail) : p;

        static OverlayItem Alert => Overlay.Open.LastOrDefault();

        /// <summary>Visible elements the finger can reach: the shown page.</summary>
        IEnumerable<Node> Nodes()
        {
            IndexFieldNames();
            return Walk(ShownPage, null);
        }

        static IEnumerable<Node> Walk(Element e, Node up)
        {
            if (e == null || e is VisualElement v && !v.IsVisible || e is MenuItem || e is GestureRecognizer) yield break;
            var node = new Node { E = e, Up = up };
            yield return node;
            foreach (var child in Children(e).ToList())
                foreach (var n in Walk(child, node))
                    yield return n;
        }

        static IEnumerable<Element> Children(Element e)
        {
            if (e is Page) return e is ContentPage cp ? new Element[] { cp.Content } : Enumerable.Empty<Element>();
            if (StateLayout != null && e is Layout)
            {
                var views = StateLayout.GetMethod("GetStateViews").Invoke(null, new object[] { e }) as IList;
                if (views?.Count > 0)
                {
                    var shown = StateLayout.GetMethod("GetVisibleView")?.Invoke(null, new object[] { e }) as Element;
                    return shown != null ? new[] { shown } : e.LogicalChildren.Where(c => !views.Contains(c));
                }
            }
            if (e is Grid) return e.LogicalChildren.OrderBy(c => c is View ? Grid.GetRow(c) : -1).ThenBy(c => c is View ? Grid.GetColumn(c) : -1);
            return e.LogicalChildren;
        }

        void IndexFieldNames()
        {
            _fieldNames = new Dictionary<Element, string>();
            var owners = new List<object>();
            for (Element p = ShownPage; p != null; p = p.Parent) owners.Add(p);
            foreach (var owner in owners.Where(o => o != null))
                for (var t = owner.GetType(); t != null && t.Assembly != typeof(Element).Assembly; t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (typeof(Element).IsAssignableFrom(f.FieldType) && f.GetValue(owner) is Element el && !_fieldNames.ContainsKey(el))
                            _fieldNames[el] = f.Name;
        }

        string NameOf(Element e) => e.StyleId ?? (_fieldNames.TryGetValue(e, out var n) ? n : null);

        static PropertyInfo Prop(object o, string name)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null) return p;
            }
            return null;
        }

        static string StringProperty(object o, string name)
            => Prop(o, name)?.PropertyType == typeof(string) ? (string)Prop(o, name).GetValue(o) : null;

        static string Placeholder(Element e) => StringProperty(e, "Placeholder");
        static bool IsInput(Element e)
            => e is InputView || Prop(e, "Placeholder")?.PropertyType == typeof(string) && Prop(e, "Text")?.PropertyType == typeof(string);

        static ImageSource ImageOf(Element e) => Prop(e, "Source")?.GetValue(e) as ImageSource;

        static string TextOf(Element e)
        {
            switch (e)
            {
                case Pin p: return p.Label;
            }
            var text = StringProperty(e, "Text");
            if (e is Label l && l.TextType == TextType.Html && text != null) text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]+>", " "));
            return text ?? ImageOf(e)?.ToString();
        }

        /// <summary>A disabled control: shown as such, and the finger can't use it.</summary>
        static bool Disabled(Element e) => e is VisualElement { IsEnabled: false };
        static string Shown(Element e) => Disabled(e) ? " (disabled)" : "";

        static string Clean(string s) => Regex.Replace(s ?? "", @"\s+", " ").Trim();

        static string Buttons(OverlayItem item) => string.Join(" ", item.Buttons.Select(b => $"[{b}]"));

        /// <summary>The screen as text; also clears the errors and "Opened:" lines gathered since the last screen.</summary>
        public string Screen
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var m in _messages) sb.AppendLine(m);
                _messages.Clear();
                try
                {
                    IndexFieldNames();
                    RenderPage(sb);
                }
                catch (Exception e)
                {
                    sb.AppendLine($"Exception: {e.GetType().FullName}: {e.Message} (while drawing the screen)");
                }
                lock (_opened)
                {
                    foreach (var o in _opened) sb.AppendLine(o);
                    _opened.Clear();
                }
                return sb.AppendLine().ToString();
            }
        }

        void RenderPage(StringBuilder sb)
        {
            var page = ShownPage;
            if (page == null)
            {
                sb.AppendLine("(no page)");
                return;
            }
            bool menu = TopModal == null && App.MainPage is FlyoutPage f && f.IsPresented;
            sb.AppendLine($"== {page.Title}{(menu ? " (menu)" : "")} ==");
            var tools = page.ToolbarItems.Select(t => $"[{t.Text ?? t.IconImageSource?.ToString()}]").ToList();
            if (tools.Count > 0) sb.AppendLine("Toolbar: " + string.Join(" ", tools));
            var lines = new List<string>();
            Render(page, lines);
            foreach (var item in Overlay.Open)
            {
                lines.Add($"-- Dialog: {item.Title} --");
                if (!string.IsNullOrEmpty(item.Message)) lines.Add(item.Message);
                if (item.Buttons.Count > 0) lines.Add(Buttons(item));
            }
            foreach (var l in lines) sb.AppendLine(l);
        }

        void Render(Element e, List<string> lines)
        {
            if (e == null || e is VisualElement v && !v.IsVisible || e is MenuItem || e is GestureRecognizer) return;
            var name = NameOf(e);
            switch (e)
            {
                case Button b:
                    lines.Add($"[{Clean(b.Text)}]" + Shown(b));
                    return;
                case Picker p:
                    lines.Add($"{Label(name, p.Title)} = {(p.SelectedItem == null ? "" : p.GetDisplayText(p.SelectedItem))}" + Shown(p));
                    return;
                case CheckBox c:
                    lines.Add((c.IsChecked ? "[x] " : "[ ] ") + name + Shown(c));
                    return;
                case Switch s:
                    lines.Add((s.IsToggled ? "<on> " : "<off> ") + name + Shown(s));
                    return;
                case RadioButton r:
                    lines.Add((r.IsChecked ? "(o)" : "( )") + Shown(r));
                    return;
                case ActivityIndicator a:
                    if (a.IsRunning) lines.Add("(loading…)");
                    return;
                case ListView lv:
                    lines.Add("List" + (name == null ? "" : " " + name) + ":");
                    if (lv.Header is Element h) Render(h, lines);
                    else if (lv.Header != null) lines.Add(lv.Header.ToString());
                    Rows(lv.Cells, lines);
                    return;
                case CollectionView cv:
                    lines.Add("List" + (name == null ? "" : " " + name) + ":");
                    Rows(cv.ItemViews, lines);
                    return;
                case Map m:
                    lines.Add($"Map ({m.Pins.Count} pins)");
                    foreach (var pin in m.Pins) lines.Add($"  Pin: {pin.Label}" + (string.IsNullOrEmpty(pin.Address) ? "" : $" — {pin.Address}"));
                    return;
            }
            if (IsInput(e))
            {
                var text = StringProperty(e, "Text") ?? "";
                if (Prop(e, "IsPassword")?.GetValue(e) is true) text = new string('*', text.Length);
                lines.Add($"{Label(name, Placeholder(e))} = {text}" + Shown(e));
                return;
            }
            if (e is StackLayout sl && sl.Orientation == StackOrientation.Horizontal)
            {
                var parts = new List<string>();
                foreach (var child in Children(e).ToList()) Render(child, parts);
                if (parts.Count > 0) lines.Add(string.Join(" ", parts.Select(p => p.Trim())));
                return;
            }
            var image = ImageOf(e);
            if (image != null) lines.Add("Image " + image);
            else if (!(e is Layout) && !(e is Page) && !string.IsNullOrWhiteSpace(TextOf(e))) lines.Add(Clean(TextOf(e)));
            foreach (var child in Children(e).ToList()) Render(child, lines);
        }

        static string Label(string name, string placeholder)
            => name != null && !string.IsNullOrEmpty(placeholder) ? $"{name} ({placeholder})" : name ?? $"({placeholder})";

        void Rows(IEnumerable<Element> rows, List<string> lines)
        {
            int i = 0;
            foreach (var row in rows) lines.Add($"  #{i++}: " + string.Join(" | ", RowParts(row)));
        }

        List<string> RowParts(Element row)
        {
            var parts = new List<string>();
            if (row is View) Render(row, parts);
            else foreach (var child in Children(row).ToList()) Render(child, parts);
            parts = parts.Select(p => p.Trim()).Where(p => p.Length > 0).ToList();
            return parts.All(p => p.StartsWith("Image ")) ? parts : parts.Where(p => !p.StartsWith("Image ")).ToList();
        }
    }
}
