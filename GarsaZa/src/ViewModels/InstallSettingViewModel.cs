/*
 * Backs the installation settings page, which sets the install folder, whether a desktop shortcut
 * is created, and whether running browser processes are stopped first. The constructor presets the
 * close options from the processes found running and turns the shortcut on. OnShowView fills in
 * the folder from the bootstrapper or a default. ApplyChangesAndNext runs from the Next command,
 * or directly in quiet mode. It stops the chosen processes, writes the shortcut variable and
 * folder to the shared SollenixBootstrap instance, and moves the navigator on. The folder picker
 * adjusts the chosen path so that it ends in the application folder.
 */
namespace GarsaZa.ViewModels
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Windows.Forms;
    using System.Windows.Input;

    using GarsaZa.Command;
    using GarsaZa.Models;
    using GarsaZa.Properties;

    public class InstallSettingViewModel : ViewModelBase
    {
        #region Properties

        public override string DisplayName
        {
            get
            {
                return Resources.SlideInstallationSettingsName;
            }
        }

        /// <summary>
        /// Each read returns a new command bound to ApplyChangesAndNext.
        /// </summary>
        public ICommand Next
        {
            get
            {
                return new DelegateCommand(this.ApplyChangesAndNext);
            }
        }

        public ICommand Cancel
        {
            get
            {
                return new DelegateCommand(this.m_Navigator.Cancel);
            }
        }

        public ICommand SelectInstallLocation
        {
            get
            {
                return new DelegateCommand(this.SelectInstallLocationPath);
            }
        }

        /// <summary>
        /// Raises no change notification; the constructor seeds it from IsNeedCloseOpera.
        /// </summary>
        public bool IsCloseOpera { get; set; }

        public bool IsCreateShortcut { get; set; }

        public bool IsCloseFirefox { get; set; }

        /// <summary>
        /// True only for a running OPERA_PROCESS_NAME process whose main module major version is 12
        /// or lower: 12.x gives true and 15.0 gives false. The live process is queried each time
        /// the property is read.
        /// </summary>
        public bool IsNeedCloseOpera
        {
            get
            {
                var opera = HelpMethods.GetProcessByName(OPERA_PROCESS_NAME);
                if (opera == null)
                {
                    return false;
                }

                var info = opera.MainModule.FileVersionInfo;
                
                return info.FileMajorPart <= 12;
            }
        }

        /// <summary>
        /// True whenever a FIREFOX_PROCESS_NAME process is found, whatever its version.
        /// </summary>
        public bool IsNeedCloseFirefox
        {
            get
            {
                return HelpMethods.GetProcessByName(FIREFOX_PROCESS_NAME) != null;
            }
        }
  
        #endregion

        #region Public methods

        public override void OnShowView()
        {
            base.OnShowView();

            var toInstall = SollenixBootstrap.Instance.InstallLocation;
            // Keeps a location already set on the bootstrapper. Otherwise it defaults to an
            // "Sollenix" folder under Program Files.
            this.InstallLocation = string.IsNullOrEmpty(toInstall) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), Constants.APPLICATION_NAME) : toInstall;
            // Quiet mode accepts the defaults and advances with no user input, after
            // InstallLocation has been filled in.
            if (StartupFlags.Quiet)
            {
                this.ApplyChangesAndNext();
            }
        }
        #endregion

        #region Private methods

        private void ApplyChangesAndNext()
        {
            // Browsers are stopped before the install location is handed over and the page is
            // left.
            if (this.IsCloseFirefox)
            {
                this.CloseFirefox();
            }

            if (this.IsCloseOpera)
            {
                this.CloseOpera();
            }

            // An empty INSTALLDESKTOPSHORTCUT turns the shortcut off; when the box is checked, the
            // variable is left as the engine has it.
            if (!this.IsCreateShortcut)
            {
                SollenixBootstrap.Instance.Engine.StringVariables["INSTALLDESKTOPSHORTCUT"] = string.Empty;
            }

            // OnShowView reads this value on a later visit, so the choice is kept.
            SollenixBootstrap.Instance.InstallLocation = this.InstallLocation;

            this.m_Navigator.Next();
        }

        private void SelectInstallLocationPath()
        {
            try
            {
                SollenixBootstrap.Instance.Logger.Message("Select install location.");

                // The dialog opens at the current location.
                var folderBrowser = new FolderBrowserDialog
                {
                    SelectedPath = this.InstallLocation
                };

                var result = folderBrowser.ShowDialog(); 

                SollenixBootstrap.Instance.Logger.Message("Dialog result is: {0}.", result);
                
                // Only OK or Yes apply the selection; any other result leaves InstallLocation
                // unchanged.
                switch (result)
                {
                    case DialogResult.OK:
                    case DialogResult.Yes:
                        var path = folderBrowser.SelectedPath;

                        SollenixBootstrap.Instance.Logger.Message("Selected location is: {0}.", folderBrowser.SelectedPath);

                        if (string.IsNullOrEmpty(this.InstallLocation))
                        {
                            return;
                        }

                        // A folder already named Sollenix is kept as is, while "D:\Tools" becomes
                        // "D:\Tools\Sollenix".
                        var directory = Path.GetFileName(path);
                        // The name test ignores case, so a chosen folder named after
                        // Constants.APPLICATION_NAME in any casing is used unchanged.
                        SollenixBootstrap.Instance.Logger.Message("Directory = {0}", directory);
                        if (!string.Equals(directory, Constants.APPLICATION_NAME, StringComparison.InvariantCultureIgnoreCase))
                        {
                            path = Path.Combine(path, Constants.APPLICATION_NAME);
                            // Strips one trailing backslash so that the stored path has no
                            // separator at the end.
                            if (path.EndsWith(@"\"))
                            {
                                path = path.Remove(path.Length - 1, 1);
                            }
                        }

                        SollenixBootstrap.Instance.Logger.Message("Final install location = {0}.", path);

                        this.InstallLocation = path;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so the page stays usable and
                // InstallLocation keeps its previous value.
                SollenixBootstrap.Instance.Logger.Message("Error on select installlocation: {0}", ex);
            }
        }

        private void CloseFirefox()
        {
            var firefoxProcess = HelpMethods.GetProcessByName(FIREFOX_PROCESS_NAME);
            if (firefoxProcess == null)
            {
                return;
            }

            try
            {
                // Ends the process outright; a failure is only logged.
                firefoxProcess.Kill();
            }
            catch (Exception ex)
            {
                SollenixBootstrap.Instance.Logger.Message("Error on close firefox {0}", ex);
            }
        }

        private void CloseOpera()
        {
            var operaProcess = HelpMethods.GetProcessByName(OPERA_PROCESS_NAME);
            if (operaProcess == null)
            {
                return;
            }

            try
            {
                // Asks the main window to close instead of killing the process; Close then
                // releases this Process object's resources and does not end the browser.
                operaProcess.CloseMainWindow();
                operaProcess.Close();
            }
            catch (Exception ex)
            {
                SollenixBootstrap.Instance.Logger.Message("Error on close opera: {0}", ex);
            }
        }
        #endregion

        #region Fields

        private const string OPERA_PROCESS_NAME = "opera";

        private const string FIREFOX_PROCESS_NAME = "firefox";
        
        private readonly Navigator m_Navigator;

        private string m_InstallLocation;

        #endregion

        #region Construction
        public InstallSettingViewModel(Navigator navigator)
        {
            this.m_Navigator = navigator;
            // Each close option starts on exactly when its matching check finds a process to
            // close.
            this.IsCloseFirefox = this.IsNeedCloseFirefox;
            this.IsCloseOpera = this.IsNeedCloseOpera;
            this.IsCreateShortcut = true;
        }
        #endregion

        /// <summary>
        /// Raises a change on every set, so the bound field follows updates from both the dialog
        /// and OnShowView.
        /// </summary>
        public string InstallLocation
        {
            get
            {
                return this.m_InstallLocation;
            }

            set
            {
                this.m_InstallLocation = value;
                this.OnPropertyChanged("InstallLocation");
            }
        }

    }
}
