/*
 * Sends HTTP requests through a new WebClient for each call and gives back the response body as
 * text; subclasses build their calls on Get and Post.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;

namespace GarsaZa.Commons
{
    /// <summary>
    /// Both requests return the response text and throw when the request fails.
    /// </summary>
    public class RestClient
    {
        protected string Get(string url, string queryFormat, params object[] args)
        {
            // Each argument becomes an invariant-culture string and is escaped before it goes into
            // the format, so a value such as a&b arrives as a%26b and cannot add a query field.
            var encoded = args.Select(arg => (object)Uri.EscapeDataString(Convert.ToString(arg, CultureInfo.InvariantCulture))).ToArray();
            var query = string.Format(CultureInfo.InvariantCulture, queryFormat, encoded);
            using (var client = new WebClient())
            {
                return client.DownloadString(url + "?" + query);
            }
        }

        protected string Post(string url, string data)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                return client.UploadString(url, data);
            }
        }
    }
}
