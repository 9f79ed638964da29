namespace TaldeNex.Neurons.Framework
{
    /// <summary>
    /// Flags shared by one request's callback and its timer; once either is set, later paths skip
    /// the caller callbacks.
    /// </summary>
    public class RequestState
    {
        bool _wasFailure;

        public bool WasFailureOrCompleteInvoked
        {
            get
            {
                return WasCompletedInvoked || WasFailureInvoked;
            }
        }

        public bool WasFailureInvoked
        {
            get
            {
                return _wasFailure;
            }
            set
            {
                _wasFailure = value;
            }
        }

        bool _wasCompletedInvoked;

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

        public bool WasCompletedInvoked
        {
            get
            {
                return _wasCompletedInvoked;
            }
            set
            {
                _wasCompletedInvoked = value;
            }
        }
    }
}
