using System;

namespace Sollenix.Commons.Lang
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Type, message, stack trace and inner exceptions; an empty string for null.
        /// </summary>
        public static string FormatException(this Exception exception)
        {
            return exception == null ? string.Empty : exception.ToString();
        }
    }
}
