/*
 * Plays a splash video and then moves on. The Loaded command runs its body once per instance: it
 * sets the video source, marks the splash as playing and schedules MoveToNextPage after 12
 * seconds. That method goes to the video player when ZuneTileClickOnVideoItem is set, and to the
 * main page otherwise. A flag kept in PhoneApplicationService state lets the first OnNavigatedTo
 * call succeed and makes every later call throw ApplicationExitException for as long as that state
 * lasts.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Microsoft.Phone.Shell;
using TaldeNex.Neurons.AppCore;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Navigation;
using TaldeNex.Neurons.Pages.Main;

namespace TaldeNex.Neurons.Pages.Splash
{
    public class SplashViewModel : VViewModelBase
    {
        #region Fields and constructor

        private bool _isSplashPlaying;
        private Uri _splashVideoSource;
        private int _numberOfLoadedEvents;
        
        #endregion

        public ICommand Loaded
        {
            get
            {
                return new RelayCommand(() =>
				   {
                       // The counter only guards this block. It is raised after scheduling, so
                       // repeated Loaded events start neither a second video nor a second timer.
                       if (_numberOfLoadedEvents != 0) return; //Only once

				       SplashVideoSource = new Uri("/NeuronsSplash.wmv", UriKind.Relative);
                       IsSplashPlaying = true;
                       DispatcherTimerHelper.On(TimeSpan.FromSeconds(12), MoveToNextPage);

                       _numberOfLoadedEvents++;
				   });
            }
        }

        private void MoveToNextPage()
        {
            // The property is read when the timer fires, so a value set during the 12 seconds
            // still redirects navigation.
            if (ZuneTileClickOnVideoItem == null)
                MessengerInstance.Send(new NavigateToMessage(PageSources.MainPage));
            else
                MessengerInstance.Send(new NavigateToMessage(PageSources.VideoPlayerPage, ZuneTileClickOnVideoItem));
        }

        public bool IsSplashPlaying
        {
            get { return _isSplashPlaying; }
            set
            {
                _isSplashPlaying = value;
                RaisePropertyChangedAndUpdateVSM(() => IsSplashPlaying, value);
            }
        }

        public Uri SplashVideoSource
        {
            get { return _splashVideoSource; }
            set
            {
                _splashVideoSource = value;
                RaisePropertyChanged(() => SplashVideoSource);
            }
        }

        // ReSharper disable UnusedAutoPropertyAccessor.Global
        public VideoItemViewModel ZuneTileClickOnVideoItem { get; set; }
        // ReSharper restore UnusedAutoPropertyAccessor.Global

        private bool WasNavigatedTo
        {
            get
            {
                // The first read seeds false, so the cast below always finds a bool entry.
                if (!PhoneApplicationService.Current.State.ContainsKey("SplashViewModel.WasNavigatedTo"))
                {
                    PhoneApplicationService.Current.State["SplashViewModel.WasNavigatedTo"] = false;
                }

                return (bool)PhoneApplicationService.Current.State["SplashViewModel.WasNavigatedTo"];
            }

            set
            {
                PhoneApplicationService.Current.State["SplashViewModel.WasNavigatedTo"] = value;
            }
        }

        public void OnNavigatedTo()
        {
            if (!WasNavigatedTo)
            {
                WasNavigatedTo = true;
            }
            else
            {
                // Callers must expect this exception on any navigation after the first while the
                // state entry survives.
                throw new ApplicationExitException();
            }
        }

		public ICommand OnUserInteractionWithSplashShowLoadingAnimation
		{
			get 
			{
				return new RelayCommand(() => IsLoading = true);
			}
		}
	
		private bool _isLoading;
		public bool IsLoading
		{
			get { return _isLoading; }
			set
			{
				_isLoading = value;
				RaisePropertyChangedAndUpdateVSM(() => IsLoading, value);
			}
		}
    }
}
