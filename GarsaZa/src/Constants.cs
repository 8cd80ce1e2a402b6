/*
 * Holds the installer's shared string constants (bundle variable names, flag values, a registry
 * location, a pipe name and a command), plus the InstallState enum of setup stages.
 */
namespace GarsaZa {
    public static class Constants {
        public const string SOLLENIX_PACKAGE = "Main";
        /// <summary>
        /// Written as a braced GUID, the form MSI uses for product codes.
        /// </summary>
        public const string MSI_PRODUCT_CODE = "{685F6AB3-7C61-42D1-AE5B-3864E48D1035}";
        public const string INSTALLLOCATION = "INSTALLPATH";
        public const string REMOVE_SETTINGS = "REMOVE_SETTINGS";
        public const string NO_RUN = "NORUN";
        public const string YES_VALUE = "YES";
        public const string NO_VALUE = "NO";
        public const string AID_VARIABLE = "AID";
        public const string CID_VARIABLE = "CID";
        public const string GARSAZA_PIPE_NAME = "GarsaZa";
        public const string GARSAZA_CLOSE_COMMAND = "close";
        /// <summary>
        /// Verbatim string, so the backslashes stay literal; the hive name is part of the path.
        /// </summary>
        public const string REGISTRY_AID_PATH = @"HKEY_LOCAL_MACHINE\SOFTWARE\Sollenix";
        public const string REGISTRY_AID_KEY = "AffiliateId";
        public const string APPLICATION_INSTALLED_FLAG = "installed";
        public const string APPLICATION_NAME = "Sollenix";
        public const string EXECUTABLE_NAME = "Sollenix.exe";
        public const string MESSAGE_BOX_CAPTION = "Sollenix";
        /// <summary>
        /// Both are WiX Burn built-in variable names, so their spelling must match exactly.
        /// </summary>
        public const string WIX_BUNDLE_ORIGINAL_SOURCE = "WixBundleOriginalSource";
        public const string WIX_BUNDLE_VERSION = "WixBundleVersion";
    }

    public enum InstallState {
        Initializing,
        Present,
        NotPresent,
        Applying,
        Cancelled,
        Finishing
    }
}
