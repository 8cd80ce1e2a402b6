/*
 * Holds the launch action, copied from the engine command at startup.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace GarsaZa.Models
{
    public class OperationConfiguration
    {
        public LaunchAction LaunchAction { get; set; }
    }
}
