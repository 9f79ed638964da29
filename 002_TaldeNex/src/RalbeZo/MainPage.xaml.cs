/*
 * Code-behind for the start page: it decides whether the splash plays, hands taps in its lists to
 * the tapped item's navigation command, and keeps the panorama position across navigation. The
 * splash media element reports each state change to the view model, which reacts through its
 * SplashMediaStateChanged command. On arrival, whatever the media hub service reads from the
 * navigation context goes to the view model. The selected panorama index is written to page State
 * when leaving and read back once on return.
 */
using System.Windows;
using System.Windows.Navigation;
using TaldeNex.Neurons.Framework.Helpers;
using TaldeNex.RalbeZo.Framework;
using TaldeNex.RalbeZo.ItemViewMoels;
using TaldeNex.RalbeZo.Pages.Main;
using TaldeNex.RalbeZo.Services;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Controls;
using System.Windows.Controls;
using Microsoft.Xna.Framework;
using ResumeMusicPlayTest;

namespace TaldeNex.RalbeZo
{
    public partial class MainPage : BasePage
    {
        public MainPage()
        {
            InitializeComponent();
            // The splash is skipped when App.IsZombification is set; otherwise the visual state
            // below switches the page into its splash layout.
            VM.IsSplashVisible = !App.IsZombification;

            if (VM.IsSplashVisible)
            {
                VisualStateManager.GoToState(this, "IsSplashVisible", true);
            }

            // The splash media hookup runs only when DataService reports no cached web request
            // result.
            if (!DataService.HasCachedWebRequestResult) ShowSplashScreen();

            ZuneMediaHubIntegrationService = IoC.Get<IZuneMediaHubIntegrationService>();
        }

        private void ShowSplashScreen()
        {
            // XNA needs FrameworkDispatcher.Update before its media APIs are used from a
            // Silverlight app, so it comes before the media state is saved.
            FrameworkDispatcher.Update();
            XnaMusicUtil.SaveCurrentMediaState(true);

            // Each splash media state is copied to the view model before the command runs, so the
            // command sees the new state.
            splashMediaElement.CurrentStateChanged += (s, args) =>
            {
                VM.SplashMediaState = splashMediaElement.CurrentState;
                VM.SplashMediaStateChanged.Execute(null);
            };

            
        }


        protected override void SetDataContext()
        {
            Dispatcher.BeginInvoke(() =>
            {
                DataContext = ViewModel;
                if (this.GetType() == typeof(MainPageViewModel))
                {
                    ObjectHelper.As<MainPageViewModel>(this).IsLoading = false;
                }

            });


        }

        protected override void SetupPageTransitions()
        { }

        private void TopStories_Selecitonchanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedItem to null below raises SelectionChanged again with no added
            // items, and this check makes that second call do nothing.
            if (e.AddedItems.Count > 0)
            {
                ObjectHelper.As<ArticleItemViewModel>(e.AddedItems[0]).NavigateToArticle.Execute(null);
                // Clearing the selection lets the same item be tapped again, since picking an item
                // that is already selected raises no event.
                ObjectHelper.As<ListBox>(sender).SelectedItem = null;
            }
        }
       

        private void Section_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                ObjectHelper.As<SectionViewModel>(e.AddedItems[0]).NavigateToSection.Execute(null);
                ObjectHelper.As<ListBox>(sender).SelectedItem = null;
            }
        }

        private void Videos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                ObjectHelper.As<VideoItemViewModel>(e.AddedItems[0]).NavigateToVideo.Execute(null);
                ObjectHelper.As<ListBox>(sender).SelectedItem = null;
            }
        }

        private void Radio_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                ObjectHelper.As<RadioItemViewModel>(e.AddedItems[0]).NavigateToRadio.Execute(null);
                ObjectHelper.As<ListBox>(sender).SelectedItem = null;
            }
        }
        public MainPageViewModel VM
        {
            get
            {
                return (MainPageViewModel)ViewModel;
            }
        }

        private void Photos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                VM.NavigateToPhotosPage.Execute(null);
                ObjectHelper.As<ListBox>(sender).SelectedItem = null;
            }
        }

        public IZuneMediaHubIntegrationService ZuneMediaHubIntegrationService { get; set; }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // The result is passed to the view model whether or not the service found anything in
            // the navigation context.
            var item = ZuneMediaHubIntegrationService.LoadHistoryOrNowPlayingTileClick(NavigationContext);
            ObjectHelper.As<MainPageViewModel>(ViewModel).LoadHistoryOrNowPlayingTileClick(item);

            // Restores the panorama only on a return with saved state and no default item yet. For
            // example, leaving on the third item saves 2, so Items[2] becomes DefaultItem. The key
            // is then removed so it is used once.
            if (State.ContainsKey("MainPanoramaSelectedItem") && mainPanorama.DefaultItem == null)
            {
                int lastIndex = ObjectHelper.As<int>(State["MainPanoramaSelectedItem"]);
                mainPanorama.DefaultItem = mainPanorama.Items[lastIndex];
                State.Remove("MainPanoramaSelectedItem");
            }
            
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            State["MainPanoramaSelectedItem"] = mainPanorama.SelectedIndex;
        }
    }
}
