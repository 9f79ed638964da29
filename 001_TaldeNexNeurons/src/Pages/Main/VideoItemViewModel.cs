using System;
using System.Text.RegularExpressions;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using TaldeNex.Neurons.AppCore;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Navigation;

namespace TaldeNex.Neurons.Pages.Main
{
    /// <summary>
    /// One video in a channel list or the search results, or one restored from a media hub tile.
    /// </summary>
    public class VideoItemViewModel : VViewModelBase
    {
        public VideoItemViewModel(Uri thumbnail, Uri youtubeUrl, Uri externalLink, string title, string groupDisplayName, Uri highResImageUrl)
        {
            Thumbnail = thumbnail;
            YoutubeUrl = youtubeUrl;
            ExternalLink = externalLink;
            Title = title;
            GroupDisplayName = groupDisplayName;
            HighResImageUrl = highResImageUrl;
        }

        /// <summary>
        /// A video opened again from a media hub tile; the tile knows only its address and title.
        /// </summary>
        public VideoItemViewModel(Uri youtubeUrl, string title)
        {
            YoutubeUrl = youtubeUrl;
            ExternalLink = youtubeUrl;
            Title = title;
            IsRestoreFromMediaTile = true;
        }

        public Uri Thumbnail { get; private set; }
        public Uri YoutubeUrl { get; private set; }
        public Uri ExternalLink { get; private set; }
        public string Title { get; private set; }
        public string GroupDisplayName { get; private set; }
        public Uri HighResImageUrl { get; private set; }
        public bool IsRestoreFromMediaTile { get; private set; }

        /// <summary>
        /// The id in "watch?v=ID&amp;...", or the last part of ".../videos/ID" or "...:video:ID".
        /// </summary>
        public string YouTubeID
        {
            get
            {
                var url = YoutubeUrl.OriginalString;
                var match = Regex.Match(url, @"[?&]v=([^&#]+)");
                if (match.Success)
                    return match.Groups[1].Value;
                return url.Substring(url.LastIndexOfAny(new[] { '/', ':' }) + 1);
            }
        }

        public ICommand NavigateToVideo
        {
            get { return new RelayCommand(() => MessengerInstance.Send(new NavigateToMessage(PageSources.VideoPlayerPage, this))); }
        }
    }
}
