/*
 * Code-behind for the screen of a step with checks: it only loads the XAML, whose named elements bind by name.
 */
namespace Brarozo.GenHealthCheck.UI.Common.Flows
{
    using System.Windows.Controls;

    public partial class StepWithTestsView : UserControl
    {
        public StepWithTestsView()
        {
            this.InitializeComponent();
        }
    }
}
