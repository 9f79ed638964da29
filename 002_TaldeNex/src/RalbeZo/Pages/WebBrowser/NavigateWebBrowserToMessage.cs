/*
 * Message carrying the Uri that a web browser page should navigate to, exposed as Content.
 */
using System;
using GalaSoft.MvvmLight.Messaging;

namespace TaldeNex.RalbeZo.Pages.WebBrowser
{
    public class NavigateWebBrowserToMessage : GenericMessage<Uri>
    {
        public NavigateWebBrowserToMessage(Uri content) : base(content)
        {
        }
    }
}
