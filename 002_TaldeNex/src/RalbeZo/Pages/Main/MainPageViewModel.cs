/*
 * Drives the main page. It fills the photo, radio, story and video collections from the first root
 * model, merges later root models into them by title, and runs the splash video sequence. The
 * constructor hands WithFirstRootModel to WithRootModel, registers for RootModelChangedMessage and
 * picks a splash source. Change messages are ignored until the first model has set
 * _wasInitialized. Collection updates and notifications are marshalled to the UI thread, and
 * DispatcherTimerHelper timers drive splash visibility.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using ICommand = System.Windows.Input.ICommand;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Navigation;
using TaldeNex.RalbeZo.AppCore;
using System.Windows;
using Microsoft.Xna.Framework.Media;
using System.Net.NetworkInformation;
using TaldeNex.RalbeZo.Framework;
using System.Collections.Generic;
using TaldeNex.RalbeZo.ItemViewMoels;
using GalaSoft.MvvmLight.Messaging;
using TaldeNex.RalbeZo.Framework.Helpers;
using System.Linq;
using TaldeNex.RalbeZo.Services;
using System.Windows.Media;
using System.Windows.Resources;

namespace TaldeNex.RalbeZo.Pages.Main
{
    public class MainPageViewModel : VViewModelBase
    {
        /// <summary>
        /// Set by WithFirstRootModel. Until then, OnRootModelChanged drops messages, because the
        /// collections it merges into are still null.
        /// </summary>
        private bool _wasInitialized = false;

        #region Data Members

        bool _isLoading;
        List<SectionViewModel> _sections;

        #endregion

        #region Public Properties

        public PhotoItemViewModel TopPhotoViewModel { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<RadioItemViewModel> RadioViewModels { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<ArticleItemViewModel> TopStoriesViewModels { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<VideoItemViewModel> VideoViewModels { get; set; }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChangedAndUpdateVSM(() => IsLoading, value);
            }
        }

        /// <summary>
        /// Built on first read with fourteen fixed sections, each with a display name and a key.
        /// The setter replaces the list without raising a change notification.
        /// </summary>
        public List<SectionViewModel> Sections
        {
            get
            {
                if (_sections == null)
                {
                    _sections = new List<SectionViewModel>();
                    _sections.Add(new SectionViewModel("Health, Poverty, Food Security", "health"));
                    _sections.Add(new SectionViewModel("RenneLio Affairs", "unaffairs"));
                    _sections.Add(new SectionViewModel("Human Rights", "humanrights"));
                    _sections.Add(new SectionViewModel("Law, Crime Prevention", "law"));
                    _sections.Add(new SectionViewModel("Environment, Shelter", "environment"));
                    _sections.Add(new SectionViewModel("Culture, Education", "edculture"));
                    _sections.Add(new SectionViewModel("Economic Development", "econdev"));
                    _sections.Add(new SectionViewModel("Women, Kids, Population", "wcp", "Women, Children, and Population"));
                    _sections.Add(new SectionViewModel("Peace and Security", "peacesecurity"));
                    _sections.Add(new SectionViewModel("Middle East", "mideast"));
                    _sections.Add(new SectionViewModel("Africa", "africa"));
                    _sections.Add(new SectionViewModel("Europe", "europe"));
                    _sections.Add(new SectionViewModel("Americas", "americas"));
                    _sections.Add(new SectionViewModel("Asia Pacific", "asiapac"));                    
                }

                return _sections;
            }

            set { _sections = value; }
        }

        /// <summary>
        /// The two columns split the list at seven. With the default fourteen sections, the first
        /// column gets items 0–6 and the second gets items 7–13; any section past the fourteenth
        /// appears in neither.
        /// </summary>
        public IEnumerable<SectionViewModel> FirstColumnSections
        {
            get { return Sections.Take(7); }
        }

        public IEnumerable<SectionViewModel> SecondColumnSections
        {
            get { return Sections.Skip(7).Take(7); }
        }

        private Uri _splashScreenMediaSource;

        public Uri SplashScreenMediaSource
        {
            get
            {
                return _splashScreenMediaSource;
            }
            set
            {
                _splashScreenMediaSource = value;
                RaisePropertyChanged(() => SplashScreenMediaSource);
            }
        }

        private bool _isSplashVisible = true;

        public bool IsSplashVisible
        {
            get
            {
                return _isSplashVisible;
            }
            set
            {
                _isSplashVisible = value;
                RaisePropertyChangedAndUpdateVSM(() => IsSplashVisible, value);
            }
        }

        public MediaElementState SplashMediaState { get; set; }

        const string SplashUriFormat = "/UNNews.wmv";

        void InitSplashScreenVideo()
        {
            // With a cached result the source stays null. The three-second check in
            // UpdateUIThreadWithCollections then hides the splash without playing any video.
            if (!DataService.HasCachedWebRequestResult)
            {
                SplashScreenMediaSource = new Uri(SplashUriFormat, UriKind.Relative);
            }
        }

        /// <summary>
        /// A new command is built on each read. When run, it starts the splash sequence only if
        /// SplashMediaState already reads Playing, so the view must set that property before
        /// executing the command.
        /// </summary>
        public ICommand SplashMediaStateChanged
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (SplashMediaState == MediaElementState.Playing)
                    {
                        ShowSplashVideo();
                    }
                });
            }
        }




        /// <summary>
        /// Timeline from the call: the overlay animation flag is set at once. At 11 seconds the
        /// splash is hidden and the overlay flag cleared. At 16 seconds the video source is cleared
        /// and XnaMusicUtil.RestoreCurrentMediaState is called.
        /// </summary>
        public void ShowSplashVideo()
        {            
            IsPlayingSplashOverlayAnimation = true;

            TaldeNex.Neurons.Framework.DispatcherTimerHelper.On(TimeSpan.FromSeconds(11), () =>

            {
                IsSplashVisible = false;

                IsPlayingSplashOverlayAnimation = false;
                
                //Dispose of the video
                TaldeNex.Neurons.Framework.DispatcherTimerHelper.On(TimeSpan.FromSeconds(5), () =>

                {
                    // The source is cleared only five seconds after the splash was hidden.
                    SplashScreenMediaSource = null;

                    //Return the music of the world XNA media player
                    ResumeMusicPlayTest.XnaMusicUtil.RestoreCurrentMediaState();
                });
            });
        }

        private bool _isPlayingSplashOverlayAnimation;

        public bool IsPlayingSplashOverlayAnimation
        {
            get
            {
                return _isPlayingSplashOverlayAnimation;
            }
            set
            {
                _isPlayingSplashOverlayAnimation = value;
                RaisePropertyChangedAndUpdateVSM(() => IsPlayingSplashOverlayAnimation, value);
            }
        }

        public ICommand NavigateToPhotosPage
        {
            get
            {
                // Each execution waits 256 milliseconds on a DispatcherTimer before sending the
                // navigation message, so navigation happens on a later timer tick rather than
                // inside the command.
                return new RelayCommand(() => 
                    TaldeNex.Neurons.Framework.DispatcherTimerHelper.On(TimeSpan.FromMilliseconds(256), () =>
                        MessengerInstance.Send(new NavigateToMessage(PageSources.PhotosPage))
                    )
                );
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// When user clicks on History Item
        /// </summary>
        /// <param name="result">History item model - if it's Radio or Video</param>
        public void LoadHistoryOrNowPlayingTileClick(ZuneHistoryItem result)
        {
            // A null item, or a tag other than IsRadio or IsVideo, sends nothing. Source must be
            // an absolute URI string, otherwise the Uri constructor throws.
            if (result != null)
            {
                //if it's an audio file
                if (result.Tag == "IsRadio")
                {
                    // Both branches set exactly one restore flag: an item that is not a
                    // now-playing restore is marked as a history-tile restore.
                    MessengerInstance.Send(new NavigateToMessage(PageSources.VideoPage,
                                      new RadioItemViewModel
                                      {
                                          Mp3Uri = new Uri(result.Source, UriKind.Absolute),
                                          Title = result.Title,
                                          IsNowPlayingRestore = result.IsNowPlayingRestore,
                                          IsHistoryTileRestore = !result.IsNowPlayingRestore
                                      }));
                }
                
                //if it's a video file
                else if (result.Tag == "IsVideo")
                {            
                    MessengerInstance.Send(new NavigateToMessage(PageSources.VideoPage,
                                      new VideoItemViewModel
                                      {
                                          YouTubeUrl = new Uri(result.Source, UriKind.Absolute),
                                          Title = result.Title,
                                          IsNowPlayingRestore = result.IsNowPlayingRestore,
                                          IsHistoryTileRestore = !result.IsNowPlayingRestore
                                      }));
                }
            }
        }

        #endregion


        #region Magic Ctor

        public MainPageViewModel()
        {
            WithRootModel(WithFirstRootModel);

            MessengerInstance.Register<RootModelChangedMessage>(this, OnRootModelChanged);

            //Init Splash Screen video            
            InitSplashScreenVideo();
        }

        #endregion

        #region Private Methods

        void OnRootModelChanged(RootModelChangedMessage msg)
        {
            if (_wasInitialized)
            {
                // The merge is deferred to the UI thread because it inserts into
                // ObservableCollections that raise change notifications to the view.
                BeginInvokeOnUIThread(() => CheckEachCollectionAndAddUpdates(msg));
            }       
        }

        private void CheckEachCollectionAndAddUpdates(RootModelChangedMessage msg)
        {
            // IsLoading stays true for the whole merge, which runs synchronously on the UI thread.
            IsLoading = true;

            // The top photo is replaced only when the newest photo's title differs. The
            // auto-property needs an explicit change notification.
            var newTopPhoto = msg.Content.Photos.FirstOrDefault();
            //if the newest photo is not null, and there is no top photo yet or its title differs from the current top photo title
            if (newTopPhoto != null && (TopPhotoViewModel == null || newTopPhoto.Title != TopPhotoViewModel.Title))
            {
                TopPhotoViewModel = newTopPhoto;
                RaisePropertyChanged(() => TopPhotoViewModel);
            }

            // Where is evaluated lazily, so each incoming item is checked against the collection
            // as it stands after earlier inserts; two incoming items with the same title are added
            // only once. Each insert goes to index 0, which reverses the batch order: new items A
            // then B end up as B, A, followed by the existing items.
            foreach (var article in msg.Content.Latest.Where(l => !TopStoriesViewModels.Any(t => t.Title == l.Title)))
            {
                TopStoriesViewModels.Insert(0, article);
            }

            foreach (var radio in msg.Content.Radio.Where(l => !RadioViewModels.Any(t => t.Title == l.Title)))
            {
                RadioViewModels.Insert(0, radio);
            }

            foreach (var video in msg.Content.Videos.Where(l => !VideoViewModels.Any(t => t.Title == l.Title)))
            {
                VideoViewModels.Insert(0, video);
            }

            IsLoading = false;
        }

        void WithFirstRootModel(RootModel obj)
        {
            // Set first, so change messages arriving from here on are merged rather than dropped.
            _wasInitialized = true;

            TopPhotoViewModel = obj.Photos.FirstOrDefault();

            // The collections are replaced wholesale, so their property notifications are raised
            // separately in UpdateUIThreadWithCollections.
            RadioViewModels = obj.Radio.ToObservableCollection();

            TopStoriesViewModels = obj.Latest.ToObservableCollection();

            VideoViewModels = obj.Videos.ToObservableCollection();

            UpdateUIThreadWithCollections();
        }

        void UpdateUIThreadWithCollections()
        {
            BeginInvokeOnUIThread(() =>
            {
                RaisePropertyChanged(() => TopPhotoViewModel);
                
                RaisePropertyChanged(() => RadioViewModels);

                RaisePropertyChanged(() => TopStoriesViewModels);

                RaisePropertyChanged(() => VideoViewModels);

                IsLoading = false;

                // If no view has this model as its DataContext yet, this flag makes
                // OnAfterAttachedToViewAsDataContext set IsLoading to false again once a view
                // attaches.
                _isNeedToSetIsLoadingToFalse = !IsAttachedToViewAsDataContext;

                // Three seconds after the collections arrive, the splash is hidden, but only when
                // no video source is set. When a splash video is loaded, the ShowSplashVideo
                // timers hide it instead.
                TaldeNex.Neurons.Framework.DispatcherTimerHelper.OnWithDispatcher(TimeSpan.FromSeconds(3), () =>
                {
                    if (IsSplashVisible)
                        if (SplashScreenMediaSource == null) IsSplashVisible = false;
                });
            });
        }

        #endregion

        public bool _isNeedToSetIsLoadingToFalse = false;

        public override void OnAfterAttachedToViewAsDataContext()
        {
            base.OnAfterAttachedToViewAsDataContext();

            // Repeats the IsLoading reset once, then clears the flag so later attachments leave
            // IsLoading alone.
            if (_isNeedToSetIsLoadingToFalse)
            {
                IsLoading = false;

                _isNeedToSetIsLoadingToFalse = false;
            }
        }
    }
}
