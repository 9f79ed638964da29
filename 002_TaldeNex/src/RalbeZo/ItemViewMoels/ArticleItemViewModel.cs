/*
 * View model for one article, serialized opt-in so that JSON reads and writes only HtmlContent,
 * Title, ImageUrl, Link and PublicationDateString. Title is passed through StringHelper.CleanHtml
 * on every set. ArticleText, Content and Paragraphs are recomputed from HtmlContent on each read.
 * NavigateToArticle sends a NavigateToMessage carrying the article page and this instance through
 * the messenger.
 */
using System;
using Newtonsoft.Json;
using TaldeNex.Neurons.Framework.Helpers;
using TaldeNex.Neurons.Framework;
using GalaSoft.MvvmLight.Command;
using TaldeNex.Neurons.Framework.Navigation;
using System.Windows.Input;
using TaldeNex.RalbeZo.AppCore;
using System.Text.RegularExpressions;
using System.Linq;

namespace TaldeNex.RalbeZo.ItemViewMoels
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ArticleItemViewModel : VViewModelBase, Services.IShareableOnSocialNetworks
    {
        string _title = null;

        [JsonProperty]
        public string HtmlContent { get; set; }

        [JsonProperty]
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = StringHelper.CleanHtml(value);
            }
        }

        public string Content
        {
            get
            {
                return ArticleText;
            }
        }
        
        [JsonProperty]
        public Uri ImageUrl { get; set; }

        [JsonProperty]
        public Uri Link { get; set; }

        [JsonProperty]
        public string PublicationDateString { get; set; }

        public string ArticleText
        {
            get
            {
                // Replacing <p> with a blank line before tags are stripped keeps the paragraph
                // breaks that Paragraphs splits on.
                return StripHtmlTags(StringHelper.CleanHtml(HtmlContent).Replace("<p>", Environment.NewLine + Environment.NewLine));
            }
        }

        public string[] Paragraphs
        {
            get
            {
                // Splits on blank lines and drops pieces that are empty or whitespace only.
                return ArticleText.Split(new[] { Environment.NewLine + Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Where(s => !string.IsNullOrEmpty(s.Trim())).ToArray();
            }
        }

        public string StripHtmlTags(string text)
        {
            // The lazy match removes each tag up to its first '>', including tags that span
            // newlines.
            return Regex.Replace(text, "<(.|\\n)*?>", string.Empty);
        }

        public ICommand NavigateToArticle
        {
            get
            {
                // A new command is built on every read of this property.
                return new RelayCommand(() => MessengerInstance.Send<NavigateToMessage>(new NavigateToMessage(PageSources.ArticlePage, this)));
            }
        }
    }
}
