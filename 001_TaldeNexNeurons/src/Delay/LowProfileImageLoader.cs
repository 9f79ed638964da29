using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Threading;
using System.ComponentModel;

namespace Delay
{
    /// <summary>
    /// Provides an attached property for loading images asynchronously to
    /// enable animation when listboxes items are animated and to prevent
    /// each image from blocking animatation for other images. Also includes
    /// an IsEnabled property to disable the internal queing behavior. The
    /// worker thread is released when the application exits.
    /// </summary>
    public static class LowProfileImageLoader
    {
        #region Public Methods
        /// <summary>
        /// Get the attached Uri source for the image object.
        /// </summary>
        /// <param name="obj">
        /// The image object.
        /// </param>
        /// <returns>
        /// The attached Uri source for the image object.
        /// </returns>
        public static Uri GetUriSource(Image obj)
        {
            // Validate parameters.
            if (null == obj)
            {
                throw new ArgumentNullException("obj");
            }

            // Return the attached property value.
            return (Uri)obj.GetValue(UriSourceProperty);
        }

        /// <summary>
        /// Set the attached Uri source for the image object.
        /// </summary>
        /// <param name="obj">
        /// The image object.
        /// </param>
        /// <param name="value">
        /// The Uri to attach.
        /// </param>
        public static void SetUriSource(Image obj, Uri value)
        {
            // Validate parameters.
            if (null == obj)
            {
                throw new ArgumentNullException("obj");
            }

            // Set the attached property value.
            obj.SetValue(UriSourceProperty, value);
        }
        #endregion Methods

        /// <summary>
        /// At most this many requests and this many responses are handled per pass, each followed
        /// by a 1 ms sleep. Anything left stays in the worker's local queues for the next pass.
        /// </summary>
        private const int WorkItemQuantum = 5;

        private static readonly Thread _thread;
        /// <summary>
        /// These shared queues are touched only under _syncBlock. The worker drains them into local
        /// queues so that downloads and resource reads run outside the lock.
        /// </summary>
        private static readonly Queue<PendingRequest> _pendingRequests;
        private static readonly Queue<IAsyncResult> _pendingResponses;
        private static readonly object _syncBlock;

        private static bool _exiting;

        /// <summary>
        /// Dependency property identifier for the UriSource attached property.
        /// </summary>
        public static readonly DependencyProperty UriSourceProperty;

        /// <summary>
        /// Gets/sets a value indicating whether images are loaded on the worker thread.
        /// </summary>
        public static bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        private static bool _isEnabled;

        /// <summary>
        /// The thread is started only after the queues, the lock object and the property exist, so
        /// the worker never sees them unset.
        /// </summary>
        static LowProfileImageLoader()
        {
            _thread = new Thread(WorkerThreadProc);
            _pendingRequests = new Queue<PendingRequest>();
            _pendingResponses = new Queue<IAsyncResult>();
            _syncBlock = new object();

            UriSourceProperty = DependencyProperty.RegisterAttached("UriSource", typeof(Uri), typeof(LowProfileImageLoader), new PropertyMetadata(OnUriSourceChanged));

            // Start the work pump thread.
            _thread.Start();

            // Hook the application's exit event in order to pump inside the main UI thread.
            Application.Current.Exit += HandleApplicationExit;

            // Enable the feature by default.
            IsEnabled = true;
        }

        #region Internal Event Handlers

        /// <summary>
        /// Sets the flag, then pulses so a waiting worker wakes, sees _exiting and returns. Exit
        /// waits at most 100 ms for the lock.
        /// </summary>
        private static void HandleApplicationExit(object sender, EventArgs e)
        {
            _exiting = true;

            // Pump to exit cleanly.
            if (Monitor.TryEnter(_syncBlock, 100))
            {
                Monitor.Pulse(_syncBlock);
                Monitor.Exit(_syncBlock);
            }
        }

        private static void WorkerThreadProc(object unused)  // Marshalled via the Thread constructor.
        {
            Queue<PendingRequest> incomingWorkQueue = new Queue<PendingRequest>();
            Queue<IAsyncResult> incomingResponseQueue = new Queue<IAsyncResult>();

            while (!_exiting)
            {
                // Synchronize pending work / completion states.

                lock (_syncBlock)
                {
                    // The worker waits only when both shared queues and both local queues are
                    // empty. Leftovers from an earlier pass keep the loop running without a new
                    // pulse.
                    if (_pendingRequests.Count == 0 && _pendingResponses.Count == 0 && (incomingWorkQueue.Count == 0 && 0 == incomingResponseQueue.Count))
                    {
                        Monitor.Wait(_syncBlock);

                        if (_exiting)
                        {
                            return;
                        }
                    }

                    while (0 < _pendingRequests.Count)
                    {
                        incomingWorkQueue.Enqueue(_pendingRequests.Dequeue());
                    }

                    while (0 < _pendingResponses.Count)
                    {
                        incomingResponseQueue.Enqueue(_pendingResponses.Dequeue());
                    }
                }

                // Process incoming work items.

                var pendingCompletions = new Queue<PendingCompletion>();

                // Process up to WorkItemQuantum requests.
                for (int i = 0; i < incomingWorkQueue.Count && i < WorkItemQuantum; ++i)
                {
                    var request = incomingWorkQueue.Dequeue();

                    // Absolute URIs are downloaded. Relative ones are read from the application
                    // package, with a leading '/' stripped before lookup.
                    if (request.Uri.IsAbsoluteUri) // Handle web response requests.
                    {
                        HttpWebRequest requestHttp = WebRequest.CreateHttp(request.Uri);
                        requestHttp.AllowReadStreamBuffering = true; // Buffer the response stream.
                        // The response callback runs on a request thread and only queues the
                        // result. EndGetResponse is called later on this worker.
                        requestHttp.BeginGetResponse(HandleGetResponseResult, new ResponseState(requestHttp, request.Image, request.Uri));
                    }
                    else // Handle local XAP resource requests.
                    {
                        string originalString = request.Uri.OriginalString;
                        Uri baseUri = originalString.StartsWith("/", StringComparison.OrdinalIgnoreCase)
                            ? new Uri(originalString.TrimStart('/'), UriKind.Relative)
                            : request.Uri;

                        StreamResourceInfo resource = Application.GetResourceStream(baseUri);
                        // A missing resource drops the request, and the image keeps its current
                        // source.
                        if (null != resource)
                        {
                            pendingCompletions.Enqueue(new PendingCompletion(request.Image, request.Uri, resource.Stream));
                        }
                    }

                    // Give the UI thread some time to catch up.
                    Thread.Sleep(1);
                }

                // Process up to WorkItemQuantum responses.
                for (int i = 0; i < incomingResponseQueue.Count && i < WorkItemQuantum; ++i)
                {
                    IAsyncResult asyncResponse = incomingResponseQueue.Dequeue();
                    ResponseState state = (ResponseState)asyncResponse.AsyncState;

                    try
                    {
                        // A WebException drops the response; the image keeps its current source.
                        var response = state.WebRequest.EndGetResponse(asyncResponse);
                        pendingCompletions.Enqueue(new PendingCompletion(state.Image, state.Uri, response.GetResponseStream()));
                    }
                    catch (WebException)
                    {
                    }

                    // Give the UI thread some time to catch up.
                    Thread.Sleep(1);
                }

                // Process completions on the main UI thread.

                if (0 < pendingCompletions.Count)
                {
                    // A new completion queue is made each pass, so the UI-thread closure never
                    // shares it with the worker's next pass.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        while (0 < pendingCompletions.Count)
                        {
                            // The stream is disposed even when the completion is discarded because
                            // the image's UriSource has since changed, as happens with recycled
                            // list items.
                            var pendingCompletion = pendingCompletions.Dequeue();

                            if (GetUriSource(pendingCompletion.Image) == pendingCompletion.Uri) // Re-validate against reuse.
                            {
                                BitmapImage bitmap = new BitmapImage();

                                try
                                {
                                    // Set the bitmap source to the previously downloaded stream.
                                    bitmap.SetSource(pendingCompletion.Stream);
                                }
                                catch
                                {
                                    // Bad image format? Due to SL3 bugs, can't show the resulting BitmapImage anyway.
                                }

                                // The bitmap is assigned even if SetSource threw.
                                pendingCompletion.Image.Source = bitmap;
                            }

                            // Dispose the image stream from GetResponseStream
                            pendingCompletion.Stream.Dispose();
                        }
                    });
                }
            }
        }

        private class PendingRequest
        {
            public Image Image { get; private set; }
            public Uri Uri { get; private set; }

            public PendingRequest(Image image, Uri uri)
            {
                this.Image = image;
                this.Uri = uri;
            }
        }

        /// <summary>
        /// Carries the request through BeginGetResponse so the worker can end it and find the
        /// target image.
        /// </summary>
        private class ResponseState
        {
            public WebRequest WebRequest { get; private set; }
            public Image Image { get; private set; }
            public Uri Uri { get; private set; }

            public ResponseState(WebRequest webRequest, Image image, Uri uri)
            {
                this.WebRequest = webRequest;
                this.Image = image;
                this.Uri = uri;
            }
        }

        private class PendingCompletion
        {
            public Image Image { get; private set; }
            public Uri Uri { get; private set; }
            public Stream Stream { get; private set; }

            public PendingCompletion(Image image, Uri uri, Stream stream)
            {
                this.Image = image;
                this.Uri = uri;
                this.Stream = stream;
            }
        }

        private static void OnUriSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Image image = (Image)o;
            Uri newUri = (Uri)e.NewValue;

            // A cleared address clears the picture at once; the worker is given no null address.
            if (null == newUri)
            {
                image.Source = null;
            }
            // This branch loads directly on the UI thread with no queueing.
            else if (!IsEnabled || DesignerProperties.IsInDesignTool) // HACK: Sizeable start-up perf hit in VS2010 design viewer/binding debugger.
            {
                image.Source = new BitmapImage(newUri);
            }
            else
            {
                // Queue the image (down)loading on a worker thread.
                lock (_syncBlock)
                {
                    // The request is enqueued under the lock, and the pulse wakes a worker blocked
                    // in Monitor.Wait.
                    _pendingRequests.Enqueue(new PendingRequest(image, newUri));
                    Monitor.Pulse(_syncBlock); // Tickle the thread, in case it's waiting on something.
                }
            }
        }

        private static void HandleGetResponseResult(IAsyncResult result)  // Marshalled via the HttpWebRequest class.
        {
            lock (_syncBlock)
            {
                _pendingResponses.Enqueue(result);
                Monitor.Pulse(_syncBlock); // Tickle the thread, in case it's waiting for the response which just arrived..
            }
        }

        #endregion Event Handlers
    }
}
