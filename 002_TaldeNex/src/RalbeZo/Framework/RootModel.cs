/*
 * Plain container for five lists of item view models: photos, radio, latest articles, articles and
 * videos. It has only get/set properties and no logic, so whatever code fills it decides what each
 * list holds.
 */
using System.Collections.Generic;
using TaldeNex.RalbeZo.ItemViewMoels;
namespace TaldeNex.RalbeZo.Framework
{
    public class RootModel
    {
        /// <summary>
        /// There is no constructor, so every list starts null; readers must handle null until a
        /// setter runs.
        /// </summary>
        List<PhotoItemViewModel> photos;
        public List<PhotoItemViewModel> Photos
        {
            get { return photos; }
            // Each setter stores the caller's list reference itself.
            set { photos = value; }
        }

        List<RadioItemViewModel> radio;
        public List<RadioItemViewModel> Radio
        {
            get { return radio; }
            set { radio = value; }
        }

        /// <summary>
        /// Latest and Articles share the ArticleItemViewModel type and differ only by property
        /// name.
        /// </summary>
        List<ArticleItemViewModel> latest;
        public List<ArticleItemViewModel> Latest
        {
            get { return latest; }
            set { latest = value; }
        }

        List<ArticleItemViewModel> articles;
        public List<ArticleItemViewModel> Articles
        {
            get { return articles; }
            set { articles = value; }
        }

        List<VideoItemViewModel> videos;
        public List<VideoItemViewModel> Videos
        {
            get { return videos; }
            set { videos = value; }
        }
    }
}
