/*
 * Opens a web address, or starts an email with or without a recipient.
 */
namespace TaldeNex.Neurons.Framework
{
    public interface ITaskInvoker
    {
        void OpenWebBrowser(string Url);
        void SendEmail(string subject, string body);
        void SendEmail(string toEmailAdress, string subject, string body);
    }
}
