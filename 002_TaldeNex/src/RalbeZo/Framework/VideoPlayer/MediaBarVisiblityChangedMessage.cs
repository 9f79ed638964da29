using GalaSoft.MvvmLight.Messaging;

namespace TaldeNex.RalbeZo.Framework.VideoPlayer
{
    /// <summary>
    /// Carries whether the player's media bar is now visible.
    /// </summary>
    public class MediaBarVisiblityChangedMessage : GenericMessage<bool>
    {
        public MediaBarVisiblityChangedMessage(bool content) : base(content)
        {
        }
    }
}
