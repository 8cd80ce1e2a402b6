/*
 * Sends HTTP requests through the inherited RestClient. Analytics payloads are posted unchanged to
 * a fixed collect endpoint. Registration sends a GET to a fixed register URL, with the email and
 * the system UI language formatted into its argument string.
 */
namespace GarsaZa
{
    using System.Globalization;

    public class ServiceClient : Commons.RestClient
    {
        #region Fields and properties

        private const string SERVICE_URL = "http://service.example";

        private const string GOOGLE_ANALYTICS_HOST = "http://www.google-analytics.com/collect";

        private readonly string m_RegisterUrl;

        #endregion

        #region Construction

        public ServiceClient()
        {
            this.m_RegisterUrl = "http://service.example/register.html";
        }

        #endregion

        #region Public methods

        public void SendAnalyticsCallback(string data)
        {
            this.Post(GOOGLE_ANALYTICS_HOST, data);
        }

        /// <summary>
        /// The locale part is the two-letter ISO code of the installed OS UI culture, such as "en",
        /// not the current thread culture.
        /// </summary>
        public void RegisterUser(string email)
        {
            this.Get(
                this.m_RegisterUrl, 
                "email={0}&sys_locale={1}", 
                email, 
                CultureInfo.InstalledUICulture.TwoLetterISOLanguageName);
        }

        #endregion
    }
}
