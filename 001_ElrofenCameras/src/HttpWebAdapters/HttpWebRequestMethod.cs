namespace HttpWebAdapters
{
    /// <summary>
    /// HTTP methods a request can be sent with.
    /// </summary>
    public enum HttpWebRequestMethod
    {
        GET,
        POST
    }
}
