/*
 * Code-behind for the web browser page. The browser background follows the same theme-based image
 * rule as the main page. On Loaded, if no DataContext is set yet, it takes a view model from the
 * locator and passes the page's Tag in as its Data when a Tag exists. After every completed
 * navigation inside the browser, it copies the browser's current address into the view model's
 * CurrentSource.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Xna.Framework.Media;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Helpers;
using TaldeNex.Neurons.Pages.WebBrowser;


namespace TaldeNex.Neurons.Pages.WebBrowser
{
	public partial class WebBrowserPage : PhoneApplicationPage
	{
        public WebBrowserPage()
		{
			InitializeComponent();
            webBrowser.Background = PanoramaBackground;
            Loaded += WebBrowserPage_Loaded;
            webBrowser.Navigated += webBrowser_Navigated;
		}

        void webBrowser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // This runs after each completed navigation, including links followed inside the page,
            // so CurrentSource tracks the address actually shown.
            DataContext.As<WebBrowserViewModel>().CurrentSource = webBrowser.Source;
        }

        void WebBrowserPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded stays subscribed and can fire again, so the null check keeps the existing
            // view model from being replaced.
            if (DataContext == null)
            {
                var webBrowserViewModel = new ViewModelLocator().WebBrowserViewModel;
                // Without a Tag, the view model keeps whatever Data the locator gave it.
                if (Tag != null)
                {
                    webBrowserViewModel.Data = Tag;
                }

                DataContext = webBrowserViewModel;
            }
        }

        public ImageBrush PanoramaBackground
        {
            get
            {
                var imgBrush = new ImageBrush();
                imgBrush.ImageSource = new BitmapImage(PanoramaBackgroundImageSource);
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
