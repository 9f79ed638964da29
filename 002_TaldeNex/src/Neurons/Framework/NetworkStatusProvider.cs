/*
 * Reports network connectivity and broadcasts changes to it. The constructor subscribes to the
 * system address-change event. Each time that event fires, the handler reads IsConnected and sends
 * the result in an IsConnectChangedMessage through the messenger resolved from IoC, so listeners
 * receive a bool without querying the provider.
 */
using System;
using System.Net.NetworkInformation;
using Microsoft.Devices;
using Diagnostics = System.Diagnostics;
using Microsoft.Phone.Net.NetworkInformation;
using TaldeNex.RalbeZo.Framework;
using GalaSoft.MvvmLight.Messaging;
using TaldeNex.Neurons.Framework;

namespace TaldeNex.Neurons.Framework
{
    public class NetworkStatusProvider : INetworkStatusProvider
    {
        /// <summary>
        /// Instantiate a new NetworkStatusProvider
        /// </summary>
        public NetworkStatusProvider()
        {
            // The subscription is made per instance, so each constructed provider sends its own
            // message on every address change.
            NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
        }

        void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            // The state is read when the event fires; the plain EventArgs carry no connection
            // information.
            IoC.Get<IMessenger>().Send(new IsConnectChangedMessage(IsConnected));
        }

        /// <summary>
        /// Returns true if the phone is connected to a network
        /// </summary>
        /// <returns>True if connected</returns>
        public bool IsConnected
        {
            get
            {
                // On the emulator the availability check is skipped and true is returned.
                if (Microsoft.Devices.Environment.DeviceType == DeviceType.Emulator)
                    return true;
 
                return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
            }
        }

        /// <summary>
        /// Determines if the device is connected to the Zune
        /// </summary>
        /// <returns>True f connected to Zune</returns>
        public bool IsConnectedToZune
        {
            get
            {
                if (Microsoft.Devices.Environment.DeviceType == DeviceType.Emulator)
                    return false;

                if (Diagnostics.Debugger.IsAttached)
                    return false;

                return false;
            }
        }

        public bool IsConnectedToWifi
        {
            get
            {
                // Both Wi-Fi and wired Ethernet count as the Wi-Fi case. Cellular, none or any
                // other interface type gives false.
                return Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType == 
                        Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceType.Wireless80211 || 
                        Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType == 
                        Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceType.Ethernet;
            }
        }
    }

    /// <summary>
    /// Carries the connection state as its bool content; the overloads pass sender and target to
    /// GenericMessage unchanged.
    /// </summary>
    public class IsConnectChangedMessage : GenericMessage<bool>
    {
        public IsConnectChangedMessage(bool content) : base(content)
        {
        }

        public IsConnectChangedMessage(object sender, bool content) : base(sender, content)
        {
        }

        public IsConnectChangedMessage(object sender, object target, bool content) : base(sender, target, content)
        {
        }
    }
}
