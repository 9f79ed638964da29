/*
 * Wraps Windows Phone launchers: it opens a URL in the system browser or opens a prefilled email
 * composer. Each call builds and shows a new task object.
 */
using Microsoft.Phone.Tasks;

namespace TaldeNex.Neurons.Framework
{
    public class TaskInvoker : ITaskInvoker
    {
        public void OpenWebBrowser(string Url)
        {
            var task = new WebBrowserTask() { URL = Url };
            task.Show();
        }

        /// <summary>
        /// No recipient is set, so the user fills in the address in the composer.
        /// </summary>
        public void SendEmail(string subject, string body)
        {
            EmailComposeTask emailComposeTask = new EmailComposeTask();
            emailComposeTask.Subject = subject;
            emailComposeTask.Body = body;
            emailComposeTask.Show();
        }

        /// <summary>
        /// The To field is set as well, so the composer opens already addressed.
        /// </summary>
        public void SendEmail(string toEmailAdress, string subject, string body)
        {
            EmailComposeTask emailComposeTask = new EmailComposeTask();
            emailComposeTask.To = toEmailAdress;
            emailComposeTask.Subject = subject;
            emailComposeTask.Body = body;
            emailComposeTask.Show();
        }
    }
}
