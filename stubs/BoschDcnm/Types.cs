// Stand-in for the Bosch DCNM .NET API (the vendor SDK of the DICENTIS multimedia system, not
// served by NuGet): event arguments, states and the speaker, seat and meeting records.
using System;

namespace Bosch.Dcnm.Interfaces.Api
{
    public class ApiEventArgs<T> : EventArgs
    {
        public ApiEventArgs(T parameter)
        {
            Parameter = parameter;
        }

        public T Parameter { get; private set; }
    }

    public enum DcnmApiState { Closed, Open }

    public enum DcnmApplicationState { Normal, Control }

    public enum DcnmDeviceConnectionState { Disconnected, Connected }

    public enum DcnmMeetingState { Closed, Open }

    public class DcnmActionCommand
    {
        public string Command { get; set; }
    }

    public class DcnmMeetingStatusInfo
    {
        public DcnmMeetingState State { get; set; }
    }

    public class DcnmSeatInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class DcnmPersonInfo
    {
        public string ScreenLine { get; set; }
    }

    public class DcnmParticipantInfo
    {
        public DcnmPersonInfo PersonInfo { get; set; }
    }

    /// <summary>
    /// One entry of a speaker, priority or important-speaker list: the seat and who sits there.
    /// </summary>
    public class DcnmSpeakerInfo
    {
        public DcnmSeatInfo SeatInfo { get; set; }
        public DcnmParticipantInfo ParticipantInfo { get; set; }
    }
}
