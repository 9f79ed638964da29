/*
 * View model for the video player. When its data is set, it resets the loading state, source and
 * position. On the UI dispatcher it then requests a JSON document for the video ID, pulls the
 * first rtsp 3gp address out of it and sets it as the player source, which also rebuilds the
 * single-item Playlist. Fresh plays are reported to the media hub. On deactivation it saves the
 * video's address and title to phone state. On creation and on activation it restores those, plus
 * any saved position. PlayStateChangedCommand ends or restarts loading from player states and
 * sends a one-time seek message once playback starts.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Microsoft.Phone.Shell;
using GalaSoft.MvvmLight.Command;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Helpers;
using TaldeNex.Neurons.Framework.Messages;
using TaldeNex.Neurons.Pages.Main;
using Microsoft.SilverlightMediaFramework.Core;
using Microsoft.SilverlightMediaFramework.Core.Media;
using Microsoft.SilverlightMediaFramework.Plugins.Primitives;
using TaldeNex.Neurons.Services;
using GalaSoft.MvvmLight.Messaging;

namespace TaldeNex.Neurons.Pages.VideoPlayer
{
    public class VideoPlayerViewModel : VViewModelBase
    {
        /// <summary>
        /// The video ID is appended to this base address as the last query value.
        /// </summary>
        private const string YouTubeLowRestGetter = "http://pipes.yahoo.com/pipes/pipe.run?_id=YOUR_PIPE_ID&_render=json&videoid=";

        bool _isLoading;
        Uri _playerSourceUri;

        public VideoPlayerViewModel()
        {
            IoC.BuildUp(this);

            RegisterHandleLifecycle();
        }

        private void RegisterHandleLifecycle()
        {
            MessengerInstance.Register<ApplicationDeactivatedMessage>(this, OnApplicationDeactivatedMessage);
            MessengerInstance.Register<ApplicationActivatedMessage>(this, msg => CheckForApplicationActivated());
            // This is also called directly, so that state saved before the app was deactivated is
            // restored when the view model is built, not only on later activation messages.
            CheckForApplicationActivated();
        }

        private void CheckForApplicationActivated()
        {
            if (PhoneApplicationService.Current.State.ContainsKey("VideoPlayerViewModel.Data"))
            {
                // Kept as a media hub tile keeps the video, by address and title: the phone's
                // state store cannot serialize a view model.
                var data = (string[])PhoneApplicationService.Current.State["VideoPlayerViewModel.Data"];
                Data = new VideoItemViewModel(new Uri(data[0]), data[1]);
                // Removing the keys makes the restore one-shot, so a later activation does not
                // replay old data.
                PhoneApplicationService.Current.State.Remove("VideoPlayerViewModel.Data");
            }

            // The position is restored after Data. OnDataSet zeroes CurrentPlaybackPosition, so
            // this order keeps the saved value if assigning Data reaches OnDataSet.
            if (PhoneApplicationService.Current.State.ContainsKey("VideoPlayerViewModel.CurrentPlaybackPosition"))
            {
                CurrentPlaybackPosition = (TimeSpan) PhoneApplicationService.Current.State["VideoPlayerViewModel.CurrentPlaybackPosition"];
                PhoneApplicationService.Current.State.Remove("VideoPlayerViewModel.CurrentPlaybackPosition");
            }
        }

        void OnApplicationDeactivatedMessage(ApplicationDeactivatedMessage obj)
        {
            // Saved as a two-element string array, address then title, in the same layout
            // CheckForApplicationActivated reads back.
            PhoneApplicationService.Current.State["VideoPlayerViewModel.Data"] = new[] { RealData.YoutubeUrl.OriginalString, RealData.Title };
        }

        public override void OnDataSet()
        {
            // These reset the previous video's state: loading is shown, the old source is cleared
            // and the position is zeroed.
            IsLoading = true;
            PlayerSourceUri = null;
            CurrentPlaybackPosition = TimeSpan.FromMilliseconds(0);
            //There is some crappy bug in the MediaElement, which can't seem to play
            //if this is run at the same time which the source is set, who knows maybe xna uses the EE for some other stuff?
            // So lets run this async and let the MediaElement get source set first
            Deployment.Current.Dispatcher.BeginInvoke(() => PlayVideoFromRawDataAndWriteToZuneHub());
        }

        [Dependency]
        public IWebRequestMaker WebRequestMaker { get; set; }

        void PlayVideoFromRawDataAndWriteToZuneHub()
        {
            // The request has a 30-second limit. A response stream goes to
            // SetSourceBasedOnYouTubeAPI; anything else goes to OnYouTubeFailure.
            WebRequestMaker.StartWithCredentialsAndTimeout(YouTubeLowRestGetter + RealData.YouTubeID, TimeSpan.FromSeconds(30), SetSourceBasedOnYouTubeAPI, OnYouTubeFailure); ;

            // A video restored from a media tile is not written to the hub again; only fresh plays
            // are.
            if (RealData.IsRestoreFromMediaTile == false)
                ZuneMediaHubIntegrationService.PlayingVideo(RealData);
        }

        private void SetSourceBasedOnYouTubeAPI(Stream response)
        {

            var myString = response.ReadToEnd();
            // An empty or null body is treated the same as a failed request.
            if (string.IsNullOrEmpty(myString))
            {
                OnYouTubeFailure();
                return;
            }

            myString = myString.Replace("\\/", "/");

            var oRegex = new Regex(@"rtsp://(.*?)3gp", RegexOptions.Singleline);
            var oMatch = oRegex.Match(myString);
            //just grab the first 3gp url based on this regex
            Uri youTubeUri;
            if (Uri.TryCreate(oMatch.Value, UriKind.Absolute, out youTubeUri) == false)
            {
                OnYouTubeFailure();
                return;
            }

            // This callback can run off the UI thread, so the bound source is set through the UI
            // dispatcher.
            if (NetworkStatusProvider.IsConnectedToWifi)
                BeginInvokeOnUIThread(() => PlayerSourceUri = youTubeUri);
            else
                BeginInvokeOnUIThread(() => PlayerSourceUri = youTubeUri);
        }

        /// <summary>
        /// Runs on the request's thread or the timer's, so the dialog and the end of loading are
        /// queued on the UI thread.
        /// </summary>
        private void OnYouTubeFailure()
        {
            BeginInvokeOnUIThread(() =>
            {
                IsLoading = false;
                DialogService.ShowMessageBox("Please contact app developer.", "Video play failure", MessageBoxButton.OK);
            });
        }

        [Dependency]
        public IDialogService DialogService { get; set; }

        [Dependency]
        public INetworkStatusProvider NetworkStatusProvider { get; set; }
        
        public VideoItemViewModel RealData
        {
            get
            {
                // A Data value that is not a VideoItemViewModel throws InvalidCastException here.
                // A null Data yields null.
                return (VideoItemViewModel)Data;
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChangedAndUpdateVSM(()=>IsLoading, value);
            }
        }
        public Uri PlayerSourceUri
        {
            get { return _playerSourceUri; }
            set
            {

                // In the emulator the given value is ignored. Two known external links map to
                // packaged local video files, and every other link maps to one fixed remote video.
                // On a device the value is stored as given.
                if (IsInEmulator)
                {
                    if (RealData.ExternalLink.OriginalString == "http://www.youtube.com/watch?v=6Tn3-eB_hcQ")
                    {
                        _playerSourceUri = new Uri("/stephanfry.wmv", UriKind.Relative);
                    }
                    else if (RealData.ExternalLink.OriginalString == "http://www.youtube.com/watch?v=GlUS6KE67Vs&feature=youtube_gdata")
                    {
                        _playerSourceUri = new Uri("/MelindaGates.wmv", UriKind.Relative);
                    }
                    else
                    {
                        _playerSourceUri = new Uri("http://cdn2.newsy.com/files/3613_wmv_12880484305.wmv");
                        
                    }         
                    
                }
                else
                {
                    _playerSourceUri = value;
                }


                // Playlist is computed from PlayerSourceUri, so it needs its own change
                // notification for bindings to pick up the new source.
                RaisePropertyChanged(()=>PlayerSourceUri);
                RaisePropertyChanged(()=>Playlist);
            }
        }
        public ObservableCollection<PlaylistItem> Playlist
        {
            get
            {
                // Each read builds a new one-item collection. The title is empty when RealData is
                // null, and the source is null until a stream address is set.
                ObservableCollection<PlaylistItem> playlist = new ObservableCollection<PlaylistItem>();
                playlist.Add(new PlaylistItem
                {
                    Title = RealData == null ? string.Empty : RealData.Title,
                    MediaSource = PlayerSourceUri
                });

                return playlist;
            }
        }

        public ICommand PlayStateChangedCommand
        {
            get
            {
                // Each read of the property returns a new command instance.
                return new RelayCommand<CustomEventArgs<MediaPluginState>>(e =>
                {
                    if (e.Value == MediaPluginState.Playing)
                    {
                        IsLoading = false;
                        //ok we are playing, if the cPlaybackPosition is higher than zero need to seek to that now
                        if (CurrentPlaybackPosition.TotalMilliseconds != 0)
                        {
                            // The view model has no reference to the player, so the seek goes out
                            // as a message carrying the saved position.
                            MessengerInstance.Send(new SetVideoPlayerCurrentPlaybackPositionMessage(CurrentPlaybackPosition));
                            CurrentPlaybackPosition = TimeSpan.FromMilliseconds(0); //just to make sure we don't seel over :)
                        }
                    }

                    // Buffering shows loading again. States other than Playing and Buffering leave
                    // IsLoading unchanged.
                    if (e.Value == MediaPluginState.Buffering)
                    {
                        IsLoading = true;
                    }
                });
            }
        }

        [Dependency]
        public IZuneMediaHubIntegrationService ZuneMediaHubIntegrationService { get; set; }

        /// <summary>
        /// This is restored from phone state in CheckForApplicationActivated, zeroed by OnDataSet,
        /// and zeroed again after the seek message is sent.
        /// </summary>
        public TimeSpan CurrentPlaybackPosition { get; set; }
    }

    /// <summary>
    /// Carries the position the player should seek to once playback has started.
    /// </summary>
    public class SetVideoPlayerCurrentPlaybackPositionMessage : GenericMessage<TimeSpan>
    {
        public SetVideoPlayerCurrentPlaybackPositionMessage(TimeSpan content) : base(content)
        {
        }
    }
}
