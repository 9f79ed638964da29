/*
 * Starts web requests: one with a timeout and a failure callback, and one untimed that passes the
 * stream, an exception and a state.
 */
using System;
using System.IO;

namespace TaldeNex.Neurons.Framework
{
    public interface IWebRequestMaker
    {
        void StartWithCredentialsAndTimeout(string requestUri, TimeSpan timeout, Action<Stream> onCompleted, Action OnTimeoutOrTechFail);
        void StartWithoutTimeout(string URL, Action<Stream, Exception, object> End, object state);
    }
}
