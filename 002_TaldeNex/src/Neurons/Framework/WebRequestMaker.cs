/*
 * Sends GET requests through HttpWebRequest in two forms. In the timed form, a dispatcher timer
 * races the response callback, and RequestState lets only the first to finish call back: either
 * onCompleted with the stream or the failure action. The untimed form passes a stream or an
 * exception to one End callback, together with the caller's state. Both forms report at once, with
 * no request, when the network provider says the device is offline.
 */
using System;
using System.IO;
using System.Net;
using Ninject;

namespace TaldeNex.Neurons.Framework
{
    public class WebRequestMaker : IWebRequestMaker
    {
        [Inject]
        public INetworkStatusProvider NetworkStatusProvider { get; set; }

        public void StartWithCredentialsAndTimeout(string requestUri, TimeSpan timeout, Action<Stream> onCompleted, Action OnTimeoutOrTechFail)
        {
            if (!NetworkStatusProvider.IsConnected)
            {
                // When offline, the failure action runs synchronously on the caller's thread.
                OnTimeoutOrTechFail();
                return;
            }
            var requestState = new RequestState();

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUri);
            request.Method = "GET";

            request.BeginGetResponse(result =>
            {
                // No response here, for instance after the timer has aborted the request, counts
                // as a failure unless another path has already reported.
                if (!request.HaveResponse)
                {
                    if (requestState.TryMarkInvoked(false))
                        OnTimeoutOrTechFail();
                    return;
                }

                try
                {
                    var response = request.EndGetResponse(result);
                    var responseStream = response.GetResponseStream();
                    // The open stream is handed to onCompleted and not disposed here. The flag is set
                    // before onCompleted runs, so an exception it throws is not also reported as a
                    // failure. A response that nobody reads is closed.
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
                catch (Exception)
                {
                    // Errors from EndGetResponse, such as an aborted request, end up here.
                    if (requestState.TryMarkInvoked(false))
                        OnTimeoutOrTechFail();
                }
            }, null);


            // The timer does nothing if a response has already arrived before the timeout.
            DispatcherTimerHelper.On(timeout, () =>
            {
                if (request.HaveResponse) return;
                if (!requestState.TryMarkInvoked(false))
                    return;

                // Abort ends the pending request; the flag, set first, keeps the callback from
                // reporting a second result.
                request.Abort();
                OnTimeoutOrTechFail();
            });
        }

        public void StartWithoutTimeout(string URL, Action<Stream,Exception,object> End, object state)
        {
            if (!NetworkStatusProvider.IsConnected)
            {
                // Offline shows up as both a null stream and a null exception, unlike a failed
                // request, which carries its exception.
                End(null, null, state);
                return;
            }
            var request = (HttpWebRequest)WebRequest.Create(URL);
            request.BeginGetResponse(result =>
            {
                WebResponse response = null;
                try
                {
                    response = request.EndGetResponse(result);
                }
                catch (Exception ex)
                {
                    // result.AsyncState is the state passed to BeginGetResponse below.
                    End(null, ex, result.AsyncState);
                    return;
                }
                // The stream is handed over open; nothing here closes it.
                End(response.GetResponseStream(), null, result.AsyncState);
            }, state);
        }
    }
}
