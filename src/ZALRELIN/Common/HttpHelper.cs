using System;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Plain HTTP requests. The addresses callers pass come from the settings.
    /// </summary>
    public class HttpHelper
    {
        private static readonly HttpHelper instance = new HttpHelper();

        public static HttpHelper Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The body of a GET of url as text, or null when the request fails or takes longer than
        /// timeout milliseconds.
        /// </summary>
        public string Get(string url, int timeout)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = timeout;
                request.ReadWriteTimeout = timeout;
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("HttpHelper.Get {0}: {1}", url, ex.Message));
                return null;
            }
        }
    }
}
