/*
 * Code-behind for the step activity view. Its constructor only loads the paired XAML layout, whose
 * named elements Caliburn.Micro binds by name.
 */
namespace Brarozo.GenHealthCheck.UI.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Logic for StepActivityView.xaml
    /// </summary>
    public partial class StepActivityView : UserControl
    {
        public StepActivityView()
        {
            this.InitializeComponent();
		}
    }
}
