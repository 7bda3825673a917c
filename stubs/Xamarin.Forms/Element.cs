// Stand-in for Xamarin.Forms (not the real library): Element tree, name scopes, resources, styles and dynamic resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public abstract class Element : BindableObject
    {
        Element _parent;

        /// <summary>x:Name of the element (set when the name is registered in a NameScope).</summary>
        public string StyleId { get; set; }

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                _parent = value;
                if (value != null) SetInheritedBindingContext(value.BindingContext);
                RefreshAncestry(this);
                OnPropertyChanged(nameof(Parent));
            }
        }

        /// <summary>The elements below this one in the logical tree (content, children, cells, toolbar items…).</summary>
        public IEnumerable<Element> LogicalChildren => ChildElements().Concat(_added ?? Enumerable.Empty<Element>()).Where(e => e != null);

        List<Element> _added;

        /// <summary>Makes <paramref name="element"/> a logical child held outside the regular content (e.g. by an attached property): it gets Parent and BindingContext.</summary>
        public void AddLogicalChild(Element element)
        {
            (_added ?? (_added = new List<Element>())).Add(element);
            element.Parent = this;
        }

        internal virtual IEnumerable<Element> ChildElements() => Enumerable.Empty<Element>();

        internal override void PropagateBindingContext()
        {
            foreach (var child in LogicalChildren.ToList()) child.SetInheritedBindingContext(BindingContext);
        }

        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e.Parent)
            {
                var scope = NameScope.GetNameScope(e);
                if (scope != null) return scope.FindByName(name);
            }
            return null;
        }

        internal override bool TryFindResource(string key, out object value) => this.TryGetResource(key, out value);

        static void RefreshAncestry(Element element)
        {
            element.ApplyDynamicResources();
            foreach (var kv in element.Slots.Where(kv => kv.Value.Binding != null && kv.Value.Binding.IsRelative).ToList())
                kv.Value.Binding.Apply();
            foreach (var child in element.LogicalChildren.ToList()) RefreshAncestry(child);
        }

        internal void Adopt(Element child)
        {
            if (child != null) child.Parent = this;
        }

        internal void Disown(Element child)
        {
            if (child != null && child.Parent == this) child.Parent = null;
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => element.FindByName(name) is T t ? t : default;
    }

    /// <summary>A list whose add/remove calls back the owner (sets Parent, attaches behaviors…).</summary>
    public class ElementCollection<T> : ObservableCollection<T>
    {
        readonly Action<T> _added, _removed;

        internal ElementCollection(Action<T> added, Action<T> removed)
        {
            _added = added;
            _removed = removed;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _added?.Invoke(item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            _removed?.Invoke(item);
        }

        protected override void SetItem(int index, T item)
        {
            var old = this[index];
            base.SetItem(index, item);
            _removed?.Invoke(old);
            _added?.Invoke(item);
        }

        protected override void ClearItems()
        {
            var items = this.ToList();
            base.ClearItems();
            foreach (var i in items) _removed?.Invoke(i);
        }

        internal static ElementCollection<T> Owned(Element owner)
            => new ElementCollection<T>(i => owner.Adopt(i as Element), i => owner.Disown(i as Element));
    }

    public sealed class ResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public object this[string key]
        {
            // The indexer only reads here, and a missing key throws; Xamarin.Forms's indexer can
            // also set values, and this stub has no MergedDictionaries.
            get => _values.TryGetValue(key, out var v) ? v : throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
        }

        public void Add(string key, object value) => _values.Add(key, value);
        public bool TryGetValue(string key, out object value) => _values.TryGetValue(key, out value);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Style
    {
        public Type TargetType { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        internal void Apply(BindableObject target)
        {
            // Only setters are applied here; Xamarin.Forms styles also take BasedOn, Triggers and
            // Behaviors, none of which this stub has.
            foreach (var s in Setters.Where(s => s.Property != null)) target.ApplyStyleValue(s.Property, s.Value);
        }
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    public sealed class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty =
            BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope), null);

        readonly Dictionary<string, object> _names = new Dictionary<string, object>();

        public object FindByName(string name) => _names.TryGetValue(name, out var o) ? o : null;

        public void RegisterName(string name, object scopedElement)
        {
            if (_names.ContainsKey(name)) throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope");
            _names[name] = scopedElement;
            if (scopedElement is Element e && e.StyleId == null) e.StyleId = name;
        }

        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);
        public static void SetNameScope(BindableObject bindable, INameScope value) => bindable.SetValue(NameScopeProperty, value);
    }

    public static class ResourcesExtensions
    {
        /// <summary>Looks a resource up from the element through its parents to Application.Current.</summary>
        public static bool TryGetResource(this Element element, string key, out object value)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                var rd = e is VisualElement ve ? ve.ResourcesOrNull : (e as Application)?.ResourcesOrNull;
                if (rd != null && rd.TryGetValue(key, out value)) return true;
            }
            value = null;
            return Application.Current?.ResourcesOrNull?.TryGetValue(key, out value) == true;
        }
    }
}
