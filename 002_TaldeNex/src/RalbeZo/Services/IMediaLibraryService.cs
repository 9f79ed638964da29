/*
 * Saves a picture of a visual element under the given title.
 */
using System.Windows;

namespace TaldeNex.RalbeZo.Services
{
    public interface IMediaLibraryService
    {
        void SavePictureOf(FrameworkElement element, string title);
    }
}
