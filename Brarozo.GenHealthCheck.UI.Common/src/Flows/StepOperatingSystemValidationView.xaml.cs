/*
 * Code-behind for the operating system warning screen: it only loads the XAML, whose named elements bind by name.
 */
namespace Brarozo.GenHealthCheck.UI.Common.Flows
{
    using System.Windows.Controls;

    public partial class StepOperatingSystemValidationView : UserControl
    {
        public StepOperatingSystemValidationView()
        {
            this.InitializeComponent();
        }
    }
}
