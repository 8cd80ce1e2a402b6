/*
 * Runs the installer UI hosted by the Burn engine. Run builds the shared services and runs engine
 * detection, then either reports an existing install and quits, or shows the wizard and blocks in
 * the dispatcher loop until that loop is shut down. The static Instance, set at the top of Run, is
 * how other classes reach the logger, the engine wrapper and the operation tracker. Affiliate IDs
 * flow from command-line arguments into engine variables and the registry. On shutdown, or on an
 * unhandled exception, an analytics callback is built from those IDs and the operation's outcome
 * and sent through ServiceClient.
 */
using GarsaZa.Analytics;
using GarsaZa.Models;
using GarsaZa.Views;
using GarsaZa.Misc;
using GarsaZa.Commons;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using GarsaZa.Promo;
using GarsaZa.ViewModels;
using System;
using System.ServiceProcess;
using System.Windows.Threading;
using System.Globalization;
using System.Windows;
using System.Threading;
using GarsaZa.Properties;

namespace GarsaZa
{
    public class SollenixBootstrap : BootstrapperApplication
    {
        private const string NGEN_SERVICE_SEARCH_PATTERN = "clr_optimization";
        private const string REGISTRY_UNINSTALL_PATH = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\";
        private const string INSTALL_LOCATION = "InstallLocation";

        /// <summary>
        /// The field is static, but it is written only through the InstallLocation property, which
        /// also mirrors the value into the engine variable.
        /// </summary>
        private static string m_InstallLocation;

        private static SollenixBootstrap m_Instance;
        private Navigator m_Navigator;
        public static SollenixBootstrap Instance
        {
            get { return m_Instance; }
        }

        protected override void Run()
        {
            // This is set first because BurnUtils and the logging calls throughout reach their
            // services through Instance.
            m_Instance = this;
            //Init primary variables
            Logger = new Logger(this);
            Logger.Message("Hello, I'm Sollenix bootstrapper.");
            Logger.Message("Set base properties.");
            // The handler is hooked early so that a crash later in startup or in the UI loop sets
            // the Error result and attempts the analytics callback.
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            Configuration = new OperationConfiguration();
            Dispatcher = Dispatcher.CurrentDispatcher;
            Configuration.LaunchAction = Command.Action;
            
            Logger.Message("Run. Bootstrapper = {0}", Command.Action);
            Logger.Message("Initialize startup flags.");
            var args = Environment.GetCommandLineArgs();
            var argString = StringUtils.Join(" ", args);
            Logger.Message("Startup parameters: {0}.", argString);
            // Later decisions in this class read StartupFlags for the culture, Quiet, Upgrade and
            // Reinstall, so the flags are set up before any of those decisions.
            StartupFlags.Initialize(args, Logger);
            if (StartupFlags.InstallationCulture != null)
            {
                Logger.Message("Set current thread culture to: {0}.", StartupFlags.InstallationCulture.ToString());
                // Both the UI culture and the formatting culture are switched, so resource lookups
                // and number and date formatting follow the chosen culture.
                Thread.CurrentThread.CurrentUICulture = StartupFlags.InstallationCulture;
                Thread.CurrentThread.CurrentCulture = StartupFlags.InstallationCulture;
            }

            Logger.Message("Initialize burn utils.");
            BurnUtils = new BurnUtils(this);
            Logger.Message("Create service client.");
            ServiceClient = new ServiceClient();
            Logger.Message("Initialize operation tracker.");
            OperationTracker = new OperationTracker();

            Logger.Message("Detect engine");
            // Detection runs before the already-installed check below, which reads
            // OperationTracker's state.
            Engine.Detect();
            PrintMetrics();      

            Logger.Message("Is need show already installed message.");
            // Only an installation of a bundle that is already installed stops here; every other
            // combination continues on to the wizard.
            if (OperationTracker.AlreadyInstalled && OperationTracker.IsInstallation)
            {
                AlreadyInstalled();
                return;
            }

            // Default properties and affiliate values are written to engine variables before the
            // view is created and shown.
            SetDefaultProperties();
            SetAffiliateFromArgs(args);
            ApplyWorkarounds();
            InitializeView();

            Logger.Message("Run dispatcher");
            // This call blocks until DestroyDispatcher calls InvokeShutdown; the engine is then
            // told to quit with ExitCode.
            Dispatcher.Run();
            Logger.Message("Quit with result: {0}", BurnUtils.ExitCode);

            CloseInstaller();
        }

        private void ApplyWorkarounds()
        {
            NgenWorkaround();
        }

        private void NgenWorkaround()
        {
            try
            {
                var currentAid = BurnUtils.GetStringBurnVariable(Constants.AID_VARIABLE);
                var numericAid = int.Parse(currentAid);
                // Only an AID that parses to exactly 1000001 triggers the change. An empty or
                // non-numeric AID makes int.Parse throw, and that exception is logged and ignored.
                if (numericAid == 1000001)
                {
                    DisableNgenAutorun();
                }
            }
            catch (Exception ex)
            {
                Logger.Message("Error on workaround: {0}.", ex);
            }          
        }

        private void DisableNgenAutorun()
        {
            Logger.Message("Try to disable NGEN autorun.");
            var services = ServiceController.GetServices();
            foreach (var service in services)
            {
                // The try block is per service, so one service that cannot be changed does not
                // stop the rest of the loop.
                try
                {
                    // This is a substring match, so every service whose name contains the pattern
                    // is switched to Manual start.
                    if (!string.IsNullOrEmpty(service.ServiceName) &&
                        service.ServiceName.Contains(NGEN_SERVICE_SEARCH_PATTERN))
                    {
                        Logger.Message("Set manual run to service with name: {0}.", service.ServiceName);
                        ServiceHelper.ChangeStartMode(service, ServiceStartMode.Manual);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Message("Error on disable ngen autorun for service: {0} with error: {1}.", service.ServiceName, ex);
                }
            }
        }

        private void SetAffiliateFromArgs(string[] args)
        {
            Logger.Message("Set affiliate params.");
            var currentAid = BurnUtils.GetStringBurnVariable(Constants.AID_VARIABLE);
            var currentCid = BurnUtils.GetStringBurnVariable(Constants.CID_VARIABLE);
            Logger.Message("Current AID is: {0}, Current CID is: {1}.", currentAid, currentCid);
            foreach (var argument in args)
            {
                // Arguments are scanned in order, so a later AID= or CID= overrides an earlier
                // one; for example, AID=42 sets the AID variable to 42.
                if (argument.StartsWith("AID="))
                {
                    // Element 1 is the text between the first and second '=', so AID=a=b yields a.
                    var splitted = argument.Split('=');
                    currentAid = splitted[1];
                    BurnUtils.SetBurnStringVariable(Constants.AID_VARIABLE, currentAid);
                }

                if (argument.StartsWith("CID="))
                {
                    var splitted = argument.Split('=');
                    currentCid = splitted[1];
                    BurnUtils.SetBurnStringVariable(Constants.CID_VARIABLE, currentCid);
                }
            }

            // Receives the command-line AID if one was given; otherwise it receives the value
            // already held by the engine.
            UpgradeRegistry(currentAid);
        }

        /// <summary>
        /// On error, or when the registry holds no install location, the install location is never
        /// assigned, so INSTALLPATH keeps whatever value the engine already had.
        /// </summary>
        private void SetDefaultProperties()
        {
            try
            {
                Logger.Message("Set default variables.");
                var installLocation = GetUninstallRegistryPath();
                if (string.IsNullOrEmpty(installLocation))
                {
                    return;
                }
                Instance.InstallLocation = installLocation;
                Logger.Message("Set install location to: {0}.", installLocation);
            }
            catch (Exception ex)
            {
                Logger.Message("Error on set default variables: {0}.", ex);
            }
        }

        private void InitializeView()
        {
            Logger.Message("Create main window.");
            Instance.Logger.Message("Create navigator.");
            // The navigator is kept in a field because GetAdditionalData reads its active step
            // index when an operation is cancelled.
            m_Navigator = new Navigator();
            Instance.Logger.Message("Create operation steps.");
            var mainWindow = new MainWindow(m_Navigator);
            MainWindow = mainWindow;
            Logger.Message("Set handler.");
            // Stores the window so that ApplyAction can later pass its handle to the engine.
            WindowUtils.SetWindowHandle(mainWindow);
            // In quiet mode the window is built but not shown, so the dispatcher loop still runs
            // with no visible UI.
            if (!StartupFlags.Quiet)
            {
                Logger.Message("Show main window.");
                mainWindow.Show();
            }
            else
            {
                Logger.Message("This is quiet operation, skip show window.");
            }
        }

        public Logger Logger { get; private set; }
        public OperationTracker OperationTracker { get; private set; }
        public MainWindow MainWindow { get; set; }
        public ServiceClient ServiceClient { get; private set; }
        public OperationConfiguration Configuration { get; private set; }

        public BurnUtils BurnUtils { get; set; }
        /// <summary>
        /// Captured on the thread that runs Run, so InvokeShutdown ends the same loop that Run
        /// starts.
        /// </summary>
        public Dispatcher Dispatcher;

        public void DestroyDispatcher()
        {
            try
            {
                // Exceptions from shutting down are logged and swallowed, so CloseInstaller still
                // reaches Engine.Quit.
                Dispatcher.InvokeShutdown();
            }
            catch (Exception ex)
            {
                Logger.Message("Error on destroy dispatcher: {0}", ex);
            }
        }

        public string InstallLocation 
        {
            get { return m_InstallLocation; }
            set 
            {
                m_InstallLocation = value;
                // BurnUtils must already exist when this is assigned; Run creates it before
                // SetDefaultProperties sets this property.
                m_Instance.BurnUtils.SetBurnStringVariable(Constants.INSTALLLOCATION, value);
            }
        }

        private void AlreadyInstalled()
        {
            Logger.Message("Bundle already installed, cancel installation.");
            if (!StartupFlags.Quiet)
            {
                MessageBox.Show(Resources.MessageBoxAlredyInstalledText, Resources.MessageBoxRestartRequiredCaption,
                   MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            Instance.Logger.Message("Begin close app.");
            CloseInstaller();
        }

        private void PrintMetrics()
        {
            Logger.Message("LayoutDirectory = {0}", Command.LayoutDirectory);
            Logger.Message("Passthrough = {0}", Command.Passthrough);
            Logger.Message("Relation = {0}", Command.Relation);
            Logger.Message("Restart = {0}", Command.Restart);
            Logger.Message("Resume = {0}", Command.Resume);
            Logger.Message("SplashScreen = {0}", Command.SplashScreen);
        }

        #region Core methods

        public void CloseInstaller()
        {
            // The dispatcher loop is stopped first, then the engine quits with the stored exit
            // code.
            DestroyDispatcher();
            Engine.Quit(BurnUtils.ExitCode);
        }

        private void UpgradeRegistry(string affId)
        {
            try
            {
                Instance.Logger.Message("Upgrade registry.");
                // The registry is written only during installation and only for a non-empty AID;
                // any failure is logged and ignored.
                if (Instance.OperationTracker.IsInstallation)
                {
                    if (String.IsNullOrEmpty(affId))
                    {
                        Instance.Logger.Message("AffId not specified.");
                        return;
                    }
                    Instance.Logger.Message("Set affid variable to: {0}.", affId);
                    RegistryUtils.SetValue(Constants.REGISTRY_AID_PATH, Constants.REGISTRY_AID_KEY, affId);
                }
            }
            catch (Exception ex)
            {
                Instance.Logger.Message("Error on add to autostart: {0}.", ex);
            }
        }

        #endregion

        #region Helpers

        private string GetUninstallRegistryPath()
        {
            var path = REGISTRY_UNINSTALL_PATH + Constants.MSI_PRODUCT_CODE;
            Logger.Message("Try to find install location in {0}.", path);
            // Reads InstallLocation under the product's uninstall key, with an empty string as the
            // default when the value is absent.
            return RegistryUtils.GetValue<string>(path, INSTALL_LOCATION, string.Empty);
        }

        private string GetAidFromRegistry()
        {
            Logger.Message("Try to find aid in {0}.", Constants.REGISTRY_AID_PATH);
            var result = RegistryUtils.GetValue<string>(Constants.REGISTRY_AID_PATH, Constants.REGISTRY_AID_KEY, String.Empty);
            Logger.Message("Aid form registry is: {0}.", result);
            return result;
        }

        #endregion

        #region On events

        protected override void OnShutdown(ShutdownEventArgs args)
        {
            // The analytics callback is sent before the base shutdown handling runs.
            ShutdownCallback();
            Logger.Message("Shutdown installer.");
            base.OnShutdown(args);
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The result is set to Error before the callback so that the analytics record reports
            // the failure.
            OperationTracker.OperationResult = OperationResult.Error;
            ShutdownCallback();
            Logger.Message("Exception was occure: {0}", (Exception)e.ExceptionObject);  
        }

        private void ShutdownCallback()
        {
            try
            {
                Logger.Message("Send analytics callback.");
                // Upgrades send no callback, whether a related bundle was detected or the Upgrade
                // flag was given.
                if (OperationTracker.IsRelatedBundleDetect || StartupFlags.Upgrade)
                {
                    Logger.Message("This is upgrade operation, ignore callback.");
                    return;
                }

                // The registry AID takes priority; the engine variable is only a fallback when the
                // registry has none.
                var aid = GetAidFromRegistry();
                if (string.IsNullOrEmpty(aid))
                {
                    aid = BurnUtils.GetStringBurnVariable(Constants.AID_VARIABLE);
                }
                var additionalData = GetAdditionalData();
                var analyticsOp = GetAnalyticsOperation(); 
                    
                var analyticString = AnalyticsUtils.ComposeAnalyticsCallbackData(
                    aid, analyticsOp, OperationTracker.OperationResult, OperationTracker.IsRegistered, additionalData);

                
                if (String.IsNullOrEmpty(analyticString))
                {
                    Logger.Message("Error on send shutdown callback, data is empty.");
                    return;
                }
                Logger.Message("Analytics data is: {0}.", analyticString);
                ServiceClient.SendAnalyticsCallback(analyticString);
                Logger.Message("Callback has been sent.");         
            }
            catch (Exception ex)
            {
                Logger.Message("Error on shutdown callback: {0}.", ex);
            }   
        }

        private AnalyticsOperation GetAnalyticsOperation()
        {
            // Reinstall is checked first, so a reinstall is never reported as install or
            // uninstall; any run that is not an installation is reported as uninstall.
            if (StartupFlags.Reinstall)
            {
                return AnalyticsOperation.Reinstall;
            }
            if (!OperationTracker.IsInstallation)
            {
                return AnalyticsOperation.Uninstall;
            }
            return AnalyticsOperation.Install;
        }

        private string GetAdditionalData()
        {
            // A cancelled run reports the wizard step it stopped on, as an invariant-culture
            // number such as "2". Otherwise it reports a fixed promo marker when the promo was
            // applied, or an empty string when it was not.
            if (OperationTracker.OperationResult == OperationResult.Cancelled)
            {
                Instance.Logger.Message("Active step index is: {0}.", m_Navigator.ActiveStepIndex.ToString(CultureInfo.InvariantCulture));
                return m_Navigator.ActiveStepIndex.ToString(CultureInfo.InvariantCulture);
            }
            if (!YandexPromoEngine.IsPromoApplied)
            {
                return String.Empty;
            }
            return "yandex";
        }

        #endregion
        
    }
}
