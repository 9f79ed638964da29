/*
 * Data contract for one feed thumbnail, reading its size and image address from members named
 * "width", "height" and "url"; the property Heighet maps to "height".
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace TaldeNex.Neurons.ServerModel
{
    [DataContract]
    public class MediaThumbnailRssItem
    {
        #region DataMembers
        [DataMember(Name = "width")]
        public int Width { get; set; }

        [DataMember(Name = "height")]
        public int Heighet { get; set; }

        [DataMember(Name = "url")]
        public Uri Url { get; set; }
        #endregion
    }
}
