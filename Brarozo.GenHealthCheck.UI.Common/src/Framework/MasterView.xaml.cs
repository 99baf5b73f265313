/*
 * Code-behind for the master view: it only loads the XAML, whose named elements bind by name.
 */
namespace Brarozo.GenHealthCheck.UI.Framework
{
    using System.Windows.Controls;

    public partial class MasterView : UserControl
    {
        public MasterView()
        {
            this.InitializeComponent();
        }
    }
}
