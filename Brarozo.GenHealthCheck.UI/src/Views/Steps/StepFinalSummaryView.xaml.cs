/*
 * Code-behind for the final summary step view. Construction only loads the XAML grid, whose named
 * elements bind by name to the summary view model.
 */
namespace Brarozo.GenHealthCheck.UI.Views.Steps
{
    using System.Windows.Controls;

    /// <summary>
    /// Logic for StepFinalSummaryView.xaml
    /// </summary>
    public partial class StepFinalSummaryView : UserControl
    {
        public StepFinalSummaryView()
        {
            this.InitializeComponent();
		}
    }
}
