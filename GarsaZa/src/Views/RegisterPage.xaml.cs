using System.Windows.Controls;

namespace GarsaZa.Views
{
    /// <summary>
    ///     Interaction logic for RegisterPage.xaml
    /// </summary>
    public partial class RegisterPage : UserControl
    {
        /// <summary>
        /// Builds the XAML layout; this view has no code-behind logic.
        /// </summary>
        public RegisterPage()
        {
            InitializeComponent();
        }
    }
}
