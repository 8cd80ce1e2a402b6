using System.Windows.Controls;

namespace GarsaZa.Views
{
    /// <summary>
    ///     Interaction logic for InstallProgress.xaml
    /// </summary>
    public partial class InstallProgress : UserControl
    {
        /// <summary>
        /// Builds the XAML layout; this view has no code-behind logic.
        /// </summary>
        public InstallProgress()
        {
            InitializeComponent();
        }
    }
}
