/*
 * Code-behind that forwards browser navigation events to the page's WebBrowserViewModel.
 * Navigating runs its LoadingPage command; Navigated stores the new source and then runs
 * LoadedPage.
 */
using GalaSoft.MvvmLight.Messaging;
using TaldeNex.Neurons.Framework.Helpers;
using TaldeNex.RalbeZo.Framework;

namespace TaldeNex.RalbeZo.Pages.WebBrowser
{
    public partial class WebBrowserPage : BasePage
    {
        public WebBrowserPage()
        {
            InitializeComponent();

            // Only Navigated is subscribed in this constructor.
            webBrowser.Navigated += webBrowser_Navigated;
        }

        void webBrowser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // The source is assigned before LoadedPage runs, so the command sees the address just
            // loaded.
            this.DataContext.As<WebBrowserViewModel>().CurrentSource = webBrowser.Source;
            this.DataContext.As<WebBrowserViewModel>().LoadedPage.Execute(null);
        }

        void webBrowser_Navigating(object sender, Microsoft.Phone.Controls.NavigatingEventArgs e)
        {
            this.DataContext.As<WebBrowserViewModel>().LoadingPage.Execute(null);
        }
        
    }
}
