/*
 * Loads the main news feed. It requests a JSON pipe, caches the raw text in isolated-storage
 * settings, deserializes it with Json.NET and transforms it into a RootModel. The model is kept in
 * a static field, and each assignment broadcasts a RootModelChangedMessage. At start and on every
 * activation, a model is built from the cache if none exists yet, so archived news can show while
 * the request is pending or after it fails. WithRootModel lets callers act on the model now or
 * when the next one arrives.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using GalaSoft.MvvmLight.Messaging;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Helpers;
using TaldeNex.Neurons.Framework.Messages;
using TaldeNex.RalbeZo.Framework;
using TaldeNex.RalbeZo.Framework.Helpers;
using TaldeNex.RalbeZo.ServerModel;
using Ninject;
using Newtonsoft.Json;

namespace TaldeNex.RalbeZo.Services
{
    public class DataService : IAppService, IDataService
    {
        [Inject]
        public IWebRequestMaker WebRequestMaker { get; set; }

        [Inject]
        public IDialogService DialogService { get; set; }

        [Inject]
        public IIsolatedStorageHelper IsolatedStorageHelper { get; set; }

        [Inject]
        public IRssItemsToViewModelsTransformer RssItemsToViewModelsTransformer { get; set; }

        public const string PipeUrl =
            "http://pipes.yahoo.com/pipes/pipe.run?_id=YOUR_NEWS_PIPE_ID&_render=json";

        /// <summary>
        /// Static, so every DataService instance shares one model.
        /// </summary>
        private static RootModel _RootModel;
        /// <summary>
        /// Reads the settings store directly so it can be static; the key must match the one used
        /// by LastRssWebRequestResult.
        /// </summary>
        public static bool HasCachedWebRequestResult { get { return IsolatedStorageSettings.ApplicationSettings.Contains("LastRssWebRequestResult"); } }
        public RootModel RootModel
        {
            get { return _RootModel; }
            set
            {
                _RootModel = value;
                // Sent on every assignment, even with the same value.
                IoC.Get<IMessenger>().Send(new RootModelChangedMessage(value));
            }
        }

        /// <summary>
        /// The last deserialized feed, before it is transformed into the model.
        /// </summary>
        public RssRootItem _RssRootItem;

        /// <summary>
        /// The raw JSON text of the last successful request; null until one has been cached.
        /// </summary>
        private string LastRssWebRequestResult
        {
            get { return (string) IsolatedStorageHelper.GetSetting("LastRssWebRequestResult"); }
            set { IsolatedStorageHelper.SetSetting("LastRssWebRequestResult", value); }
        }

        /// <summary>
        /// The request starts first and the cached model is built right away, so the cache covers
        /// the wait. The failure callback is queued on the UI thread, and OnFailedWebRequest queues
        /// its dialog again at the end of the queue.
        /// </summary>
        public void StartService()
        {
            WebRequestMaker.StartWithCredentialsAndTimeout(PipeUrl, TimeSpan.FromSeconds(30),
                                                           OnSeccessfulWebRequest,
                                                           () => DispatcherHelper.BeginInvokeOnUIThreadAtEndOfQueue(
                                                               OnFailedWebRequest));
            OnApplicationActivated();

            IoC.Get<IMessenger>().Register<ApplicationDeactivatedMessage>(this, OnApplicationDecativated);
            IoC.Get<IMessenger>().Register<ApplicationActivatedMessage>(this, OnApplicationActivated);


        }

        /// <summary>
        /// The optional parameter lets this serve both as a direct call and as the message handler.
        /// It does nothing without cached text, or when a model already exists, so activation never
        /// replaces the current model.
        /// </summary>
        private void OnApplicationActivated(ApplicationActivatedMessage obj = null)
        {
            if (!HasCachedWebRequestResult)
                return;


            if (RootModel != null)
                return;

            SetRootItem();
        }


        private void OnApplicationDecativated(ApplicationDeactivatedMessage obj)
        {
        }


        private void OnFailedWebRequest()
        {
            // With no cache there is nothing to show, so after the message box the UI callback
            // throws ApplicationExitException.
            if (!HasCachedWebRequestResult)
                DispatcherHelper.BeginInvokeOnUIThreadAtEndOfQueue(() =>
                    {
                        DialogService.ShowMessageBox(
                            "We couldn't get news to display in the app. Please open the app back up again when there's network connectivity.",
                            "We're sorry");
                        throw new ApplicationExitException();
                    });
            else
                DispatcherHelper.BeginInvokeOnUIThreadAtEndOfQueue(() =>
                    {
                        DialogService.ShowMessageBox(
                            "We couldn't get the latest news to display in the RalbeZo app. You can still view archived news articles.",
                            "We're sorry");

                        // Breaks into the debugger only when one is attached.
                        if (System.Diagnostics.Debugger.IsAttached)
                        {
                            System.Diagnostics.Debugger.Break();
                        }
                    });
        }


        private void OnSeccessfulWebRequest(Stream resultStream)
        {
            // The text is persisted before parsing, so it becomes the cache even if
            // deserialization then throws.
            LastRssWebRequestResult = resultStream.ReadToEnd();

            SetRootItem();
        }

        /// <summary>
        /// Reads the text back from settings rather than taking a parameter, so fresh and cached
        /// data take the same path.
        /// </summary>
        private void SetRootItem()
        {
            _RssRootItem = DeserializeStreamToBusinessObject(LastRssWebRequestResult);

            RootModel = RssItemsToViewModelsTransformer.Transform(_RssRootItem);
        }

        bool IDataService.HasCachedWebRequestResult { get { return HasCachedWebRequestResult; } }

        RssRootItem IDataService.DeserializeStreamToBusinessObject(string rssWebRequestResult)
        {
            return DeserializeStreamToBusinessObject(rssWebRequestResult);
        }

        /// <summary>
        /// Static so ArticleListViewModel can parse its section feeds without an instance.
        /// </summary>
        public static RssRootItem DeserializeStreamToBusinessObject(string rssWebRequestResult)
        {
            return JsonConvert.DeserializeObject<RssRootItem>(rssWebRequestResult);
        }

        public void StopService()
        {
        }

        public void WithRootModel(Action<RootModel> action)
        {
            // When the model is not loaded yet, the action runs on the next model change only.
            if (RootModel != null)
                action(RootModel);
            else
            {
                // Kept alive: the messenger holds closures weakly, and nothing else holds this one.
                // It runs once, for the first model, and then unregisters itself.
                Action<RootModelChangedMessage> once = null;
                // once starts as null so the lambda can refer to itself when it unregisters.
                once = msg =>
                {
                    // Unregistering only this action leaves other pending WithRootModel callbacks
                    // registered.
                    IoC.Get<IMessenger>().Unregister(this, once);
                    action(msg.Content);
                };
                IoC.Get<IMessenger>().Register(this, once, true);
            }
        }
    }
}
