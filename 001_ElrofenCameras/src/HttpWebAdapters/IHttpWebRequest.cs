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
        CookieContainer CookieContainer { set; }
        IWebProxy Proxy { get; set; }
        bool KeepAlive { set; }
        int Timeout { set; }
        HttpWebRequestMethod Method { set; }
        string ContentType { set; }
        string Accept { set; }
        long ContentLength { set; }
        Stream GetRequestStream();

        /// <summary>
        /// Returns the server's response, an error status included.
        /// </summary>
        IHttpWebResponse GetResponse();
    }
}
