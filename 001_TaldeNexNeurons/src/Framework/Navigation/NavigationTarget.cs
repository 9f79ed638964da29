namespace TaldeNex.Neurons.Framework.Navigation
{
    /// <summary>
    /// A page to navigate to: a page name such as "Search", or a page path starting with "/".
    /// </summary>
    public class NavigationTarget
    {
        public NavigationTarget(string pageName)
        {
            PageName = pageName;
        }

        public string PageName { get; private set; }

        public bool IsFullPath
        {
            get { return PageName.StartsWith("/"); }
        }
    }
}
