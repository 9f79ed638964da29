/*
 * Holds the app's named navigation targets: one shared, read-only NavigationTarget per page key,
 * so navigation code can use these fields instead of repeating the key strings.
 */
using TaldeNex.Neurons.Framework.Navigation;

namespace TaldeNex.Neurons.AppCore
{
    public static class PageSources
    {
        public static readonly NavigationTarget MainPage = new NavigationTarget("Main");
        public static readonly NavigationTarget VideoPlayerPage = new NavigationTarget("VideoPlayer");
        public static readonly NavigationTarget SearchPage = new NavigationTarget("Search");
        public static readonly NavigationTarget WebBrowser = new NavigationTarget("WebBrowser");
    }
}
