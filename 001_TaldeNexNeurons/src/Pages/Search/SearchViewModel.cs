/*
 * Runs a search against a remote feed for the source named by the view model's data and exposes
 * the results as video item view models. The Search command builds the query address from the data
 * and the search text, sets the loading flag, and passes the request to the injected request
 * maker, whose success or failure callback is moved to the UI thread. The raw result text is kept
 * so it can be saved to the phone's application state on deactivation and parsed again when a new
 * instance is built. OnDataSet resets the title, results and search text for each new source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.IO;
using System.Net;
using GalaSoft.MvvmLight.Command;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Helpers;
using TaldeNex.Neurons.Framework.Messages;
using TaldeNex.Neurons.Framework.Navigation;
using TaldeNex.Neurons.Pages.Main;
using TaldeNex.Neurons.ServerModel;
using TaldeNex.Neurons.Services;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace TaldeNex.Neurons.Pages.Search
{
    public class SearchViewModel : VViewModelBase
    {
        string _searchString;
        private string _title;
        /// <summary>
        /// Raw text of the last response. A fresh search and a state restore both parse it through
        /// SetCurrentSearchResults, and deactivation saves it unchanged.
        /// </summary>
        public string searchResultsString;
        private List<VideoItemViewModel> _searchResults =null;
        private bool _isLoading;
        private bool _hasSearchResults;

        /// <summary>
        /// Registers for deactivation so the current search can be saved, then tries to restore one
        /// saved earlier.
        /// </summary>
        public SearchViewModel()
        {
            IoC.BuildUp(this);
            MessengerInstance.Register<ApplicationDeactivatedMessage>(this, OnApplicationDecativated);
            CheckForApplicationActivated();
        }

        public string SearchString
        {
            get { return _searchString; }
            set
            {
                _searchString = value;
                RaisePropertyChanged(() => SearchString);
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        /// <summary>
        /// Runs when new data arrives: with data "ABC" the title becomes "Search ABC", and the
        /// results and search text are cleared. Clearing SearchResults raises no notification of
        /// its own.
        /// </summary>
        public override void OnDataSet()
        {
            base.OnDataSet();
            Title = "Search " + RealData;
            SearchResults = null;
            SearchString = null;
        }

        /// <summary>
        /// Maps three known source names to the identifiers the feed expects, using exact,
        /// case-sensitive comparison. Any other name, including null, gives an empty string, which
        /// leaves the query's neuron parameter empty.
        /// </summary>
        string GetSearchIdentifierFor(string NeuronName)
        {
            if (NeuronName == "TED")
                return "tedtalksdirector";
            else if (NeuronName == "RSA")
                return "theRSAorg";
            else if (NeuronName == "FORA.tv")
                return "ForaTv";
             
            return string.Empty;
           
        }
        public string SearchUri
        {
            get
            {
                // The source identifier and the URL-encoded search text fill the two query
                // parameters, and the feed is asked to render JSON.
                return string.Format("http://pipes.yahoo.com/pipes/pipe.run?_id=d6c05a02fcaf26f791cee802a6026c50&_render=json&neuron={0}&searchString={1}", GetSearchIdentifierFor(RealData), HttpUtility.UrlEncode(SearchString));
            }
        }
        /// <summary>
        /// The base Data cast to string, so a non-string value throws here.
        /// </summary>
        public string RealData
        {
            get { return (string)Data; }
        }

        [Dependency]
        public IWebRequestMaker WebRequestMaker { get; set; }

        [Dependency]
        public IDialogService DialogService { get; set; }
        /// <summary>
        /// A new RelayCommand is built each time the property is read. The request times out after
        /// 30 seconds, and both callbacks are sent to the UI thread before they touch bound
        /// properties.
        /// </summary>
        public ICommand Search
        {
            get
            {
                return new RelayCommand(() =>
                                            {
                                                IsLoading = true;
                                                WebRequestMaker.StartWithCredentialsAndTimeout(SearchUri, TimeSpan.FromSeconds(30),                                                                             
                                                        x => BeginInvokeOnUIThread(() => OnSearchCompleted(x)),
                                                        () => BeginInvokeOnUIThread(OnSearchFailed));
                                            });
            }
        }
        /// <summary>
        /// Shows a dialog, then clears the loading flag. Earlier results and HasSearchResults keep
        /// their values.
        /// </summary>
        private void OnSearchFailed()
        {
            DialogService.ShowMessageBox(
                "We couldn't get your search results. We're very sad about it. Either try again or cancel.",
                "DON'T PANIC!", MessageBoxButton.OK);
            IsLoading = false;
        }
        /// <summary>
        /// Loading ends before parsing. The stream is read into a string so the text can be saved
        /// on deactivation.
        /// </summary>
        private void OnSearchCompleted(System.IO.Stream obj)
        {
            IsLoading = false;
            searchResultsString = StreamHelper.ReadToEnd(obj);
            SetCurrentSearchResults();
            
        }

        /// <summary>
        /// Parses the stored text into the feed root and converts each item into a video item view
        /// model. An empty item list gives an empty list, so HasSearchResults becomes false.
        /// </summary>
        private void SetCurrentSearchResults()
        {
            SearchResultRootRss = DataService.DeserializeStreamToBusinessObject(searchResultsString);
            SearchResults = SearchResultRootRss.Items.Select(rssItem => rssItem.ToVideoItemViewModel).ToList();
            // At the end of the queue, so that results restored while the page is built still
            // move it to its state.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
                                      {
                                         
                                          RaisePropertyChanged(() => SearchResults);
                                          HasSearchResults = SearchResults.Any();
                                      });
            
        }

        public RssRootItem SearchResultRootRss { get; set; }
        /// <summary>
        /// The setter only stores the list. Notification comes from SetCurrentSearchResults after
        /// the whole list is built.
        /// </summary>
        public List<VideoItemViewModel> SearchResults
        {
            get { return _searchResults; }
            set
            {
                _searchResults = value;
            }
        }

        /// <summary>
        /// The presence of the results key decides whether anything is restored. The other two keys
        /// are then read on the assumption that they were saved together, as
        /// OnApplicationDecativated does. Each value is applied only when it is non-empty.
        /// </summary>
        private void CheckForApplicationActivated()
        {
            
            if (PhoneApplicationService.Current.State.ContainsKey("searchResultsString"))
            {
                String data = (String)PhoneApplicationService.Current.State["searchData"];
                if (!String.IsNullOrEmpty(data))
                {
                    Data = data;
                }
                data = (String)PhoneApplicationService.Current.State["searchResultsString"];
                if (!String.IsNullOrEmpty(data))
                {
                    searchResultsString = data;
                    SetCurrentSearchResults();
                }
                data = (String)PhoneApplicationService.Current.State["searchString"];
                if (!String.IsNullOrEmpty(data))
                {
                    SearchString = data;
                }
                
            }
        }

        /// <summary>
        /// Writes all three keys every time, null values included, so the restore path finds them
        /// together.
        /// </summary>
        private void OnApplicationDecativated(ApplicationDeactivatedMessage obj)
        {
            PhoneApplicationService.Current.State["searchResultsString"] = searchResultsString;
            PhoneApplicationService.Current.State["searchString"] = SearchString;
            PhoneApplicationService.Current.State["searchData"] = Data;
            
        }

        /// <summary>
        /// Passes the new value to RaisePropertyChangedAndUpdateVSM as well as raising the change,
        /// in the same way as HasSearchResults.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {

                _isLoading = value;
                RaisePropertyChangedAndUpdateVSM(() => IsLoading,value);
            }
        }
        /// <summary>
        /// Asks for backward navigation by sending a message rather than navigating directly.
        /// </summary>
        public ICommand Cancel
        {
            get { return new RelayCommand(() => MessengerInstance.Send(new NavigateBackMessage()));
            }
        }
        public bool HasSearchResults
        {
            get { return _hasSearchResults; }
            set
            {
              
                _hasSearchResults = value;
                RaisePropertyChangedAndUpdateVSM(()=>HasSearchResults,value);
            }
        }
    }
}
