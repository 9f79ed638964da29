/*
 * Runs actions through the deployment's UI dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Threading;
namespace TaldeNex.Neurons.Framework.Helpers {
    public static class DispatcherHelper {
        public static void BeginInvokeOnUIThread( Action action ) {
            Dispatcher dispatcher = Deployment.Current.Dispatcher;
            if ( !dispatcher.CheckAccess( ) ) {
                (Deployment.Current.Dispatcher).BeginInvoke(action);
            }
            else {
                // On the UI thread the action runs at once, before this call returns; from other
                // threads it is queued.
                action.Invoke( );
            }
        }

        /// <summary>
        /// Always queues, so even on the UI thread the action runs only after the current code
        /// finishes.
        /// </summary>
        public static void BeginInvokeOnUIThreadAtEndOfQueue( Action action ) {
            (Deployment.Current.Dispatcher).BeginInvoke(action);
        }
    }
}
