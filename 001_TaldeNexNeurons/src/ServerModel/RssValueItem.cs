/*
 * A serialization contract that pairs a "title" string with an "items" array of RssItem. Members
 * missing from the input are left null.
 */
using System.Windows;
using System.Windows.Controls;
using TaldeNex.Neurons.Framework;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace TaldeNex.Neurons.ServerModel
{
    [DataContract]
    public class RssValueItem
    {
        [DataMember(Name = "title")]
        public string Title { get; set; }

        [DataMember(Name = "items")]
        public RssItem[] Items { get; set; }
    }

}
