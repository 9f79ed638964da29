/*
 * Shows a message box with a text, a header and chosen buttons.
 */
using System.Windows;

namespace TaldeNex.Neurons.Framework
{
    public interface IDialogService
    {
        void ShowMessageBox(string Text, string Header, MessageBoxButton Buttons = MessageBoxButton.OK);
    }
}
