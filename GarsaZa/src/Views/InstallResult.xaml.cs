using System.Windows.Controls;

namespace GarsaZa.Views
{
    /// <summary>
    ///     Interaction logic for InstallResult.xaml
    /// </summary>
    public partial class InstallResult : UserControl
    {
        /// <summary>
        /// Builds the XAML layout; this view has no code-behind logic.
        /// </summary>
        public InstallResult()
        {
            InitializeComponent();
        }
    }
}
