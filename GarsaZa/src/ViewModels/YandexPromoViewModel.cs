/*
 * Exposes the promo page's choices as bindable properties that read and write static flags on
 * YandexPromoEngine, so the state lives on the engine rather than in this instance. Each time the
 * page is shown, all four flags are reset to true, and in quiet mode the page advances at once
 * with those defaults. YandexSelectedElement tracks the selected item and ignores -1.
 */
using System.Windows.Input;
using GarsaZa.Command;
using GarsaZa.Models;
using GarsaZa.Promo;
using GarsaZa.ViewModels;


namespace GarsaZa.ViewModels
{
    public class YandexPromoViewModel : ViewModelBase
    {
        private const int YANDEX_BROWSER_ITEM_ID = 2;

        #region fields

        private int m_YandexSelectedElement = 0;
        readonly Navigator m_Navigator;

        #endregion

        #region constructors

        public YandexPromoViewModel(Navigator navigator)
        {
            // Assigns the initial 0 through the setter so its three change notifications are
            // raised.
            YandexSelectedElement = m_YandexSelectedElement;
            m_Navigator = navigator;
        }

        #endregion

        #region overrides

        public override void OnShowView()
        {
            base.OnShowView();

            // These resets run on every show, so choices unchecked earlier are restored to true if
            // the user returns to this page.
            InstallBrowser = true;
            InstallElements = true;
            InstallManager = true;
            SetSearch = true;

            if (StartupFlags.Quiet)
            {
                m_Navigator.Next();
            }
        }

        #endregion

        #region properties

        public int YandexSelectedElement
        {
            set
            {
                // A value of -1 is dropped and the previous selection is kept; for example,
                // setting 2 and then -1 leaves 2.
                if (value == -1)
                {
                    return;
                }

                m_YandexSelectedElement = value;
                OnPropertyChanged("YandexSelectedElement");
                // The agreement-visibility bindings are refreshed together with the selection.
                OnPropertyChanged("IsShowBrowserAgreement");
                OnPropertyChanged("IsShowDesktopSoftAgreement");
            }

            get { return m_YandexSelectedElement; }
        }

        public ICommand Next
        {
            get { return new DelegateCommand(m_Navigator.Next); }
        }

        public override string DisplayName
        {
            get
            {
                return string.Empty;
            }
        }

        public bool InstallElements
        {
            get { return YandexPromoEngine.InstallElements; }
            set {
                // Writes the static engine flag, so the value is shared by every instance and
                // outlives this view model.
                YandexPromoEngine.InstallElements = value;
                OnPropertyChanged("InstallElements");}
        }

        public bool InstallManager
        {
            get { return YandexPromoEngine.InstallManager; }
            set {
                YandexPromoEngine.InstallManager = value;
                OnPropertyChanged("InstallManager");}
        }

        public bool InstallBrowser
        {
            get { return YandexPromoEngine.InstallBrowser; }
            set {
                YandexPromoEngine.InstallBrowser = value;
                OnPropertyChanged("InstallBrowser");}
        }

        public bool SetSearch
        {
            get { return YandexPromoEngine.SetSearch; }
            set {
                YandexPromoEngine.SetSearch = value;
                OnPropertyChanged("SetSearch");}
        }

        #endregion
    }
}
