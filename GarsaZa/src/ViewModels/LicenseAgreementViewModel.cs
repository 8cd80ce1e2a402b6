/*
 * Backs the license page. Next and Cancel forward to the shared navigator, and in quiet mode the
 * page moves on by itself as soon as it is shown.
 */
namespace GarsaZa.ViewModels
{
    using System.Windows.Input;

    using GarsaZa.Command;
    using GarsaZa.Models;
    using GarsaZa.Properties;

    public class LicenseAgreementViewModel : ViewModelBase
    {
        #region Fields

        private readonly Navigator m_Navigator;

        #endregion

        #region Properties

        public override string DisplayName
        {
            get
            {
                return Resources.SlideLicensePageName;
            }
        }

        public override void OnShowView()
        {
            base.OnShowView();
            // Quiet installs skip the page without waiting for acceptance.
            if (StartupFlags.Quiet)
            {
                this.m_Navigator.Next();
            }
        }

        public ICommand Next
        {
            get
            {
                // Each read creates a new command that wraps the navigator's Next.
                return new DelegateCommand(this.m_Navigator.Next);
            }
        }

        public ICommand Cancel
        {
            get
            {
                return new DelegateCommand(this.m_Navigator.Cancel);
            }
        }

        #endregion

        #region Construction

        public LicenseAgreementViewModel(Navigator navigator)
        {
            this.m_Navigator = navigator;
        }

        #endregion
    }
}
