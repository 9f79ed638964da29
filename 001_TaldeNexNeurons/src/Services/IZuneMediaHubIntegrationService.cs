/*
 * Told which video is playing, for the phone's media hub.
 */
using TaldeNex.Neurons.Pages.Main;

namespace TaldeNex.Neurons.Services
{
    public interface IZuneMediaHubIntegrationService
    {
        void PlayingVideo(VideoItemViewModel video);
    }
}
