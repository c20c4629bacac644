using System;
using System.IO;
using System.Net;

namespace HttpWebAdapters
{
    /// <summary>
    /// An HTTP request as its callers set it up and send it.
    /// </summary>
    public interface IHttpWebRequest
    {
        Uri RequestUri { get; }
        WebHeaderCollection Headers { get; }
        CookieContainer CookieContainer { get; set; }
        IWebProxy Proxy { get; set; }
        bool KeepAlive { get; set; }
        int Timeout { get; set; }
        HttpWebRequestMethod Method { get; set; }
        string ContentType { get; set; }
        string Accept { get; set; }
        long ContentLength { get; set; }
        Stream GetRequestStream();

        /// <summary>
        /// Returns the server's response, an error status included.
        /// </summary>
        IHttpWebResponse GetResponse();
    }
}
