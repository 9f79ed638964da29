/*
 * Messenger message carrying the Uri that a web browser page should open.
 */
using System;
using GalaSoft.MvvmLight.Messaging;

namespace TaldeNex.Neurons.Pages.WebBrowser {
    public class NavigateWebBrowserToMessage : GenericMessage<Uri> {
        public NavigateWebBrowserToMessage(Uri content) : base(content) { }
    }
}
