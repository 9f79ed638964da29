using System;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using TaldeNex.RalbeZo.AppCore;
using TaldeNex.RalbeZo.Framework;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Navigation;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SilverlightMediaFramework.Core;
using TaldeNex.Neurons.Framework.Messages;

namespace TaldeNex.RalbeZo
{
    public partial class App : Application
    {
        public PhoneApplicationFrame RootFrame { get; private set; }



        public App()
        {
            // Subscribed first, before the rest of startup, so every unhandled exception raised
            // later in the process reaches Application_UnhandledException.
            UnhandledException += Application_UnhandledException;

            // Show graphics profiling information while debugging.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
            }

            // Loads App.xaml, which creates the PhoneApplicationService whose lifecycle events
            // call the handlers below.
            InitializeComponent();

            InitializePhoneApplication();

            //this fix silverlight reaplication bugs
            if (!Resources.Contains("smfPlayer"))
            {
                // The player is only constructed and then dropped; the key never stays in
                // Resources.
                Resources.Add("smfPlayer", new SMFPlayer());
                Resources.Remove("smfPlayer");
            }

            // After a tombstone, this constructor and Application_Activated both call Init in the
            // same process, so Init must tolerate repeat calls.
            TaldeNex.RalbeZo.AppCore.Initializer.Init();
        }

        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            IoC.Get<IMessenger>().Send<ApplicationLaunchingMessage>(new ApplicationLaunchingMessage());
        }

        /// <summary>
        /// Set true on every activation and never reset; false only until the first Activated event
        /// of this process.
        /// </summary>
        public static bool IsZombification { get; private set; }
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            IsZombification = true;
            TaldeNex.RalbeZo.AppCore.Initializer.Init();
            // Sent after Init so recipients find the services already set up again.
            IoC.Get<IMessenger>().Send<ApplicationActivatedMessage>(new ApplicationActivatedMessage());
        }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            IoC.Get<IMessenger>().Send<ApplicationDeactivatedMessage>(new ApplicationDeactivatedMessage());
        }

        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            IoC.Get<IMessenger>().Send<ApplicationClosingMessage>(new ApplicationClosingMessage());
        }

        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Nothing else is done on failure; e.Handled is left unset.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                System.Diagnostics.Debugger.Break();
            }
        }

        private void Application_UnhandledException(object sender, System.Windows.ApplicationUnhandledExceptionEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                System.Diagnostics.Debugger.Break();
            }

            // A deliberate ApplicationExitException shows no dialog; e.Handled stays false, so the
            // app still ends after the box.
            if (!(e.ExceptionObject is ApplicationExitException))
                System.Windows.MessageBox.Show(e.ExceptionObject.StackTrace, e.ExceptionObject.Message, MessageBoxButton.OK);
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;
            RootFrame.Navigating += Frame_Navigating;


            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        private void Frame_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Messenger.Send runs recipients synchronously, so one can still set e.Cancel before
            // the navigation goes ahead.
            IoC.Get<IMessenger>().Send<NavigatingMessage>(new NavigatingMessage(e));
        }

        #endregion
    }
}
