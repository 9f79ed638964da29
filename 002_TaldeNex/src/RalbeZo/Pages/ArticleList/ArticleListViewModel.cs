/*
 * View model for one news section's article list. When it receives its section it downloads that
 * section's feed, unless the section already holds articles. The JSON is deserialized and
 * transformed into article view models, which are stored back on the section. A loading flag
 * drives a visual state, and a failure shows a message and navigates back unless the page has
 * already been left. The section object is tombstoned and restored automatically.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Helpers;
using TaldeNex.Neurons.Framework.Messages;
using TaldeNex.Neurons.Framework.Navigation;
using TaldeNex.RalbeZo.AppCore;
using TaldeNex.RalbeZo.Framework;
using TaldeNex.RalbeZo.ItemViewMoels;
using TaldeNex.RalbeZo.Services;
using Newtonsoft.Json;
using Ninject;
using System.Windows.Navigation;
using System.IO;

namespace TaldeNex.RalbeZo.Pages.ArticleList
{
    public class ArticleListViewModel : VViewModelBase
    {
        [Inject]
        public IDialogService DialogService { get; set; }

        [Inject]
        public IWebRequestMaker WebRequestMaker { get; set; }

        [Inject]
        public IRssItemsToViewModelsTransformer RssItemsToViewModelsTransformer { get; set; }



        /// <summary>
        /// The feed URL is base + RssName + ".asp"; an RssName of "x" ends in "rss_x.asp".
        /// </summary>
        const string RssPipeBaseUrl =
            "http://pipes.yahoo.com/pipes/pipe.run?_id=YOUR_FEED_PIPE_ID&_render=json&feedurl=http://www.un.org/apps/news/rss/rss_";

        const string RssPipeEndUrl = ".asp";
        private bool _isLoading;


        /// <summary>
        /// Clears the navigated-away flag because the page is active again. When articles are
        /// already on the section, for example from an earlier visit, no request is made and
        /// IsLoading becomes false.
        /// </summary>
        public override void OnDataSet()
        {
            base.OnDataSet();
            _wasNavigateFrom = false;

            IsLoading = RealData.ArticleViewModels == null;

            if (RealData.ArticleViewModels == null)
            {
                WebRequestMaker.StartWithCredentialsAndTimeout(RssPipeBaseUrl + RealData.RssName + RssPipeEndUrl,
                                                               TimeSpan.FromSeconds(30),
                                                               OnRssFeedCompleted,
                                                               OnRssFeedFailed);
            }
        }

        /// <summary>
        /// Uses DataService's static deserializer, shared with the main feed. Articles are stored
        /// on the section so a later visit skips the download; only the change notification and
        /// IsLoading are marshalled to the UI thread.
        /// </summary>
        private void OnRssFeedCompleted(Stream obj)
        {
            var rssRootItem = DataService.DeserializeStreamToBusinessObject(obj.ReadToEnd());
            var result = RssItemsToViewModelsTransformer.Transform(rssRootItem);

            RealData.ArticleViewModels = result.Articles;
            BeginInvokeOnUIThread(() =>
                {
                    RaisePropertyChanged(() => ArticleViewModels);
                    IsLoading = false;

                });
        }

        /// <summary>
        /// After the user leaves the page, a late failure stays silent instead of showing a dialog
        /// and navigating back from another page.
        /// </summary>
        private void OnRssFeedFailed()
        {
            if (_wasNavigateFrom)
                return;

            DialogService.ShowMessageBox("We couldn't get the list of articles for this category. Please try again later.", "We're sorry");
            BeginInvokeOnUIThread(() => MessengerInstance.Send(new NavigateBackMessage()));

        }

        /// <summary>
        /// Data is cast without a check; anything other than a SectionViewModel throws
        /// InvalidCastException.
        /// </summary>
        public SectionViewModel RealData
        {
            get { return (SectionViewModel) Data; }
        }


        public string Title
        {
            get { return RealData.DisplayName; }
        }

        public List<ArticleItemViewModel> ArticleViewModels
        {
            get { return RealData.ArticleViewModels; }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            // The setter raises its notification even when the value is unchanged.
            set
            {
                _isLoading = value;
                RaisePropertyChangedAndUpdateVSM(() => IsLoading, value);
            }
        }

        private bool _wasNavigateFrom = false;
        /// <summary>
        /// Sets the flag that OnRssFeedFailed checks, so a pending request can't act on a page that
        /// is gone.
        /// </summary>
        public override void OnNavigatedFrom(NavigationEventArgs navigationEventArgs)
        {
            _wasNavigateFrom = true;
            base.OnNavigatedFrom(navigationEventArgs);
        }

        /// <summary>
        /// The section, with any articles already loaded, is what gets saved and restored on
        /// tombstoning.
        /// </summary>
        protected override Type AutomaticallyTombstoneAndRestoreViewModelType
        {
            get { return typeof(SectionViewModel); }
        }

        protected override bool IsAutomaticallyTombstoneAndRestoreViewModel
        {
            get { return true; }
        }
    }
}
