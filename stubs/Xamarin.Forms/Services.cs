// Stand-in for Xamarin.Forms (not the real library): Command, MessagingCenter, DependencyService, Device and Forms.Init.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class Command : ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;

        public Command(Action<object> execute) : this(execute, null) { }
        public Command(Action execute) : this(_ => execute(), null) { }
        public Command(Action execute, Func<bool> canExecute) : this(_ => execute(), _ => canExecute()) { }

        public Command(Action<object> execute, Func<object, bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);
        public void Execute(object parameter) => _execute(parameter);
        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => { if (Valid(o, out var t)) execute(t); }) { }

        public Command(Action<T> execute, Func<T, bool> canExecute)
            : base(o => { if (Valid(o, out var t)) execute(t); }, o => Valid(o, out var t) && canExecute(t)) { }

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

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
            => Add((message, typeof(TSender), typeof(TArgs)), subscriber, callback, source);

        public static void Send<TSender>(TSender sender, string message) where TSender : class
            => Deliver((message, typeof(TSender), null), sender, new object[] { sender });

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
            => Deliver((message, typeof(TSender), typeof(TArgs)), sender, new object[] { sender, args });

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
            => Remove((message, typeof(TSender), null), subscriber);

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
            => Remove((message, typeof(TSender), typeof(TArgs)), subscriber);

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

        static void Remove((string, Type, Type) key, object subscriber)
        {
            lock (s_subs)
                if (s_subs.TryGetValue(key, out var list)) list.RemoveAll(s => !s.Subscriber.IsAlive || ReferenceEquals(s.Subscriber.Target, subscriber));
        }
    }

    public enum DependencyFetchTarget { GlobalInstance, NewInstance }

    public static class DependencyService
    {
        static readonly Dictionary<Type, Type> s_types = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> s_instances = new Dictionary<Type, object>();

        public static void Register<T>() where T : class => Register<T, T>();

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (s_types)
            {
                s_types[typeof(T)] = typeof(TImpl);
                s_instances.Remove(typeof(T));
            }
        }

        public static void RegisterSingleton<T>(T instance) where T : class
        {
            lock (s_types)
            {
                s_types[typeof(T)] = instance.GetType();
                s_instances[typeof(T)] = instance;
            }
        }

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (s_types)
            {
                if (!s_types.TryGetValue(typeof(T), out var impl)) return null;
                if (fetchTarget == DependencyFetchTarget.NewInstance) return (T)Activator.CreateInstance(impl);
                if (!s_instances.TryGetValue(typeof(T), out var o)) s_instances[typeof(T)] = o = Activator.CreateInstance(impl);
                return (T)o;
            }
        }
    }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";

        /// <summary>Phone unless the Host was started with --tablet.</summary>
        public static TargetIdiom Idiom { get; set; } = TargetIdiom.Phone;
        public static string RuntimePlatform { get; set; } = Android;

        public static void OpenUri(Uri uri) => Overlay.Report("uri", uri.ToString());

        public static void BeginInvokeOnMainThread(Action action)
        {
            var context = Forms.MainContext;
            if (context == null) action();
            else context.Post(_ => action(), null);
        }

        static readonly HashSet<Timer> s_timers = new HashSet<Timer>();

        /// <summary>Runs callback on the main thread every interval while it returns true.</summary>
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                lock (s_timers)
                    if (!s_timers.Contains(timer)) return;
                if (callback()) return;
                lock (s_timers) s_timers.Remove(timer);
                timer.Dispose();
            }), null, Timeout.Infinite, Timeout.Infinite);
            lock (s_timers) s_timers.Add(timer);
            timer.Change(interval, interval);
        }
    }

    public static class Forms
    {
        internal static SynchronizationContext MainContext;

        public static bool IsInitialized { get; private set; }

        /// <summary>Captures the calling thread's SynchronizationContext as the main (UI) thread.</summary>
        public static void Init()
        {
            MainContext = SynchronizationContext.Current;
            IsInitialized = true;
        }
    }
}
