/*
 * Code-behind for the search page. Pressing Enter in the search box or tapping the search button
 * pushes the box's text into the bound SearchViewModel and runs its Search command, and the cancel
 * button does the same with Cancel. Tapping a result runs that item's NavigateToVideo command.
 * Keyboard focus goes to the search box only on a Loaded event that follows a navigation to the
 * page, and the background image is picked from the phone's theme.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using System.Windows.Media;

using System.Windows.Media.Imaging;
using Microsoft.Phone.Shell;
using System.Windows.Input;
using TaldeNex.Neurons.Pages.Main;

namespace TaldeNex.Neurons.Pages.Search
{
    public partial class SearchPage : PhoneApplicationPage
    {
        public SearchPage()
        {
            this.InitializeComponent();

            this.Loaded += SearchPage_Loaded;

            // Each read of PanoramaBackground builds a new brush and bitmap from the
            // theme-dependent image.
            this.LayoutRoot.Background = this.PanoramaBackground;

            this.searchTextBox.KeyDown += searchTextBox_KeyDown;
        }

        private void searchTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                DoSearch();
            }
        }
        /// <summary>
        /// Set by OnNavigatedTo and cleared by the first Loaded after it, so a Loaded event with no
        /// navigation before it leaves focus alone.
        /// </summary>
        bool _wasNavigateToAndNeedsAKeyboardFocus = false;

        void SearchPage_Loaded(object sender, RoutedEventArgs e)
        {
            //only when it is navigated to am i focusing the keyboard.
            if (_wasNavigateToAndNeedsAKeyboardFocus)
            {
                _wasNavigateToAndNeedsAKeyboardFocus = false;
                searchTextBox.Focus();
            }
        }

        void search_click(object sender, System.EventArgs e)
        {
            DoSearch();
        }


        private void DoSearch()
        {
            SearchViewModel vm = DataContext as SearchViewModel;
            if (vm != null)
            {
                // A TwoWay TextBox binding only updates its source when focus is lost, so
                // SearchString is pushed now or the search would use stale text.
                searchTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                // Focus moves to the page so the text box no longer holds it while the search
                // runs.
                this.Focus();
                vm.Search.Execute(null);
            }
        }

        /// <summary>
        /// Opens the tapped result in the player, as the main page's lists do.
        /// </summary>
        private void searchResultsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing SelectedItem below raises SelectionChanged again with nothing added, which
            // this check skips; the reset also lets the same result be tapped twice in a row.
            if (e.AddedItems.Count > 0)
            {
                ((VideoItemViewModel)e.AddedItems[0]).NavigateToVideo.Execute(null);
                ((ListBox)sender).SelectedItem = null;
            }
        }

        private void cancel_click(object sender, System.EventArgs e)
        {
            SearchViewModel vm = DataContext as SearchViewModel;
            if (vm != null)
            {
                // Same binding push as in DoSearch, so Cancel sees the text currently in the box.
                searchTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                this.Focus();
                vm.Cancel.Execute(null);
            }
        }
        public ImageBrush PanoramaBackground
        {
            get
            {
                ImageBrush background = new ImageBrush();
                background.ImageSource = new BitmapImage(PanoramaBackgroundImageSource);
                background.Stretch = Stretch.None;
                return background;
            }
        }

        public Uri PanoramaBackgroundImageSource
        {
            get
            {
                // Example: on the dark theme this resource is Collapsed and the plain image is
                // used; on the light theme the Light variant is. The cast throws if the resource
                // is missing.
                Visibility vis = (Visibility)App.Current.Resources["PhoneLightThemeVisibility"];
                if (vis == Visibility.Collapsed)
                {
                    return new Uri("/PanoramaBackgroundNeuron.jpg", UriKind.Relative);
                }
                else
                {
                    return new Uri("/PanoramaBackgroundNeuronLight.jpg", UriKind.Relative);
                }
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            _wasNavigateToAndNeedsAKeyboardFocus = true;
        }

    }


}
