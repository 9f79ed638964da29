// Stand-in for an outside control that the apps' XAML names: a ListBox that defers loading its
// items. Nothing is drawn here, so it is a ListBox.
namespace Delay
{
    public class DeferredLoadListBox : System.Windows.Controls.ListBox
    {
    }
}
