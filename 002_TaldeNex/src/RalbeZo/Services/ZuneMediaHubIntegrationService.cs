using System;
using System.IO;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Devices;
using Ninject;
using TaldeNex.Neurons.Framework;

namespace TaldeNex.RalbeZo.Services
{
    /// <summary>
    /// Puts the playing video or radio item on the phone's media hub, in the recent plays and as
    /// now playing. When either tile is tapped, the phone starts the app with the item's
    /// PlayerContext as the query string, from which the item is rebuilt.
    /// </summary>
    public class ZuneMediaHubIntegrationService : IZuneMediaHubIntegrationService
    {
        private static object mutex = new object();

        [Inject]
        public IWebRequestMaker WebRequestMaker { get; set; }

        /// <summary>
        /// The tile image is downloaded, or read from the app for a relative path. With no image,
        /// nothing is written, as the media hub needs one.
        /// </summary>
        public void PlayingItem(ZuneHistoryItem item)
        {
            var image = new Uri(item.ImagePath, UriKind.RelativeOrAbsolute);
            if (image.IsAbsoluteUri)
            {
                WebRequestMaker.StartWithoutTimeout(item.ImagePath, (stream, ex, state) => WriteToMediaHub(item, stream), null);
                return;
            }
            var resource = Application.GetResourceStream(new Uri(item.ImagePath.TrimStart('/'), UriKind.Relative));
            WriteToMediaHub(item, resource == null ? null : resource.Stream);
        }

        private void WriteToMediaHub(ZuneHistoryItem item, Stream image)
        {
            if (image == null) return;
            var imageBytes = new MemoryStream();
            image.CopyTo(imageBytes);
            lock (mutex)
            {
                MediaHistory.Instance.WriteRecentPlay(CreateMediaHistoryItem(item, imageBytes, false));
                MediaHistory.Instance.NowPlaying = CreateMediaHistoryItem(item, imageBytes, true);
            }
        }

        private static MediaHistoryItem CreateMediaHistoryItem(ZuneHistoryItem item, MemoryStream image, bool isNowPlaying)
        {
            var mediaHistoryItem = new MediaHistoryItem
            {
                Source = item.Source,
                Title = item.HubTitle,
                ImageStream = new MemoryStream(image.ToArray())
            };
            mediaHistoryItem.PlayerContext.Add("historyTitle", item.Title);
            mediaHistoryItem.PlayerContext.Add("historySource", item.Source);
            mediaHistoryItem.PlayerContext.Add("historyTag", item.Tag);
            mediaHistoryItem.PlayerContext.Add("isNowPlaying", isNowPlaying.ToString());
            return mediaHistoryItem;
        }

        /// <summary>
        /// Null on an ordinary start, which carries no history keys.
        /// </summary>
        public ZuneHistoryItem LoadHistoryOrNowPlayingTileClick(NavigationContext navigationContext)
        {
            var query = navigationContext.QueryString;
            if (!query.ContainsKey("historyTag"))
                return null;

            return new ZuneHistoryItem(query["historyTitle"], null, null, query["historySource"], query["historyTag"])
            {
                IsNowPlayingRestore = query.ContainsKey("isNowPlaying") && query["isNowPlaying"] == bool.TrueString
            };
        }
    }
}
