using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using TaldeNex.Neurons.Framework;
using TaldeNex.RalbeZo.Framework;
using TaldeNex.RalbeZo.ItemViewMoels;
using TaldeNex.RalbeZo.ServerModel;

namespace TaldeNex.RalbeZo.Services
{
    /// <summary>
    /// Turns the flat feed item list into sections and the articles under them.
    /// </summary>
    public class RssItemsToViewModelsTransformer : IRssItemsToViewModelsTransformer
    {
        private RootModel _CurrentModel;
        private Dictionary<string, IItem> _RssNameToViewModels;

        public RootModel Transform(RssRootItem rssItems)
        {
            // A null feed keeps the last model, so a failed parse leaves the old data in place.
            if (rssItems == null)
                return _CurrentModel;

            return _CurrentModel = new RootModel
            {
                Articles = GetArticles(rssItems),
                Sections = GetSections(rssItems)
            };
        }

        public Dictionary<string, IItem> RssNameToViewModels
        {
            get { return _RssNameToViewModels; }
        }

        private List<IItem> GetSections(RssRootItem rssRootItem)
        {
            // Rebuilt on every transform, so stale sections do not remain.
            _RssNameToViewModels = new Dictionary<string, IItem>();

            var sections = new List<IItem>();

            RssItem previousItem = null;
            foreach (var item in rssRootItem.Value.Items)
            {
                var newSection = GetNewSectionFromItem(item, previousItem);

                if (newSection != null)
                {
                    sections.Add(newSection);
                    // A repeated RssName overwrites the earlier lookup entry, but both sections
                    // stay in the list.
                    _RssNameToViewModels[newSection.RssName] = newSection;
                }
                
                previousItem = item;
            }

            return sections;
        }

        private SectionViewModel GetNewSectionFromItem(RssItem item, RssItem previousItem)
        {
            string displayName;
            string rssName;

            // A new section begins at the first item, or where a non-blank RssName differs from
            // the previous item's.
            if (previousItem == null ||
                !string.IsNullOrWhiteSpace(item.RssName) && item.RssName != previousItem.RssName)
            {
                if (string.IsNullOrWhiteSpace(item.Title))
                    return null;

                if (!item.Title.Contains('/'))
                    return null;

                rssName = item.RssName;
                // Takes the text after the first slash. "UN News Centre - Topics / Africa" gives
                // "Africa".
                displayName = item.Title.Replace("UN News Centre - ", "").Split('/')[1].Trim();
                if (displayName.Contains("en Français"))
                    return null;
                if (displayName.Contains(" - News"))
                    return null;

                if (item.RssName.Contains("presales"))
                    return null;
                if (item.RssName.Contains("news_centre"))
                    return null;

                var sectionViewModel = new SectionViewModel
                {
                    DisplayName = displayName,
                    RssName = rssName,
                    ImageUrl = item.ImageUrlRssName,
                    ArticleViewModels = null
                };

                return sectionViewModel;
            }
            

            return null;
        }

        private List<IItem> GetArticles(RssRootItem rssRootItem)
        {
            var articles = new List<IItem>();

            RssItem previousItem = null;
            foreach (var item in rssRootItem.Value.Items)
            {
                // Article items carry no RssName of their own. They belong to the section named on
                // the item just before them.
                var nestedRssName = previousItem == null ? null : previousItem.RssName;
                IItem currentSection = null;

                if (nestedRssName != null)
                {
                    if (RssNameToViewModels.ContainsKey(nestedRssName))
                        currentSection = RssNameToViewModels[nestedRssName];
                }

                // Only items with a blank RssName count as articles, and only when the item before
                // them names a known section.
                if (currentSection != null && string.IsNullOrWhiteSpace(item.RssName))
                {
                    var articleItem = new ArticleItemViewModel()
                        {
                            Title = item.Title,
                            Description = item.Description,
                            Link = item.Link,
                            Language = item.Language,
                            Guid = item.Guid,
                            PublicationDate = item.PublicationDate,
                            Storage = item.Storage,
                            ImageUrl = item.ImageUrl,
                            Section = currentSection
                        };
                    articles.Add(articleItem);
                    
                    
                    
                }

                previousItem = item;
            }

            return articles;
        }
    }
}
