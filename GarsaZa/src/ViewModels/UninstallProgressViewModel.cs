/*
 * Runs the uninstall page. When shown, it asks BurnUtils to plan an uninstall and starts a
 * DispatcherTimer that copies the tracker's Progress into the bindable Progress property every 500
 * ms. The shared OperationTracker's OperationComplete event, subscribed in the constructor, stops
 * the timer, offers a reboot in a message box when one is needed and then closes the app. Both
 * commands cancel through the Navigator.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using GarsaZa.Command;
using GarsaZa.Commons;
using GarsaZa.Models;
using GarsaZa.Properties;
using System.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace GarsaZa.ViewModels
{
    public class UninstallProgressViewModel : ViewModelBase
    {
        #region fields

        private readonly Navigator m_Navigator;
        private readonly DispatcherTimer m_UpdatePropertyTimer;
        private int m_Progress;

        #endregion
        #region constructors

        public UninstallProgressViewModel(Navigator navigator)
        {
            m_Navigator = navigator;
            // A 500 ms timer at Background priority, tied to the dispatcher of the constructing
            // thread, so its ticks run there. It is created stopped and starts only in OnShowView.
            m_UpdatePropertyTimer = new DispatcherTimer(new TimeSpan(0,0,0,0,500), DispatcherPriority.Background,
                UpdateInstallationProgress, Dispatcher.CurrentDispatcher);
            
            // Subscribing in the constructor means completion is handled regardless of when the
            // page is shown.
            SollenixBootstrap.Instance.OperationTracker.OperationComplete += CompleteUninstall;
        }

        #endregion
        #region overrides

        public override string DisplayName
        {
            get { return Resources.SlideUninstallProgressName; }
        }

        #endregion
        #region public properties

        public int Progress
        {
            get { return m_Progress; }
            set
            {
                // Equal values skip the change notification, so unchanged timer ticks cost no UI
                // update.
                if (m_Progress == value)
                {
                    return;
                }

                // Values of 100 or more are dropped. For example, a reading of 98 followed by 100
                // leaves the bar at 98, and completion is handled by CompleteUninstall instead.
                if (value >= 100)
                {
                    return;
                }
                
                m_Progress = value;
                OnPropertyChanged("Progress");
            }
        }

        #endregion
        #region commands

        /* For uninstall. */
        public ICommand BreakUninstallation
        {
            get { return new DelegateCommand(m_Navigator.Cancel); }
        }

        public ICommand Cancel
        {
            get { return new DelegateCommand(m_Navigator.Cancel); }
        }
        
        #endregion
        #region private methods

        private void UpdateInstallationProgress(object sender, EventArgs e)
        {
            Progress = SollenixBootstrap.Instance.OperationTracker.Progress;
        }

        private void CompleteUninstall()
        {
            SollenixBootstrap.Instance.Logger.Message("Uninstall complete.");
            // The timer is stopped first so no progress tick arrives after completion.
            m_UpdatePropertyTimer.Stop();

            SollenixBootstrap.Instance.Logger.Message("Check for reboot.");

            // The message box is shown only when the tracker reports that a restart is needed.
            if (SollenixBootstrap.Instance.OperationTracker.NeedRestart && AskUserForReboot())
            {
                WindowsTools.Reboot();
            }

            // Closes the app whether or not a reboot was requested.
            m_Navigator.CloseApp();
        }
        
        #endregion

        public override void OnShowView()
        {
            // Blocks the calling thread for one second before the uninstall plan is requested.
            Thread.Sleep(1000);

            SollenixBootstrap.Instance.Logger.Message("OnShowView_Uninstall, Sollenix state: {0}", SollenixBootstrap.Instance.OperationTracker.OperationResult);
            SollenixBootstrap.Instance.BurnUtils.PlanAction(LaunchAction.Uninstall);
            m_UpdatePropertyTimer.Start();
        }

        private bool AskUserForReboot()
        {
            try
            {
                SollenixBootstrap.Instance.Logger.Message("Ask user for reboot.");

                var result = MessageBox.Show(Resources.MessageBoxUninstallRestartRequiredText,
                    Resources.MessageBoxRestartRequiredCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning);

                // Only Yes counts; No, or an exception while showing the box, means no reboot.
                return result == MessageBoxResult.Yes;
            }
            catch (Exception ex)
            {
                SollenixBootstrap.Instance.Logger.Message("Error on ask user for reboot: {0}.", ex);
                return false;
            }
        }
    }
}
