using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using TaldeNex.Neurons.Framework.Helpers;
using System.IO;
using TaldeNex.Neurons.ServerModel;
using System.ServiceModel.Syndication;
using System.Net.NetworkInformation;

namespace TaldeNex.Neurons.Framework
{
    public class WebRequestMaker : IWebRequestMaker
    {
        [Dependency]
        public INetworkStatusProvider NetworkStatusProvider { get; set; }

        /// <summary>
        /// Calls onCompleted with the open response stream, or OnTimeoutOrTechFail. The
        /// RequestState flags stop the guarded paths from calling back again once either has run.
        /// When offline, OnTimeoutOrTechFail runs at once on the caller's thread.
        /// </summary>
        public void StartWithCredentialsAndTimeout(string requestUri, TimeSpan timeout, Action<Stream> onCompleted, Action OnTimeoutOrTechFail)
        {
            if (!this.NetworkStatusProvider.IsConnected)
            {
                OnTimeoutOrTechFail();
                return;
            }

            var requestState = new RequestState();
            var request = (HttpWebRequest) HttpWebRequest.Create(requestUri);

            request.Method = "GET";
            request.BeginGetResponse((result) =>
            {
                // WP7 Silverlight apears to be executing the callback immediately (i.e. when HaveResponse = false)
                if (!request.HaveResponse)
                {
                    if (requestState.TryMarkInvoked(false))
                         OnTimeoutOrTechFail();
                    return;
                }

                try
                {
                    WebResponse response = request.EndGetResponse(result);
                    Stream responseStream = response.GetResponseStream();

                    // A response stream that cannot be read counts as a failure.
                    // The flag is set before onCompleted runs, so an exception it throws is not also
                    // reported as a failure. A response that nobody reads is closed.
                    if (responseStream.CanRead)
                    {
                        if (requestState.TryMarkInvoked(true))
                            onCompleted(responseStream);
                        else
                            response.Close();
                    }
                    else 
                    {
                        if (requestState.TryMarkInvoked(false))
                         OnTimeoutOrTechFail();
                        response.Close();
                    }
                }
                catch (Exception) // live tile thinks it's a good idea to cause a Invalid operation Exception...
                {
                    if (requestState.TryMarkInvoked(false))
                        OnTimeoutOrTechFail();
                }
            }, null);

            // The timer fails the request only if no response has arrived and no callback has run.
            // The flag is set before Abort's own callback can see it, so that callback skips its
            // failure call.
            DispatcherTimerHelper.On(timeout, () =>
            {
                if (!request.HaveResponse && requestState.TryMarkInvoked(false))
                {
                    request.Abort();
                    OnTimeoutOrTechFail();
                }
            });
        }

        /// <summary>
        /// Has no timeout. The caller's state comes back as AsyncState. A null stream with a null
        /// exception means the phone was offline.
        /// </summary>
        public void StartWithoutTimeout(string URL, Action<Stream, Exception, object> End, object state)
        {
            if (this.NetworkStatusProvider.IsConnected)
            {
                var request = (HttpWebRequest)HttpWebRequest.Create(URL);
                request.BeginGetResponse((result) =>
                {
                    WebResponse response = null;
                    try
                    {
                        response = request.EndGetResponse(result);
                    }
                    catch (Exception e)
                    {
                        End(null, e, result.AsyncState);
                        return;
                    }
                    End(response.GetResponseStream(), null, result.AsyncState);
                }, state);
            }
            else 
            {
                End(null, null, state);
            }
        }
    }

    /// <summary>
    /// Shared by the response callback and the timeout. WasFailureOrCompleteInvoked becomes true
    /// once either flag is set.
    /// </summary>
    public class RequestState
    {
        /// <summary>
        /// Sets the completed or the failure flag under a lock and returns true only to the first
        /// path, so the response thread and the timer never both call back.
        /// </summary>
        public bool TryMarkInvoked(bool completed)
        {
            lock (this)
            {
                if (WasFailureOrCompleteInvoked)
                    return false;
                if (completed)
                    WasCompletedInvoked = true;
                else
                    WasFailureInvoked = true;
                return true;
            }
        }

        public bool WasFailureOrCompleteInvoked { get { return WasCompletedInvoked || WasFailureInvoked; } }

        bool wasFailureInvoked;
        public bool WasFailureInvoked
        {
            get { return wasFailureInvoked; }
            set { wasFailureInvoked = value; }
        }

        bool wasCompletedInvoked;
        public bool WasCompletedInvoked
        {
            get { return wasCompletedInvoked; }
            set { wasCompletedInvoked = value; }
        }


    }



}
