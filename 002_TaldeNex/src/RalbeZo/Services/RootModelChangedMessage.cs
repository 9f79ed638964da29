/*
 * Wraps a RootModel as a GenericMessage payload, readable through Content, for MVVM Light
 * messenger recipients.
 */
using TaldeNex.RalbeZo.Framework;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight;

namespace TaldeNex.RalbeZo.Services
{
    public class RootModelChangedMessage : GenericMessage<RootModel>
    {
        public RootModelChangedMessage(RootModel content)
            : base(content)
        {
        }     
    }
}
