/*
 * A serialization contract for an object that holds one text value, read from or written to the
 * member named "content".
 */
using System.Windows;
using System.Windows.Controls;
using TaldeNex.Neurons.Framework;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Net.NetworkInformation;

namespace TaldeNex.Neurons.ServerModel
{
    [DataContract]
    public class RssMediaTitle
    {
        [DataMember(Name = "content")]
        public string Content { get; set; }
    }

}
