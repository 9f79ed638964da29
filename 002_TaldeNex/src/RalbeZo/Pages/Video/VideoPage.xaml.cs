/*
 * Code-behind for video playback: player events, poster taps and share buttons go to
 * VideoAndRadioViewModel commands, while messages show or hide the app bar and seek the player.
 * The playback position in seconds is written to isolated storage when navigating away or pressing
 * back. On app deactivation, that stored value is passed through ToJsonString and copied into
 * PhoneApplicationService state. User idle detection is disabled while the page is shown and
 * enabled again after leaving.
 */
using System;
using System.ComponentModel;
using System.Windows.Navigation;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Helpers;
using TaldeNex.Neurons.Framework.Messages;
using TaldeNex.RalbeZo.Framework;
using TaldeNex.RalbeZo.Framework.VideoPlayer;
using Microsoft.Phone.Shell;
using Ninject;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using Microsoft.SilverlightMediaFramework.Core;
using TaldeNex.RalbeZo.AppCore;
using TaldeNex.RalbeZo.Framework.Helpers;
using PanViewItem = System.Windows.Shapes.Rectangle;

namespace TaldeNex.RalbeZo.Pages.Video
{
    public partial class VideoPage
    {
        public VideoPage()
        {
            InitializeComponent();
            // Cached at construction, as the photos page does, so the first "show" restores it.
            _cachedAppBar = ApplicationBar;
            // The bar toggle is deferred through DispatcherTimerHelper.On with a 200 ms span, and
            // seek messages move the player to the position they carry.
            IoC.Get<IMessenger>().Register<MediaBarVisiblityChangedMessage>(this, msg => DispatcherTimerHelper.On(TimeSpan.FromMilliseconds(200), () => OnMediaBarVisiblityChanged(msg)));
            IoC.Get<IMessenger>().Register<SetVideoPlayerCurrentPlaybackPositionMessage>(this, msg => smfPlayer.SeekToPosition(msg.Content));

            // Fetched from IoC in the constructor, so it is set before any handler below runs,
            // even though the property also carries Inject.
            IsolatedStorageHelper = IoC.Get<IIsolatedStorageHelper>();
            IoC.Get<IMessenger>().Register<ApplicationDeactivatedMessage>(this, OnAppDecativatedStoreCurrentPlaybackPosition );

            
        }

        private void OnAppDecativatedStoreCurrentPlaybackPosition(ApplicationDeactivatedMessage obj)
        {
            // Reads the last saved setting rather than the player, so the value comes from the
            // most recent navigation away or back press.
            PhoneApplicationService.Current.State["VideoAndRadioViewModel.CurrentPlaybackPosition"] = IsolatedStorageHelper.GetSetting("LastPlaybackPositionTotalSeconds").ToJsonString();
        }
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            // Stored as total seconds, so a position of 1 min 30.5 s is saved as 90.5.
            IsolatedStorageHelper.SetSetting("LastPlaybackPositionTotalSeconds", smfPlayer.PlaybackPosition.TotalSeconds);
            base.OnNavigatingFrom(e);
        }

        private IApplicationBar _cachedAppBar = null;

        private void OnMediaBarVisiblityChanged(MediaBarVisiblityChangedMessage obj)
        {
            if (obj.Content)
            {
                // Same toggle as the photos page: true restores the cached bar, and false caches
                // the current bar and removes it.
                ApplicationBar = _cachedAppBar;
            }
            else
            {
                _cachedAppBar = ApplicationBar;
                ApplicationBar = null;
            }
        }

       

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            AddNavigatingText().Margin = new Thickness(32, 0, 0, 0);
            IsolatedStorageHelper.SetSetting("LastPlaybackPositionTotalSeconds", smfPlayer.PlaybackPosition.TotalSeconds);
            DoBaseBackKey(e);
            // Back leaves this page for good, so it takes no more messages.
            IoC.Get<IMessenger>().Unregister(this);
        }
        [Inject]
        public IIsolatedStorageHelper IsolatedStorageHelper { get; set; }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            
            // Leaving the page lets the phone lock on idle again.
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
        }

        private VideoAndRadioViewModel VM
        {
            get { return ObjectHelper.As<VideoAndRadioViewModel>(ViewModel); }
        }

        /// <summary>
        /// The player's plug-in state event args go to the view model unchanged.
        /// </summary>
        private void smfPlayer_PlayStateChanged(object sender, CustomEventArgs<Microsoft.SilverlightMediaFramework.Plugins.Primitives.MediaPluginState> e)
        {
            VM.PlayStateChangedCommand.Execute(e);
        }

        private void smfPlayer_MediaEnded(object sender, EventArgs e)
        {
            VM.MediaEnded.Execute(null);
        }

        private void Poster_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            VM.ChangePoster.Execute(null);
        }

        private void AppBarShareViaEmail(object sender, EventArgs e)
        {
            VM.ShareViaEmail.Execute(null);
        }

        private void AppBarShareOnTwitter(object sender, EventArgs e)
        {
            VM.ShareOnTwitter.Execute(null);
        }

        private void AppBarShareOnFacebook(object sender, EventArgs e)
        {
            VM.ShareOnFacebook.Execute(null);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Disabling idle detection keeps the phone from locking on idle while this page is
            // shown.
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
        }


    }
}
