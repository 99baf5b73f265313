/*
 * Code-behind for the licence screen: it loads the view model's RTF licence text into the rich
 * text box, which cannot bind to it.
 */
namespace Brarozo.GenHealthCheck.UI.Common.Flows
{
    using System.IO;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    public partial class StepLicenceAgreementView : UserControl
    {
        public StepLicenceAgreementView()
        {
            this.InitializeComponent();
            this.Loaded += this.OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as StepLicenceAgreementViewModel;
            if (viewModel != null && viewModel.LicenceTextRTF != null)
            {
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(viewModel.LicenceTextRTF)))
                {
                    var document = this.LicenceText.Document;
                    new TextRange(document.ContentStart, document.ContentEnd).Load(stream, DataFormats.Rtf);
                }
            }
        }
    }
}
