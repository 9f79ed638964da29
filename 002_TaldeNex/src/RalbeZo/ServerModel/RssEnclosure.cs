using System;

namespace TaldeNex.RalbeZo.ServerModel
{
    /// <summary>
    /// The file a photo or radio item points at.
    /// </summary>
    public class RssEnclosure
    {
        public Uri Url { get; set; }
    }
}
