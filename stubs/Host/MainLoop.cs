// The phone's main (UI) thread: a queue of posted work pumped until the app is idle.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Host
{
    public sealed class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
        int _operations;

        public Action<Exception> OnError { get; set; }

        /// <summary>async void methods started on this thread and not yet finished.</summary>
        public int Operations => Volatile.Read(ref _operations);

        /// <summary>
        /// Unlike the base SynchronizationContext, which hands posted work to the thread pool, Post
        /// here only queues it, and the work runs when RunUntilIdle takes it from the queue.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));
        public override void Send(SendOrPostCallback d, object state) => d(state);
        /// <summary>
        /// The base class does nothing on these two calls; here they count the async void methods
        /// still running, which RunUntilIdle treats as busy unless a dialog is waiting on the user.
        /// </summary>
        public override void OperationStarted() => Interlocked.Increment(ref _operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);
        /// <summary>
        /// This returns the same instance instead of a new base context, so every copy shares one
        /// queue and one operation count.
        /// </summary>
        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs posted work until nothing is queued, running or in flight for <paramref name="quiet"/>; false after <paramref name="limit"/>.</summary>
        public bool RunUntilIdle(TimeSpan quiet, TimeSpan limit, Func<bool> waitingOnUser)
        {
            var clock = Stopwatch.StartNew();
            var lastBusy = TimeSpan.Zero;
            while (clock.Elapsed < limit)
            {
                if (_queue.TryTake(out var work, 5))
                {
                    try
                    {
                        work.Item1(work.Item2);
                    }
                    catch (Exception e)
                    {
                        OnError?.Invoke(e);
                    }
                    lastBusy = clock.Elapsed;
                    continue;
                }
                bool busy = HttpWatch.InFlight > 0 || ThreadPool.PendingWorkItemCount > 0 || (Operations > 0 && !waitingOnUser());
                if (busy) lastBusy = clock.Elapsed;
                else if (clock.Elapsed - lastBusy >= quiet) return true;
            }
            return false;
        }
    }

    /// <summary>Counts HttpClient requests in flight (HttpHandlerDiagnosticListener Start/Stop events).</summary>
    sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static int s_inFlight;
        static IDisposable s_subscription;

        public static int InFlight => Volatile.Read(ref s_inFlight);

        public static void Install()
        {
            if (s_subscription == null) s_subscription = DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this, (name, a, b) => true);
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref s_inFlight);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref s_inFlight);
        }

        public void OnCompleted() { }
        public void OnError(Exception error) { }
    }
}
