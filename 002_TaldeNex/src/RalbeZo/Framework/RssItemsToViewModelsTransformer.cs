/*
 * Turns a parsed RSS feed into the RootModel the pages bind to. It sorts items into photo, video,
 * radio, latest and article lists by an exact, case-sensitive match on each item's Section. Items
 * whose Section matches none of the five names are dropped, each list keeps feed order, and
 * 'latest' and 'article' share one article conversion. Video conversion can return null, and those
 * nulls are filtered out before the list is stored, so Videos can hold fewer entries than the feed
 * has video items.
 */
using System;
using System.Linq;
using System.Net;
using System.Collections.Generic;
using TaldeNex.Neurons.Framework;
using TaldeNex.RalbeZo.Pages.Article;
using TaldeNex.RalbeZo.Pages.Main;
using TaldeNex.RalbeZo.Pages.Video;
using TaldeNex.RalbeZo.ServerModel;
using TaldeNex.RalbeZo.ItemViewMoels;

namespace TaldeNex.RalbeZo.Framework
{
    public class RssItemsToViewModelsTransformer : IRssItemsToViewModelsTransformer
    {
        public RootModel Transform(RssRootItem root)
        {
            var model = new RootModel();
            model.Photos = root.Value.Items.Where(r => r.Section == "photos").Select(ConvertToPhoto).ToList();
            IEnumerable<VideoItemViewModel> videos = root.Value.Items.Where(r => r.Section == "videos").Select(ConvertToVideo); 
            model.Videos = videos.Where(item => item != null).ToList();
            model.Radio = root.Value.Items.Where(r => r.Section == "radio").Select(ConvertToRadio).ToList();
            model.Latest = root.Value.Items.Where(r => r.Section == "latest").Select(ConvertToArticle).ToList();
            model.Articles = root.Value.Items.Where(r => r.Section == "article").Select(ConvertToArticle).ToList();

            return model;
        }

        private PhotoItemViewModel ConvertToPhoto(RssItem rssItem)
        {
            return new PhotoItemViewModel()
                       {
                           Title = rssItem.Title,
                           ImageUri = rssItem.Enclosure.Url,
                           Description = rssItem.Description,
                           Link = rssItem.Link
                       };
        }

        /// <summary>
        /// Returns null instead of throwing when thumbnail data, or its 120-pixel thumbnail, is
        /// absent.
        /// </summary>
        private VideoItemViewModel ConvertToVideo(RssItem rssItem)
        {
            if (rssItem.MediaGroup == null || rssItem.MediaGroup.Thumbnails == null || !rssItem.MediaGroup.Thumbnails.Any(m => m.Width == 120))
            {
                return null;
            }
            
            // First cannot fail here because the Any check above proved a 120-wide thumbnail
            // exists; with several, the earliest in the list is used.
            return new VideoItemViewModel()
                       {
                           Title = rssItem.Title,
                           YouTubeUrl = rssItem.Link,
                           ImageUri = rssItem.MediaGroup.Thumbnails.First(m => m.Width == 120).Url
                       };
        }

        private RadioItemViewModel ConvertToRadio(RssItem rssItem)
        {
            return new RadioItemViewModel()
                       {
                           Title = rssItem.Title,
                           Mp3Uri = rssItem.Enclosure.Url
                       };
        }
        private ArticleItemViewModel ConvertToArticle(RssItem rssItem)
        {
            // Html content is HTML-decoded, with an empty string when the item has no Html
            // element; ImageUrl stays null when absent, and otherwise its content must be an
            // absolute URI or the Uri constructor throws.
            return new ArticleItemViewModel()
                       {
                           HtmlContent = rssItem.Html != null ? HttpUtility.HtmlDecode(rssItem.Html.Content) : string.Empty,
                           Title = rssItem.Title,
                           Link = rssItem.Link,
                           ImageUrl = rssItem.ImageUrl != null ? new Uri(rssItem.ImageUrl.Content, UriKind.Absolute) : null
                       };
        }

    }
}
