/*
 * Code-behind for the installer screen: it only loads the XAML, whose named elements bind by name.
 */
namespace Brarozo.GenHealthCheck.UI.Common.Flows
{
    using System.Windows.Controls;

    public partial class StepRunInstallerView : UserControl
    {
        public StepRunInstallerView()
        {
            this.InitializeComponent();
        }
    }
}
