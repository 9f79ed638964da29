/*
 * A message type with no payload; receivers react to the type alone.
 */
using GalaSoft.MvvmLight.Messaging;

namespace TaldeNex.Neurons.Framework.Messages
{
    public class ApplicationDeactivatedMessage : MessageBase
    {
    }
}
