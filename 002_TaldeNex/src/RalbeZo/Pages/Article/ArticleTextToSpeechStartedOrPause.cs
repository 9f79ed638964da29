/*
 * Defines a messenger message that carries a bool about article text-to-speech. It is built on
 * MVVM Light's GenericMessage, so it can be sent with no sender, with a sender, or with a sender
 * and a target.
 */
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using TaldeNex.Neurons.Framework.Helpers;
using TaldeNex.RalbeZo.Framework;
using TaldeNex.RalbeZo.ItemViewMoels;

namespace TaldeNex.RalbeZo.Pages.Article
{
    public class ArticleTextToSpeechStartedOrPause : GenericMessage<bool>
    {
        public ArticleTextToSpeechStartedOrPause(bool content) : base(content)
        {
        }

        public ArticleTextToSpeechStartedOrPause(object sender, bool content) : base(sender, content)
        {
        }

        public ArticleTextToSpeechStartedOrPause(object sender, object target, bool content) : base(sender, target, content)
        {
        }
    }
}
