/*
 * Gives three connection flags: connected at all, to Zune, and to Wi-Fi.
 */
namespace TaldeNex.Neurons.Framework
{
    public interface INetworkStatusProvider
    {
        bool IsConnected { get; }
        bool IsConnectedToZune { get; }
        bool IsConnectedToWifi { get; }
    }
}
