// Stand-in for the Silverlight runtime: System.Windows.Threading (one UI thread; the host runs its loop).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace System.Windows.Threading
{
    /// <summary>Work queue and timers of one UI thread; PluginHost runs the loop.</summary>
    public sealed class Dispatcher
    {
        [ThreadStatic] static Dispatcher current;
        internal static Dispatcher Current { get { return current ?? (current = new Dispatcher()); } }
        internal static void Reset() { current = new Dispatcher(); }

        readonly object gate = new object();
        readonly Queue<Action> queue = new Queue<Action>();
        readonly List<DispatcherTimer> timers = new List<DispatcherTimer>();

        /// <summary>
        /// Queued work runs only while the host drives this thread's loop through
        /// PluginHost.RunUntil, RunFor or DoEvents, unlike Silverlight, where the runtime's own UI
        /// loop runs it; timers tick under the same rule.
        /// </summary>
        public void BeginInvoke(Action a) { Post(a); }

        public void BeginInvoke(Delegate d, params object[] args)
        {
            Post(() =>
            {
                try { d.DynamicInvoke(args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            });
        }

        void Post(Action a)
        {
            lock (gate) { queue.Enqueue(a); Monitor.PulseAll(gate); }
        }

        internal void SetTimer(DispatcherTimer t, bool on)
        {
            lock (gate)
            {
                timers.Remove(t);
                if (on) timers.Add(t);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs queued work and due timers until done() holds or the deadline passes; returns done().</summary>
        internal bool Run(Func<bool> done, DateTime deadline)
        {
            while (true)
            {
                if (done()) return true;
                Action next = null;
                lock (gate)
                {
                    DateTime now = DateTime.UtcNow;
                    DispatcherTimer due = timers.Where(t => t.Due <= now).OrderBy(t => t.Due).FirstOrDefault();
                    if (queue.Count > 0) next = queue.Dequeue();
                    else if (due != null) { due.Due = now + due.Interval; next = due.RaiseTick; }
                    else if (now >= deadline) return done();
                    else
                    {
                        DateTime wake = timers.Select(t => t.Due).Append(deadline).Min();
                        Monitor.Wait(gate, TimeSpan.FromMilliseconds(Math.Clamp((wake - now).TotalMilliseconds, 1, 20)));
                    }
                }
                next?.Invoke();
            }
        }
    }

    public class DispatcherTimer
    {
        readonly Dispatcher dispatcher = Dispatcher.Current;
        internal DateTime Due;
        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;
        public void Start() { Due = DateTime.UtcNow + Interval; dispatcher.SetTimer(this, true); }
        public void Stop() { dispatcher.SetTimer(this, false); }
        internal void RaiseTick() { Tick?.Invoke(this, EventArgs.Empty); }
    }
}
