/*
 * Shares a link, a title and a text on Twitter or Facebook, or by email.
 */
namespace TaldeNex.RalbeZo.Services
{
    public interface ISocialShareService
    {
        void ShareOnTwitter(IShareableOnSocialNetworks data);
        void ShareOnFacebook(IShareableOnSocialNetworks data);
        void ShareViaEmail(IShareableOnSocialNetworks data);
    }
}
