/*
 * Drives the installation progress page. Showing it resets progress, starts a slide timer, sets a
 * bootstrapper variable and asks the Burn engine to plan an install. After that, ProgressChanged
 * events from the shared OperationTracker copy its Progress into the bound Progress property,
 * while the timer cycles Step through the slides every ten seconds. When the tracker raises
 * OperationComplete, cancelling is disabled, the timer stops and the navigator moves to the next
 * page.
 */
namespace GarsaZa.ViewModels
{
    using System;
    using System.Windows.Input;
    using System.Windows.Threading;

    using GarsaZa.Command;
    using GarsaZa.Models;

    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

    public class InstallProgressViewModel : ViewModelBase
    {
        #region Fields
        private readonly Navigator m_Navigator;

        private readonly DispatcherTimer m_UpdatePropertyTimer;

        /// <summary>
        /// Step runs from 0 to SLIDE_COUNT - 1.
        /// </summary>
        private const int SLIDE_COUNT = 3;

        private const int SLIDE_SHOW_PERIOD_MILLISECONDS = 10000;

        private int m_CurrentStep;

        private int m_Progress;

        #endregion

        public override string DisplayName
        {
            get
            {
                return GarsaZa.Properties.Resources.SlideInstallationProgressName;
            }
        }

        /// <summary>
        /// Progress is reset and the variable is set before PlanAction, so the page starts at 0 and
        /// the variable is already in place when planning begins.
        /// </summary>
        public override void OnShowView()
        {
            SollenixBootstrap.Instance.Logger.Message("Begin install!");

            this.SetProgress();

            this.SetInstallationVariables();

            SollenixBootstrap.Instance.BurnUtils.PlanAction(LaunchAction.Install);
        }

        public int Step
        {
            get
            {
                return this.m_CurrentStep;
            }

            set
            {
                // Notifies on every set, even when the value is unchanged, unlike Progress.
                this.m_CurrentStep = value;
                this.OnPropertyChanged("Step");
            }
        }

        #region Commands
        public ICommand Cancel
        {
            get
            {
                // Each read creates a new command that wraps the navigator's Cancel.
                return new DelegateCommand(this.m_Navigator.Cancel);
            }
        }
        #endregion

        /// <summary>
        /// Auto-property with no notification; CompleteInstallation raises the change for it by
        /// hand.
        /// </summary>
        public bool IsCancelPossible { get; set; }

        public int Progress
        {
            get
            {
                return this.m_Progress;
            }

            set
            {
                // Equal values are skipped, so repeated tracker reports raise no change
                // notification.
                if (this.m_Progress == value)
                {
                    return;
                }
                this.m_Progress = value;
                this.OnPropertyChanged("Progress");
            }
        }

        #region Construction
        public InstallProgressViewModel(Navigator navigator)
        {
            this.m_Navigator = navigator;
            this.IsCancelPossible = true;

            // Ticks run at background priority on the dispatcher of the thread that builds this
            // view model, so Step changes happen on that thread.
            this.m_UpdatePropertyTimer = new DispatcherTimer(
                TimeSpan.FromMilliseconds(SLIDE_SHOW_PERIOD_MILLISECONDS), 
                DispatcherPriority.Background, 
                this.ChangeSlide, 
                Dispatcher.CurrentDispatcher);

            SollenixBootstrap.Instance.OperationTracker.ProgressChanged += this.OnInstallationProgressChanged;

            SollenixBootstrap.Instance.OperationTracker.OperationComplete += this.CompleteInstallation;
        }

        private void OnInstallationProgressChanged()
        {
            // Copies the tracker's current value; the setter drops it when it has not changed.
            this.Progress = SollenixBootstrap.Instance.OperationTracker.Progress;
        }

        #endregion

        private void SetProgress()
        {
            // Failures here are only logged, and OnShowView still goes on to plan the install.
            try
            {
                this.Progress = 0;
                this.m_UpdatePropertyTimer.Start();
            }
            catch (Exception ex)
            {
                SollenixBootstrap.Instance.Logger.Message("Error on reset progres: {0}.", ex);
            }
        }

        private void StopProgress()
        {
            try
            {
                this.m_UpdatePropertyTimer.Stop();
            }
            catch (Exception ex)
            {
                SollenixBootstrap.Instance.Logger.Message("Error on stop progress: {0}", ex);
            }
        }

        private void SetInstallationVariables()
        {
            try
            {
                SollenixBootstrap.Instance.Logger.Message("Set installation variables");
                // Sets Constants.NO_RUN to Constants.YES_VALUE; a failure is logged and the
                // install is still planned.
                SollenixBootstrap.Instance.BurnUtils.SetBurnStringVariable(Constants.NO_RUN, Constants.YES_VALUE);
                SollenixBootstrap.Instance.Logger.Message("Success.");
            }
            catch (Exception ex)
            {
                SollenixBootstrap.Instance.Logger.Message("Error on set installation variables: {0}.", ex);
            }
        }

        private void ChangeSlide(object sender, EventArgs e)
        {
            var step = this.Step + 1;

            // Wraps around: with Step at 2, step becomes 3, then 3 - 3 = 0.
            if (step >= SLIDE_COUNT)
            {
                step = step - SLIDE_COUNT;
            }

            this.Step = step;
        }

        private void CompleteInstallation()
        {
            // IsCancelPossible has no notifying setter, so the change is raised here for bindings.
            this.IsCancelPossible = false;
            this.OnPropertyChanged("IsCancelPossible");

            SollenixBootstrap.Instance.Logger.Message("Installation complete.");

            // The slide timer is stopped before the page is left.
            this.StopProgress();
            this.m_Navigator.Next();
        }
    }
}
