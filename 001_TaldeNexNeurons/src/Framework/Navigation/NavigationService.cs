/*
 * Turns messenger messages into page navigation on the phone's root frame. StartService registers
 * handlers for back, immediate and delayed navigate messages. A navigate request is moved onto the
 * UI thread, its after-navigation action and data are queued in fields, and the frame is sent to a
 * page URI built from the target's page name. When the frame raises Navigated, the queued actions
 * run and the data is handed to the new page, while a failed navigation clears the queue.
 * Messenger must be set before StartService is called, and StopService undoes the message
 * registrations.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Navigation;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Phone.Controls;
using TaldeNex.Neurons.Framework.Helpers;
namespace TaldeNex.Neurons.Framework.Navigation
{
    public class NavigationService : IAppService
    {

        /// <summary>
        /// Cached frame, filled from the application's root visual on the first read of Frame
        /// unless it was assigned through the Frame setter.
        /// </summary>
        private PhoneApplicationFrame _frame;

        /// <summary>
        /// Actions pile up across requests until the next Navigated event runs all of them.
        /// </summary>
        List<Action> actionsToFireAfterNavigation = new List<Action>();

        /// <summary>
        /// Only the latest request's data is kept; a second request before navigation completes
        /// overwrites the first one's data.
        /// </summary>
        object _dataToSetAfterNavigation = null;

        [Dependency]
        public IMessenger Messenger { get; set; }

        public void StartService()
        {
            Messenger.Register<NavigateBackMessage>(this, OnNavigationBack);
            // Passing false keeps this handler from also receiving DelayNavigateToMessage, which
            // is itself a NavigateToMessage since it is passed to OnNavigateTo, so a delayed
            // request is not also navigated at once.
            Messenger.Register<NavigateToMessage>(this, false, OnNavigateTo);
            // A delayed message takes the same path as an immediate one, once
            // DispatcherTimerHelper.On calls back after obj.Delay.
            Messenger.Register<DelayNavigateToMessage>(this, false, obj => DispatcherTimerHelper.On(obj.Delay, () => OnNavigateTo(obj)));
        }

        private void OnNavigateTo(NavigateToMessage obj)
        {
            // A message from another thread is handled on the UI thread, where Navigated reads
            // the queued actions and data and where the frame lives.
            if (!Deployment.Current.Dispatcher.CheckAccess())
            {
                DispatcherHelper.BeginInvokeOnUIThread(() => OnNavigateTo(obj));
                return;
            }
            // The Navigated handler is attached only once something is queued for it to deliver.
            if (obj.ActionToFireAfterNavigation != null)
            {
                InitializeNavigatedRegistration();
                actionsToFireAfterNavigation.Add(obj.ActionToFireAfterNavigation);
            }
            if (obj.Data != null)
            {
                InitializeNavigatedRegistration();
                _dataToSetAfterNavigation = obj.Data;
            }
            // NavigationFailed is attached on the first request and is never detached, not even by
            // StopService.
            if (!_registeredFailedNavigation)
            {
                _registeredFailedNavigation = true;
                Frame.NavigationFailed += Frame_NavigationFailed;
            }
            // Frame.Navigate must run on the UI thread, where this now runs.
            DispatcherHelper.BeginInvokeOnUIThread(() => DoActualNavigation(obj));
        }

        private void DoActualNavigation(NavigateToMessage obj)
        {
            try
            {
                Frame.Navigate(new Uri(GetPageUriString(obj), UriKind.Relative));
            }
            catch (Exception ex)
            {
                FrameNavigationFailed(ex, GetPageUriString(obj));
            }
        }


        private string GetPageUriString(NavigateToMessage obj)
        {
            // Example: a page name of Search gives /Pages/Search/SearchPage.xaml, so every target
            // page must follow this folder and file naming.
            return String.Format("/Pages/{0}/{0}Page.xaml", obj.NavigationTarget.PageName);
        }

        private void FrameNavigationFailed(Exception ex, string Uri)
        {
            // What was queued for the failed navigation is dropped, so it reaches no later page.
            actionsToFireAfterNavigation.Clear();
            _dataToSetAfterNavigation = null;
            if (System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debugger.Break();
            }
        }

        void Frame_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {
            // Marked as handled so the failure is not raised further; it drops what was queued and
            // breaks into an attached debugger.
            e.Handled = true;
            FrameNavigationFailed(e.Exception, e.Uri.OriginalString);
        }

        private void InitializeNavigatedRegistration()
        {
            // The flag keeps the handler from being attached twice, which would run each queued
            // action twice per navigation.
            if (_initialized) return;
            _initialized = true;
            Frame.Navigated += Frame_Navigated;
        }

        bool _initialized = false;

        void Frame_Navigated(object sender, NavigationEventArgs e)
        {
            // Actions run before the data reaches the new page. They are taken off the list
            // first, so an action that queues another navigation keeps that one's action.
            var actions = actionsToFireAfterNavigation.ToArray();
            actionsToFireAfterNavigation.Clear();
            foreach (var item in actions)
            {
                item();
            }

            if (_dataToSetAfterNavigation != null)
            {
                // If the new content is not a PhoneApplicationPage, the data is still cleared
                // below and never delivered.
                var page = Frame.Content as Microsoft.Phone.Controls.PhoneApplicationPage;
                if (page != null)
                {
                    // A page whose DataContext derives from VViewModelBase gets the data through
                    // that view model's Data property; any other page receives it in its Tag.
                    var vmpageWhoCares = page.DataContext as VViewModelBase;
                    if (vmpageWhoCares != null)
                    {
                        vmpageWhoCares.Data = _dataToSetAfterNavigation;
                    }
                    else
                    {
                        page.Tag = _dataToSetAfterNavigation;
                    }
                }
                _dataToSetAfterNavigation = null;
            }
        }

        private void OnNavigationBack(NavigateBackMessage obj)
        {

            // With no back entry in the frame's history, the request is silently ignored.
            if (Frame.CanGoBack)
            {
                try
                {
                    Frame.GoBack();
                }
                catch (Exception ex)
                {

                    FrameNavigationFailed(ex, "Back");
                }
            }
        }

        public void StopService()
        {
            Frame.Navigated -= Frame_Navigated;
            // Resetting the flag lets a later OnNavigateTo attach Navigated again after a restart.
            _initialized = false;
            Messenger.Unregister<NavigateBackMessage>(this, OnNavigationBack);
            Messenger.Unregister<NavigateToMessage>(this, OnNavigateTo);
            // Removes every DelayNavigateToMessage registration of this recipient, since that
            // handler was registered as an anonymous lambda.
            Messenger.Unregister<DelayNavigateToMessage>(this);
        }

        public PhoneApplicationFrame Frame
        {
            get
            {
                if (this._frame == null)
                {
                    // The cast throws if the root visual is not a PhoneApplicationFrame; a null
                    // root visual leaves the cache empty, so it is read again next time.
                    this._frame = (PhoneApplicationFrame)Application.Current.RootVisual;
                }

                return this._frame;
            }

            set
            {
                this._frame = value;
            }
        }

        bool _registeredFailedNavigation = false;



    }
}
