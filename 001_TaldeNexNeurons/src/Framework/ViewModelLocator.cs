/*
 * Hands out page view models, resolving each one from IoC on first read and caching it in a static
 * field. Because the fields are static, every locator instance shares the same view models.
 * Setters replace the cached instance, and setting null makes the next read resolve again.
 */
using TaldeNex.Neurons.Pages.Search;
using TaldeNex.Neurons.Pages.Splash;
using TaldeNex.Neurons.Pages.Main;
using TaldeNex.Neurons.Pages.VideoPlayer;
using TaldeNex.Neurons.Pages.WebBrowser;

namespace TaldeNex.Neurons.Framework
{
	public class ViewModelLocator
	{
		#region MinimizeCodeUsageDuringProfiling
		/// <summary>
		/// These are public statics, so code outside the locator can read or replace the cached
		/// view models directly.
		/// </summary>
		public static SplashViewModel _SplashViewModel;
		public static MainPageViewModel _MainPageViewModel;
		public static VideoPlayerViewModel _VideoPlayerViewModel;
		public static SearchViewModel _SearchViewModel;
		public static WebBrowserViewModel _WebBrowserViewModel;
		#endregion

		public SplashViewModel SplashViewModel
		{
			get
			{
				// If IoC.Get returns null, the field stays null and the next read tries again. The
				// other four properties follow the same pattern.
				if (_SplashViewModel == null)
					_SplashViewModel = IoC.Get<SplashViewModel>();
				return _SplashViewModel;
			}
			set
			{
				_SplashViewModel = value;
			}
		}

		public MainPageViewModel MainPageViewModel
		{
			get
			{
				if (_MainPageViewModel == null)
					_MainPageViewModel = IoC.Get<MainPageViewModel>();
				return _MainPageViewModel;
			}
			set
			{
				_MainPageViewModel = value;
			}
		}

		public VideoPlayerViewModel VideoPlayerViewModel
		{
			get
			{
				if (_VideoPlayerViewModel == null)
					_VideoPlayerViewModel = IoC.Get<VideoPlayerViewModel>();
				return _VideoPlayerViewModel;
			}
			set
			{
				_VideoPlayerViewModel = value;
			}
		}

		public SearchViewModel SearchViewModel
		{
			get
			{
				if (_SearchViewModel == null)
					_SearchViewModel = IoC.Get<SearchViewModel>();
				return _SearchViewModel;
			}
			set
			{
				_SearchViewModel = value;
			}
		}

		public WebBrowserViewModel WebBrowserViewModel
		{
			get
			{
				if (_WebBrowserViewModel == null)
					_WebBrowserViewModel = IoC.Get<WebBrowserViewModel>();
				return _WebBrowserViewModel;
			}
			set
			{
				_WebBrowserViewModel = value;
			}
		}
	}
}
