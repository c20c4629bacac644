using System.IO;
using System.Net;

namespace HttpWebAdapters
{
    /// <summary>
    /// The response to an IHttpWebRequest.
    /// </summary>
    public interface IHttpWebResponse
    {
        HttpStatusCode StatusCode { get; }
        string StatusDescription { get; }
        long ContentLength { get; }
        Stream GetResponseStream();
    }
}
