using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Navigation;
using TaldeNex.RalbeZo.AppCore;
using TaldeNex.RalbeZo.Services;

namespace TaldeNex.RalbeZo.ItemViewMoels
{
    /// <summary>
    /// With opt-in serialization, only the JsonProperty members are persisted, so the command and
    /// the two restore flags are not saved. Sharing sends the YouTube address with no text.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class VideoItemViewModel : VViewModelBase, IShareableOnSocialNetworks
    {
        [JsonProperty]
        public string Title { get; set; }

        [JsonProperty]
        public Uri YouTubeUrl { get; set; }

        [JsonProperty]
        public Uri ImageUri { get; set; }

        public bool IsNowPlayingRestore { get; set; }

        public bool IsHistoryTileRestore { get; set; }

        public Uri Link
        {
            get { return YouTubeUrl; }
        }

        public string Content
        {
            get { return string.Empty; }
        }

        public ICommand NavigateToVideo
        {
            get { return new RelayCommand(() => MessengerInstance.Send(new NavigateToMessage(PageSources.VideoPage, this))); }
        }
    }
}
