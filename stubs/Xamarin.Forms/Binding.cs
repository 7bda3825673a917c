// Stand-in for Xamarin.Forms (not the real library): Binding, RelativeSource, value converters and the live binding expression.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        public string StringFormat { get; set; }
    }

    /// <summary>
    /// There are no Mode, ConverterParameter, FallbackValue or TargetNullValue properties here,
    /// though the Xamarin.Forms Binding has them.
    /// </summary>
    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";

        public Binding() { }

        public Binding(string path, IValueConverter converter = null, object source = null)
        {
            Path = path;
            Converter = converter;
            Source = source;
        }

        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object Source { get; set; }

        /// <summary>
        /// Splits only on dots, so an indexer step such as Items[0] is looked up as a property name
        /// and fails; Xamarin.Forms paths support indexers.
        /// </summary>
        internal string[] Parts => string.IsNullOrWhiteSpace(Path) || Path.Trim() == SelfPath
            ? new string[0] : Path.Split('.').Select(p => p.Trim()).ToArray();

        internal object Evaluate(object source, Type targetType)
        {
            object cur = source;
            foreach (var part in Parts)
                cur = cur == null ? null : Conv.Property(cur.GetType(), part)?.GetValue(cur);
            return Finish(cur, targetType);
        }

        internal object Finish(object value, Type targetType)
        {
            // The converter always receives a null parameter here; Xamarin.Forms passes
            // ConverterParameter.
            if (Converter != null) value = Converter.Convert(value, targetType, null, CultureInfo.CurrentUICulture);
            if (StringFormat != null) value = string.Format(CultureInfo.CurrentCulture, StringFormat, value);
            return value;
        }
    }

    /// <summary>Binding.Source for {RelativeSource}: AncestorType matches an ancestor element or an ancestor's BindingContext.</summary>
    public sealed class RelativeBindingSource
    {
        public RelativeBindingSource(Type ancestorType) => AncestorType = ancestorType;

        public Type AncestorType { get; }

        /// <summary>
        /// Returns the nearest ancestor that is, or whose BindingContext is, an AncestorType, with
        /// no AncestorLevel or Mode; Xamarin.Forms RelativeSource keeps FindAncestor and
        /// FindAncestorBindingContext apart and also offers Self and TemplatedParent.
        /// </summary>
        internal object Resolve(BindableObject target)
        {
            for (var e = (target as Element)?.Parent; e != null; e = e.Parent)
            {
                if (AncestorType.IsInstanceOfType(e)) return e;
                if (e.BindingContext != null && AncestorType.IsInstanceOfType(e.BindingContext)) return e.BindingContext;
            }
            return null;
        }
    }

    public sealed class RelativeSourceExtension : IMarkupExtension<RelativeBindingSource>
    {
        public Type AncestorType { get; set; }

        public RelativeBindingSource ProvideValue(IServiceProvider serviceProvider) => new RelativeBindingSource(AncestorType);

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    /// <summary>One application of a Binding to a target property: follows INotifyPropertyChanged at each step of the path.</summary>
    internal sealed class BindingExpression
    {
        readonly Binding _binding;
        readonly BindableObject _target;
        readonly BindableProperty _property;
        readonly List<(INotifyPropertyChanged, PropertyChangedEventHandler)> _subscriptions = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        object _leafObject;
        PropertyInfo _leafProperty;

        public BindingExpression(Binding binding, BindableObject target, BindableProperty property)
        {
            _binding = binding;
            _target = target;
            _property = property;
        }

        /// <summary>
        /// Whether values flow back to the source depends only on the target property's
        /// DefaultBindingMode, since Binding here has no Mode to override it.
        /// </summary>
        public bool PushesToSource => _property.DefaultBindingMode == BindingMode.TwoWay;
        public bool UsesContext => _binding.Source == null || _binding.Source is RelativeBindingSource;
        public bool IsRelative => _binding.Source is RelativeBindingSource;

        object ResolveSource()
        {
            if (_binding.Source is RelativeBindingSource r) return r.Resolve(_target);
            if (_binding.Source != null) return _binding.Source;
            return _property == BindableObject.BindingContextProperty ? _target.InheritedBindingContext : _target.BindingContext;
        }

        public void Apply()
        {
            Detach();
            object cur = ResolveSource();
            var parts = _binding.Parts;
            bool complete = cur != null || parts.Length == 0;
            for (int i = 0; i < parts.Length && complete; i++)
            {
                if (cur == null)
                {
                    complete = false;
                    break;
                }
                if (cur is INotifyPropertyChanged npc)
                {
                    string name = parts[i];
                    PropertyChangedEventHandler h = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name) Apply();
                    };
                    npc.PropertyChanged += h;
                    _subscriptions.Add((npc, h));
                }
                var pi = Conv.Property(cur.GetType(), parts[i]);
                if (i == parts.Length - 1)
                {
                    _leafObject = cur;
                    _leafProperty = pi;
                }
                complete = pi != null;
                cur = pi?.GetValue(cur);
            }
            object value = complete ? _binding.Finish(cur, _property.ReturnType) : _property.DefaultValue;
            if (value == null && _property.ReturnType.IsValueType) value = _property.DefaultValue;
            if (!Conv.TryTo(value, _property.ReturnType, out var converted)) converted = _property.DefaultValue;
            _target.SetValueCore(_property, converted, BindableObject.SetMode.Binding);
        }

        public void TargetChanged()
        {
            if (!PushesToSource || _leafProperty == null || !_leafProperty.CanWrite || _leafObject == null) return;
            object value = _target.GetValue(_property);
            var type = _leafProperty.PropertyType;
            if (_binding.Converter != null)
                value = _binding.Converter.ConvertBack(value, type, null, CultureInfo.CurrentUICulture);
            if (!Conv.TryTo(value, type, out var v)) return;
            var current = _leafProperty.GetValue(_leafObject);
            if (!Equals(current, v)) _leafProperty.SetValue(_leafObject, v);
        }

        public void Detach()
        {
            foreach (var (npc, h) in _subscriptions) npc.PropertyChanged -= h;
            _subscriptions.Clear();
            _leafObject = null;
            _leafProperty = null;
        }
    }

    /// <summary>Value conversion used by bindings, styles and commands: assignable, string, enums, numbers, nullable, TypeConverter, implicit operators.</summary>
    internal static class Conv
    {
        /// <summary>The most derived public instance property of that name (a `new` property hides the base one).</summary>
        public static PropertyInfo Property(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null) return p;
            }
            return type.GetInterfaces().Select(i => i.GetProperty(name)).FirstOrDefault(p => p != null);
        }

        public static bool TryTo(object value, Type type, out object result)
        {
            result = value;
            if (type == typeof(object)) return true;
            var u = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
            {
                result = type.IsValueType && u == type ? Activator.CreateInstance(type) : null;
                return true;
            }
            if (u.IsInstanceOfType(value)) return true;
            try
            {
                if (u == typeof(string))
                {
                    result = System.Convert.ToString(value, CultureInfo.CurrentCulture);
                    return true;
                }
                if (value is string s)
                {
                    if (u.IsEnum)
                    {
                        var ok = Enum.TryParse(u, s.Trim(), true, out var e);
                        result = e;
                        return ok;
                    }
                    var attr = u.GetCustomAttribute<TypeConverterAttribute>();
                    if (attr != null)
                    {
                        result = ((TypeConverter)Activator.CreateInstance(attr.ConverterType)).ConvertFromInvariantString(s);
                        return true;
                    }
                    if (s.Length == 0 && u.IsValueType)
                    {
                        result = Activator.CreateInstance(u);
                        return type == u;
                    }
                }
                if (u.IsEnum && value is IConvertible)
                {
                    result = Enum.ToObject(u, value);
                    return true;
                }
                var op = FindImplicit(value.GetType(), u);
                if (op == null && value is IConvertible && !(value is string) && (op = FindImplicit(typeof(double), u)) != null)
                    value = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (op != null)
                {
                    result = op.Invoke(null, new[] { value });
                    return true;
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(u))
                {
                    result = System.Convert.ChangeType(value, u, CultureInfo.CurrentCulture);
                    return true;
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
            }
            result = null;
            return false;
        }

        static MethodInfo FindImplicit(Type from, Type to)
        {
            foreach (var t in new[] { to, from })
                foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                    if (m.Name == "op_Implicit" && m.ReturnType == to && m.GetParameters()[0].ParameterType.IsAssignableFrom(from))
                        return m;
            return null;
        }
    }
}
