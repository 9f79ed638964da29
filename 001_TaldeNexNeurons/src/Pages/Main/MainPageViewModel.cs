/*
 * Loads the feed and sorts its entries into four bound lists by neuron tag. Outside design mode,
 * the constructor waits 100 ms on a dispatcher timer and then starts a new thread that passes the
 * root item from WithRssRootItem to PopulateItemCollections. That method rebuilds all four lists,
 * puts a fixed video at the head of the ScienceDump list and queues UpdateAllVisibleCollections on
 * the UI thread, which raises the change notifications and clears IsLoading. The list setters
 * raise nothing themselves, so bindings see new lists only through that final step.
 */
using GalaSoft.MvvmLight.Command;
using TaldeNex.Neurons.AppCore;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Navigation;
using TaldeNex.Neurons.ServerModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;

namespace TaldeNex.Neurons.Pages.Main
{
	public class MainPageViewModel : VViewModelBase
	{
		#region Fields and constructor

		private bool _isLoading;
		private List<VideoItemViewModel> _rsaItems;
		private List<VideoItemViewModel> _tedItems;
		private List<VideoItemViewModel> _scienceDumpItems;
		private List<VideoItemViewModel> _forAtvItems;

		public MainPageViewModel()
		{
			if (!IsInDesignMode)
			{
				// The work starts on a new thread, so PopulateItemCollections may run off the UI
				// thread and must leave change notifications to the UI-thread call at its end.
				DispatcherTimerHelper.On(TimeSpan.FromMilliseconds(100), () => new Thread(() =>
					WithRssRootItem(root =>
					{
						PopulateItemCollections(root);
					})).Start());
			}
		}

		#endregion
		
		public ICommand Loaded
		{
			get
			{
				return new RelayCommand(() =>
			   {

			   });
			}
		}

		void PopulateItemCollections(RssRootItem obj)
		{
			// Each list keeps feed order. Tags match exactly, so an item tagged "TED" lands only
			// in TEDItems, and one tagged "ted" or with an unknown tag lands in none.
			RSAItems = obj.Items.Where(rssVideoItem => rssVideoItem.IsRSA).Select(rssVideoItem => rssVideoItem.ToVideoItemViewModel).ToList();
			TEDItems = obj.Items.Where(rssVideoItem => rssVideoItem.IsTED).Select(rssVideoItem => rssVideoItem.ToVideoItemViewModel).ToList();
			ScienceDumpItems = obj.Items.Where(rssVideoItem => rssVideoItem.IsScienceDump).Select(rssVideoItem => rssVideoItem.ToVideoItemViewModel).ToList();
			FORAtvItems = obj.Items.Where(rssVideoItem => rssVideoItem.IsForaTV).Select(rssVideoItem => rssVideoItem.ToVideoItemViewModel).ToList();

			// The lists are rebuilt on each call, so this fixed entry appears exactly once, at
			// index 0, however often the feed is processed.
			ScienceDumpItems.Insert(0, new VideoItemViewModel(new Uri("http://img.youtube.com/vi/6Tn3-eB_hcQ/0.jpg"), new Uri("http://www.youtube.com/watch?v=6Tn3-eB_hcQ"),
				new Uri("http://www.youtube.com/watch?v=6Tn3-eB_hcQ"), "Stephen Fry at the Microsoft UK Windows Phone Launch in London", "ScienceDump", new Uri("http://img.youtube.com/vi/6Tn3-eB_hcQ/0.jpg")));

			BeginInvokeOnUIThread(UpdateAllVisibleCollections);
		}

		public void UpdateAllVisibleCollections()
		{
			RaisePropertyChanged(() => RSAItems);
			RaisePropertyChanged(() => TEDItems);
			RaisePropertyChanged(() => ScienceDumpItems);
			RaisePropertyChanged(() => FORAtvItems);
			IsLoading = false;
		}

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
		/// These setters raise no change notification; code that replaces a list must call
		/// UpdateAllVisibleCollections afterward for bindings to update.
		/// </summary>
		public List<VideoItemViewModel> RSAItems { get { return _rsaItems; } set { _rsaItems = value; } }
		public List<VideoItemViewModel> TEDItems { get { return _tedItems; } set { _tedItems = value; } }
		public List<VideoItemViewModel> ScienceDumpItems { get { return _scienceDumpItems; } set { _scienceDumpItems = value; } }
		public List<VideoItemViewModel> FORAtvItems { get { return _forAtvItems; } set { _forAtvItems = value; } }

		[Dependency] public ITaskInvoker TaskInvoker { get; set; }

		public ICommand SendEmailToDeveloper
		{
			get
			{
				// Opens an email with a fixed recipient, subject and body through TaskInvoker,
				// which must be set before the command runs.
				return new RelayCommand(() => 
					TaskInvoker.SendEmail("feedback@neurons.example", "Neurons V1.0 feedback", "Hi there, I'm using Neurons V1.0 and I'd just like to say that...")
					);
			}
		}

		public ICommand GoToWebsite
		{
			get
			{
				return new RelayCommand<string>(arg => TaskInvoker.OpenWebBrowser(arg));
			}
		}

		public ICommand NavigateToSearch
		{
			get
			{
				// Each run waits 100 ms and then asks for the search page, with the command
				// parameter as the navigation argument.
				return new RelayCommand<string>(e => DispatcherTimerHelper.On(TimeSpan.FromMilliseconds(100), () => MessengerInstance.Send(new NavigateToMessage(PageSources.SearchPage, e))));
			}
		}
	}

}
