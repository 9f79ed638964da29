/*
 * Data-less message whose type alone signals deactivation; DataService registers for it.
 */
using GalaSoft.MvvmLight.Messaging;

namespace TaldeNex.Neurons.Framework.Messages
{
    public class ApplicationDeactivatedMessage : MessageBase
    {
    }
}
