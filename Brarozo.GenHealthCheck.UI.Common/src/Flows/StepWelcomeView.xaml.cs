/*
 * Code-behind for the welcome screen: it only loads the XAML, whose named elements bind by name.
 */
namespace Brarozo.GenHealthCheck.UI.Common.Flows
{
    using System.Windows.Controls;

    public partial class StepWelcomeView : UserControl
    {
        public StepWelcomeView()
        {
            this.InitializeComponent();
        }
    }
}
