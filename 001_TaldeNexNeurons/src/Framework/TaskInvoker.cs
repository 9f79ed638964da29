/*
 * Opens the phone's browser and email compose tasks. Each method fills in the given fields and
 * shows its task at once. The two-argument SendEmail leaves the recipient for the user to fill in.
 */
using System.Windows;
using System.Windows.Controls;
using TaldeNex.Neurons.Framework;
using Microsoft.Phone.Tasks;

namespace TaldeNex.Neurons.Framework
{
    public class TaskInvoker : ITaskInvoker
    {
        public void OpenWebBrowser(string Url)
        {
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            webBrowserTask.URL = Url;
            webBrowserTask.Show();
        }

        public void SendEmail(string subject, string body)
        {
            var emailTask = new EmailComposeTask();
            emailTask.Subject = subject;
            emailTask.Body = body;
            emailTask.Show();
        }

        public void SendEmail(string toEmailAdress, string subject, string body)
        {
            var emailTask = new EmailComposeTask();
            emailTask.To = toEmailAdress;
            emailTask.Subject = subject;
            emailTask.Body = body;

            // Show hands control to the system task, and the app is deactivated while that task is
            // open.
            emailTask.Show();
        }
    }
}
