/*
 * Reports network connectivity and broadcasts an IsConnectChangedMessage whenever the platform
 * signals an address change. The constructor subscribes to NetworkChange, and each event reads
 * IsConnected at that moment and sends it through the messenger resolved from IoC. In the
 * emulator, IsConnected is true no matter what the network state is.
 */
using System;
using System.Net.NetworkInformation;
using Microsoft.Devices;
using Microsoft.Phone.Net.NetworkInformation;
using GalaSoft.MvvmLight.Messaging;
using System.Diagnostics;

namespace TaldeNex.Neurons.Framework
{
	public class NetworkStatusProvider : INetworkStatusProvider
	{
		public NetworkStatusProvider()
		{
			NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(NetworkChange_NetworkAddressChanged);
		}

		void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
		{
			// The messenger is resolved on each event, so whatever IoC returns at that time
			// receives the message.
			IoC.Get<IMessenger>().Send(new IsConnectChangedMessage(IsConnected));
		}

		public bool IsConnected
		{
			get
			{
				if (Microsoft.Devices.Environment.DeviceType == Microsoft.Devices.DeviceType.Emulator) return true;
				return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
			}
		}

		public bool IsConnectedToZune
		{
			get
			{
				if (Microsoft.Devices.Environment.DeviceType == Microsoft.Devices.DeviceType.Emulator) return false;

				if (Debugger.IsAttached)
					return false;

				return false;
			}
		}

		public bool IsConnectedToWifi
		{
			get
			{
				// Wi-Fi and wired Ethernet both count as Wi-Fi here; any other interface type
				// returns false.
				return Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType == Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceType.Wireless80211 || Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType == Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceType.Ethernet;
			}
		}
	}

	/// <summary>
	/// Carries the connection state, as read by IsConnected, as its bool content.
	/// </summary>
	public class IsConnectChangedMessage : GenericMessage<bool>
	{
		public IsConnectChangedMessage(bool content)
			: base(content)
		{
		}

		public IsConnectChangedMessage(object sender, bool content)
			: base(sender, content)
		{
		}

		public IsConnectChangedMessage(object sender, object target, bool content)
			: base(sender, target, content)
		{
		}
	}
}
