// Stand-in for the Evvinor host's interface: the host's message box, here WPF's own.
using System.Windows;

namespace Evvinor.UI.Dialogs
{
    public static class EvvinorMessageBox
    {
        public static MessageBoxResult Show(Window owner, string text, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            return MessageBox.Show(owner, text, caption, button, icon, defaultResult);
        }
    }
}
