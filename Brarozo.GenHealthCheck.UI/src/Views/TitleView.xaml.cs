/*
 * Code-behind for the title view. Its constructor only loads the XAML, whose text block binds to
 * AppTitle by name.
 */
namespace Brarozo.GenHealthCheck.UI.Views
{
    using System.Windows.Controls;
    using Brarozo.GenHealthCheck.Quavito;

    /// <summary>
    /// Logic for TitleView.xaml
    /// </summary>
    public partial class TitleView : UserControl
    {
        public TitleView()
        {
            this.InitializeComponent();
        }
    }
}
