/*
 * Code-behind for the main window. Its constructor only loads the XAML, which hosts the master
 * view in a single content control named MasterView.
 */
namespace Brarozo.GenHealthCheck.UI.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Logic for ShellView.xaml
    /// 
    /// For Caliburn.Micro to perform view discovery, the ShellView class must have
    /// the same name as the ShellViewModel class, but with the "ViewModel" suffix replaced
    /// by "View".
    /// </summary>
    public partial class ShellView : System.Windows.Window
    {
        public ShellView()
        {
            this.InitializeComponent();
        }
    }
}
