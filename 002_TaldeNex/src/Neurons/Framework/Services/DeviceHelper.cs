/*
 * Implements IDeviceHelper with one check for whether the app runs on the emulator rather than a
 * device.
 */
using System;
using TaldeNex.RalbeZo.AppCore;
using Microsoft.Devices;

namespace TaldeNex.Neurons.Framework.Services
{
    public class DeviceHelper : IDeviceHelper
    {
        #region IDeviceHelper Members

        public bool GetIsInEmulator()
        {
            // Fully qualified because the System namespace also defines an Environment class.
            return Microsoft.Devices.Environment.DeviceType == DeviceType.Emulator;
        }
        #endregion
    }
}
