/*
 * Empty message type that carries only what its base class holds.
 */
using GalaSoft.MvvmLight.Messaging;

namespace TaldeNex.Neurons.Framework.Messages
{
    public class ApplicationLaunchingMessage : MessageBase
    {
    }
}
