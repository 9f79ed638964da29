using System;
using GalaSoft.MvvmLight.Messaging;

namespace TaldeNex.RalbeZo.Pages.Video
{
    /// <summary>
    /// Asks the player page to seek to the given position.
    /// </summary>
    public class SetVideoPlayerCurrentPlaybackPositionMessage : GenericMessage<TimeSpan>
    {
        public SetVideoPlayerCurrentPlaybackPositionMessage(TimeSpan content) : base(content)
        {
        }
    }
}
