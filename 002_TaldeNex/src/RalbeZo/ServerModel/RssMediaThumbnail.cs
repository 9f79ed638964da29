/*
 * One thumbnail in a video's media group: its width and address.
 */
using System;

namespace TaldeNex.RalbeZo.ServerModel
{
    public class RssMediaThumbnail
    {
        public int Width { get; set; }
        public Uri Url { get; set; }
    }
}
