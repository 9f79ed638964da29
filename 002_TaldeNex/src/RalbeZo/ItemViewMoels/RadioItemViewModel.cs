/*
 * Describes one radio item. Only Mp3Uri and Title are read from and written to JSON, because
 * opt-in serialization skips every member without JsonProperty, including both restore flags. The
 * item shares itself through its audio link and opens the video page with itself as the navigation
 * parameter.
 */
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Navigation;
using TaldeNex.RalbeZo.AppCore;
using System;
using TaldeNex.RalbeZo.Services;

namespace TaldeNex.RalbeZo.ItemViewMoels
{
    [JsonObject(MemberSerialization.OptIn)]
    public class RadioItemViewModel : VViewModelBase, IShareableOnSocialNetworks
    {
        //Mp3Uri - in OptIn mode, must to set this with JsonProperty attribute
        [JsonProperty]
        public Uri Mp3Uri { get; set; }

        //Title - in OptIn mode, must to set this with JsonProperty attribute
        [JsonProperty]
        public string Title { get; set; }

        #region Implementation of IShareableOnSocialNetworks

        /// <summary>
        /// Sharing uses the audio stream address as the link and supplies empty text as content.
        /// </summary>
        public Uri Link
        {
            get { return Mp3Uri; }
        }

        public string Content
        {
            get
            {
                return string.Empty;
            }
        }
        #endregion

        public ICommand NavigateToRadio
        {
            get
            {
                // A new RelayCommand is built on each read. Executing it sends this item as the
                // payload of a navigation to the video page.
                return new RelayCommand(() =>
                                        MessengerInstance.Send(
                                            new NavigateToMessage(PageSources.VideoPage, this)));
            }
        }

        private bool _isNowPlayingRestore = false;
        public bool IsNowPlayingRestore
        {
            get
            {
                return _isNowPlayingRestore;
            }
            set
            {
                _isNowPlayingRestore = value;
            }
        }

        private bool _historyItemClick = false;
        /// <summary>
        /// Backed by _historyItemClick. The main page sets it to the opposite of
        /// IsNowPlayingRestore when it rebuilds an item from a history tile.
        /// </summary>
        public bool IsHistoryTileRestore
        {
            get
            {
                return _historyItemClick;
            }
            set
            {
                _historyItemClick = value;
            }
        }
    }
}
