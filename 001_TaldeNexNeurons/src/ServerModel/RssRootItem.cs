/*
 * Data-contract model of a server response holding a count and a value; Items forwards Value.Items
 * and throws when Value is absent.
 */
using System.Runtime.Serialization;

namespace TaldeNex.Neurons.ServerModel
{
    [DataContract]
    public class RssRootItem
    {
        [DataMember(Name = "count")]
        public int Count { get; set; }

        [DataMember(Name = "value")]
        public RssValueItem Value { get; set; }

        public RssItem[] Items
        {
            get
            {
                return Value.Items;
            }
        }
    }
}
