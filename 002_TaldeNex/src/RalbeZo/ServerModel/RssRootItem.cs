/*
 * Root of the JSON feed payload that Json.NET fills; Value holds the item array.
 */
using Newtonsoft.Json;

namespace TaldeNex.RalbeZo.ServerModel
{
    public class RssRootItem
    {
        public RssValueItem Value { get; set; }
    }
}
