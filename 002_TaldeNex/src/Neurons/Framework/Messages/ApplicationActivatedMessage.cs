/*
 * Data-less message whose type alone signals activation; DataService registers for it.
 */
using GalaSoft.MvvmLight.Messaging;

namespace TaldeNex.Neurons.Framework.Messages
{
    public class ApplicationActivatedMessage : MessageBase
    {
        
    }
}
