/*
 * Screen capture service. It records when a manipulation on the root frame starts. When one
 * completes five or more seconds later, it renders the root visual into a 480 by 800 bitmap,
 * encodes it as a JPEG and saves it to the phone's media library. Its start and stop methods do
 * nothing.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Xna.Framework.Media;
using TaldeNex.Neurons.Framework;

namespace TaldeNex.Neurons.Services
{
    public class PrintScreenService : IAppService
    {
        private const bool TakePrintScreenOn5SecondsTapAndHold = false;

        /// <summary>
        /// Starting from the construction time means a completion with no recorded start is
        /// measured from when the service was created.
        /// </summary>
        private DateTime _lastManipilationStarted = DateTime.Now;
        public void StartService()
        {
        }

        void rootFrame_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // For example, a start at 0 s and a completion at 5.2 s saves a capture; a completion
            // at 4.9 s does nothing.
            if ((DateTime.Now - _lastManipilationStarted).TotalSeconds >= 5)
            {
                SavePrintScreenToMediaLibrary();
            }
        }

        void rootFrame_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            _lastManipilationStarted = DateTime.Now;
        }

        private void SavePrintScreenToMediaLibrary()
        {
            var bmp = new WriteableBitmap(480, 800);
            // A null transform renders the root visual as it is, and Invalidate is needed before
            // the bitmap's pixels can be used.
            bmp.Render(Application.Current.RootVisual,null);
            bmp.Invalidate();

            using (MediaLibrary library = new MediaLibrary())
            {
                // The UTC file time makes each saved picture's name differ from earlier ones.
                library.SavePicture("Neurons Print Screen " + DateTime.Now.ToFileTimeUtc(), 
                    EncodeToJpeg(bmp));
            }
        }


        public byte[] EncodeToJpeg(WriteableBitmap wb)
        {
            using(var mem = new MemoryStream())
            {
                // Orientation 0 and quality 90 are passed, and the output size matches the
                // bitmap's own pixel size.
                wb.SaveJpeg(mem, wb.PixelWidth, wb.PixelHeight, 0, 90);

                // ToArray copies the encoded bytes before the stream is disposed.
                return mem.ToArray();
            }
        }

        

        public void StopService()
        {
            
        }
    }
}
