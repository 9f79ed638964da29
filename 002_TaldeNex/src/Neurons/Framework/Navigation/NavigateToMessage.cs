/*
 * A messenger message that asks for navigation to a NavigationTarget. It can optionally carry data
 * for the target page or an action to run once navigation finishes.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
namespace TaldeNex.Neurons.Framework.Navigation
{
    public class NavigateToMessage : MessageBase
    {
        public NavigateToMessage(NavigationTarget navigationTarget)
        {
            NavigationTarget = navigationTarget;
        }

        /// <summary>
        /// Data rides along with the request. For example, GoToWebsite passes an absolute Uri here.
        /// </summary>
        public NavigateToMessage(NavigationTarget navigationTarget, object data)
        {
            NavigationTarget = navigationTarget;
            Data = data;
        }
        /// <summary>
        /// No constructor takes both data and an action. To send both, set the other property after
        /// construction.
        /// </summary>
        public NavigateToMessage(NavigationTarget navigationTarget, Action actionToFireAfterNavigation)
        {
            NavigationTarget = navigationTarget;
            ActionToFireAfterNavigation = actionToFireAfterNavigation;
        }
        
        public NavigationTarget NavigationTarget{get;set;}
        public object Data { get; set; }
        public Action ActionToFireAfterNavigation { get; set; }
    }

}
