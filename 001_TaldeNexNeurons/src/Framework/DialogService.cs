/*
 * Wraps MessageBox behind IDialogService. Two methods block and return the user's choice, while
 * ShowMessageBox queues the box on the UI thread and returns at once.
 */
using System.Windows;
using TaldeNex.Neurons.Framework.Helpers;

namespace TaldeNex.Neurons.Framework
{
    /// <summary>
    /// Handles showing to users.
    /// </summary>
    public class DialogService : IDialogService
    {
        public MessageBoxResult ShowMessageBoxReturnResult(string Text, string Header, MessageBoxButton Buttons)
        {
            return MessageBox.Show(Text, Header, Buttons);
           
        }

        public bool ShowOkCancel(string Header, string Text)
        {
            // Header comes first here but second in MessageBox.Show, so the arguments are swapped
            // on purpose.
            return MessageBox.Show(Text, Header, MessageBoxButton.OKCancel) == MessageBoxResult.OK;           
        }

        public void ShowMessageBox(string Text, string Header, MessageBoxButton Buttons)
        {
            // This returns before the box appears, so the button pressed cannot be read.
            DispatcherHelper.BeginInvokeOnUIThread(() => MessageBox.Show(Text, Header, Buttons));
        }
    }
}
