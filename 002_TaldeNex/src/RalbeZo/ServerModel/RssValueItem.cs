/*
 * Middle level of the feed JSON, holding the array of feed items.
 */
using Newtonsoft.Json;

namespace TaldeNex.RalbeZo.ServerModel
{
    public class RssValueItem
    {
        public RssItem[] Items { get; set; }
    }
}
