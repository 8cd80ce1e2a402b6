using System.Windows.Controls;

namespace GarsaZa.Views
{
    /// <summary>
    ///     Interaction logic for UninstallBegin.xaml
    /// </summary>
    public partial class UninstallBegin : UserControl
    {
        /// <summary>
        /// Builds the XAML layout; this view has no code-behind logic.
        /// </summary>
        public UninstallBegin()
        {
            InitializeComponent();
        }
    }
}
