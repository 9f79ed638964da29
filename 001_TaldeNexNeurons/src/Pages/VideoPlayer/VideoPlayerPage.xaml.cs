using GalaSoft.MvvmLight.Messaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.SilverlightMediaFramework.Core;
using Microsoft.SilverlightMediaFramework.Plugins.Primitives;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Helpers;
using TaldeNex.Neurons.Framework.Messages;

namespace TaldeNex.Neurons.Pages.VideoPlayer
{
    /// <summary>
    /// Plays the video its view model is given. On deactivation the playback position is kept, so
    /// the view model can seek back to it on return.
    /// </summary>
    public partial class VideoPlayerPage : PhoneApplicationPage
    {
        public VideoPlayerPage()
        {
            InitializeComponent();
            IoC.Get<IMessenger>().Register<SetVideoPlayerCurrentPlaybackPositionMessage>(this, msg => smfPlayer.SeekToPosition(msg.Content));
            IoC.Get<IMessenger>().Register<ApplicationDeactivatedMessage>(this, msg =>
                PhoneApplicationService.Current.State["VideoPlayerViewModel.CurrentPlaybackPosition"] = smfPlayer.PlaybackPosition);
        }

        private void smfPlayer_PlayStateChanged(object sender, CustomEventArgs<MediaPluginState> e)
        {
            DataContext.As<VideoPlayerViewModel>().PlayStateChangedCommand.Execute(e);
        }
    }
}
