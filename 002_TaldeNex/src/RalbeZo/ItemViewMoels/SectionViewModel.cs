/*
 * Item view model for one section, holding a display name, an RSS name, an image URI and its list
 * of articles. Only those four properties are serialized to JSON. Both commands send a navigation
 * message to the section page with this instance as the payload.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Navigation;
using TaldeNex.RalbeZo.AppCore;
using TaldeNex.RalbeZo.Services;
using Newtonsoft.Json;

namespace TaldeNex.RalbeZo.ItemViewMoels
{
    /// <summary>
    /// With opt-in serialization, only members marked JsonProperty are written, so the commands are
    /// never serialized.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SectionViewModel
        : VViewModelBase
    {
        /// <summary>
        /// Needed so deserialization can create an instance and then fill its properties.
        /// </summary>
        public SectionViewModel()
        {}

        /// <summary>
        /// The image name defaults to the display name, so ("News", "news") gives the image path
        /// /Pages/Main/Assets/News.jpg.
        /// </summary>
        public SectionViewModel(string displayName, string rssName)
            : this(displayName, rssName, displayName)
        {
        }

        public SectionViewModel(string displayName, string rssName, string imageName)
        {
            DisplayName = displayName;
            RssName = rssName;
            // The name is concatenated as-is into a relative path under the main page assets with
            // a .jpg extension.
            ImageUri = new Uri("/Pages/Main/Assets/" + imageName + ".jpg", UriKind.Relative);
        }

        [JsonProperty]
        public string DisplayName { get; set; }

        [JsonProperty]
        public string RssName { get; set; }

        [JsonProperty]
        public Uri ImageUri { get; set; }

        public ICommand GoToSection
        {
            // A new command is built on every get and behaves exactly like NavigateToSection.
            get { return new RelayCommand(() => MessengerInstance.Send(new NavigateToMessage(PageSources.SectionPage, this))); }
        }

        private List<ArticleItemViewModel> _articles;
        [JsonProperty]
        public List<ArticleItemViewModel> ArticleViewModels
        {
            get
            {
                return _articles;
            }
            set
            {
                _articles = value;
                // Notifies on every assignment, even of the same list, but adding or removing
                // items inside the list raises nothing.
                this.RaisePropertyChanged(() => ArticleViewModels);
            }
        }

        public ICommand NavigateToSection
        {
            get { return new RelayCommand(() => MessengerInstance.Send(new NavigateToMessage(PageSources.SectionPage, this))); }
        }
    }
}
