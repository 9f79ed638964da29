// Stand-in for the phone: one UI thread whose queue and timers run on a virtual clock that the
// phone host advances, so a 12-second splash passes with one command.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        private readonly ConcurrentQueue<Action> _queue = new ConcurrentQueue<Action>();
        internal readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();
        private Thread _uiThread;
        private readonly AutoResetEvent _posted = new AutoResetEvent(false);

        public Dispatcher() { _uiThread = Thread.CurrentThread; }

        /// <summary>The virtual time since the app started.</summary>
        public TimeSpan Now { get; private set; }

        public bool CheckAccess() { return Thread.CurrentThread == _uiThread; }

        public void BeginInvoke(Action a) { _queue.Enqueue(a); _posted.Set(); }

        /// <summary>Raised, on the UI thread, with an exception that queued work or a timer threw.</summary>
        public event Action<Exception> UnhandledException;

        /// <summary>Runs the queued work until the queue is empty.</summary>
        public void RunQueue()
        {
            Action action;
            while (_queue.TryDequeue(out action)) Run(action);
        }

        private void Run(Action action)
        {
            try { action(); }
            catch (Exception ex)
            {
                if (ex is System.Reflection.TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                if (UnhandledException == null) throw;
                UnhandledException(ex);
            }
        }

        /// <summary>
        /// Runs the queue, then waits up to <paramref name="quiet"/> of real time for work posted
        /// from other threads (web responses), running it as it comes, until nothing more arrives.
        /// </summary>
        public void Settle(TimeSpan quiet, Func<bool> busy = null)
        {
            var limit = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                RunQueue();
                if (DateTime.UtcNow > limit) break;
                if (_posted.WaitOne(quiet)) continue;
                if (busy != null && busy()) continue;
                break;
            }
        }

        /// <summary>Moves the virtual clock on, firing each timer at its due time.</summary>
        public void Advance(TimeSpan span, TimeSpan quiet, Func<bool> busy = null)
        {
            var end = Now + span;
            Settle(quiet, busy);
            while (true)
            {
                DispatcherTimer next;
                lock (Timers) next = Timers.Where(t => t.IsEnabled).OrderBy(t => t.Due).FirstOrDefault();
                if (next == null || next.Due > end) break;
                if (next.Due > Now) Now = next.Due;
                next.Due = Now + (next.Interval > TimeSpan.Zero ? next.Interval : TimeSpan.FromMilliseconds(1));
                Run(next.RaiseTick);
                Settle(quiet, busy);
            }
            Now = end;
            Settle(quiet, busy);
        }
    }

    public class DispatcherTimer
    {
        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }
        internal TimeSpan Due;
        public event EventHandler Tick;

        private static Dispatcher Owner { get { return Deployment.Current.Dispatcher; } }

        public void Start()
        {
            Due = Owner.Now + Interval;
            IsEnabled = true;
            lock (Owner.Timers) if (!Owner.Timers.Contains(this)) Owner.Timers.Add(this);
        }

        public void Stop()
        {
            IsEnabled = false;
            lock (Owner.Timers) Owner.Timers.Remove(this);
        }

        internal void RaiseTick()
        {
            if (IsEnabled && Tick != null) Tick(this, EventArgs.Empty);
        }
    }
}
