using System.Windows.Controls;

namespace GarsaZa.Views
{
    /// <summary>
    /// Interaction logic for YandexPromo.xaml
    /// </summary>
    public partial class YandexPromo : UserControl
    {
        /// <summary>
        /// Builds the XAML layout; this view has no code-behind logic.
        /// </summary>
        public YandexPromo()
        {
            InitializeComponent();
        }
    }
}
