namespace TaldeNex.RalbeZo.ServerModel
{
    /// <summary>
    /// A feed element whose text is under "content", such as imageurl and html.
    /// </summary>
    public class RssContentItem
    {
        public string Content { get; set; }
    }
}
