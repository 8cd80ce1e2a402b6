using System.Text.RegularExpressions;

namespace GarsaZa.Commons
{
    public static class ValidationUtils
    {
        private static readonly Regex m_EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s.]+$");

        /// <summary>
        /// local@domain.tld; false for null, empty or malformed.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            return !string.IsNullOrEmpty(email) && m_EmailPattern.IsMatch(email);
        }
    }
}
