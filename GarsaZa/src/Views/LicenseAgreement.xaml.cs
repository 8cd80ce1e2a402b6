/*
 * Loads the license, stored as an RTF byte resource, into the LicensePresenter rich-text document
 * when the control is constructed.
 */
using System.IO;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using GarsaZa.Properties;


namespace GarsaZa.Views
{
    /// <summary>
    ///     Interaction logic for LicenseAgreement.xaml
    /// </summary>
    public partial class LicenseAgreement : UserControl
    {
        public LicenseAgreement()
        {
            InitializeComponent();

            // Must run after InitializeComponent, which creates LicensePresenter.
            LoadLicense();
        }

        private void LoadLicense()
        {
            var ms = new MemoryStream();
            var license = Properties.Resources.license;
            // The range covers the whole document, so Load replaces all of its contents.
            var range = new TextRange(LicensePresenter.Document.ContentStart, LicensePresenter.Document.ContentEnd);
            ms.Write(license, 0, license.Length);
            // Write leaves the position at the end, so without this rewind Load would read
            // nothing.
            ms.Seek(0, SeekOrigin.Begin);
            range.Load(ms, DataFormats.Rtf);
        }
    }
}
