/*
 * Holds one shared NavigationTarget for each page the app navigates to, each built from a name
 * string. The section page's target uses the name "ArticleList", not its field name.
 */
using TaldeNex.Neurons.Framework.Navigation;

namespace TaldeNex.RalbeZo.AppCore
{
    public static class PageSources
    {
        public static readonly NavigationTarget MainPage = new NavigationTarget("Main");
        public static readonly NavigationTarget SectionPage = new NavigationTarget("ArticleList");
        public static readonly NavigationTarget ArticlePage = new NavigationTarget("Article");
        public static readonly NavigationTarget PhotosPage = new NavigationTarget("Photos");
        public static readonly NavigationTarget VideoPage = new NavigationTarget("Video");
        public static readonly NavigationTarget WebBrowserPage = new NavigationTarget("WebBrowser");
    }
}
