/*
 * Creates the main window's view model from the given Navigator, sets it as the DataContext, lets
 * the header drag the window and shuts down the bootstrap dispatcher when the window closes.
 */
using System.Windows.Input;
using GarsaZa.Models;
using GarsaZa.ViewModels;

namespace GarsaZa.Views
{
    public partial class MainWindow
    {
        public MainWindowViewModel ViewModel { get; set; }
        public MainWindow(Navigator navigator)
        {
            InitializeComponent();
            ViewModel = new MainWindowViewModel(navigator);
            DataContext = ViewModel;
            // Closing the window shuts down the dispatcher held by SollenixBootstrap, which ends
            // its message loop.
            Closed += (sender, e) => SollenixBootstrap.Instance.Dispatcher.InvokeShutdown();
        }

        private void Header_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user move the window by pressing the left button on the header and
            // dragging.
            DragMove();
        }
    }
}
