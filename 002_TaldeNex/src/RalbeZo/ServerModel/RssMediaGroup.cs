using Newtonsoft.Json;

namespace TaldeNex.RalbeZo.ServerModel
{
    /// <summary>
    /// A video item's "media:group", with its thumbnails under "media:thumbnail".
    /// </summary>
    public class RssMediaGroup
    {
        [JsonProperty("media:thumbnail")]
        public RssMediaThumbnail[] Thumbnails { get; set; }
    }
}
