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
