/*
 * Backs the registration page. EmailAddress is bound from the view, and RegisterCommand validates
 * it, marks the user as registered on the shared OperationTracker, sends the address through the
 * service client and moves to the next page. In quiet mode the page is skipped as soon as it is
 * shown, and Next and Cancel pass control straight to the Navigator.
 */
using System.Windows.Input;
using GarsaZa.Command;
using GarsaZa.Commons;
using GarsaZa.Models;
using GarsaZa.Properties;
using GarsaZa.ViewModels;

namespace GarsaZa.ViewModels
{
    internal class RegisterPageViewModel : ViewModelBase
    {
        #region fields

        private readonly Navigator m_Navigator;
        private string m_EmailAddress;
        private bool m_IsEmailInvalid;
        private ICommand m_Register;
        
        #endregion 
        #region constructors

        public RegisterPageViewModel(Navigator navigator)
        {
            m_Navigator = navigator;
        }

        #endregion
        #region overrides

        public override string DisplayName
        {
            get { return Resources.SlideRegistrationPageName; }
        }

        #endregion
        #region commands

        /* For registration page. */
        public ICommand RegisterCommand
        {
            // Created on first read and cached; Next and Cancel build a new command on every read.
            get { return m_Register ?? (m_Register = new DelegateCommand(Register)); }
        }

        public ICommand Next
        {
            get { return new DelegateCommand(m_Navigator.Next); }
        }

        public ICommand Cancel
        {
            get { return new DelegateCommand(m_Navigator.Cancel); }
        }

        #endregion
        #region properties

        public string EmailAddress
        {
            get { return m_EmailAddress; }
            set
            {
                m_EmailAddress = value;
                OnPropertyChanged("EmailAddress");
            }
        }

        public bool IsEmailInvalid
        {
            get { return m_IsEmailInvalid; }

            set
            {
                m_IsEmailInvalid = value;
                OnPropertyChanged("IsEmailInvalid");
            }
        }

        public override void OnShowView()
        {
            base.OnShowView();

            if (StartupFlags.Quiet)
            {
                // The quiet flag skips the page without registering anyone.
                m_Navigator.Next();
            }
        }

        #endregion

        private void Register()
        {
            SollenixBootstrap.Instance.Logger.Message("Try to register user with email: {0}", m_EmailAddress);

            ValidateAddress();

            // An invalid address ends the attempt here. IsEmailInvalid has already raised its
            // notification, so the view can show the error while the user stays on this page.
            if (IsEmailInvalid)
            {
                return;
            }

            // Set before the request is sent, so it stays true even if RegisterUser throws.
            SollenixBootstrap.Instance.OperationTracker.IsRegistered = true;

            SollenixBootstrap.Instance.Logger.Message("Send register request to back-end.");

            try
            {
                SollenixBootstrap.Instance.ServiceClient.RegisterUser(m_EmailAddress);
                SollenixBootstrap.Instance.Logger.Message("Register success!");
            }
            catch (System.Exception ex)
            {
                // A send failure is only logged, and navigation continues the same way as on
                // success.
                SollenixBootstrap.Instance.Logger.Message("Error occur when send request: {0}.", ex);
            }
            
            m_Navigator.Next();
        }

        private void ValidateAddress()
        {
            // The setter notifies on every attempt, so a corrected address clears the error on the
            // next Register call.
            IsEmailInvalid = !ValidationUtils.IsValidEmail(m_EmailAddress);
            SollenixBootstrap.Instance.Logger.Message("Email {0} is {1}", m_EmailAddress, IsEmailInvalid ? "invalid" : "valid");
        }
    }
}
