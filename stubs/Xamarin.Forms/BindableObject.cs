// Stand-in for Xamarin.Forms (not the real library): BindableProperty, BindableObject and its per-object value store.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    /// <summary>
    /// Only TwoWay and OneWay exist here; Xamarin.Forms also has Default, OneWayToSource and
    /// OneTime, with Default first, so the numeric values differ.
    /// </summary>
    public enum BindingMode { TwoWay, OneWay }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        internal BindingPropertyChangedDelegate Changed;
        internal CreateDefaultValueDelegate DefaultCreator;

        BindableProperty(string name, Type returnType, object defaultValue, BindingMode mode)
        {
            PropertyName = name;
            ReturnType = returnType;
            DefaultValue = defaultValue ?? (returnType.IsValueType ? Activator.CreateInstance(returnType) : null);
            DefaultBindingMode = mode;
        }

        /// <summary>
        /// declaringType is neither stored nor checked, so null is accepted; Xamarin.Forms throws
        /// ArgumentNullException for it.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay,
            BindingPropertyChangedDelegate propertyChanged = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, defaultValue, defaultBindingMode)
            {
                Changed = propertyChanged, DefaultCreator = defaultValueCreator
            };

        /// <summary>
        /// No propertyChanged or defaultBindingMode can be passed, so attached properties made here
        /// are always OneWay with no change callback; the Xamarin.Forms CreateAttached accepts
        /// both.
        /// </summary>
        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            CreateDefaultValueDelegate defaultValueCreator = null)
            => Create(propertyName, returnType, declaringType, defaultValue, defaultValueCreator: defaultValueCreator);
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        internal enum SetMode { Local, Binding, Style, Dynamic }

        internal sealed class Slot
        {
            public object Value;
            public bool IsSet, FromStyle, DefaultCreated;
            public BindingExpression Binding;
            public string DynamicKey;
        }

        public static readonly BindableProperty BindingContextProperty =
            BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject), null);

        readonly Dictionary<BindableProperty, Slot> _slots = new Dictionary<BindableProperty, Slot>();
        object _inheritedContext;

        public event PropertyChangedEventHandler PropertyChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        internal object InheritedBindingContext => _inheritedContext;
        internal IEnumerable<KeyValuePair<BindableProperty, Slot>> Slots => _slots;

        Slot GetSlot(BindableProperty p)
        {
            if (!_slots.TryGetValue(p, out var s))
                _slots[p] = s = new Slot();
            return s;
        }

        public object GetValue(BindableProperty property)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            _slots.TryGetValue(property, out var s);
            if (s != null && (s.IsSet || s.DefaultCreated)) return s.Value;
            if (property == BindingContextProperty) return _inheritedContext;
            if (property.DefaultCreator != null)
            {
                s = GetSlot(property);
                s.Value = property.DefaultCreator(this);
                s.DefaultCreated = true;
                return s.Value;
            }
            return property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value) => SetValueCore(property, value, SetMode.Local);

        internal void SetValueCore(BindableProperty property, object value, SetMode mode)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            var s = GetSlot(property);
            if (mode == SetMode.Style && s.IsSet && !s.FromStyle) return;
            if (mode == SetMode.Local)
            {
                s.DynamicKey = null;
                if (s.Binding != null && !s.Binding.PushesToSource)
                {
                    s.Binding.Detach();
                    s.Binding = null;
                }
            }
            var old = GetValue(property);
            s.IsSet = true;
            s.FromStyle = mode == SetMode.Style;
            if (Equals(old, value))
            {
                s.Value = value;
                return;
            }
            s.Value = value;
            AfterChange(property, old, value);
            if (mode != SetMode.Binding) s.Binding?.TargetChanged();
        }

        void AfterChange(BindableProperty property, object old, object value)
        {
            OnPropertyChanged(property.PropertyName);
            property.Changed?.Invoke(this, old, value);
            if (property == BindingContextProperty) BindingContextWasChanged();
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (binding == null) throw new ArgumentNullException(nameof(binding));
            RemoveBinding(targetProperty);
            var s = GetSlot(targetProperty);
            s.DynamicKey = null;
            s.Binding = new BindingExpression((Binding)binding, this, targetProperty);
            s.Binding.Apply();
        }

        public void SetBinding(BindableProperty targetProperty, string path) => SetBinding(targetProperty, new Binding(path));

        public void RemoveBinding(BindableProperty property)
        {
            if (_slots.TryGetValue(property, out var s) && s.Binding != null)
            {
                s.Binding.Detach();
                s.Binding = null;
            }
        }

        /// <summary>Keeps the property set to the resource <paramref name="key"/> found from this element up to Application.Current.</summary>
        public void SetDynamicResource(BindableProperty property, string key)
        {
            RemoveBinding(property);
            GetSlot(property).DynamicKey = key;
            ApplyDynamicResources();
        }

        internal virtual bool TryFindResource(string key, out object value)
        {
            value = null;
            return Application.Current?.ResourcesOrNull?.TryGetValue(key, out value) == true;
        }

        internal void ApplyDynamicResources()
        {
            foreach (var kv in new List<KeyValuePair<BindableProperty, Slot>>(_slots))
                if (kv.Value.DynamicKey != null && TryFindResource(kv.Value.DynamicKey, out var value) && Conv.TryTo(value, kv.Key.ReturnType, out var v))
                    SetValueCore(kv.Key, v, SetMode.Dynamic);
        }

        internal void SetInheritedBindingContext(object context)
        {
            if (ReferenceEquals(_inheritedContext, context)) return;
            var old = BindingContext;
            _inheritedContext = context;
            if (_slots.TryGetValue(BindingContextProperty, out var s) && s.Binding != null) s.Binding.Apply();
            if (_slots.TryGetValue(BindingContextProperty, out s) && s.IsSet) return;
            if (!ReferenceEquals(old, context)) AfterChange(BindingContextProperty, old, context);
        }

        void BindingContextWasChanged()
        {
            foreach (var kv in new List<KeyValuePair<BindableProperty, Slot>>(_slots))
                if (kv.Key != BindingContextProperty && kv.Value.Binding != null && kv.Value.Binding.UsesContext)
                    kv.Value.Binding.Apply();
            PropagateBindingContext();
            OnBindingContextChanged();
        }

        internal virtual void PropagateBindingContext() { }

        protected virtual void OnBindingContextChanged() { }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        internal void ApplyStyleValue(BindableProperty property, object value)
        {
            if (Conv.TryTo(value, property.ReturnType, out var v)) SetValueCore(property, v, SetMode.Style);
        }
    }
}
