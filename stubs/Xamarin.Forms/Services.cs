// Stand-in for Xamarin.Forms (not the real library): Command, MessagingCenter, DependencyService and Device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class Command : ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;

        public Command(Action<object> execute) : this(execute, null) { }
        /// <summary>
        /// In this stub a null execute is not caught until Execute runs, where it throws
        /// NullReferenceException, whereas Xamarin.Forms throws ArgumentNullException in the
        /// constructor.
        /// </summary>
        public Command(Action execute) : this(_ => execute(), null) { }

        public Command(Action<object> execute, Func<object, bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <summary>
        /// Handlers are dropped and never raised here, whereas the Xamarin.Forms Command keeps them
        /// and raises CanExecuteChanged from ChangeCanExecute.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);
        public void Execute(object parameter) => _execute(parameter);
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => { if (Valid(o, out var t)) execute(t); }) { }

        static bool Valid(object o, out T value)
        {
            value = default;
            if (!Conv.TryTo(o, typeof(T), out var v) || (v == null && typeof(T).IsValueType && Nullable.GetUnderlyingType(typeof(T)) == null)) return false;
            value = (T)v;
            return true;
        }
    }

    public static class MessagingCenter
    {
        sealed class Subscription
        {
            public WeakReference Subscriber;
            public object Source;
            public Delegate Strong;
            public WeakReference WeakTarget;
            public MethodInfo Method;

            public bool Alive => Subscriber.IsAlive && (Strong != null || WeakTarget.IsAlive);

            public void Invoke(object[] args)
            {
                if (Strong != null) Strong.DynamicInvoke(args);
                else if (WeakTarget.Target is object target) Method.Invoke(target, args);
            }
        }

        static readonly Dictionary<(string, Type, Type), List<Subscription>> s_subs = new Dictionary<(string, Type, Type), List<Subscription>>();

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
            => Add((message, typeof(TSender), null), subscriber, callback, source);

        public static void Send<TSender>(TSender sender, string message) where TSender : class
            => Deliver((message, typeof(TSender), null), sender, new object[] { sender });

        static void Add((string, Type, Type) key, object subscriber, Delegate callback, object source)
        {
            if (subscriber == null) throw new ArgumentNullException(nameof(subscriber));
            var weak = callback.Target == subscriber;
            var sub = new Subscription
            {
                Subscriber = new WeakReference(subscriber), Source = source,
                Strong = weak ? null : callback, WeakTarget = weak ? new WeakReference(callback.Target) : null, Method = callback.Method
            };
            lock (s_subs)
            {
                if (!s_subs.TryGetValue(key, out var list)) s_subs[key] = list = new List<Subscription>();
                list.Add(sub);
            }
        }

        static void Deliver((string, Type, Type) key, object sender, object[] args)
        {
            List<Subscription> subs;
            lock (s_subs)
            {
                if (!s_subs.TryGetValue(key, out var list)) return;
                list.RemoveAll(s => !s.Alive);
                subs = list.ToList();
            }
            foreach (var s in subs.Where(s => s.Source == null || ReferenceEquals(s.Source, sender)))
                s.Invoke(args);
        }
    }

    public enum DependencyFetchTarget { GlobalInstance }

    public static class DependencyService
    {
        static readonly Dictionary<Type, Type> s_types = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> s_instances = new Dictionary<Type, object>();

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (s_types)
            {
                s_types[typeof(T)] = typeof(TImpl);
                s_instances.Remove(typeof(T));
            }
        }

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (s_types)
            {
                if (!s_types.TryGetValue(typeof(T), out var impl)) return null;
                if (!s_instances.TryGetValue(typeof(T), out var o)) s_instances[typeof(T)] = o = Activator.CreateInstance(impl);
                return (T)o;
            }
        }
    }

    public static class Device
    {
        /// <summary>Phone unless the Host was started with --tablet.</summary>
        public static TargetIdiom Idiom { get; set; } = TargetIdiom.Phone;

        /// <summary>
        /// Only reports the URI to the Overlay; Xamarin.Forms asks the platform to open it.
        /// </summary>
        public static void OpenUri(Uri uri) => Overlay.Report("uri", uri.ToString());
    }
}
