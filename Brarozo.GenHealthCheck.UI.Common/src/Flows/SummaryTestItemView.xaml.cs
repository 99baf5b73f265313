/*
 * Code-behind for the item view of one check: it only loads the XAML, whose named elements bind by name.
 */
namespace Brarozo.GenHealthCheck.UI.Common.Flows
{
    using System.Windows.Controls;

    public partial class SummaryTestItemView : UserControl
    {
        public SummaryTestItemView()
        {
            this.InitializeComponent();
        }
    }
}
