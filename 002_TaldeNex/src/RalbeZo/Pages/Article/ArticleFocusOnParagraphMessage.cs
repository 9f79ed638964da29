/*
 * Messenger message that carries a string through GenericMessage to subscribers of this type.
 */
using GalaSoft.MvvmLight.Messaging;

namespace TaldeNex.RalbeZo.Pages.Article
{
    public class ArticleFocusOnParagraphMessage : GenericMessage<string>
    {
        public ArticleFocusOnParagraphMessage(string content) : base(content) { }
    }
}
