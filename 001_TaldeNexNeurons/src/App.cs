using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.AppSpecific;
using System.Diagnostics;
using System.Windows.Navigation;
using GalaSoft.MvvmLight.Messaging;
using TaldeNex.Neurons.Framework.Messages;
using Microsoft.Phone.Shell;

namespace TaldeNex.Neurons
{
    public partial class App : Application
    {
        public PhoneApplicationFrame RootFrame { get; private set; }

        private bool phoneApplicationInitialized = false;

        public App()
        {
            // Hooked before InitializeComponent, so exceptions in the rest of construction also
            // reach the handler.
            UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
            }

            // Phone-specific initialization
            InitializeComponent();
            InitializePhoneApplication();
            // HACK: for some reason, in this app, SMF sometimes fails on initializingTemplate
            // this forces it to init imm after app launch
            if (!DesignerProperties.IsInDesignTool)
            {
                Resources.Add("mockSMFForPerfReasons", new Microsoft.SilverlightMediaFramework.Core.SMFPlayer());
            }
        }

        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // The container must be set up by Init before IoC.Get can return the messenger. Launch
            // and activation both do this.
            Initializer.Init();
            IoC.Get<IMessenger>().Send(new ApplicationLaunchingMessage());
        }

        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            Initializer.Init();
            IoC.Get<IMessenger>().Send(new ApplicationActivatedMessage());
        }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            IoC.Get<IMessenger>().Send(new ApplicationDeactivatedMessage());
        }

        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            IoC.Get<IMessenger>().Send(new ApplicationClosingMessage());
        }

        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        /// <summary>
        /// GestureListener errors are marked handled, so the app carries on. Anything else stays
        /// unhandled and ends the app: ApplicationExitException silently, other errors after a box
        /// showing the stack trace.
        /// </summary>
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }

            // Gesture listener bug in SMF
            if (e.ExceptionObject.StackTrace.ToString().Contains("GestureListener"))
            {
                e.Handled = true;
            }
            else if (!(e.ExceptionObject is ApplicationExitException))
            {
                MessageBox.Show(e.ExceptionObject.StackTrace, e.ExceptionObject.Message, MessageBoxButton.OK); 
            }
      
        }

        #region Phone application initialization

        // Avoid double-initialization
        private void InitializePhoneApplication()
        {
            // Runs once only, so a second call cannot build a second frame.
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            // RootVisual is set only after the first navigation, which keeps the splash screen up
            // until then.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame) RootVisual = RootFrame;
            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
