using System.ServiceProcess;

namespace GarsaZa.Commons
{
    public static class ServiceHelper
    {
        private const string SERVICES_KEY = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\";

        /// <summary>
        /// The service's Start value takes the numbers of ServiceStartMode.
        /// </summary>
        public static void ChangeStartMode(ServiceController service, ServiceStartMode mode)
        {
            RegistryUtils.SetValue(SERVICES_KEY + service.ServiceName, "Start", (int)mode);
        }
    }
}
