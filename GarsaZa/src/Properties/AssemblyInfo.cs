using GarsaZa;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

// Burn creates this class and calls its Run method.
[assembly: BootstrapperApplication(typeof(SollenixBootstrap))]
