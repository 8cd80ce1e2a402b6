/*
 * Backs the first uninstall page. The user chooses whether settings are removed, and that choice
 * goes straight into a bootstrapper variable. Next and Cancel forward to the navigator, and quiet
 * mode moves on as soon as the page is shown.
 */
namespace GarsaZa.ViewModels
{
    using System.Windows.Input;

    using GarsaZa.Command;
    using GarsaZa.Models;
    using GarsaZa.Properties;

    internal class UninstallBeginViewModel : ViewModelBase
    {
        #region Fields
        private readonly Navigator m_Navigator;

        private bool m_RemoveSettings;
        #endregion
        public UninstallBeginViewModel(Navigator navigator)
        {
            this.m_Navigator = navigator;
        }

        public override string DisplayName
        {
            get
            {
                return Resources.SlideUninstallBeginName;
            }
        }

        public override void OnShowView()
        {
            base.OnShowView();

            // In quiet mode DeleteSettings is never set by this class, so it writes no
            // REMOVE_SETTINGS value.
            if (StartupFlags.Quiet)
            {
                this.m_Navigator.Next();
            }
        }

        public bool DeleteSettings
        {
            get
            {
                return this.m_RemoveSettings;
            }

            set
            {
                this.m_RemoveSettings = value;
                SollenixBootstrap.Instance.Logger.Message("Set delete settings to: {0}.", value);
                // Every set writes the variable at once, as YES_VALUE or NO_VALUE; no property
                // change is raised.
                SollenixBootstrap.Instance.BurnUtils.SetBurnStringVariable(Constants.REMOVE_SETTINGS, value ? Constants.YES_VALUE : Constants.NO_VALUE);
            }
        }

        #region Commands

        public ICommand Next
        {
            get
            {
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
    }
}
