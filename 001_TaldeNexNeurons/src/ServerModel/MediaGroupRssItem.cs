/*
 * Data contract for a feed media group. The member named "media:thumbnail" maps to an array of
 * thumbnail entries.
 */
using System.Runtime.Serialization;

namespace TaldeNex.Neurons.ServerModel
{
    [DataContract]
    public class MediaGroupRssItem
    {
        #region Pulic DataMembers

        [DataMember(Name = "media:thumbnail")]
        public MediaThumbnailRssItem[] MediaThumbnails { get; set; }

        #endregion
    }
}
