using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TaldeNex.Neurons.Framework;
using GalaSoft.MvvmLight.Command;
using TaldeNex.Neurons.Framework.Helpers;
using System.IO;
using TaldeNex.Neurons.Pages.Main;
using Microsoft.Devices;
using System.Windows.Navigation;

namespace TaldeNex.Neurons.Services
{
    /// <summary>
    /// Puts the playing video on the phone's media hub: a 173px tile in the recent-plays list and a
    /// 358px tile as now playing.
    /// </summary>
    public class ZuneMediaHubIntegrationService : IZuneMediaHubIntegrationService
    {
        /// <summary>
        /// Static, so every instance of the service shares one lock around the MediaHistory writes.
        /// </summary>
        private static object mutex = new object();

        [Dependency]
        public IImageService ImageServiceInstance { get; set; }

        /// <summary>
        /// The image arrives in a callback, and the video comes back as its state. Any exception
        /// inside the callback is caught and dropped there.
        /// </summary>
        public void PlayingVideo(VideoItemViewModel video)
        {
            // A video without a large picture has no tile image, so, as with no image, nothing
            // is written to the media hub.
            if (video.HighResImageUrl == null)
                return;

            // load in the imagedata
            ImageServiceInstance.GetImageData(
                     video.HighResImageUrl.OriginalString,
                    video.YoutubeUrl.OriginalString,
                   (img, state) =>
                   {
                       // create a mediahist item that's just for playing (not part of the history tab)
                       // this is the one that goes on the mediahub part 
                           try
                           {
                               var thisVid = state as VideoItemViewModel;

                               // With no image, nothing is written to the media hub for this
                               // video.
                               if (img != null)
                               {
                                   var imageStream = this.BuildTile(img, 173, 173);
                                   var mediaTileImageStream = this.BuildTile(img, 358, 358);

                                   if (imageStream != null)
                                   {
                                       lock (mutex)
                                       {
                                           var mh = new MediaHistoryItem();
                                           mh.Source = thisVid.YoutubeUrl.OriginalString;

                                           // When the tile is tapped, these keys come back as
                                           // query string values, which
                                           // LoadHistoryOrNowPlayingTileClick reads.
                                           mh.PlayerContext.Add("history", "True");
                                           mh.PlayerContext.Add("historyTitle", thisVid.Title);
                                           mh.PlayerContext.Add("historyYouTubeUrl", thisVid.YoutubeUrl.OriginalString);
                                           mh.Title = "Neurons - " + video.GroupDisplayName;

                                           // The same item is used twice: the 173px stream is set
                                           // before WriteRecentPlay, and the 358px stream before
                                           // NowPlaying.
                                           mh.ImageStream = imageStream;
                                           MediaHistory.Instance.WriteRecentPlay(mh);
                                           mh.ImageStream = mediaTileImageStream;
                                           MediaHistory.Instance.NowPlaying = mh;
                                       }
                                   }
                               }
                           }
                           catch (Exception)
                           {

                           }
                   }, video);
        }

        /// <summary>
        /// Renders the image into a width-by-height grid and saves it as JPEG at quality 80, then
        /// 70, and so on, until it is at most 16383 bytes or quality runs out. If 80 gives 20KB and
        /// 70 gives 15KB, the 70 stream is returned. If it is still too big after quality 10, that
        /// stream is returned anyway.
        /// </summary>
        private Stream BuildTile(ImageSource image, int width, int height)
        {
            // the tile MUST be under 16KB, which is kinda small
            // we need to dynamically build the tile out using smaller and smaller values until we get it right

            var gridToRender = new Grid
            {
                Width = width,
                Height = height
            };
            // UniformToFill crops the picture to fill the square rather than leaving bars.
            var tileImage = new Image
            {
                Source = image,
                Stretch = Stretch.UniformToFill,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            gridToRender.Children.Add(tileImage);
            // Layout must run first, or the grid has no size when WriteableBitmap renders it.
            gridToRender.UpdateLayout();

            var bmp = new WriteableBitmap(gridToRender, null);

            int val = 80;
            Stream sizedStream;
            do
            {
                sizedStream = new MemoryStream();
                bmp.SaveJpeg(sizedStream, width, height, 0, val);
                // stream to back of stream, since it gets all the way forwarded when created
                sizedStream.Seek(0, SeekOrigin.Begin);
                val -= 10;
            }
            while (sizedStream.Length > (16383) && val > 0);

            return sizedStream;
        }


        /// <summary>
        /// Evaluates the state of nav context based on the ones mediahistoryitem state. 
        /// If Nav Context has proper values, a vidvm is returned.
        /// </summary>
        public VideoItemViewModel LoadHistoryOrNowPlayingTileClick(NavigationContext NavigationContext)
        {
            // Without "history" this is a normal start, so null is returned. If "history" is
            // present, the other two keys must be too, or the indexer throws; a malformed URL
            // makes the Uri constructor throw.
            if (!NavigationContext.QueryString.ContainsKey("history"))
            {
                return null;
            }

            var historyTitle = NavigationContext.QueryString["historyTitle"];
            var yt = new Uri(NavigationContext.QueryString["historyYouTubeUrl"]);

            return new VideoItemViewModel(yt, historyTitle);
        }
    }
}
