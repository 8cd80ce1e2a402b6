/*
 * Backs the final installer page. When the page is shown, it queues the promo step on the thread
 * pool. If the shared OperationTracker result is Success or Reboot, it then touches a flag file in
 * the temp folder, opens a named-pipe listener, registers the program for autostart and launches
 * it. Caption, Text and IsShowAdditionalBlock are recomputed from the tracker result on every
 * read, so change notifications with an empty name refresh them all. FinishInstallation is the
 * shared exit path, reached from the Close command, from quiet-mode auto-finish or from a close
 * message on the pipe; it may reboot and then closes the app through the Navigator.
 */
using System;
using System.Windows.Input;
using GarsaZa.Command;
using GarsaZa.Commons;
using GarsaZa.Models;
using GarsaZa.Properties;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using GarsaZa.ViewModels;
using GarsaZa.Promo;

namespace GarsaZa.ViewModels
{
    class InstallResultViewModel : ViewModelBase
    {
        #region fields

        /// <summary>
        /// Used only to close the application once the page is finished.
        /// </summary>
        private readonly Navigator m_Navigator;

        #endregion
        #region constructors

        public InstallResultViewModel(Navigator navigator)
        {
            m_Navigator = navigator;
        }

        #endregion
        #region overrides

        public override string DisplayName
        {
            get
            {
                return Resources.SlideLastStepName;
            }
        }

        /// <summary>
        /// The promo work is queued first so it runs in the background. Bindings are refreshed
        /// before the result is checked. In quiet mode FinishInstallation closes the app and the
        /// second refresh is skipped.
        /// </summary>
        public override void OnShowView()
        {
            base.OnShowView();

            ApplyPromo();

            OnPropertyChanged(string.Empty);

            // Side effects such as the flag, listener, autostart and launch happen only for a
            // Success or Reboot result.
            CheckInstallationResult();
            
            // A quiet startup finishes without waiting for the user to press Close.
            if (IsAllowAutoFinish())
            {
                FinishInstallation();
                return;
            }
            
            OnPropertyChanged(string.Empty);

        }

        #endregion
        #region commands

        public ICommand Close
        {
            get { return new DelegateCommand(FinishInstallation); }
        }

        #endregion
        #region public properties

        public string Caption
        {
            get
            {
                // Success and Reboot share the success caption; any result outside the three
                // listed branches yields null.
                switch (SollenixBootstrap.Instance.OperationTracker.OperationResult)
                {
                    case OperationResult.Cancelled:
                        return Resources.InstallationResultCaptionCancel;
                    case OperationResult.Error:
                        return Resources.InstallationResultCaptionFail;
                    case OperationResult.Success:
                    case OperationResult.Reboot:
                        return Resources.InstallationResultCaptionSuccess;
                    default:
                        return null;
                }
            }
        }

        public string Text
        {
            get
            {
                switch (SollenixBootstrap.Instance.OperationTracker.OperationResult)
                {
                    case OperationResult.Cancelled:
                        return Resources.InstallationResultTextCancel;
                    case OperationResult.Error:
                        return Resources.InstallationResultTextFail;
                    case OperationResult.Success:
                    case OperationResult.Reboot:
                        return Resources.InstallationResultTextSuccess;
                    default:
                        return null;
                }
            }
        }
        
        /// <summary>
        /// True only when the result is Error, which is the only case where the extra block is
        /// shown.
        /// </summary>
        public bool IsShowAdditionalBlock
        {
            get 
            { 
                return SollenixBootstrap.Instance.OperationTracker.OperationResult == OperationResult.Error; 
            }
        }

        #endregion
        #region properties

        /// <summary>
        /// Shared by the Close command, quiet auto-finish and PipeConnected, so any of them ends
        /// the application the same way.
        /// </summary>
        private void FinishInstallation()
        {
            SollenixBootstrap.Instance.Logger.Message("Finish installation.");

            SollenixBootstrap.Instance.Logger.Message("Check for reboot.");

            // A reboot happens only when the tracker says a restart is needed and its
            // AskUserForReboot flag is true. Because of the && short-circuit, the flag is not read
            // when no restart is needed. No prompt is shown here.
            if (SollenixBootstrap.Instance.OperationTracker.NeedRestart && AskUserForReboot())
            {
                SollenixBootstrap.Instance.Logger.Message("Reboot required.");
                WindowsTools.Reboot();
            }
            else
            {
                SollenixBootstrap.Instance.Logger.Message("Reboot not required.");
            }

            // Runs whether or not a reboot was started.
            m_Navigator.CloseApp();
        }

        private void CheckInstallationResult()
        {
            SollenixBootstrap.Instance.Logger.Message(
                "Check install result. Operation result is: {0}.",
                SollenixBootstrap.Instance.OperationTracker.OperationResult);

            // Cancelled, Error and any other value fall through with no action.
            switch (SollenixBootstrap.Instance.OperationTracker.OperationResult)
            {
                case OperationResult.Success:
                // Each helper below catches and logs its own exceptions, so a failure in one step,
                // such as the pipe, does not stop the later steps.
                case OperationResult.Reboot:
                {
                    /* Set flag on install success. */
                    SetInstallationFlag();

                    /* Start command listener on success. */
                    StartCommandListener();

                    /* Add to autostart. */
                    AddToAutostart();

                    /* Run program on exit. */
                    RunProgram();
                }
                    break;
            }
        }

        private void ApplyPromo()
        {
            SollenixBootstrap.Instance.Logger.Message("Try to apply promo.");
            // ApplyPromo runs on a pool thread; this page does not wait for it, and its exceptions
            // are not caught here.
            ThreadPool.QueueUserWorkItem(YandexPromoEngine.ApplyPromo);
        }

        private void RunProgram()
        {
            try
            {
                SollenixBootstrap.Instance.Logger.Message("Run program on exit.");
                var installDir = SollenixBootstrap.Instance.InstallLocation;
                // Same path as AddToAutostart: the install location combined with the executable
                // name.
                var programPath = Path.Combine(installDir, Constants.EXECUTABLE_NAME);

                SollenixBootstrap.Instance.Logger.Message("Program path is: {0}.", programPath);

                WindowsTools.ExecuteCommand(programPath, null, false, 0, false);
            }
            catch (Exception ex)
            {
                // The failure is logged and swallowed, so the page still shows its result.
                SollenixBootstrap.Instance.Logger.Message("Error on start program: {0}.", ex);
            }
        }

        private void AddToAutostart()
        {
            try
            {
                SollenixBootstrap.Instance.Logger.Message("Add to autostart.");
                var installDir = SollenixBootstrap.Instance.InstallLocation;
                var programPath = Path.Combine(installDir, Constants.EXECUTABLE_NAME);

                // The entry is named Sollenix and points at the exe in the install location.
                WindowsTools.AddToAutostart(programPath, Constants.APPLICATION_NAME);

                SollenixBootstrap.Instance.Logger.Message(
                    "Program {0} with path {1} added.",
                    Constants.EXECUTABLE_NAME,
                    programPath);
            }
            catch (Exception ex)
            {
                SollenixBootstrap.Instance.Logger.Message("Error on add to autostart: {0}.", ex);
            }
        }

        private void SetInstallationFlag()
        {
            try
            {
                // The flag is placed in the current user's temp folder, not in the install
                // location.
                var flagPath = Path.Combine(Path.GetTempPath(), Constants.APPLICATION_INSTALLED_FLAG);
                FileUtils.Touch(flagPath);
            }
            catch (Exception ex)
            {
                SollenixBootstrap.Instance.Logger.Message("Error on touch installation flag: {0}.", ex);
            }
        }

        private bool IsAllowAutoFinish()
        {
            // Auto-finish depends only on the quiet startup flag.
            return StartupFlags.Quiet;
        }

        private bool AskUserForReboot()
        {
            return SollenixBootstrap.Instance.OperationTracker.AskUserForReboot;
        }

        private void StartCommandListener()
        {
            try
            {
                // PipeConnected is handed over as the connection callback. A failure to create the
                // pipe is only logged, so the success path continues.
                CommunicationUtils.OpenPipeServer(Constants.GARSAZA_PIPE_NAME, PipeConnected, 100);
            }
            catch (Exception ex)
            {
                SollenixBootstrap.Instance.Logger.Message("Error on pipe creation: {0}.", ex);
            }
        }

        /// <summary>
        /// Expects AsyncState to be the NamedPipeServerStream. It completes the wait, reads the
        /// whole message, disconnects and decodes the bytes as UTF-8. Only the close command causes
        /// an action; other messages are logged and ignored.
        /// </summary>
        private void PipeConnected(IAsyncResult asyncResult)
        {
            try
            {
                SollenixBootstrap.Instance.Logger.Message("Pipe connected");

                var server = asyncResult.AsyncState as NamedPipeServerStream;

                if (server == null)
                {
                    SollenixBootstrap.Instance.Logger.Message("Can't cast async state to pipe server.");
                    return;
                }

                // The pending wait must be ended before reading; any connection error it rethrows
                // goes to the catch below.
                server.EndWaitForConnection(asyncResult);

                var messageBinary = IoUtils.ReadToEnd(server, -1);
                // Disconnects only after the full message has been read.
                server.Disconnect();

                var message = Encoding.UTF8.GetString(messageBinary);

                SollenixBootstrap.Instance.Logger.Message("Pipe message is: {0}", message);

                // An exact, case-sensitive string comparison, so a message with extra bytes such
                // as a trailing newline does not match the close command.
                switch (message)
                {
                    case Constants.GARSAZA_CLOSE_COMMAND:
                        SollenixBootstrap.Instance.Logger.Message("invoke Finish installation.");
                        FinishInstallation();
                        break;
                }
            }
            catch (Exception ex)
            {
                SollenixBootstrap.Instance.Logger.Message("Error on pipe connected: {0}.", ex);
            }
        }

        #endregion
    }
}
