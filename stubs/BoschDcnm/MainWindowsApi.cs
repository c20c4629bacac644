// Stand-in for the Bosch DCNM .NET API (the vendor SDK of the DICENTIS multimedia system, not
// served by NuGet). No system is reached: the provider opens in this process (once at a time),
// connecting as a device succeeds while it is open, every user log-on is refused, list requests
// answer false, and a test raises speaker-list changes itself through ControlSpeaker.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bosch.Dcnm.Interfaces.Api.Interfaces;

namespace Bosch.Dcnm.Interfaces.Api
{
    public static class MainWindowsApi
    {
        private static readonly BaseApi baseApi = new BaseApi();
        private static readonly DeviceApi deviceApi = new DeviceApi();

        public static IApi Base => baseApi;
        public static IDeviceApi Device => deviceApi;
        public static ControlMeetingApi ControlMeeting { get; } = new ControlMeetingApi();
        public static ControlSpeakerApi ControlSpeaker { get; } = new ControlSpeakerApi();
        public static VotingApi Voting { get; } = new VotingApi();
        public static VotingResultApi VotingResult { get; } = new VotingResultApi();

        /// <summary>
        /// Closes the provider and drops the device connection.
        /// </summary>
        public static void Shutdown()
        {
            baseApi.IsOpen = false;
            deviceApi.CurrentDeviceConnectionState = DcnmDeviceConnectionState.Disconnected;
        }

        private sealed class BaseApi : IApi
        {
            public bool IsOpen { get; set; }
            public bool IsUserLoggedOn => false;

            public Task<bool> OpenAsync(Action<Task<bool>> callback)
            {
                return OpenAsync(null, callback);
            }

            /// <summary>
            /// Only a closed provider opens; the result goes to the callback and is returned.
            /// </summary>
            public Task<bool> OpenAsync(string address, Action<Task<bool>> callback)
            {
                Task<bool> result = Task.FromResult(!IsOpen);
                if (result.Result)
                {
                    IsOpen = true;
                    deviceApi.RaiseOpenStateChanged(true);
                }
                callback?.Invoke(result);
                return result;
            }

            public Task CloseAsync(Action<Task> callback)
            {
                Shutdown();
                deviceApi.RaiseOpenStateChanged(false);
                callback?.Invoke(Task.CompletedTask);
                return Task.CompletedTask;
            }

            public Task<bool> AuthenticateUserAsync(string username, string password, Action<Task<bool>> callback)
            {
                Task<bool> refused = Task.FromResult(false);
                callback?.Invoke(refused);
                return refused;
            }
        }

        private sealed class DeviceApi : IDeviceApi
        {
            public bool CanConnectAsDevice => baseApi.IsOpen;
            public bool IsEnabledAsDevice => CurrentDeviceConnectionState == DcnmDeviceConnectionState.Connected;
            public DcnmDeviceConnectionState CurrentDeviceConnectionState { get; set; }
            public DcnmApplicationState CurrentApplicationState => DcnmApplicationState.Normal;
            public string VersionMismatchError => string.Empty;
            public event EventHandler<ApiEventArgs<bool>> OpenStateChanged;
            public event EventHandler<ApiEventArgs<DcnmApiState>> ApiStateChanged;
            public event EventHandler CapabilitiesChanged;
            public event EventHandler VersionMismatchErrorDetected;
            public event EventHandler<ApiEventArgs<bool>> ConnectionStateChanged;
            public event EventHandler<ApiEventArgs<DcnmApplicationState>> ApplicationModeStateChanged;
            public event EventHandler<ApiEventArgs<DcnmActionCommand>> ActionCommandReceived;
            public event EventHandler<ApiEventArgs<bool>> SelectedStateChanged;

            public void RaiseOpenStateChanged(bool open)
            {
                OpenStateChanged?.Invoke(this, new ApiEventArgs<bool>(open));
            }

            public Task ConnectAsDeviceAsync(string deviceName, Action<Task<bool>> callback)
            {
                bool connected = CanConnectAsDevice;
                if (connected)
                {
                    CurrentDeviceConnectionState = DcnmDeviceConnectionState.Connected;
                    ConnectionStateChanged?.Invoke(this, new ApiEventArgs<bool>(true));
                }
                callback?.Invoke(Task.FromResult(connected));
                return Task.CompletedTask;
            }
        }
    }

    /// <summary>
    /// Requests answer false: there is no system to read from.
    /// </summary>
    public class ControlMeetingApi
    {
        public bool CanActivateMeeting => false;
        public event EventHandler<ApiEventArgs<DcnmMeetingStatusInfo>> ActiveMeetingStatusChanged;
        public event EventHandler<ApiEventArgs<IList<DcnmMeetingStatusInfo>>> MeetingsListChanged;

        public Task RequestActiveMeetingStatusAsync(Action<Task<bool>> callback)
        {
            callback?.Invoke(Task.FromResult(false));
            return Task.CompletedTask;
        }
    }

    public class ControlSpeakerApi
    {
        public event EventHandler<ApiEventArgs<IList<DcnmSpeakerInfo>>> SpeakersListChanged;
        public event EventHandler<ApiEventArgs<IList<DcnmSpeakerInfo>>> ImportantSpeakersListChanged;
        public event EventHandler<ApiEventArgs<IList<DcnmSpeakerInfo>>> PriorityListChanged;

        public Task RequestSpeakersListAsync(Action<Task<bool>> callback)
        {
            callback?.Invoke(Task.FromResult(false));
            return Task.CompletedTask;
        }

        public Task RequestRequestsListAsync(Action<Task<bool>> callback)
        {
            callback?.Invoke(Task.FromResult(false));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Reports a new speaker list, as the system does when a microphone goes on or off.
        /// </summary>
        public void RaiseSpeakersListChanged(IList<DcnmSpeakerInfo> speakers)
        {
            SpeakersListChanged?.Invoke(this, new ApiEventArgs<IList<DcnmSpeakerInfo>>(speakers));
        }

        /// <summary>
        /// Reports a new priority list (the chair's priority microphones).
        /// </summary>
        public void RaisePriorityListChanged(IList<DcnmSpeakerInfo> speakers)
        {
            PriorityListChanged?.Invoke(this, new ApiEventArgs<IList<DcnmSpeakerInfo>>(speakers));
        }
    }

    public class VotingApi
    {
        public event EventHandler VotingStatusChanged;
    }

    public class VotingResultApi
    {
        public event EventHandler VotingResultUpdated;

        public Task RequestVotingResultAsync(Action<Task<bool>> callback)
        {
            callback?.Invoke(Task.FromResult(false));
            return Task.CompletedTask;
        }
    }
}
