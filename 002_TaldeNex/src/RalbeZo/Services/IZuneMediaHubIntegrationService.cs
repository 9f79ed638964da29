/*
 * Puts a playing item on the media hub, and rebuilds one when a hub tile starts the app.
 */
using System.Windows.Navigation;

namespace TaldeNex.RalbeZo.Services
{
    public interface IZuneMediaHubIntegrationService
    {
        void PlayingItem(ZuneHistoryItem item);
        ZuneHistoryItem LoadHistoryOrNowPlayingTileClick(NavigationContext navigationContext);
    }
}
