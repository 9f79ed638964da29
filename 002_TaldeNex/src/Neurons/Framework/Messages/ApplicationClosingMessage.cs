/*
 * Empty MvvmLight message type whose constructor adds nothing beyond MessageBase's own.
 */
using GalaSoft.MvvmLight.Messaging;

namespace TaldeNex.Neurons.Framework.Messages
{
    public class ApplicationClosingMessage :  MessageBase
    {
        public ApplicationClosingMessage()
            : base()
        {
        }
    }
}
