/*
 * View model for the in-app browser page, whose navigation data is a Uri. When data arrives it
 * becomes CurrentSource, and every change of CurrentSource is checked against the share result
 * URLs. A match shows a dialog and sends a back-navigation message. The loading commands toggle
 * IsLoadingPage, which notifies the view on each change.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Navigation;
using Ninject;

namespace TaldeNex.RalbeZo.Pages.WebBrowser
{
    public class WebBrowserViewModel
        : VViewModelBase
    {
        private Uri _currentSource;

        private bool _isLoadingPage;

        public string twitterSuccessfulShareUrl = "http://m.twitter.com/share/complete";
        public string twitterLoginFailUri = "res://ieframe.dll/http_default.htm#http://m.twitter.com/share";
        public string facebookSuccessfulShareUrl = "http://m.facebook.com/profile.php?posted_id=";
        /// <summary>
        /// Filled by property injection, so it must be set before a matching URL reaches
        /// CurrentSource.
        /// </summary>
        [Inject]
        public IDialogService DialogService { get; set; }

        /// <summary>
        /// Together with the next override, this tells the base class to tombstone and restore the
        /// page data automatically, treating it as a Uri.
        /// </summary>
        protected override bool IsAutomaticallyTombstoneAndRestoreViewModel
        {
            get { return true; }
        }

        protected override Type AutomaticallyTombstoneAndRestoreViewModelType
        {
            get { return typeof(Uri); }
        }

        public override void OnDataSet()
        {
            // Routing through the setter makes the initial address go through the share-result
            // checks too.
            CurrentSource = RealData;
        }

        public Uri RealData
        {
            // The cast throws if Data holds something other than a Uri, while a null Data passes
            // through as null.
            get { return ((Uri) Data); }
        }

        public Uri CurrentSource
        {
            get { return _currentSource; }
            set
            {
                _currentSource = value;
                this.RaisePropertyChanged(() => CurrentSource);
                // Called after the change notification, so the view already has the new address
                // when a dialog opens.
                OnCurrentSourceChanged();
            }
        }

        private void OnCurrentSourceChanged()
        {
            if (CurrentSource == null) return;
            // The success checks use substring matching, so a Facebook address with any posted_id
            // value after the prefix still matches. The login failure requires an exact match, and
            // Twitter success is tested first.
            if (CurrentSource.OriginalString.Contains(twitterSuccessfulShareUrl))
            {
                DialogService.ShowMessageBox("Tweet successfully posted.", "Hooray!", MessageBoxButton.OK);
                MessengerInstance.Send(new NavigateBackMessage());
            }
            else if (CurrentSource.OriginalString.Contains(facebookSuccessfulShareUrl))
            {
                DialogService.ShowMessageBox("Facebook link successfully posted.", "Hooray!", MessageBoxButton.OK);
                MessengerInstance.Send(new NavigateBackMessage());
            }
            else if (CurrentSource.OriginalString == twitterLoginFailUri)
            {
                DialogService.ShowMessageBox("Wrong twitter user name or password.", "Try again!", MessageBoxButton.OK);
                MessengerInstance.Send(new NavigateBackMessage());
            }
        }
        
        public bool IsLoadingPage
        {
            get { return _isLoadingPage; }
            set
            {
                _isLoadingPage = value;
                // The base helper receives the new value along with the property notification.
                RaisePropertyChangedAndUpdateVSM(() => IsLoadingPage, value);
            }
        }

        public System.Windows.Input.ICommand LoadingPage
        {
            get
            {
                // Bound to the view's page-loading event, and a new command is built on every get.
                return new RelayCommand(() => IsLoadingPage = true);
            }
        }

        public System.Windows.Input.ICommand LoadedPage
        {
            get
            {
                // Clears the loading flag once the page has finished loading.
                return new RelayCommand(() => IsLoadingPage = false);
            }
        }
    }
}
