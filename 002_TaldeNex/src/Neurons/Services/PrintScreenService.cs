/*
 * Renders the application's root visual into a 480x800 bitmap, encodes it as JPEG and saves it to
 * the phone media library. The manipulation-started handler stamps a time, and the completed
 * handler checks it so that a capture happens only after a hold of at least five seconds.
 * StartService and StopService do nothing.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;


namespace TaldeNex.Neurons.Services
{
	public class PrintScreenService : Framework.IAppService
	{
		private const bool TakePrintScreenOn5SecondsTapAndHold = false;

		public void StartService()
		{
               
		}
	

		DateTime _lastManipilationStarted = DateTime.Now;

		private void rootFrame_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
		{
			// Starting at 0 s and completing at 5.2 s saves a picture; completing at 4.9 s does
			// not.
			if ((DateTime.Now - _lastManipilationStarted).TotalSeconds >= 5)
			{
				SavePrintScreenToMediaLibrary();
			}
		}

		private void rootFrame_ManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
		{
			_lastManipilationStarted = DateTime.Now;
		}


		private void SavePrintScreenToMediaLibrary()
		{
			var bmp = new WriteableBitmap(480, 800);

			bmp.Render(Application.Current.RootVisual, null);
			// Commits the rendered pixels before encoding.
			bmp.Invalidate(); //Draw bitmap

			// Save to media library
			using (var library = new MediaLibrary())
			{
				library.SavePicture("Neurons Print Screen " + DateTime.Now.ToFileTimeUtc(), EncodeToJpeg(bmp));
			}

		}

		public byte[] EncodeToJpeg(WriteableBitmap wb)
		{
			using (var ms = new MemoryStream())
			{
				wb.SaveJpeg(ms, wb.PixelWidth, wb.PixelHeight, 0, 90);
				return ms.ToArray();
			}
		}
		public void StopService()
		{

		}

	}
}
