using System.Windows.Navigation;
using GalaSoft.MvvmLight.Messaging;
using TaldeNex.RalbeZo.Framework;

namespace TaldeNex.Neurons.Framework.Navigation
{
    /// <summary>
    /// A message class that reports when the system starts navigating to a different URI.
    /// </summary>
    public class NavigatingMessage : GenericMessage<NavigatingCancelEventArgs>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NavigatingMessage"/> class.
        /// </summary>
        /// <param name="content">The event arguments provided with a
        /// <see cref="Frame.Navigating"/> event.</param>
        public NavigatingMessage(NavigatingCancelEventArgs content) : base(content) { }
    }
}
