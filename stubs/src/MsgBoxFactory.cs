/*
 * Stand-in for the Brarozo.IfxLite WPF message box factory: shows the text in a WPF message box.
 */
using System.Windows;

namespace Brarozo.IfxLite.MsgBox.Wpf
{
    public class MsgBoxFactory
    {
        public MessageBoxResult Show(string text, string caption, MessageBoxButton buttons, MessageBoxImage image)
        {
            return MessageBox.Show(text, caption, buttons, image);
        }
    }
}
