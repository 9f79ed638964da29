/*
 * A message type with no payload; receivers register for the type itself.
 */
using GalaSoft.MvvmLight.Messaging;
namespace TaldeNex.Neurons.Framework.Messages
{
    public class ApplicationLaunchingMessage : MessageBase
    {
    }
}
