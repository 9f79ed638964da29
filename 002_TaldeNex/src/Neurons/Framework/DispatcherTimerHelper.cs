/*
 * Runs an action once after a delay. Each call creates a DispatcherTimer that invokes the action
 * on its first tick and then stops. OnWithDispatcher does the same, but creates the timer inside a
 * BeginInvoke on the application dispatcher.
 */
using System;
using System.Windows.Threading;

namespace TaldeNex.Neurons.Framework
{
    public static class DispatcherTimerHelper
    {
        public static void On(TimeSpan fromSeconds, Action action)
        {
            DispatcherTimer t = new DispatcherTimer() { Interval = fromSeconds };
            t.Tick += (s, args) => { action.Invoke(); t.Stop(); };
            t.Start();
        }

        public static void OnWithDispatcher(TimeSpan fromSeconds, Action action)
        {
            System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                DispatcherTimer t = new DispatcherTimer() { Interval = fromSeconds };
                t.Tick += (s, args) => { action.Invoke(); t.Stop(); };
                t.Start();
            });

        }
    }
}
