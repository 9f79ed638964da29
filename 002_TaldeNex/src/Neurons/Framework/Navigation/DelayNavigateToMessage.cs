using System;
using GalaSoft.MvvmLight.Messaging;

namespace TaldeNex.Neurons.Framework.Navigation
{
    /// <summary>
    /// Subclass of the NavigateToMessage class that allows you to delay the navigation 
    /// event occurring until after the Delay period has passed.
    /// </summary>
    public class DelayNavigateToMessage : NavigateToMessage
    {
        /// <summary>
        /// Gets or sets the delay duration.
        /// </summary>
        /// <value>The delay.</value>
        public TimeSpan Delay { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelayNavigateToMessage"/> class with a default 1 second delay duration.
        /// </summary>
        /// <param name="navigationTarget">The navigation target.</param>
        public DelayNavigateToMessage(NavigationTarget navigationTarget)
            : this(navigationTarget, TimeSpan.FromSeconds(1))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelayNavigateToMessage"/> class.
        /// </summary>
        /// <param name="navigationTarget">The navigation target.</param>
        /// <param name="delay">The delay.</param>
        public DelayNavigateToMessage(NavigationTarget navigationTarget, TimeSpan delay)
            : base(navigationTarget)
        {
            // The delay is only stored here; whoever handles the message must apply it.
            Delay = delay;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelayNavigateToMessage"/> class with a default 1 second delay duration.
        /// </summary>
        /// <param name="navigationTarget">The navigation target.</param>
        /// <param name="actionToFireAfterNavigation">The action to fire after navigation.</param>
        public DelayNavigateToMessage(NavigationTarget navigationTarget, Action actionToFireAfterNavigation)
            : base(navigationTarget, actionToFireAfterNavigation)
        {
            // set default delay duration
            Delay = TimeSpan.FromSeconds(1);
        }
    }
}
