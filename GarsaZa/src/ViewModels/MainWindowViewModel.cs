/*
 * Builds the installer window's view model. On construction it fills the shared navigator with the
 * ordered wizard pages for the current launch action, then exposes that navigator for binding.
 * Every page gets the same navigator instance, so the window's Cancel and each page's own commands
 * move through one step list. The list depends on configuration and tracker state read only once,
 * at construction.
 */
using System.Collections.Generic;
using System.Windows.Input;
using GarsaZa.Command;
using GarsaZa.Models;
using GarsaZa.Promo;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace GarsaZa.ViewModels
{
    public class MainWindowViewModel : ViewModelBase
    {
        #region fields

        private readonly Navigator m_Navigator;

        #endregion
        #region constructors

        /// <summary>
        /// The navigator's step list is built once, here, from the launch action.
        /// </summary>
        public MainWindowViewModel(Navigator navigator)
        {
            m_Navigator = navigator;
            m_Navigator.Steps = CreateCurrentOperationSteps();
        }

        #endregion
        #region commands

        public ICommand Cancel
        {
            // A new command object is created on each read; it always cancels through the shared
            // navigator.
            get { return new DelegateCommand(m_Navigator.Cancel); }
        }

        #endregion
        #region public properties

        public Navigator Navigator
        {
            get { return m_Navigator; }
        }

        public override string DisplayName
        {
            get { return string.Empty; }
        }

        #endregion
        #region private methods

        /// <summary>
        /// Any launch action other than Install gets the uninstall steps. Install order is licence,
        /// settings (skipped on a minor upgrade), registration, optional promo, progress, result.
        /// The result must follow progress because it reads the outcome.
        /// </summary>
        private List<ViewModelBase> CreateCurrentOperationSteps()
        {
            SollenixBootstrap.Instance.Logger.Message("Create operation steps.");

            var steps = new List<ViewModelBase>();

            if (SollenixBootstrap.Instance.Configuration.LaunchAction == LaunchAction.Install)
            {
                SollenixBootstrap.Instance.Logger.Message("For install or upgrade.");

                steps.Add(new LicenseAgreementViewModel(m_Navigator));

                // The minor-upgrade flag is read only here, so a later change to it does not alter
                // the list.
                if (!SollenixBootstrap.Instance.OperationTracker.IsMinorUpgrade)
                {
                    steps.Add(new InstallSettingViewModel(m_Navigator));
                }

                steps.Add(new RegisterPageViewModel(m_Navigator));

                // The step count varies: a fresh install with the promo gives 6 pages, while a
                // minor upgrade without it gives 4 (licence, registration, progress, result).
                if (YandexPromoEngine.IsYandexPromoApplies())
                {
                    steps.Add(new YandexPromoViewModel(m_Navigator));
                }

                steps.Add(new InstallProgressViewModel(m_Navigator));
                steps.Add(new InstallResultViewModel(m_Navigator));
            }
            else
            {
                SollenixBootstrap.Instance.Logger.Message("For uninstall.");

                // Uninstall has just two pages and no separate result page.
                steps.Add(new UninstallBeginViewModel(m_Navigator));
                steps.Add(new UninstallProgressViewModel(m_Navigator));
            }

            return steps;
        }

        #endregion
    }
}
