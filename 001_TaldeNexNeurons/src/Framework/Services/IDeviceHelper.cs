/*
 * Tells whether the app is running in the emulator.
 */
namespace TaldeNex.Neurons.Framework.Services
{
    public interface IDeviceHelper
    {
        bool GetIsInEmulator();
    }
}
