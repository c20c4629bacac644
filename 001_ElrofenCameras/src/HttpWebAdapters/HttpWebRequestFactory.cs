/*
 * Puts System.Net's HttpWebRequest and HttpWebResponse behind IHttpWebRequest and
 * IHttpWebResponse, so code that sends HTTP can be given other implementations of those
 * interfaces. The factory wraps a new request for a URL. Callers then set its properties, may
 * write a body through GetRequestStream, and call GetResponse. GetResponse wraps the
 * HttpWebResponse, including one carried by a WebException for an error status.
 */
using System;
using System.IO;
using System.Net;

namespace HttpWebAdapters
{
    /// <summary>
    /// Creates requests that System.Net.HttpWebRequest sends.
    /// </summary>
    public class HttpWebRequestFactory : IHttpWebRequestFactory
    {
        public IHttpWebRequest Create(Uri url)
        {
            // The cast assumes an http or https URL. For another scheme such as file,
            // WebRequest.Create returns a different WebRequest type and the cast throws
            // InvalidCastException.
            return new HttpWebRequestAdapter((HttpWebRequest)WebRequest.Create(url));
        }
    }

    /// <summary>
    /// IHttpWebRequest over an HttpWebRequest.
    /// </summary>
    public class HttpWebRequestAdapter : IHttpWebRequest
    {
        private readonly HttpWebRequest request;

        public HttpWebRequestAdapter(HttpWebRequest request)
        {
            this.request = request;
        }

        public Uri RequestUri => request.RequestUri;
        public WebHeaderCollection Headers => request.Headers;
        public CookieContainer CookieContainer { set => request.CookieContainer = value; }
        public IWebProxy Proxy { get => request.Proxy; set => request.Proxy = value; }
        public bool KeepAlive { set => request.KeepAlive = value; }
        public int Timeout { set => request.Timeout = value; }
        /// <summary>
        /// The method is sent as the enum member's name, so GET goes out as "GET"; the member names
        /// must stay upper case.
        /// </summary>
        public HttpWebRequestMethod Method { set => request.Method = value.ToString(); }
        public string ContentType { set => request.ContentType = value; }
        public string Accept { set => request.Accept = value; }
        /// <summary>
        /// Method, ContentType and ContentLength must be set before GetRequestStream, since
        /// HttpWebRequest rejects changes once the request has started.
        /// </summary>
        public long ContentLength { set => request.ContentLength = value; }

        public Stream GetRequestStream()
        {
            return request.GetRequestStream();
        }

        /// <summary>
        /// An error status comes back as a WebException that holds the response; that response is
        /// returned like any other, so callers read its status and body.
        /// </summary>
        public IHttpWebResponse GetResponse()
        {
            try
            {
                return new HttpWebResponseAdapter((HttpWebResponse)request.GetResponse());
            }
            catch (WebException e) when (e.Response is HttpWebResponse response)
            {
                // Only a WebException that carries an HttpWebResponse lands here. A failed
                // connection or a timeout has no such response, so its exception reaches the
                // caller.
                return new HttpWebResponseAdapter(response);
            }
        }
    }

    /// <summary>
    /// IHttpWebResponse over an HttpWebResponse.
    /// </summary>
    public class HttpWebResponseAdapter : IHttpWebResponse
    {
        private readonly HttpWebResponse response;

        public HttpWebResponseAdapter(HttpWebResponse response)
        {
            this.response = response;
        }

        public HttpStatusCode StatusCode => response.StatusCode;
        public string StatusDescription => response.StatusDescription;
        public long ContentLength => response.ContentLength;

        public Stream GetResponseStream()
        {
            // The adapter never closes this stream itself; closing it is what frees the underlying
            // connection.
            return response.GetResponseStream();
        }
    }
}
