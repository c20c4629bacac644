/*
 * Reports whether Windows sees an internet connection through wininet; the connection-type flags
 * it returns are discarded.
 */
using System.Runtime.InteropServices;
public sealed class NetworkStatus
{
    [DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState")]
    private static extern bool InternetGetConnectedState(out int flags, int reserved);

    public static bool IsConnected()
    {
        int flags;
        return InternetGetConnectedState(out flags, 0);
    }
}
