using System;

namespace TaldeNex.RalbeZo.Services
{
    /// <summary>
    /// What a share sends: the link, its title and the text.
    /// </summary>
    public interface IShareableOnSocialNetworks
    {
        Uri Link { get; }
        string Title { get; }
        string Content { get; }
    }
}
