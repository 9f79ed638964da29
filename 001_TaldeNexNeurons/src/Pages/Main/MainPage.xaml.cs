/*
 * Code-behind for the main panorama page. On the first Loaded it binds a view model from the
 * locator. When the user leaves the page, it saves the panorama's selected index in the page State
 * and restores it as the default item on return. It opens a tapped video through that item's
 * command, and it builds the panorama background from an image chosen by the phone theme.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Media;
using System;
using System.Windows.Media.Imaging;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Helpers;
using TaldeNex.Neurons.Pages.Main;
using TaldeNex.Neurons.ServerModel;

namespace TaldeNex.Neurons
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();

		    // The handler removes itself, so the view model binding is attempted only once per
		    // page instance.
		    Loaded += MainPage_Loaded;

            // The brush is built once, here, so it uses the theme that is in effect when the page
            // is constructed.
            mainPanorama.Background = PanoramaBackground;
        }

        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= MainPage_Loaded;
            //only bind DataContext at laoded designer doesn't like it
            if (DataContext == null) DataContext = new ViewModelLocator().MainPageViewModel;
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Page State survives navigation away and back for this page instance, so the index
            // can be read again in OnNavigatedTo.
            State["PanoramaSelectedItem"] = mainPanorama.SelectedIndex;
        }


        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (State.ContainsKey("PanoramaSelectedItem"))
            {
                var panoramaIndex = (int) State["PanoramaSelectedItem"];
                // The index is applied as DefaultItem, so the panorama opens on that item. For
                // example, a saved index of 2 reopens on the third item. The index must be inside
                // Items.
                mainPanorama.DefaultItem = mainPanorama.Items[panoramaIndex];
            }
        }


        /// <summary>
        /// Opens the tapped video, then clears the selection so the same video can be tapped
        /// again; clearing raises this again with no added item.
        /// </summary>
        public void ListBoxSelecitonChangedFireRealItemCommand(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Only the first added item is used, and it must be a VideoItemViewModel for its
                // command to run.
                e.AddedItems[0].As<VideoItemViewModel>().NavigateToVideo.Execute(null);
                sender.As<ListBox>().SelectedItem = null;
            }
        }

        public ImageBrush PanoramaBackground
        {
            get
            {
                var imgBrush = new ImageBrush();
                imgBrush.ImageSource = new BitmapImage(PanoramaBackgroundImageSource);
                // Stretch.None draws the image at its native size, without scaling it to the
                // panorama.
                imgBrush.Stretch = Stretch.None;
                return imgBrush;
            }
        }

        public Uri PanoramaBackgroundImageSource
        {
            get
            {
                // The theme resource is Collapsed under the dark theme, which selects the dark
                // image; otherwise the light image is used.
                var visibility = (Visibility)Application.Current.Resources["PhoneLightThemeVisibility"];
                if (visibility == Visibility.Collapsed)
                {
                    return new Uri("/PanoramaBackgroundNeuron.jpg", UriKind.Relative);
                }
                else
                {
                    return new Uri("/PanoramaBackgroundNeuronLight.jpg", UriKind.Relative);
                }
            }
            
        }
    }
}
