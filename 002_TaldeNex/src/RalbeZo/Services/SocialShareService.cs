/*
 * Shares an item's title and link. For Twitter and Facebook it sends a NavigateToMessage that
 * opens the in-app web browser page on the site's mobile share URL; for email it opens the phone's
 * composer with prefilled text.
 */
using System;
using System.Net;
using GalaSoft.MvvmLight.Messaging;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Helpers;
using TaldeNex.Neurons.Framework.Messages;
using TaldeNex.RalbeZo.AppCore;
using TaldeNex.Neurons.Framework.Navigation;
using TaldeNex.RalbeZo.ItemViewMoels;
using Ninject;

namespace TaldeNex.RalbeZo.Services
{
    public class SocialShareService : ISocialShareService
    {
        [Inject]
        public IMessenger MessengerInstance { get; set; }

        [Inject]
        public ITaskInvoker TaskInvoker { get; set; }

        /// <summary>
        /// Title and link are URL-encoded so characters like &amp; and # can't split the query; a
        /// title "A&amp;B" becomes "A%26B" and spaces become "+". The attribution text is appended
        /// outside UrlEncode, and OriginalString passes the link as it was given.
        /// </summary>
        public void ShareOnTwitter(IShareableOnSocialNetworks data)
        {
            MessengerInstance.Send(
                new NavigateToMessage(PageSources.WebBrowserPage,
                                      new Uri(string.Format("http://m.twitter.com/share?url={0}&text={1}",
                                                  HttpUtility.UrlEncode(data.Link.OriginalString),
                                                  HttpUtility.UrlEncode(data.Title) + " via @TaldeNex's @UN news app @ "
                                                  ), UriKind.Absolute)));
        }

        /// <summary>
        /// u carries the encoded link and t the encoded title.
        /// </summary>
        public void ShareOnFacebook(IShareableOnSocialNetworks data)
        {
            MessengerInstance.Send(
                new NavigateToMessage(PageSources.WebBrowserPage,
                                      new Uri(string.Format("http://m.facebook.com/sharer.php?u={0}&t={1}",
                                                    HttpUtility.UrlEncode(data.Link.OriginalString),
                                                    HttpUtility.UrlEncode(data.Title)), UriKind.Absolute)));
        }

        /// <summary>
        /// Uses the overload without a recipient, so the user picks the address. The body has a
        /// greeting, the title, the link after a tab and "@", then the item's Content, with blank
        /// lines between the parts.
        /// </summary>
        public void ShareViaEmail(IShareableOnSocialNetworks data)
        {
            TaskInvoker.SendEmail(data.Title,
                                  "Hi, " + Environment.NewLine + Environment.NewLine +
                                  "I wanted to share this link from the Windows Phone 7 \"RalbeZo\" app with you:" + Environment.NewLine+ Environment.NewLine +
                                  data.Title + Environment.NewLine +
                                  "\t @ " + data.Link + Environment.NewLine +
                                  Environment.NewLine + data.Content);
        }
    }
}
