namespace TaldeNex.RalbeZo.Services
{
    /// <summary>
    /// A video or radio item on the media hub. Tag is "IsVideo" or "IsRadio"; Source is the
    /// YouTube address or the MP3.
    /// </summary>
    public class ZuneHistoryItem
    {
        public ZuneHistoryItem(string title, string hubTitle, string imagePath, string source, string tag)
        {
            Title = title;
            HubTitle = hubTitle;
            ImagePath = imagePath;
            Source = source;
            Tag = tag;
        }

        public string Title { get; private set; }
        /// <summary>The line the media hub shows.</summary>
        public string HubTitle { get; private set; }
        public string ImagePath { get; private set; }
        public string Source { get; private set; }
        public string Tag { get; private set; }
        /// <summary>True when the app was started from the now playing tile, false for a history tile.</summary>
        public bool IsNowPlayingRestore { get; set; }
    }
}
