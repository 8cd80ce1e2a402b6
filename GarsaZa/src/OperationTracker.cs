/*
 * Subscribes to the Burn bootstrapper events at construction and keeps a private InstallState plus
 * public flags that the UI reads. Detect callbacks set AlreadyInstalled, IsMinorUpgrade,
 * IsRelatedBundleDetect and the Present or NotPresent state. OnPlanComplete either ends with an
 * error or starts apply. Apply callbacks move the state to Applying and then Finishing, record the
 * exit code, NeedRestart and OperationResult, and raise OperationComplete. Cancelling during apply
 * is cooperative: CancelInstallation marks the state Cancelled, and the progress and
 * execute-package handlers answer Result.Cancel on later callbacks.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using GarsaZa.Commons;
using GarsaZa.Models;
using GarsaZa.Properties;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using ErrorEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs;

namespace GarsaZa
{
    /// <summary>
    /// Follows the Burn engine's detect, plan and apply callbacks and turns them into the install
    /// state, progress and final result used by the UI. It must be constructed after
    /// SollenixBootstrap.Instance has its BurnUtils and engine ready.
    /// </summary>
    public sealed class OperationTracker
    {
        #region Fields

        /// <summary>
        /// Stays Initializing until the main package is detected or apply begins.
        /// </summary>
        private InstallState m_State = InstallState.Initializing;

        /// <summary>
        /// Backing field for Progress; CancelInstallation writes it directly, so that reset raises
        /// no ProgressChanged.
        /// </summary>
        private int m_Progress;

        #endregion

        #region Properties

        /// <summary>
        /// Starts as Success and is only overwritten on the error, cancel or reboot paths, so a run
        /// without such a callback ends as Success.
        /// </summary>
        public OperationResult OperationResult { get; internal set; } = OperationResult.Success;

        /// <summary>
        /// Set by OnRestartRequired and recomputed in OnApplyComplete, which overwrites any earlier
        /// value.
        /// </summary>
        public bool NeedRestart { get; private set; }

        /// <summary>
        /// Set by OnDetectBegin when Burn reports the bundle installed, or by OnDetectRelatedBundle
        /// on an equal version; nothing here sets it back to false.
        /// </summary>
        public bool AlreadyInstalled { get; private set; }

        /// <summary>
        /// Set when the main package is detected Present or a related MSI reports a MinorUpdate
        /// operation.
        /// </summary>
        public bool IsMinorUpgrade { get; private set; }

        public bool IsRegistered { get; set; }

        /// <summary>
        /// Read from the configuration on every access; true only for LaunchAction.Install.
        /// </summary>
        public bool IsInstallation => SollenixBootstrap.Instance.Configuration.LaunchAction == LaunchAction.Install;

        /// <summary>
        /// Set by any related bundle detection, whatever its version.
        /// </summary>
        public bool IsRelatedBundleDetect { get; set; }

        public int Progress
        {
            get => m_Progress;
            // Equal values are ignored, so ProgressChanged fires only when the percentage really
            // changes.
            private set
            {
                if (m_Progress == value) return;
                m_Progress = value;
                InvokeProgressChanged();
            }
        }

        private InstallState State
        {
            get => m_State;
            set => m_State = value;
        }

        /// <summary>
        /// Each read shows a modal Yes/No box, so reading this property has a side effect. Any
        /// exception is logged and counts as No.
        /// </summary>
        public bool AskUserForReboot
        {
            get
            {
                try
                {
                    SollenixBootstrap.Instance.Logger.Message("Ask user for reboot.");
                    var result = MessageBox.Show(Resources.MessageBoxRestartRequiredText,
                        Resources.MessageBoxRestartRequiredCaption,
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Warning);
                    return result == MessageBoxResult.Yes;
                }
                catch (Exception ex)
                {
                    SollenixBootstrap.Instance.Logger.Message("Error on ask user for reboot: {0}.", ex);
                    return false;
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised from OnPlanComplete when planning fails and from OnApplyComplete.
        /// </summary>
        public event Action OperationComplete;

        public event Action ProgressChanged;

        private void InvokeProgressChanged() => ProgressChanged?.Invoke();

        private void InvokeOperationComplete() => OperationComplete?.Invoke();
        #endregion

        #region Constructors

        /// <summary>
        /// Attaches every handler at construction; nothing here detaches them.
        /// </summary>
        public OperationTracker() => WireUpEventHandlers();

        #endregion

        #region Public Methods

        /// <summary>
        /// Has three paths. In Finishing the work is done, so it offers a reboot if needed and
        /// closes. In Applying it only marks the state for the engine callbacks. In any other state
        /// it closes at once.
        /// </summary>
        public void CancelInstallation()
        {
            // Set first on every path, so an earlier Success, Reboot or Error result is replaced
            // by Cancelled.
            OperationResult = OperationResult.Cancelled;

            if (State == InstallState.Finishing)
            {
                SollenixBootstrap.Instance.Logger.Message("Finish installation.");

                SollenixBootstrap.Instance.Logger.Message("Check for reboot.");
                // Reads NeedRestart through the singleton's tracker. Because of the short-circuit
                // &&, the reboot dialog appears only when a restart is needed.
                if (SollenixBootstrap.Instance.OperationTracker.NeedRestart && AskUserForReboot)
                {
                    SollenixBootstrap.Instance.Logger.Message("Reboot.");
                    WindowsTools.Reboot();
                }
                else
                {
                    SollenixBootstrap.Instance.Logger.Message("Reboot not needed.");
                }

                SollenixBootstrap.Instance.CloseInstaller();
                return;
            }

            SollenixBootstrap.Instance.Logger.Message("Begin cancel install.");
            // Apply is not stopped here. The Cancelled state is picked up by
            // OnExecutePackageBegin, OnExecutePackageComplete and OnProgress, which return
            // Result.Cancel to the engine.
            if (State == InstallState.Applying)
            {
                State = InstallState.Cancelled;
                // Resetting the field rather than the property raises no event. Since
                // OnExecutionProgressChanged only accepts values above m_Progress, later progress
                // counts up from 0 again.
                m_Progress = 0;
            }
            else
            {
                SollenixBootstrap.Instance.CloseInstaller();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Every handler reads or updates this instance's state, so all of them must be attached
        /// before the engine starts detecting.
        /// </summary>
        private void WireUpEventHandlers()
        {
            SollenixBootstrap.Instance.BurnUtils.BootstrapperApplication.DetectBegin += OnDetectBegin;
            SollenixBootstrap.Instance.BurnUtils.BootstrapperApplication.DetectComplete += OnDetectComplete;
            SollenixBootstrap.Instance.BurnUtils.BootstrapperApplication.DetectUpdateBegin += OnDetectUpdateBegin;
            SollenixBootstrap.Instance.BurnUtils.BootstrapperApplication.DetectPriorBundle += OnDetectPriorBundle;
            SollenixBootstrap.Instance.BurnUtils.BootstrapperApplication.DetectRelatedBundle += OnDetectRelatedBundle;
            SollenixBootstrap.Instance.BurnUtils.BootstrapperApplication.DetectPackageComplete += OnDetectPackageComplete;
            SollenixBootstrap.Instance.BurnUtils.BootstrapperApplication.DetectMsiFeature += OnDetectMsiFeature;
            SollenixBootstrap.Instance.BurnUtils.BootstrapperApplication.DetectRelatedMsiPackage += OnDetectRelatedMsiPackage;
            SollenixBootstrap.Instance.BurnUtils.BootstrapperApplication.DetectTargetMsiPackage += OnDetectTargetMsiPackage;
            SollenixBootstrap.Instance.BurnUtils.BootstrapperApplication.PlanRelatedBundle += OnPlanRelatedBundle;
            SollenixBootstrap.Instance.BurnUtils.BootstrapperApplication.PlanComplete += OnPlanComplete;
            SollenixBootstrap.Instance.BurnUtils.BootstrapperApplication.ApplyComplete += OnApplyComplete;
            SollenixBootstrap.Instance.BurnUtils.BootstrapperApplication.Progress += OnProgress;
            SollenixBootstrap.Instance.BurnUtils.BootstrapperApplication.Error += OnError;
            SollenixBootstrap.Instance.BurnUtils.BootstrapperApplication.RestartRequired += OnRestartRequired;
            SollenixBootstrap.Instance.BurnUtils.BootstrapperApplication.ApplyBegin += OnApplyBegin;
            SollenixBootstrap.Instance.BurnUtils.BootstrapperApplication.ExecutePackageBegin += OnExecutePackageBegin;
            SollenixBootstrap.Instance.BurnUtils.BootstrapperApplication.ExecutePackageComplete +=
                OnExecutePackageComplete;
            SollenixBootstrap.Instance.BurnUtils.BootstrapperApplication.ExecuteProgress += OnExecutionProgressChanged;
            SollenixBootstrap.Instance.BurnUtils.BootstrapperApplication.ResolveSource += OnResolveSource;
        }

        /// <summary>
        /// Flags that a related bundle exists, and marks this bundle as installed when the related
        /// bundle's version equals WixBundleVersion.
        /// </summary>
        private void OnDetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            SollenixBootstrap.Instance.Logger.Message(
                "Detect related bundle: productCode {0}, relationType: {1}, version: {2}, perMachine: {3}, operation:{4}, result:{5}",
                e.ProductCode, e.RelationType,
                e.Version, e.PerMachine, e.Operation, e.Result);

            // Compared below with the version reported for the related bundle; only equal versions
            // mean this exact bundle is installed.
            var bundleVersion = SollenixBootstrap.Instance.Engine.VersionVariables[Constants.WIX_BUNDLE_VERSION];

            // Set before the version check, so a related bundle of any version sets the flag.
            IsRelatedBundleDetect = true;

            SollenixBootstrap.Instance.Logger.Message("Check is current bundle, with version {0} already installed.",
                bundleVersion);

            if (e.Version != bundleVersion)
            {
                SollenixBootstrap.Instance.Logger.Message("Current bundle not installed.");
                return;
            }

            SollenixBootstrap.Instance.Logger.Message("Bundle already installed");

            AlreadyInstalled = true;
        }

        /// <summary>
        /// Logs only.
        /// </summary>
        private void OnDetectPriorBundle(object sender, DetectPriorBundleEventArgs e)
        {
            SollenixBootstrap.Instance.Logger.Message("Detect prior bundle: bundleId {0}, result:{1}", e.BundleId,
                e.Result);
        }

        private void OnDetectUpdateBegin(object sender, DetectUpdateBeginEventArgs e)
        {
            SollenixBootstrap.Instance.Logger.Message("Detect upgrade begin: location {0}, result:{1}",
                e.UpdateLocation, e.Result);
        }

        /// <summary>
        /// Logs only. Detect results are taken from the per-package and related-bundle callbacks.
        /// </summary>
        private void OnDetectComplete(object sender, DetectCompleteEventArgs e)
        {
            SollenixBootstrap.Instance.Logger.Message("Detect complete: {0}", e.Status);
        }

        private void OnDetectBegin(object sender, DetectBeginEventArgs e)
        {
            SollenixBootstrap.Instance.Logger.Message("Detect begin: {0}, {1}", e.Installed, e.PackageCount);
            // The engine's own installed flag sets AlreadyInstalled without any version check.
            if (e.Installed)
            {
                SollenixBootstrap.Instance.Logger.Message("Bundle already installed");
                AlreadyInstalled = true;
            }
        }

        private void OnDetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            SollenixBootstrap.Instance.Logger.Message(
                "Detect package complete: status:{0}, state:{1}, packageId: {2}.",
                e.Status, e.State, e.PackageId);

            // Only the package with the exact, case-sensitive id "Main" decides Present or NotPresent.
            // All other packages are only logged.
            if (!e.PackageId.Equals(Constants.SOLLENIX_PACKAGE, StringComparison.Ordinal))
            {
                return;
            }

            // Any PackageState other than Present maps to NotPresent.
            State = e.State == PackageState.Present ? InstallState.Present : InstallState.NotPresent;

            if (State == InstallState.Present)
            {
                // An already present main package means this run is treated as a minor upgrade.
                IsMinorUpgrade = true;
            }
        }

        private void OnPlanComplete(object sender, PlanCompleteEventArgs e)
        {
            SollenixBootstrap.Instance.Logger.Message("Plan complete, status {0}.", e.Status);

            // If the state is already Cancelled, apply is skipped and the dispatcher is shut down,
            // which ends its message loop.
            if (State == InstallState.Cancelled)
            {
                SollenixBootstrap.Instance.Dispatcher.InvokeShutdown();
                OperationResult = OperationResult.Cancelled;
                return;
            }

            // A failed plan is not applied: it ends the operation with an Error result, as a failed
            // apply does.
            if (e.Status < 0)
            {
                // The negative plan status becomes the bundle's exit code.
                SollenixBootstrap.Instance.BurnUtils.ExitCode = e.Status;
                State = InstallState.Finishing;
                OperationResult = OperationResult.Error;
                InvokeOperationComplete();
                return;
            }

            // Apply is started from here, so it runs only after planning succeeds.
            SollenixBootstrap.Instance.BurnUtils.ApplyAction();
        }

        private void OnApplyBegin(object sender, ApplyBeginEventArgs e)
        {
            SollenixBootstrap.Instance.Logger.Message("Apply begin, result: {0}", e.Result);
            // From here on, CancelInstallation takes the cooperative path instead of closing at
            // once.
            State = InstallState.Applying;
        }

        private void OnExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
        {
            SollenixBootstrap.Instance.Logger.Message("Execute package {0} begin, result: {1}", e.PackageId, e.Result);

            // Apart from logging, this handler acts only after CancelInstallation has set
            // Cancelled.
            if (State != InstallState.Cancelled)
                return;

            e.Result = Result.Cancel;
            OperationResult = OperationResult.Cancelled;
        }

        private void OnExecutePackageComplete(object sender, ExecutePackageCompleteEventArgs e)
        {
            SollenixBootstrap.Instance.Logger.Message("Execute package {0} complete, result: {1}", e.PackageId,
                e.Result);

            // Same cancel check as at package begin, so a cancel requested while a package runs is
            // answered when that package completes.
            if (State != InstallState.Cancelled)
                return;

            e.Result = Result.Cancel;
            OperationResult = OperationResult.Cancelled;
        }

        private void OnApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            SollenixBootstrap.Instance.Logger.Message("Apply complete result: {0}, restart: {1}, status: {2}",
                e.Result, e.Restart, e.Status);

            // The apply status becomes the exit code whether the apply succeeded or failed.
            SollenixBootstrap.Instance.BurnUtils.ExitCode = e.Status;
            State = InstallState.Finishing;
            NeedRestart = e.Restart == ApplyRestart.RestartRequired;
            SollenixBootstrap.Instance.Logger.Message("NeedRestart set to: {0}.", NeedRestart);
            // A required restart overrides the current result. Otherwise the result is kept, so an
            // earlier Error or Cancelled survives. Example: an Error followed by RestartRequired
            // ends as Reboot.
            OperationResult = NeedRestart ? OperationResult.Reboot : OperationResult;
            InvokeOperationComplete();
        }

        private void OnProgress(object sender, ProgressEventArgs progressEventArgs)
        {
            // This handler is only used for cancelling; the shown percentage comes from
            // OnExecutionProgressChanged.
            if (State != InstallState.Cancelled)
                return;

            progressEventArgs.Result = Result.Cancel;
            OperationResult = OperationResult.Cancelled;
        }

        private void OnError(object sender, ErrorEventArgs e)
        {
            SollenixBootstrap.Instance.Logger.Message("Error code: {0}, data: {1}, message: {2}, type: {3}, hint: {4}",
                e.ErrorCode, e.Data, e.ErrorMessage, e.ErrorType, e.UIHint);
            // Records Error but leaves e.Result unchanged, so the engine keeps its default
            // handling of the error.
            OperationResult = OperationResult.Error;
        }


        private void OnRestartRequired(object sender, RestartRequiredEventArgs e)
        {
            SollenixBootstrap.Instance.Logger.Message("restart required: " + e.Restart);

            // NeedRestart copies the engine flag, while the result becomes Reboot whenever this
            // callback fires.
            NeedRestart = e.Restart;
            OperationResult = OperationResult.Reboot;
        }

        private void OnDetectMsiFeature(object sender, DetectMsiFeatureEventArgs e)
        {
            SollenixBootstrap.Instance.Logger.Message("Detect msi future: featureID:{0}, packageID:{1}, state:{2}.",
                e.FeatureId,
                e.PackageId, e.State);
        }

        private void OnDetectTargetMsiPackage(object sender, DetectTargetMsiPackageEventArgs e)
        {
            SollenixBootstrap.Instance.Logger.Message("Detect target msi: pId:{0}, productCode:{1}, e.state:{2}",
                e.PackageId,
                e.ProductCode, e.State);
        }

        private void OnDetectRelatedMsiPackage(object sender, DetectRelatedMsiPackageEventArgs e)
        {
            // Any related MSI with a MinorUpdate operation marks the run as a minor upgrade,
            // whatever its package id.
            if (e.Operation == RelatedOperation.MinorUpdate)
            {
                IsMinorUpgrade = true;
            }

            SollenixBootstrap.Instance.Logger.Message(
                "Detect related msi package: packageID:{0}, operation:{1}, productCode:{2}, version:{3}", e.PackageId,
                e.Operation,
                e.ProductCode, e.Version);
        }

        private void OnPlanRelatedBundle(object sender, PlanRelatedBundleEventArgs e)
        {
            SollenixBootstrap.Instance.Logger.Message("OnPlanRelatedBundle bundleId: {0}, state {1}", e.BundleId,
                e.State);
        }

        private void OnResolveSource(object sender, ResolveSourceEventArgs e)
        {
            SollenixBootstrap.Instance.Logger.Message("Try to resolve source.");
            // Answers Download when the package has a download source; otherwise answers Ok.
            e.Result = !string.IsNullOrEmpty(e.DownloadSource) ? Result.Download : Result.Ok;
        }

        private void OnExecutionProgressChanged(object sender, ExecuteProgressEventArgs args)
        {
            // Values above 100 have 100 taken off; for example, 130 becomes 30.
            var percentage = args.OverallPercentage;
            if (percentage > 100)
            {
                percentage = percentage - 100;
            }

            // Progress only rises. If the current value is 45, a reading of 30 is ignored and 60
            // is accepted.
            if (m_Progress < percentage)
            {
                // Goes through the property so that ProgressChanged is raised.
                Progress = percentage;
            }
        }
        #endregion

    }
}
