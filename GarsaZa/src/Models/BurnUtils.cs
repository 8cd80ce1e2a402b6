/*
 * Thin wrapper over the Burn engine of one bootstrapper application: it reads and writes the
 * engine's string variables, logging each access, and plans, then applies, a launch action.
 * PlanAction must be called before ApplyAction, which passes the window handle previously stored
 * through WindowUtils.
 */
using GarsaZa.Commons;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace GarsaZa.Models
{
    public class BurnUtils
    {
        public BurnUtils(BootstrapperApplication bootstrapperApplication)
        {
            BootstrapperApplication = bootstrapperApplication;
        }

        /// <summary>
        /// Passed to the engine when the installer quits; it stays 0 unless other code sets it.
        /// </summary>
        public int ExitCode { get; set; }

        public BootstrapperApplication BootstrapperApplication { get; private set; }

        /// <summary>
        /// Logs through SollenixBootstrap.Instance, so Instance and its Logger must be set before
        /// the first call.
        /// </summary>
        public void SetBurnStringVariable(string variableName, string value)
        {
            SollenixBootstrap.Instance.Logger.Message("Set burn variable with name {0} to {1}.", variableName, value);
            BootstrapperApplication.Engine.StringVariables[variableName] = value;
        }

        public string GetStringBurnVariable(string name)
        {
            SollenixBootstrap.Instance.Logger.Message("Get burn variable with name {0}.", name);
            return BootstrapperApplication.Engine.StringVariables[name];
        }

        public void PlanAction(LaunchAction action)
        {
            BootstrapperApplication.Engine.Plan(action);
        }

        public void ApplyAction()
        {
            BootstrapperApplication.Engine.Apply(WindowUtils.GetWindowHandle());
        }
    }
}
