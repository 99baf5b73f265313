/*
 * Code-behind for the customer details screen: it only loads the XAML, whose named elements bind by name.
 */
namespace Brarozo.GenHealthCheck.UI.Common.Flows
{
    using System.Windows.Controls;

    public partial class StepCustomerDetailsView : UserControl
    {
        public StepCustomerDetailsView()
        {
            this.InitializeComponent();
        }
    }
}
