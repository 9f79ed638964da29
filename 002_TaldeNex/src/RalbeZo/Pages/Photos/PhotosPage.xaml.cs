/*
 * Code-behind for the photo viewer: app bar buttons, taps and pivot loading events are forwarded
 * to PhotosViewModel commands. The application bar is hidden and restored as details pane
 * visibility messages arrive, and a cached copy is held while it is hidden. Saving a picture
 * passes the Image found in the selected pivot item to the view model.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using TaldeNex.Neurons.Framework.Helpers;
using TaldeNex.RalbeZo.Framework;
using Microsoft.Phone.Shell;
using TaldeNex.RalbeZo.Framework.Helpers;
using TaldeNex.Neurons.Framework;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using Microsoft.Xna.Framework;
using PanViewItem = System.Windows.Shapes.Rectangle;

namespace TaldeNex.RalbeZo.Pages.Photos
{
    public partial class PhotosPage
    {
        public PhotosPage()
        {
            InitializeComponent();
            _cachedAppBar = ApplicationBar;
            
            // Each visibility message is handled through DispatcherTimerHelper.On with a 200 ms
            // span rather than at once.
            IoC.Get<IMessenger>().Register<PhotosDetailsPaneVisiblityChangedMessage>(this, msg => DispatcherTimerHelper.On(TimeSpan.FromMilliseconds(200), () => OnPhotosDetailsPaneVisiblityChanged(msg)));
        }

        /// <summary>
        /// Holds the bar taken off the page while it is hidden; it starts out as the bar the page
        /// had after InitializeComponent.
        /// </summary>
        private IApplicationBar _cachedAppBar = null;

        private void OnPhotosDetailsPaneVisiblityChanged(PhotosDetailsPaneVisiblityChangedMessage obj)
        {
            // True puts the cached bar back; false saves the current bar and then removes it from
            // the page.
            if (obj.Content)
            {
                ApplicationBar = _cachedAppBar;
            }
            else
            {
                _cachedAppBar = ApplicationBar;
                ApplicationBar = null;
            }
        }

        

        private void GestureListener_Tap(object sender, GestureEventArgs e)
        {
            RealVM.PhotoPageTap.Execute(null);
        }

           
        private void PhotosPivot_LoadingPivotItem(object sender, PivotItemEventArgs e)
        {
            RealVM.ImageLoading.Execute(null);
        }

        private void PhotosPivot_LoadedPivotItem(object sender, PivotItemEventArgs e)
        {
            RealVM.ImageLoaded.Execute(null);
        }

        private void AppBarPreviousClick(object sender, EventArgs e)
        {
            RealVM.PreviousAppBarButtonClick.Execute(null); 
        }


        private void AppBarNextClick(object sender, EventArgs e)
        {
            RealVM.NextAppBarButtonClick.Execute(null);
        }

        private void AppBarSaveClick(object sender, EventArgs e)
        {
            // The container of the selected pivot item is looked up by its index, and the Image
            // inside it is what the save command receives.
            PivotItem pivotItem = ObjectHelper.As<PivotItem>(photosPivot.ItemContainerGenerator.ContainerFromIndex(photosPivot.SelectedIndex));
            var image = pivotItem.GetChild<Image>();
            RealVM.SavePictureLocally.Execute(image);
        }

        public PhotosViewModel RealVM
        {
            get { return ObjectHelper.As<PhotosViewModel>(ViewModel); }
        }


        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            var tb = AddNavigatingText();
            // The navigating text is moved 32 down in portrait or 32 right in landscape; any other
            // orientation value, such as the combined Portrait or Landscape flags, leaves its
            // margin unchanged.
            if (this.Orientation == PageOrientation.PortraitDown || this.Orientation == PageOrientation.PortraitUp)
                tb.Margin = new Thickness(0, 32, 0, 0);
            else if (this.Orientation == PageOrientation.LandscapeLeft || this.Orientation == PageOrientation.LandscapeRight)
                tb.Margin = new Thickness(32, 0, 0, 0);

            // The base back handling is queued on the dispatcher, so it runs only after this
            // handler has returned.
            Dispatcher.BeginInvoke(() => DoBaseBackKey(e));
        }

        private void AppBarShareViaEmail(object sender, EventArgs e)
        {
            RealVM.ShareViaEmail.Execute(null);
        }

        private void AppBarShareOnTwitter(object sender, EventArgs e)
        {
            RealVM.ShareOnTwitter.Execute(null);
        }

        private void AppBarShareOnFacebook(object sender, EventArgs e)
        {
            RealVM.ShareOnFacebook.Execute(null);
        }
    }
}
