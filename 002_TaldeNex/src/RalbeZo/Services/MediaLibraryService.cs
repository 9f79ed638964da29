/*
 * Renders the element into a WriteableBitmap with no transform, passes it through
 * PrintScreenService's EncodeToJpeg, and saves the result in the phone's media library under the
 * given title.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Xna.Framework.Media;
using TaldeNex.Neurons.Services;

namespace TaldeNex.RalbeZo.Services
{
    /// <summary>
    /// Saves what an element shows to the phone's pictures hub.
    /// </summary>
    public class MediaLibraryService : IMediaLibraryService
    {
        public void SavePictureOf(FrameworkElement element, string title)
        {
            var bitmap = new WriteableBitmap(element, null);
            using (var library = new MediaLibrary())
            {
                library.SavePicture(title, new PrintScreenService().EncodeToJpeg(bitmap));
            }
        }
    }
}
