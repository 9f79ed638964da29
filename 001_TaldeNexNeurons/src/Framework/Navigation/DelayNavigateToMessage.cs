using System;

namespace TaldeNex.Neurons.Framework.Navigation
{
    public class DelayNavigateToMessage : NavigateToMessage
    {
        /// <summary>
        /// Defaults to one second. The constructor that takes an action repeats this default, so
        /// change both together.
        /// </summary>
        public DelayNavigateToMessage(NavigationTarget navigationTarget) : this(navigationTarget, TimeSpan.FromSeconds(1))
        { }

        public DelayNavigateToMessage(NavigationTarget navigationTarget, TimeSpan delay) : base(navigationTarget)
        {
            Delay = delay;
        }

        public DelayNavigateToMessage(NavigationTarget navigationTarget, Action actionToFireAfterNavigation)
            : base(navigationTarget, actionToFireAfterNavigation)
        {
            Delay = TimeSpan.FromSeconds(1);
        }

        private TimeSpan _delay;

        public TimeSpan Delay
        {
            get { return _delay; }
            set { _delay = value; }
        }
    }
}
