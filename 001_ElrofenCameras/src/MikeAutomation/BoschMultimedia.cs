/*
 * Turns the conference system's speaker lists into camera moves. The constructor takes the shared
 * API objects from MainWindowsApi and attaches device-level handlers, and Connect opens the base
 * API. When the device reports it is open while the base API is open, the speaker and meeting
 * handlers are attached, the instance connects as device "Camera", logs on, and requests the
 * current lists. Each list handler stores its list and calls OnSpeakerListChanged, which picks one
 * speaker under a lock and raises Move, or raises WideshotMove when nobody is speaking. Close
 * detaches handlers and shuts the API down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Bosch.Dcnm.Interfaces.Api;
using Bosch.Dcnm.Interfaces.Api.Interfaces;
using System.Threading.Tasks;
using System.Security.Policy;

namespace Elrofen.Cameras.MikeAutomation
{
    public class BoschMultimedia : IMikeAutomation
    {
        public event LogHandler? Log;

        public event MoveHandler? Move;

        public event MoveHandler? WideshotMove;

        /// <summary>
        /// The default is replaced by the constructor argument, which is the value
        /// AuthenticateUserAsync receives after connecting as a device.
        /// </summary>
        private string _username = "admin";
        private string _password = "";

        /// <summary>
        /// When true, the speaker's screen line goes out as the caption and the save flag is
        /// raised; when false, the caption is empty and save is false.
        /// </summary>
        private bool _saveNames = true;

        /// <summary>
        /// Decides whether the alert and vote-on lists may outrank the normal speaker list; see
        /// checkGuestSpeaker in OnSpeakerListChanged.
        /// </summary>
        private bool _chairOverride = true;

        /// <summary>
        /// Chooses First() or Last() from whichever list wins the selection.
        /// </summary>
        private bool _showFirstSpeaker = true;

        /// <summary>
        /// These three lists start empty so their counts can be read before any list event has
        /// arrived; each handler swaps in the list it receives.
        /// </summary>
        IList<DcnmSpeakerInfo> NormalSpeakerList = new List<DcnmSpeakerInfo>{};

        IList<DcnmSpeakerInfo> VoteOnList = new List<DcnmSpeakerInfo>{};

        IList<DcnmSpeakerInfo> AlertList = new List<DcnmSpeakerInfo>{};
        private IApi _api;
        private IDeviceApi _deviceApi;
        private bool _isConnected;
        private bool _isDeviceEnabled;
        private bool _isSelected;
        private bool _wideshotOn;
        /// <summary>
        /// Lock object held while a speaker is selected, so that selection runs one call at a time.
        /// </summary>
        private object _speakerMonitor = new object();

        /// <summary>
        /// Seat ID sent with WideshotMove when all three lists are empty.
        /// </summary>
        private int _wideshot;

        private string? _ipAddress;

        private Guid _clientGuid;

        private bool _mikeAutoOn;

        private int _chairman;

        /// <summary>
        /// Opens no connection and attaches only the device-level handlers; the speaker and meeting
        /// handlers are attached later in OnDeviceOpenStateChanged, after Connect has been called.
        /// </summary>
        public BoschMultimedia(string username, string password, bool saveNames, bool chairOverride = false, bool showFirstSpeaker = false, string? IP = null,bool voteOn = false)
        {

            // Open API interface.
            _api = MainWindowsApi.Base;

            // Open device API interface.
            _deviceApi = MainWindowsApi.Device;

            _username = username;
            _password = password;
            _saveNames = saveNames;
            _chairOverride = chairOverride;
            _showFirstSpeaker = showFirstSpeaker;

            // Attach events.
            _deviceApi.ApiStateChanged += OnDeviceApiStateChanged;
            _deviceApi.CapabilitiesChanged += OnDeviceCapabilitiesChanged;
            _deviceApi.VersionMismatchErrorDetected += OnVersionMismatchErrorDetected;
            _deviceApi.OpenStateChanged += OnDeviceOpenStateChanged;

            _ipAddress = IP;
        }
        private void OnVersionMismatchErrorDetected(object? sender, EventArgs e)
        {
            OnLog(MikeMessageType.Error, "Bosch: Mismatch error" + _deviceApi.VersionMismatchError.ToString());
        }

        private void OnDeviceCapabilitiesChanged(object? sender, EventArgs e)
        {
            Console.WriteLine("Capabilities changed");
            OnLog(MikeMessageType.RxEnd, "Bosch: Capabilities Changed " + MainWindowsApi.ControlMeeting.CanActivateMeeting.ToString());
        }

        private void OnDeviceApiStateChanged(object? sender, ApiEventArgs<DcnmApiState> e)
        {
            OnLog(MikeMessageType.RxEnd, "Bosch: DR Api state " + e.Parameter.ToString());
        }

        private void OnDeviceApplicationModeStateChanged(object? sender, ApiEventArgs<DcnmApplicationState> e)
        {
            OnLog(MikeMessageType.RxEnd, "Bosch: State Changed" + _deviceApi.CurrentApplicationState.ToString());
            // Do you want to check if we're controlling the unit?
            DcnmApplicationState ae = e.Parameter;
            // True only when the new application state is Control; every other state clears it.
            _isSelected = (DcnmApplicationState.Control == ae);
        }

        private void OnDeviceOpenStateChanged(object? sender, ApiEventArgs<bool> e)
        {
            // Both the device open flag and the base API must be open; otherwise the else branch
            // logs an ApplicationEnded message.
            if (e.Parameter && _api.IsOpen) 
            {
                // Connecting is attempted only from the Disconnected state. The handlers below are
                // attached at this point; the speaker handlers are taken off first, so a second
                // pass does not attach them twice.
                if ((_deviceApi.CanConnectAsDevice) && (_deviceApi.CurrentDeviceConnectionState == DcnmDeviceConnectionState.Disconnected))
                {
                    MainWindowsApi.ControlSpeaker.SpeakersListChanged -= OnRequestSpeakersListChanged;
                    MainWindowsApi.ControlSpeaker.ImportantSpeakersListChanged -= OnRequesAlertListChanged;
                    MainWindowsApi.ControlSpeaker.PriorityListChanged -= OnRequestVoteOnListChanged;
                    _deviceApi.ConnectionStateChanged += OnDeviceConnectAsDeviceStatusChanged;
                     _deviceApi.ApplicationModeStateChanged += OnDeviceApplicationModeStateChanged;
                    _deviceApi.ActionCommandReceived += (s, e) => {OnLog(MikeMessageType.RxEnd, "COMMAND RECEIVED " + e.Parameter.Command);     };
                    _deviceApi.SelectedStateChanged += OnSelectedStateChanged;
                    MainWindowsApi.ControlMeeting.ActiveMeetingStatusChanged += OnActiveMeetingStatusChanged;
                    MainWindowsApi.ControlSpeaker.SpeakersListChanged += OnRequestSpeakersListChanged;
                    MainWindowsApi.ControlSpeaker.ImportantSpeakersListChanged += OnRequesAlertListChanged;
                    MainWindowsApi.ControlSpeaker.PriorityListChanged += OnRequestVoteOnListChanged;
                    MainWindowsApi.ControlMeeting.MeetingsListChanged += OnMeetingListChanged;
                    MainWindowsApi.Voting.VotingStatusChanged += (s, e) => { 
                        
                    };
                    MainWindowsApi.VotingResult.VotingResultUpdated += (s, e) =>{};

                    // The callback runs once the device connection attempt completes. Only a true
                    // result leads to logon with the stored username and password; the four
                    // requests then run one after another, each awaited before the next.
                    _deviceApi.ConnectAsDeviceAsync("Camera", async y => 
                    { 
                        OnLog(MikeMessageType.RxEnd, "Bosch: Connected as device " + _deviceApi.IsEnabledAsDevice.ToString());
                        OnLog(MikeMessageType.RxEnd, "Bosch: Connection State " + MainWindowsApi.Device.CurrentDeviceConnectionState.ToString());
                        // Any exception from logon or from the follow-up requests is caught below
                        // and logged as an authentication error, so it does not leave the
                        // callback.
                        try
                        {
                            if (y.Result == true)
                            {
                                if (await MainWindowsApi.Base.AuthenticateUserAsync(_username, _password, null))
                                {
                                    OnLog(MikeMessageType.RxEnd, "Bosch: Logged On? " + MainWindowsApi.Base.IsUserLoggedOn.ToString());

                                    await MainWindowsApi.ControlMeeting.RequestActiveMeetingStatusAsync(a =>
                                    {
                                        System.Console.WriteLine("Test: " + a.Result.ToString());
                                        System.Console.WriteLine("Test1234: " + a.IsFaulted.ToString());
                                        System.Console.WriteLine("Test1234: " + a.AsyncState?.ToString());

                                        bool isMeetingActive = a.Result;
                                    });
                                    //  Retrieve data from multimedia unit. 

                                    await MainWindowsApi.ControlSpeaker.RequestSpeakersListAsync(a =>
                                    {
                                        if (a.Result)
                                        {
                                            System.Console.WriteLine("Speaker List request " + a.Result.ToString());
                                        }
                                    });
                                    await MainWindowsApi.ControlSpeaker.RequestRequestsListAsync(a =>
                                    {
                                        if (a.Result)
                                        {
                                            System.Console.WriteLine("Speaker List priority request " + a.Result.ToString());
                                        }

                                    });

                                    await MainWindowsApi.VotingResult.RequestVotingResultAsync(a =>
                                    {
                                        if (a.Result)
                                        {
                                            System.Console.WriteLine("Voting Result " + a.Result.ToString());
                                        }

                                    });
                                }
                                else
                                {
                                    OnLog(MikeMessageType.Error, "Bosch: Can't Login");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            OnLog(MikeMessageType.Error, "Bosch: Authentication Error" + ex.ToString());
                        }
                    });
                }
                else
                {
                     // Reached when device connection is not allowed or the device is already past
                     // the Disconnected state, so no handlers are attached on this pass.
                     OnLog(MikeMessageType.Error, "Bosch: Meeting Control Not Available" + e.Parameter.ToString() + _api.IsOpen.ToString());
                }
            }
            else
            {
                OnLog(MikeMessageType.ApplicationEnded, "Opening of Device API returned unexpectedly. The supplied API provider may be in an incorrect state. Make sure the provider is closed, (or is in the Normal state) before initializing another provider.");
            }
        }
        /// <summary>
        /// Raises Log only when it has subscribers, so messages are dropped when nobody listens.
        /// </summary>
        protected void OnLog(MikeMessageType type, string message)
        {
            if (Log != null)
            {
                Log(message, type);
            }

        }
        private void OnActiveMeetingStatusChanged(object? sender, ApiEventArgs<DcnmMeetingStatusInfo> e)
        {
            OnLog(MikeMessageType.RxEnd, "Bosch: Meeting State " + e.Parameter.State.ToString());
        }
        /// <summary>
        /// Reports whether at least one meeting is Open, stopping at the first one found; an empty
        /// list logs False.
        /// </summary>
        private void OnMeetingListChanged(object? sender, ApiEventArgs<IList<DcnmMeetingStatusInfo>> e)
        {
            bool hasMeetingOpened = false;
            foreach (DcnmMeetingStatusInfo statusInfo in e.Parameter)
            {
                if (statusInfo.State == DcnmMeetingState.Open)
                {
                    hasMeetingOpened = true;
                    break;
                }
            }
            OnLog(MikeMessageType.RxEnd, "Bosch: Meeting Open" + hasMeetingOpened.ToString());
        }


        /// <summary>
        /// Raised only from the empty-list path in OnSpeakerListChanged, with an empty caption and
        /// save set to false.
        /// </summary>
        protected void OnSendWideshot(int seatID, string caption, bool save)
        {
            if (WideshotMove != null)
            {
                WideshotMove(seatID, caption, save);
            }
        }

        /// <summary>
        /// Raises Move with the chosen speaker's seat, caption and save flag; nothing happens when
        /// it has no subscribers.
        /// </summary>
        protected void OnSendCaption(int seatID, string caption, bool save)
        {
            if (Move != null)
            {
                Move(seatID, caption, save);
            }
        }

        public bool MikeAutoOn { get => _mikeAutoOn; set => _mikeAutoOn = value; }
        public int Wideshot { get => _wideshot; set => _wideshot = value; }
        public bool WideshotOn { get => _wideshotOn; set => _wideshotOn = value; }
        public int Chairman { get => _chairman; set => _chairman = value; }

        public void SendGetMessage()
        {

        }

        /// <summary>
        /// Detaches handlers before closing the base API, then calls MainWindowsApi.Shutdown from
        /// the close callback.
        /// </summary>
        public void Close()
        {
            MainWindowsApi.ControlSpeaker.SpeakersListChanged -= OnRequestSpeakersListChanged;
            MainWindowsApi.ControlSpeaker.PriorityListChanged -= OnRequestVoteOnListChanged;
            MainWindowsApi.ControlSpeaker.ImportantSpeakersListChanged -= OnRequesAlertListChanged;
            MainWindowsApi.ControlMeeting.ActiveMeetingStatusChanged -= OnActiveMeetingStatusChanged;
            _deviceApi.ConnectionStateChanged -= OnDeviceConnectAsDeviceStatusChanged;
            _deviceApi.ApiStateChanged -= OnDeviceApiStateChanged;
            _deviceApi.CapabilitiesChanged -= OnDeviceCapabilitiesChanged;
            _deviceApi.VersionMismatchErrorDetected -= OnVersionMismatchErrorDetected;
            _deviceApi.OpenStateChanged -= OnDeviceOpenStateChanged;
            _deviceApi.ApplicationModeStateChanged -= OnDeviceApplicationModeStateChanged;
            // Shutdown runs in the completion callback, so it happens only after the close has
            // finished.
            _api.CloseAsync(t => MainWindowsApi.Shutdown());

        }

        /// <summary>
        /// With no address it opens the API without one; otherwise it opens at the given address.
        /// The result arrives in OnMeetingOpenStateChanged.
        /// </summary>
        public void Connect()
        {
            if (string.IsNullOrEmpty(_ipAddress))
            {
                _api.OpenAsync(OnMeetingOpenStateChanged);
            }
            else
            {
                _api.OpenAsync(_ipAddress, OnMeetingOpenStateChanged);
            }
        }

        /// <summary>
        /// An open task that faulted or was cancelled counts as a failed open; its error is logged.
        /// </summary>
        private void OnMeetingOpenStateChanged(Task<bool> t)
        {
            bool result = t.Status == TaskStatus.RanToCompletion && t.Result;
            OnLog(MikeMessageType.Tx, "Bosch: API Opening...");
            // On success only the flag is set; the device handlers attached in the constructor
            // stay in place to drive the rest of the connection.
            if (result)
            {
                _isConnected = true;
            }
            else
            {
                if (t.Exception != null)
                {
                    OnLog(MikeMessageType.Error, "Bosch: API Open failed " + t.Exception.GetBaseException().Message);
                }
                // On failure the open-state and API-state handlers are removed, so later device
                // open events no longer start a device connection from this instance.
                _deviceApi.OpenStateChanged -= OnDeviceOpenStateChanged;
                _deviceApi.ApiStateChanged -= OnDeviceApiStateChanged;
                _isConnected = false;
            }
        }

        private void OnRequestSpeakersListChanged(object? sender, ApiEventArgs<IList<DcnmSpeakerInfo>> e)
        {
            // A null argument is ignored and leaves the stored list unchanged; otherwise the
            // normal list is replaced and selection runs again.
            if (e != null)
            {
                IList<DcnmSpeakerInfo> requests = e.Parameter;
                this.NormalSpeakerList = requests;
                OnSpeakerListChanged();
            }

        }
        private void OnRequesAlertListChanged(object? sender, ApiEventArgs<IList<DcnmSpeakerInfo>> e)
        {
            // Replaces the alert list with the received one and reruns selection, the same way as
            // the normal list handler.
            if (e != null)
            {
                IList<DcnmSpeakerInfo> requests = e.Parameter;
                this.AlertList = requests;
                OnSpeakerListChanged();
            }
        }

        private void OnRequestVoteOnListChanged(object? sender, ApiEventArgs<IList<DcnmSpeakerInfo>> e)
        {
            // Replaces the vote-on list with the received one and reruns selection.
            if (e != null)
            {
                IList<DcnmSpeakerInfo> requests = e.Parameter;
                this.VoteOnList = requests;
                OnSpeakerListChanged();
            }
        }

        /// <summary>
        /// Picks one speaker from the three lists and raises the matching camera event. All three
        /// lists must be non-empty-checked here, because selection depends on their counts
        /// together.
        /// </summary>
        private void OnSpeakerListChanged()
        {

            lock (_speakerMonitor)
            {
                // When all three lists are empty, no Move is raised; a wideshot goes out only if
                // WideshotOn is set.
                if ((NormalSpeakerList.Count == 0) && (VoteOnList.Count == 0) && (AlertList.Count == 0))
                {
                    OnLog(MikeMessageType.RxEnd, "No Speakers running");
                    if (_wideshotOn)
                    {
                        OnSendWideshot(_wideshot, string.Empty, false);
                    }
                }
                else
                {
                    DcnmSpeakerInfo? candidate = null;

                    // True when chair override is off and normal speakers exist, or when both the
                    // alert and vote-on lists are empty. Example: override on, one alert and two
                    // normal gives false, so the alert speaker is chosen; with override off the
                    // same lists give true, so a normal speaker is chosen.
                    bool checkGuestSpeaker = (!_chairOverride && NormalSpeakerList.Count > 0) || ((AlertList.Count == 0) && (VoteOnList.Count == 0));
                    // When checkGuestSpeaker is false, the priority order is alert list first,
                    // then vote-on list.
                    if ((AlertList.Count > 0) && !checkGuestSpeaker)
                    {
                        candidate = _showFirstSpeaker ? AlertList.First() : AlertList.Last();
                    }
                    else if ((VoteOnList.Count > 0) && !checkGuestSpeaker)
                    {
                        candidate = _showFirstSpeaker ? VoteOnList.First() : VoteOnList.Last();
                    }
                    else if ((NormalSpeakerList.Count > 0) & (checkGuestSpeaker))
                    {
                        candidate = _showFirstSpeaker ? NormalSpeakerList.First() : NormalSpeakerList.Last();
                    }

                    // candidate.SeatInfo and ParticipantInfo.PersonInfo are dereferenced without
                    // null checks below.
                    if (candidate != null)
                    {
                        OnLog(MikeMessageType.RxEnd, "Active Speaker:  " + candidate.SeatInfo.Name + "  " + candidate.SeatInfo.Id.ToString());

                        // Actual start of dealing with the speaker....
                        
                        OnSendCaption(candidate.SeatInfo.Id.GetHashCode(),_saveNames ? candidate.ParticipantInfo.PersonInfo.ScreenLine : string.Empty, _saveNames);
                    }

                }

            }

        }


        /// <summary>
        /// Only logs the new selected flag; _isSelected is set elsewhere, from the application mode
        /// state.
        /// </summary>
        private void OnSelectedStateChanged(object? sender, ApiEventArgs<bool> e)
        {
            OnLog(MikeMessageType.RxEnd, "Bosch: Is Selected " + e.Parameter.ToString());
            return;
        }
        /// <summary>
        /// Stores whether the connection as a device is now enabled, then logs the new value twice
        /// with different labels.
        /// </summary>
        private void OnDeviceConnectAsDeviceStatusChanged(object? sender, ApiEventArgs<bool> e)
        {
            this._isDeviceEnabled = e.Parameter;
            OnLog(MikeMessageType.RxEnd, "Bosch: Is Device Enabled " + _isDeviceEnabled.ToString());
            OnLog(MikeMessageType.RxEnd, "Bosch: Device State changed " + e.Parameter.ToString());
            return;
        }
    }
}
