using System;
using System.Globalization;
using GarsaZa.Analytics;
using GarsaZa.Models;

namespace GarsaZa.Commons
{
    public static class AnalyticsUtils
    {
        private const string TRACKING_ID = "UA-00000000-1";

        /// <summary>
        /// The form body of one event for the collect endpoint, every value URL-encoded. An empty
        /// aid gives an empty string, and nothing is sent.
        /// </summary>
        public static string ComposeAnalyticsCallbackData(string aid, AnalyticsOperation operation, OperationResult result, bool isRegistered, string additionalData)
        {
            if (string.IsNullOrEmpty(aid))
            {
                return string.Empty;
            }

            return string.Format(
                CultureInfo.InvariantCulture,
                "v=1&tid={0}&cid={1}&t=event&ec={2}&ea={3}&el={4}&cd1={5}&cd2={6}",
                Uri.EscapeDataString(TRACKING_ID),
                Uri.EscapeDataString(Guid.NewGuid().ToString()),
                Uri.EscapeDataString(operation.ToString()),
                Uri.EscapeDataString(result.ToString()),
                Uri.EscapeDataString(aid),
                isRegistered ? "1" : "0",
                Uri.EscapeDataString(additionalData ?? string.Empty));
        }
    }
}
