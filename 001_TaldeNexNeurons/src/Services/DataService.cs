using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Helpers;
using TaldeNex.Neurons.ServerModel;

namespace TaldeNex.Neurons.Services
{
    /// <summary>
    /// Fetches the Neurons feed once and hands its root to every waiting action: at once when it
    /// is loaded, otherwise through RssRootItemChangedMessage when it arrives.
    /// </summary>
    public class DataService : IDataService
    {
        private const string PipeUrl = "http://pipes.yahoo.com/pipes/pipe.run?_id=YOUR_NEURONS_PIPE_ID&_render=json";

        private readonly object mutex = new object();
        private RssRootItem _rootItem;
        private bool _isLoading;

        public DataService()
        {
            IoC.BuildUp(this);
        }

        [Dependency]
        public IWebRequestMaker WebRequestMaker { get; set; }

        [Dependency]
        public IDialogService DialogService { get; set; }

        [Dependency]
        public IMessenger Messenger { get; set; }

        /// <summary>
        /// May be called from any thread. The request starts on the UI thread, because the
        /// request maker's timeout timer needs it.
        /// </summary>
        public void WithRootRssItem(Action<RssRootItem> action)
        {
            RssRootItem root;
            bool startLoading = false;
            lock (mutex)
            {
                root = _rootItem;
                if (root == null)
                {
                    // Kept alive: the messenger holds closures weakly, and nothing else holds this one.
                    Messenger.Register<RssRootItemChangedMessage>(this, msg => action(msg.Content), true);
                    startLoading = !_isLoading;
                    _isLoading = true;
                }
            }
            if (root != null)
                action(root);
            else if (startLoading)
                DispatcherHelper.BeginInvokeOnUIThread(() =>
                    WebRequestMaker.StartWithCredentialsAndTimeout(PipeUrl, TimeSpan.FromSeconds(30), OnFeedArrived, OnFeedFailed));
        }

        private void OnFeedArrived(Stream response)
        {
            var root = DeserializeStreamToBusinessObject(response.ReadToEnd());
            lock (mutex)
            {
                _rootItem = root;
                _isLoading = false;
                Messenger.Send(new RssRootItemChangedMessage(root));
                Messenger.Unregister<RssRootItemChangedMessage>(this);
            }
        }

        /// <summary>
        /// The waiting actions stay registered, so a later call tries again and serves them too.
        /// </summary>
        private void OnFeedFailed()
        {
            lock (mutex)
            {
                _isLoading = false;
            }
            DialogService.ShowMessageBox(
                "We couldn't get the videos. We're very sad about it. Please try again later.",
                "DON'T PANIC!", MessageBoxButton.OK);
        }

        public RssRootItem DeserializeStreamToBusinessObject(string json)
        {
            var serializer = new DataContractJsonSerializer(typeof(RssRootItem));
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return (RssRootItem)serializer.ReadObject(stream);
            }
        }
    }
}
