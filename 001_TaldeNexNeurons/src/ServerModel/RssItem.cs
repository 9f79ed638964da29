/*
 * Data contract for one feed entry, mapping serialized names such as "id", "neuron" and
 * "media:group" onto properties. The neuron tag decides the group flags and the display name.
 * ScienceDump entries take their thumbnail and playable link from their own fields. Other entries
 * pick media thumbnails by width, 120 for the small image and 320 for the large one, and play the
 * id link. ToVideoItemViewModel combines these into a new view model on every read.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using TaldeNex.Neurons.Pages.Main;

namespace TaldeNex.Neurons.ServerModel
{
    [DataContract]
    public class RssItem
    {
        [DataMember(Name = "id")]
        public Uri YouTubeLink { get; set; }

        [DataMember(Name = "neuron")]
        public string NeuronIdentifier { get; set; }

        /// <summary>
        /// Matches are exact and case-sensitive. An unknown or null tag makes all four flags false
        /// and GroupDisplayName empty.
        /// </summary>
        public bool IsRSA { get { return NeuronIdentifier == "RSA"; } }
        public bool IsTED { get { return NeuronIdentifier == "TED"; } }
        public bool IsScienceDump { get { return NeuronIdentifier == "ScienceDump"; } }
        public bool IsForaTV { get { return NeuronIdentifier == "FORA"; } }

        [DataMember(Name = "link")]
        public Uri ExternalLink { get; set; }

        [DataMember(Name = "title")]
        public string Title { get; set; }

        [DataMember(Name = "published")]
        public DateTime PublicationDate { get; set; }

        [DataMember(Name = "thumbnail")]
        public Uri ScienceDumpThumbnail { get; set; }

        [DataMember(Name = "media:group")]
        public MediaGroupRssItem MediaGroup { get; set; }

        public Uri Thumbnail
        {
            get
            {
                if (IsScienceDump)
                    return ScienceDumpThumbnail;
                // Items other than ScienceDump need MediaGroup set. Given thumbnails of widths 90,
                // 120 and 480, the 120 one is used; with none at 120, the result is null.
                var thumbnail = MediaGroup.MediaThumbnails.FirstOrDefault(t => t.Width == 120);
                return thumbnail == null ? null : thumbnail.Url;
            }
        }

        /// <summary>
        /// For ScienceDump entries, the playable link and ExternalLink are the same URI.
        /// </summary>
        public Uri FinalYouTubeLink { get { return IsScienceDump ? ExternalLink : YouTubeLink; } }

        public string GroupDisplayName
        {
            get
            {
                if (IsTED)
                    return "TED Talks";
                if (IsRSA)
                    return "The RSA";
                if (IsForaTV)
                    return "FORA.tv";
                if (IsScienceDump)
                    return "Science Dump";
                return string.Empty;
            }
        }
        
        public VideoItemViewModel ToVideoItemViewModel
        {
            get { return new VideoItemViewModel(Thumbnail, FinalYouTubeLink, ExternalLink, Title, GroupDisplayName, HighResImageUrl); }
        }

        protected Uri HighResImageUrl
        {
            get
            {
                if (IsScienceDump)
                    return ScienceDumpThumbnail;
                var thumbnail = MediaGroup.MediaThumbnails.FirstOrDefault(t => t.Width == 320);
                return thumbnail == null ? null : thumbnail.Url;
            }
        }
    }
}
