/*
 * Reports whether the app runs in the emulator, using Microsoft.Devices.Environment.DeviceType.
 */
using Microsoft.Devices;

namespace TaldeNex.Neurons.Framework.Services
{
	public class DeviceHelper : IDeviceHelper
	{
		public bool GetIsInEmulator()
		{
			return Microsoft.Devices.Environment.DeviceType == DeviceType.Emulator;
		}
	}
}
