/*
 * Holds one RSS item deserialized with Json.NET. Properties are matched by name, except
 * MediaGroup, which is read from the "media:group" key.
 */
using System;
using Newtonsoft.Json;

namespace TaldeNex.RalbeZo.ServerModel
{
    public class RssItem
    {
        public string Section { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public RssContentItem ImageUrl { get; set; }

        public RssContentItem Html { get; set; }

        public Uri Link { get; set; }

        public RssEnclosure Enclosure { get; set; }

        [JsonProperty("media:group")]
        public RssMediaGroup MediaGroup { get; set; }
    }
}
