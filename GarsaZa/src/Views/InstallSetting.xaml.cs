using System.Windows.Controls;

namespace GarsaZa.Views
{
    /// <summary>
    ///     Interaction logic for InstallSetting.xaml
    /// </summary>
    public partial class InstallSetting : UserControl
    {
        /// <summary>
        /// Builds the XAML layout; this view has no code-behind logic.
        /// </summary>
        public InstallSetting()
        {
            InitializeComponent();
        }
    }
}
