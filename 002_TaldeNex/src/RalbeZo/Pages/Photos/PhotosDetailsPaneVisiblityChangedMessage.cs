/*
 * Messenger message whose bool content carries the photos details pane visibility change.
 */
using GalaSoft.MvvmLight.Messaging;

namespace TaldeNex.RalbeZo.Pages.Photos
{
    public class PhotosDetailsPaneVisiblityChangedMessage : GenericMessage<bool>
    {
        public PhotosDetailsPaneVisiblityChangedMessage(bool content) : base(content)
        {
        }
    }
}
