/*
 * Factory contract that builds an IHttpWebRequest for a given Uri.
 */
using System;

namespace HttpWebAdapters
{
    public interface IHttpWebRequestFactory
    {
        IHttpWebRequest Create(Uri url);
    }
}
