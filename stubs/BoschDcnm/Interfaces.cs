// Stand-in for the Bosch DCNM .NET API (the vendor SDK of the DICENTIS multimedia system, not
// served by NuGet): the interfaces of the API provider and its device part, called members only.
using System;
using System.Threading.Tasks;

namespace Bosch.Dcnm.Interfaces.Api.Interfaces
{
    /// <summary>
    /// The API provider: opened once, then a user logs on.
    /// </summary>
    public interface IApi
    {
        bool IsOpen { get; }
        bool IsUserLoggedOn { get; }
        Task<bool> OpenAsync(Action<Task<bool>> callback);
        Task<bool> OpenAsync(string address, Action<Task<bool>> callback);
        Task CloseAsync(Action<Task> callback);
        Task<bool> AuthenticateUserAsync(string username, string password, Action<Task<bool>> callback);
    }

    /// <summary>
    /// The provider seen from a client that connects to the system as a device.
    /// </summary>
    public interface IDeviceApi
    {
        bool CanConnectAsDevice { get; }
        bool IsEnabledAsDevice { get; }
        DcnmDeviceConnectionState CurrentDeviceConnectionState { get; }
        DcnmApplicationState CurrentApplicationState { get; }
        string VersionMismatchError { get; }
        event EventHandler<ApiEventArgs<bool>> OpenStateChanged;
        event EventHandler<ApiEventArgs<DcnmApiState>> ApiStateChanged;
        event EventHandler CapabilitiesChanged;
        event EventHandler VersionMismatchErrorDetected;
        event EventHandler<ApiEventArgs<bool>> ConnectionStateChanged;
        event EventHandler<ApiEventArgs<DcnmApplicationState>> ApplicationModeStateChanged;
        event EventHandler<ApiEventArgs<DcnmActionCommand>> ActionCommandReceived;
        event EventHandler<ApiEventArgs<bool>> SelectedStateChanged;
        Task ConnectAsDeviceAsync(string deviceName, Action<Task<bool>> callback);
    }
}
