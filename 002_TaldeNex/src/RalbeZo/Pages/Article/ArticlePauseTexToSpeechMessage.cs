/*
 * Message that carries no data; receivers act on its type alone.
 */
using GalaSoft.MvvmLight.Messaging;

namespace TaldeNex.RalbeZo.Pages.Article
{
    public class ArticlePauseTexToSpeechMessage : MessageBase
    {

    }
}
