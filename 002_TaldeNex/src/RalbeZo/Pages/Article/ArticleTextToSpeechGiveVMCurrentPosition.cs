/*
 * Empty message class whose type alone is the signal sent.
 */
using GalaSoft.MvvmLight.Messaging;

namespace TaldeNex.RalbeZo.Pages.Article {
    public class ArticleTextToSpeechGiveVMCurrentPosition : MessageBase {
    }
}
