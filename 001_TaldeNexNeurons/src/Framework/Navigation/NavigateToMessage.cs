/*
 * Messenger message that names a navigation target and can carry either a data object or a
 * callback to run after navigating. Each constructor sets the target and at most one of those
 * extras, so the other stays null unless it is assigned later through its setter.
 */
using System;
using GalaSoft.MvvmLight.Messaging;

namespace TaldeNex.Neurons.Framework.Navigation
{
    public class NavigateToMessage : MessageBase
    {
        public NavigateToMessage(NavigationTarget navigationTarget)
        {
            NavigationTarget = navigationTarget;
        }
        
		/// <summary>
		/// Data is passed along with the navigation; ActionToFireAfterNavigation stays null.
		/// </summary>
		public NavigateToMessage(NavigationTarget navigationTarget, object data)
		{
			NavigationTarget = navigationTarget;
			Data = data;
		}

        /// <summary>
        /// Data stays null when this constructor is used.
        /// </summary>
        public NavigateToMessage(NavigationTarget navigationTarget, Action actionToFireAfterNavigation)
        {
            NavigationTarget = navigationTarget;
            ActionToFireAfterNavigation = actionToFireAfterNavigation;
        }

        private NavigationTarget _navigationTarget;
        public NavigationTarget NavigationTarget
        {
            get { return _navigationTarget; }
            set { _navigationTarget = value; }
        }

		private object _data;
		public object Data
		{
			get { return _data; }
			set { _data = value; }
		}

        private Action _actionToFireAfterNavigation;
        public Action ActionToFireAfterNavigation
        {
            get { return _actionToFireAfterNavigation; }
            set { _actionToFireAfterNavigation = value; }
        }
    }
}
