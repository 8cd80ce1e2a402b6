/*
 * Drives the step-by-step wizard. Assigning Steps resets to the first step, Next advances one step
 * at a time and stops at the last, and Cancel asks the user to confirm before either cancelling
 * the running operation or closing the app. The current step is tracked three ways: an index, the
 * ActiveStep reference and each step's Active flag, all kept in line by NavigateTo. ActiveStep
 * raises a property-change notification so bound views switch their content.
 */
using GarsaZa.Commons;
using GarsaZa.Properties;
using GarsaZa.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;

namespace GarsaZa.Models
{
    public class Navigator : AbstractNotifyPropertyChanged 
    {
        private ViewModelBase m_ActiveStep;
        private List<ViewModelBase> m_InstallationSteps = new List<ViewModelBase>();
        private int m_CurrentModelIndex;
        
        public ViewModelBase ActiveStep
        {
            get { return m_ActiveStep; }
            // The value must not be null, because OnShowView is called on it before the change
            // notification is raised.
            set { 
                m_ActiveStep = value;
                m_ActiveStep.OnShowView();
                OnPropertyChanged("ActiveStep"); 
            }
        }

        public int ActiveStepIndex
        {
            // Returns the position of the first step whose Active flag is set, or 0 when Steps is
            // null or no step is active; with three steps and the second active, it returns 1.
            get
            {
                if (Steps == null)
                {
                    return 0;
                }
                for (int i = 0; i < Steps.Count; i++)
                {
                    if (Steps[i].Active)
                    {
                        return i;
                    }
                }

                return 0;
            }
        }

        private void NextStep()
        {
            SollenixBootstrap.Instance.Logger.Message("Next command received");
            // With three steps the index stops at 2, so further Next calls only log.
            if (m_CurrentModelIndex >= (m_InstallationSteps.Count - 1)) return;
            ++m_CurrentModelIndex;
            NavigateTo(m_CurrentModelIndex);
        }

        private void NavigateTo(int stepIndex)
        {
            ActiveStep = m_InstallationSteps[stepIndex];
            SollenixBootstrap.Instance.Logger.Message("Move to {0}:{1} view", stepIndex, ActiveStep.DisplayName);
            foreach (var installationStep in m_InstallationSteps)
            {
                // Steps are matched by DisplayName, not by reference, so every step sharing the
                // active step's name is flagged active.
                installationStep.Active = installationStep.DisplayName == ActiveStep.DisplayName;
            }
        }

        public List<ViewModelBase> Steps
        {
            get { return m_InstallationSteps; }
            set
            {
                // Replacing the list always jumps back to step 0, so the list must hold at least
                // one step.
                m_InstallationSteps = value;
                PrepareNavigator();
            }
        }

        public Action Next { get { return NextStep; } }

        public Action Cancel { get { return CancelInstall; } }

        private void PrepareNavigator()
        {
            m_CurrentModelIndex = 0;
            NavigateTo(m_CurrentModelIndex);
        }

        private void CancelInstall()
        {
            SollenixBootstrap.Instance.Logger.Message("Show cancel installation message box.");
            var result = MessageBox.Show(Resources.CloseApplicationMessageBoxText, Constants.MESSAGE_BOX_CAPTION, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            SollenixBootstrap.Instance.Logger.Message("User choice is: {0}.", result);
            if (result != MessageBoxResult.Yes)
            {
                SollenixBootstrap.Instance.Logger.Message("Cancel not confirmed.");
                return;
            }
            // On any step but the last, confirming tears down the current view and cancels the
            // operation; on the last step the app is only closed.
            if (ActiveStepIndex < Steps.Count - 1)
            {
                SollenixBootstrap.Instance.Logger.Message("Really cancel.");
                m_ActiveStep.OnDestroyView();
                SollenixBootstrap.Instance.OperationTracker.CancelInstallation();
            }
            else
            {
                SollenixBootstrap.Instance.Logger.Message("Simply close.");
                CloseApp();
            }
        }

        public Action CloseApp
        {
            // Each read logs a line and returns the bootstrapper's DestroyDispatcher, so
            // CloseApp() both logs and shuts the dispatcher down.
            get
            {
                SollenixBootstrap.Instance.Logger.Message("Begin close app.");
                return SollenixBootstrap.Instance.DestroyDispatcher;
            }
        }
    }
}
