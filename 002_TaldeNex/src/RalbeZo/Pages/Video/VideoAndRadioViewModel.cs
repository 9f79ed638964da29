/*
 * Runs the player page for a single video or radio item, chosen by the runtime type of Data.
 * OnDataSet resets player state and starts loading: a video's stream address is looked up over the
 * web and set on the UI thread, while a radio item gets its mp3 address after a short delay plus a
 * poster changing each minute. Each PlayerSourceUri change also refreshes the one-item Playlist.
 * PlayStateChangedCommand ends the loading state and applies a pending CurrentPlaybackPosition
 * once. Deactivation stores the item, and activation restores it with a saved position that
 * OnDataSet is told not to wipe.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using Microsoft.SilverlightMediaFramework.Core;
using Microsoft.SilverlightMediaFramework.Core.Media;
using Microsoft.SilverlightMediaFramework.Plugins.Primitives;
using Ninject;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Messages;
using TaldeNex.RalbeZo.Framework;
using TaldeNex.RalbeZo.Services;
using MediaState = Microsoft.SilverlightMediaFramework.Plugins.Primitives.MediaPluginState;
using System.Windows.Controls;
using TaldeNex.RalbeZo.ItemViewMoels;
using TaldeNex.RalbeZo.Framework.VideoPlayer;
using TaldeNex.Neurons.Framework.Helpers;
using System.Text.RegularExpressions;

namespace TaldeNex.RalbeZo.Pages.Video
{
    public class VideoAndRadioViewModel : VViewModelBase
    {
        private bool _isLoading;
        private Uri _playerSourceUri;
        private bool _isMediaBarVisible;

        public VideoItemViewModel Video
        {
            // Direct cast: it throws when Data is a radio item, so reads are guarded by IsVideo;
            // it gives null when Data is null.
            get { return (VideoItemViewModel) Data; }
        }

        public bool IsVideo
        {
            get { return Data is VideoItemViewModel; }
        }

        public RadioItemViewModel Radio
        {
            get { return (RadioItemViewModel) Data; }
        }

        public bool IsRadio
        {
            get { return Data is RadioItemViewModel; }
        }

        /// <summary>
        /// Order matters here: the position is zeroed before WriteZunePlay runs, so a position
        /// WriteZunePlay reads back for a now-playing restore overrides the reset.
        /// </summary>
        public override void OnDataSet()
        {
            IsMediaBarVisible = true;
            // The poster rotation of an item before this one stops.
            if (_posterTimer != null)
                _posterTimer.Stop();
            _poster = null;
            IsPosterVisible = false;
            IsMediaLoading = true;
            // Clearing the source first raises PlayerSourceUri and Playlist with null before the
            // new address arrives.
            PlayerSourceUri = null;

            // A position restored in CheckOnApplicationActivated survives exactly one OnDataSet;
            // the flag is then cleared so the next item starts at zero.
            if (!_wasPlaybackPositionRestoredFromZombification)
            {
                CurrentPlaybackPosition = TimeSpan.FromMilliseconds(0);
            }
            else
            {
                _wasPlaybackPositionRestoredFromZombification = false;
            }


            // The video lookup is queued behind pending UI work, while radio sets its address 300
            // ms later; Data of neither type starts no playback.
            if (IsVideo)
                BeginInvokeOnUIThreadAtEndOfQueue(PlayVideoFromRawDataAndWriteToZuneHub);
            else if (IsRadio)
                DispatcherTimerHelper.On(TimeSpan.FromMilliseconds(300), () => PlayerSourceUri = Radio.Mp3Uri);

            if(IsRadio)
            {
                InitializePoster();
            }

            WriteZunePlay();
        }

        /// <summary>
        /// Last shown poster number, 1 to 7, or 0 before the first poster.
        /// </summary>
        private int _posterNumber =0;
        private bool _isPosterVisible = false;
        private ImageSource _poster = null;
        private DispatcherTimer _posterTimer = null;

        /// <summary>
        /// Each call builds a new one-minute timer, and the previous one is stopped in OnDataSet;
        /// resetting the counter to 0 makes the first SetPoster show image 1.
        /// </summary>
        private void InitializePoster()
        {
            _posterNumber=0;
            _posterTimer = new DispatcherTimer()
                               {
                                   Interval = TimeSpan.FromMinutes(1)
                               };
            _posterTimer.Tick += (s,args) => SetPoster();

            SetPoster();
        }

        /// <summary>
        /// Lookup address; the YouTube id is appended as the last query value.
        /// </summary>
        private const string YouTubeLowResGetter = "http://pipes.yahoo.com/pipes/pipe.run?_id=YOUR_VIDEO_PIPE_ID&_render=json&videoid=";

        /// <summary>
        /// Looks the video's stream up by its YouTube id; the answer holds an rtsp address ending
        /// in 3gp, with its slashes escaped.
        /// </summary>
        private void PlayVideoFromRawDataAndWriteToZuneHub()
        {
            // Takes the v query value up to the next & or #, so '...watch?v=abc12&t=5' gives
            // 'abc12'; without a v parameter the id is empty and the request still goes out.
            var youTubeId = Regex.Match(Video.YouTubeUrl.OriginalString, @"[?&]v=([^&#]+)").Groups[1].Value;
            WebRequestMaker.StartWithoutTimeout(YouTubeLowResGetter + youTubeId, (stream, error, state) =>
            {
                // A null stream means the request failed; OnYouTubeFailure shows a message only
                // when an error came with it.
                if (stream == null)
                {
                    OnYouTubeFailure(error);
                    return;
                }
                var match = Regex.Match(stream.ReadToEnd().Replace("\\/", "/"), @"rtsp://.*?3gp", RegexOptions.Singleline);
                Uri youTubeUri;
                // No match leaves Value empty, which TryCreate rejects, so that case is reported
                // as a failure.
                if (!Uri.TryCreate(match.Value, UriKind.Absolute, out youTubeUri))
                {
                    OnYouTubeFailure(new InvalidOperationException("No stream for " + youTubeId));
                    return;
                }
                // PlayerSourceUri raises property change notifications, so it is set on the UI
                // thread rather than in the web callback.
                BeginInvokeOnUIThread(() => PlayerSourceUri = youTubeUri);
            }, null);
        }

        [Inject]
        public IWebRequestMaker WebRequestMaker { get; set; }

        private void OnYouTubeFailure(Exception error)
        {
            // No exception means nothing to report, so no dialog appears.
            if (error == null) return;

            DialogService.ShowMessageBox("We couldn't play this video. Please try again later.","We're sorry", MessageBoxButton.OK);
        }

        [Inject]
        public IDialogService DialogService { get; set; }

        [Inject]
        public INetworkStatusProvider NetworkStatusProvider { get; set; }

        public bool IsMediaLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;
                RaisePropertyChangedAndUpdateVSM(() => IsMediaLoading, value);
            }
        }

        public Uri PlayerSourceUri
        {
            get { return _playerSourceUri; }
            set
            {
                // In the emulator, any non-null source not ending in 'mp3' is swapped for a fixed
                // sample address; mp3 sources and null pass through.
                if(IsInEmulator&&value != null && !value.OriginalString.EndsWith("mp3"))
                {
                    _playerSourceUri = new Uri("http://cdn2.newsy.com/files/3613_wmv_12880484305.wmv");
                }
                else
                    _playerSourceUri = value;
                 RaisePropertyChanged(() => PlayerSourceUri);
                 // Playlist is computed from PlayerSourceUri, so it is announced as changed too.
                 RaisePropertyChanged(()=>Playlist);
            }
        }

        /// <summary>
        /// Builds a new one-item list on every read, pairing Title with the current source, which
        /// may be null.
        /// </summary>
        public ObservableCollection<PlaylistItem> Playlist
        {
            get
            {
                var list = new ObservableCollection<PlaylistItem>();

                list.Add(new PlaylistItem { Title = Title, MediaSource = PlayerSourceUri });

                return list;
            }
        }

        public string Title
        {
            get
            {
                // Null Data gives an empty title: IsVideo is false and the Radio cast yields null.
                return IsVideo ? (Video == null ? string.Empty : Video.Title) : (Radio == null?string.Empty:Radio.Title);
            }
        }

        public ICommand PlayStateChangedCommand
        {
            get
            {
                return new RelayCommand<CustomEventArgs<MediaState>>(e =>
                                                                                
                                                                                {
                                                                                    // Once playback starts, loading ends, the media bar
                                                                                    // hides for video and stays for radio, and the
                                                                                    // poster shows only for radio.
                                                                                    if (e.Value == MediaState.Playing)
                                                                                    {
                                                                                        IsMediaLoading = false;

                                                                                        IsMediaBarVisible = !IsVideo;
                                                                                        IsPosterVisible = IsRadio;
                                                                                        
                                                                                    }

                                                                                    // A pending position is sent to the player on the
                                                                                    // first Playing or Buffering state and then zeroed,
                                                                                    // so later state changes do not seek again; for
                                                                                    // example, a restored 90 s is sent once and becomes
                                                                                    // 0.
                                                                                    if (e.Value == MediaState.Playing || e.Value == MediaState.Buffering)
                                                                                    {
                                                                                        if (CurrentPlaybackPosition.TotalMilliseconds != 0)
                                                                                        {
                                                                                            MessengerInstance.Send(new SetVideoPlayerCurrentPlaybackPositionMessage(CurrentPlaybackPosition));

                                                                                            CurrentPlaybackPosition = TimeSpan.FromMilliseconds(0);

                                                                                        }
                                                                                    }

                                                                                    // Buffering turns the loading state back on until
                                                                                    // the next Playing.
                                                                                    if (e.Value == MediaState.Buffering)
                                                                                    {
                                                                                        IsMediaLoading = true;
                                                                                    }
                                                                                });
            }
        }

        public bool IsMediaBarVisible
        {
            get
            {
                return _isMediaBarVisible;
            }
            set
            {
                _isMediaBarVisible = value;
                RaisePropertyChanged(() => IsMediaBarVisible);
                // The message goes out on every set, even when the value is unchanged.
                MessengerInstance.Send(new MediaBarVisiblityChangedMessage(value));
            }
        }

        /// <summary>
        /// Pending seek target for the player, where zero means none; it raises no change
        /// notification.
        /// </summary>
        public TimeSpan CurrentPlaybackPosition { get; set; }


        public ImageSource Poster
        {
            get
            {   
                return _poster;
            }
            set
            {
                _poster = value;
                RaisePropertyChanged(()=>Poster);
            }
        }

        private void SetPoster()
        {
            // Cycles from 1 to 7: after 7 the counter becomes 8 and wraps to 1.
            _posterNumber++;
            if (_posterNumber > 7) _posterNumber = 1;
            Poster = new BitmapImage(new Uri("/Pages/Video/RadioAssets/UNNewsRadio" + _posterNumber + ".jpg", UriKind.Relative));
            //have to restart this because everytime you change the poster number and it happens before the change of duration it messes it up
            if(_posterTimer.IsEnabled)
            {
                _posterTimer.Stop();
            }
            _posterTimer.Start();
        }

        /// <summary>
        /// Changing the poster by command also restarts the minute, because SetPoster restarts the
        /// timer.
        /// </summary>
        public ICommand ChangePoster
        {
            get
            {
                return new RelayCommand(SetPoster);
            }
        }

        public bool IsPosterVisible
        {
            get
            {
                return _isPosterVisible;
            }
            set
            {
                _isPosterVisible = value;
                RaisePropertyChangedAndUpdateVSM(()=>IsPosterVisible,value);
            }
        }

        [Inject]
        public IZuneMediaHubIntegrationService ZuneMediaHubIntegrationService { get; set; }

        [Inject]
        public IIsolatedStorageHelper IsolatedStorageHelper { get; set; }

        private void WriteZunePlay()
        {
            if (IsVideo)
            {
                if (Video.IsNowPlayingRestore)
                {
                    CurrentPlaybackPosition = TimeSpan.FromSeconds(Convert.ToDouble(IsolatedStorageHelper.GetSetting("LastPlaybackPositionTotalSeconds")));
                }
                    
                //dont do anything if it is restoring from the zune hub
                if (Video.IsNowPlayingRestore || Video.IsHistoryTileRestore) return;

                if(ZuneMediaHubIntegrationService!=null)
                    ZuneMediaHubIntegrationService.PlayingItem(new ZuneHistoryItem(Video.Title, "World Briefing", Video.ImageUri.OriginalString, Video.YouTubeUrl.OriginalString,"IsVideo"));
            }
            else if (IsRadio)
            {
                if (Radio.IsNowPlayingRestore)
                {
                    CurrentPlaybackPosition = TimeSpan.FromSeconds(Convert.ToDouble(IsolatedStorageHelper.GetSetting("LastPlaybackPositionTotalSeconds")));
                }
                //dont do anything if it is restoring from the zune hub
                if (Radio.IsNowPlayingRestore || Radio.IsHistoryTileRestore) return;
                if (ZuneMediaHubIntegrationService != null)
                    ZuneMediaHubIntegrationService.PlayingItem(new ZuneHistoryItem(Radio.Title, Radio.Title, @"/Pages/Video/UNRadioZuneIcon.jpg", Radio.Mp3Uri.OriginalString,"IsRadio"));
            }
        }

        /// <summary>
        /// Items opened from a history or now-playing tile throw ApplicationExitException instead
        /// of letting back navigation continue; other items do nothing here.
        /// </summary>
        public override void OnBackkeyPress(CancelEventArgs cancelEventArgs)
        {
            //if it is from the tile (now playing or history) then take the back button back to their main menu
            if ((IsRadio && (Radio.IsHistoryTileRestore || Radio.IsNowPlayingRestore)) || (IsVideo && (Video.IsHistoryTileRestore || Video.IsNowPlayingRestore)))
            {
                throw new ApplicationExitException();
            }
        }

        /// <summary>
        /// Only the current item is written, under 'Video' or 'Radio', matching the keys
        /// CheckOnApplicationActivated reads back.
        /// </summary>
        protected override void OnApplicationDeactivated(ApplicationDeactivatedMessage obj)
        {
            base.OnApplicationDeactivated(obj);

            if (IsVideo)
            {
                WriteStateForProperty("Video", Video);
            }
            else if (IsRadio)
            {
                WriteStateForProperty("Radio", Radio);
            }
        }
        private bool _wasPlaybackPositionRestoredFromZombification = false;
        /// <summary>
        /// The position, stored as seconds, is read and flagged before Data is assigned, so an
        /// OnDataSet that follows keeps it. A stored video wins over a stored radio item, and the
        /// base call runs last.
        /// </summary>
        protected override void CheckOnApplicationActivated()
        {
            if (CanReadStateForProperty("CurrentPlaybackPosition"))
            {
                _wasPlaybackPositionRestoredFromZombification = true;
                CurrentPlaybackPosition = TimeSpan.FromSeconds(ReadStateForProperty<double>("CurrentPlaybackPosition"));
            }

            if (CanReadStateForProperty("Video"))
            {
                Data = ReadStateForProperty<VideoItemViewModel>("Video");
            }
            else if (CanReadStateForProperty("Radio"))
            {
                Data = ReadStateForProperty<RadioItemViewModel>("Radio");
            }
            base.CheckOnApplicationActivated();
        }

        /// <summary>
        /// Always false; the two overrides above save and restore the item themselves.
        /// </summary>
        protected override bool IsAutomaticallyTombstoneAndRestoreViewModel
        {
            get
            {
                return false;
            }
        }

        public ICommand MediaEnded
        {
            get
            {
                // After playback ends, the media bar is shown again, queued behind pending UI
                // work.
                return new RelayCommand(() => BeginInvokeOnUIThreadAtEndOfQueue(() => IsMediaBarVisible = true));
            }
        }
    }
}
