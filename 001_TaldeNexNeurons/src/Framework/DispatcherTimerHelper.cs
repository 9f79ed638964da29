/*
 * Runs an action once, after a delay, on a dispatcher thread. Each call makes its own
 * DispatcherTimer, whose first Tick runs the action and then stops the timer.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace TaldeNex.Neurons.Framework
{
    public static class DispatcherTimerHelper
    {
        public static void On(TimeSpan fromSeconds, Action action)
        {
            var t = new DispatcherTimer { Interval = fromSeconds };
            t.Tick += ((s, args) =>
            {
                action();
                t.Stop();
            });
            t.Start();
        }

        public static void OnWithDispatcher(TimeSpan fromSeconds, Action action)
        {
            // The timer is created inside BeginInvoke, so it belongs to the UI dispatcher. This
            // lets callers on a background thread use this variant, while On uses the calling
            // thread's dispatcher.
            Deployment.Current.Dispatcher.BeginInvoke(() => 
            {
                var t = new DispatcherTimer { Interval = fromSeconds };
                t.Tick += ((s, args) =>
                {
                    action();
                    t.Stop();
                });
                t.Start();
            });
             
        }
    }
}
