using System.Windows.Controls;

namespace GarsaZa.Views
{
    /// <summary>
    /// Interaction logic for UninstallProgress.xaml
    /// </summary>
    public partial class UninstallProgress : UserControl
    {
        /// <summary>
        /// Builds the XAML layout; this view has no code-behind logic.
        /// </summary>
        public UninstallProgress()
        {
            InitializeComponent();
        }
    }
}
