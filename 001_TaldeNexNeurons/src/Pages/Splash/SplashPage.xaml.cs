/*
 * Code-behind for the splash page. It forwards Loaded and Tap to commands on its SplashViewModel,
 * and it pauses the page's media element when the user navigates away. On each arrival it asks the
 * media hub service whether the app was opened from a history or now-playing tile. If so, it hands
 * that video to the view model before calling the view model's OnNavigatedTo.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using TaldeNex.Neurons;
using TaldeNex.Neurons.Pages.Splash;
using GalaSoft.MvvmLight.Messaging;
using TaldeNex.Neurons.Pages;
using TaldeNex.Neurons.AppCore;
using TaldeNex.Neurons.Framework.Helpers;
using TaldeNex.Neurons.Pages.Main;
using TaldeNex.Neurons.Services;

namespace TaldeNex.Neurons.Pages.Splash
{
    public partial class SplashPage : PhoneApplicationPage
    {

        public SplashPage()
        {
            InitializeComponent();
            // These handlers expect DataContext to already hold a SplashViewModel when Loaded and
            // Tap fire.
            Loaded += (sender, e) => DataContext.As<SplashViewModel>().Loaded.Execute(null);
            Tap += (sender, e) => DataContext.As<SplashViewModel>().OnUserInteractionWithSplashShowLoadingAnimation.Execute(null);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // The tile video is stored before OnNavigatedTo runs, so the view model can see it
            // when it decides where to go next. A null result leaves any earlier value in place.
            var videoItemViewModel = new ZuneMediaHubIntegrationService().LoadHistoryOrNowPlayingTileClick(NavigationContext);
            if (videoItemViewModel != null)
            {
                DataContext.As<SplashViewModel>().ZuneTileClickOnVideoItem = videoItemViewModel;
            }

            DataContext.As<SplashViewModel>().OnNavigatedTo();

        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Pausing stops the splash media from playing on once the splash page is no longer
            // shown.
            mediaElement.Pause();
        }
    }
}
