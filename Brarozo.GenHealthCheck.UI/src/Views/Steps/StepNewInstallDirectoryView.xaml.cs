/*
 * Code-behind for the install folder step view. Its constructor only loads the XAML, whose named
 * text box and button bind by name.
 */
namespace Brarozo.GenHealthCheck.UI.Views.Steps
{
    using System.Windows.Controls;

    /// <summary>
    /// Logic for StepNewInstallDirectoryView.xaml
    /// </summary>
    public partial class StepNewInstallDirectoryView : UserControl
    {
        public StepNewInstallDirectoryView()
        {
            this.InitializeComponent();
        }
    }
}
