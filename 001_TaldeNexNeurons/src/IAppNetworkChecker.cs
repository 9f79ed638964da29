/*
 * A startup check run as an app service. With no network connection, or while the phone is
 * connected to Zune, it queues a message box. It then throws ApplicationExitException, which App's
 * unhandled-exception handler does not show as an error box.
 */
using System.Windows;
using System.Windows.Controls;
using TaldeNex.Neurons.Framework;
using System.Xml.Serialization;
using System.Net.NetworkInformation;

namespace TaldeNex.Neurons
{
    public class IAppNetworkChecker : IAppService
    {
        [Dependency]
        public INetworkStatusProvider NetworkStatusProvider { get; set; }

        [Dependency]
        public IDialogService DialogService { get; set; }

        public void StartService()
        {
            // throw app exception if no connection
            if (!NetworkStatusProvider.IsConnected)
            {
                DialogService.ShowMessageBox("You are not connected via 3G or WiFi. Please open the app back up again when you're back online.", "DON'T PANIC!", MessageBoxButton.OK);
                // The box is only queued on the UI thread, so this throw runs before the user sees
                // the message.
                throw new ApplicationExitException();
            }
            if (NetworkStatusProvider.IsConnectedToZune)
            {
                DialogService.ShowMessageBox("Windows Phone 7 cannot play videos while connected to a computer running Zune. Either disconnect your Windows Phone 7 from your computer, or close down Zune. Then open this app back up again.", "Close down Zune!", MessageBoxButton.OK);
                throw new ApplicationExitException();
            }
        }

        /// <summary>
        /// The service holds nothing, so there is nothing to stop.
        /// </summary>
        public void StopService()
        {
        }


    }

}
