/*
 * Turns messenger messages into navigations of the app's root phone frame. StartService registers
 * handlers for back, immediate and delayed navigate-to messages. A navigate-to message can queue
 * an action and a data object. Both wait for the frame's next Navigated event, which runs the
 * actions and hands the data to the new page. A failed navigation drops whatever is queued.
 * StopService detaches the Navigated handler and unregisters the message handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Navigation;
using GalaSoft.MvvmLight.Messaging;
using TaldeNex.Neurons.Framework.Helpers;
using Microsoft.Phone.Controls;
using System.Diagnostics;
using Ninject;

namespace TaldeNex.Neurons.Framework.Navigation
{
    public class NavigationService : IAppService
    {
        /// <summary>
        /// Set by Ninject property injection; StartService reads it, so injection has to happen
        /// first.
        /// </summary>
        [Inject]
        public IMessenger Messenger { get; set; }

        PhoneApplicationFrame _frame;

        public void StartService()
        {
            Messenger.Register<NavigateBackMessage>(this, OnNavigationBack);
            // Passing false means derived message types are not received here. A
            // DelayNavigateToMessage, which OnDelayNavigateTo passes on as a NavigateToMessage, is
            // therefore not also navigated to at once.
            Messenger.Register<NavigateToMessage>(this, false, OnNavigateTo);
            Messenger.Register<DelayNavigateToMessage>(this, false, OnDelayNavigateTo);

        }

        private void OnDelayNavigateTo(DelayNavigateToMessage obj)
        {
            // After obj.Delay, the delayed message takes the same path as an immediate one.
            DispatcherTimerHelper.On(obj.Delay, () => this.OnNavigateTo(obj));
        }

        /// <summary>
        /// Actions collect across messages until the next Navigated event. Data has a single slot,
        /// so if two messages carry data before a navigation completes, the second one wins.
        /// </summary>
        List<Action> actionsToFireAfterNavigation = new List<Action>();
        object _dataToSetAfterNavigation = null;
        bool _registeredFailedNavigation = false;

        private void OnNavigateTo(NavigateToMessage obj)
        {
            // A message from another thread is handled on the UI thread, where Navigated reads
            // the queued actions and data and where the frame lives.
            if (!Deployment.Current.Dispatcher.CheckAccess())
            {
                DispatcherHelper.BeginInvokeOnUIThread(() => OnNavigateTo(obj));
                return;
            }
            if (obj.ActionToFireAfterNavigation != null)
            {
                // The Navigated subscription is made only when the first message carrying an
                // action or data arrives.
                InitializeNavigatedRegistration();
                actionsToFireAfterNavigation.Add(obj.ActionToFireAfterNavigation);
            }
            if (obj.Data != null)
            {
                InitializeNavigatedRegistration();
                _dataToSetAfterNavigation = obj.Data;
            }

            // The failure handler is attached once per instance. StopService does not reset this
            // flag.
            if (!_registeredFailedNavigation)
            {
                _registeredFailedNavigation = true;
                Frame.NavigationFailed += Frame_NavigationFailed;
            }

            // Navigation runs on the UI thread, where this now runs.
            DispatcherHelper.BeginInvokeOnUIThread(() => DoActualNavigation(obj));
        }

        void DoActualNavigation(NavigateToMessage obj)
        {
            try
            {
                Frame.Navigate(new Uri(GetPageUriString(obj), UriKind.Relative));
            }
            catch (Exception ex)
            {
                // An exception thrown by Navigate itself goes down the same cleanup path as a
                // NavigationFailed event.
                FrameNavigationFailed(ex, GetPageUriString(obj));
            }
        }

        private string GetPageUriString(NavigateToMessage obj)
        {
            // Example: PageName "Article" with IsFullPath false gives
            // "/Pages/Article/ArticlePage.xaml"; with IsFullPath true, PageName is used as the URI
            // as given.
            if (!obj.NavigationTarget.IsFullPath)
                return string.Format("/Pages/{0}/{0}Page.xaml", obj.NavigationTarget.PageName);
            else
                return obj.NavigationTarget.PageName;
        }

        private void FrameNavigationFailed(Exception ex, string Uri)
        {
            // What was queued for the failed navigation is dropped, so it reaches no later page.
            // Failures otherwise only break into an attached debugger.
            actionsToFireAfterNavigation.Clear();
            _dataToSetAfterNavigation = null;
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        private void Frame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Marks the failure as handled by this service before clearing the queued state.
            e.Handled = true;
            FrameNavigationFailed(e.Exception, e.Uri.OriginalString);
        }

        bool _initialized = false;
        private void InitializeNavigatedRegistration()
        {
            if (_initialized) return;
            _initialized = true;
            Frame.Navigated += Frame_Navigated;
        }

        private void Frame_Navigated(object sender, NavigationEventArgs e)
        {
            // Any completed navigation, back navigation included, runs and clears the queued
            // actions. They are taken off the list first, so an action that queues another
            // navigation keeps that one's action.
            var actions = actionsToFireAfterNavigation.ToArray();
            actionsToFireAfterNavigation.Clear();
            foreach (var a in actions)
            {
                a();
            }

            if (_dataToSetAfterNavigation != null)
            {
                // The data is dropped when the content is not a PhoneApplicationPage. It goes to
                // the view model's Data when the DataContext is a VViewModelBase, and otherwise to
                // the page's Tag.
                var page = Frame.Content as Microsoft.Phone.Controls.PhoneApplicationPage;
                if (page != null)
                {
                    var vvm = page.DataContext as VViewModelBase;
                    if (vvm != null)
                    {
                        vvm.Data = _dataToSetAfterNavigation;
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
            // With no back entry, the message is ignored and nothing is reported.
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
            // Resetting the flag means the next message with an action or data subscribes to
            // Navigated again.
            _initialized = false;
            Messenger.Unregister<NavigateBackMessage>(this, OnNavigationBack);
            Messenger.Unregister<NavigateToMessage>(this, OnNavigateTo);
            Messenger.Unregister<DelayNavigateToMessage>(this, OnDelayNavigateTo);
        }

        public PhoneApplicationFrame Frame
        {
            get
            {
                if (_frame == null)
                {
                    // Read lazily from the application's root visual. The cast throws if the root
                    // is not a PhoneApplicationFrame. The setter can replace the frame.
                    _frame = (PhoneApplicationFrame)Application.Current.RootVisual;
                }
                return _frame;
            }
            set
            {
                _frame = value;
            }
        }
    }
}
