/*
 * Runs an action on the UI thread: directly when the caller already has dispatcher access,
 * otherwise queued there asynchronously with BeginInvoke.
 */
using System;
using System.Windows;


namespace TaldeNex.Neurons.Framework.Helpers
{
    public static class DispatcherHelper
    {
        public static void BeginInvokeOnUIThread(Action action)
        {
            var dispatecher = Deployment.Current.Dispatcher;

            if (!dispatecher.CheckAccess())
            {
                Deployment.Current.Dispatcher.BeginInvoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
