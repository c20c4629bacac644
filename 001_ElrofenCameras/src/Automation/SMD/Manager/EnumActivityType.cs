/*
 * Names the kinds of activity the manager handles, roughly grouped by the areas EnumTopic lists:
 * system, meeting, session, discussion lists, seats, participants and voting. Values are implicit
 * and run from 0 to 30 in declaration order, so inserting or reordering a member renumbers every
 * member after it.
 */
namespace Elrofen.Cameras.Automation.SMD.Manager
{
    public enum EnumActivityType
    {
        SystemStarted,
        SystemStopped,
        MeetingDataUpdated,
        MeetingStarted,
        MeetingStopped,
        ParticipantAdded,
        ParticipantRemoved,
        SessionDataUpdated,
        SessionStarted,
        SessionStopped,
        SessionSuspended,
        SessionResumed,
        DiscussionDataUpdated,
        RequestListUpdated,
        ResponseListUpdated,
        ActiveListUpdated,
        ActiveResponseListUpdated,
        SpecialEquipmentListUpdated,
        SeatAdded,
        SeatUpdated,
        SeatRemoved,
        SeatPriorityButtonActivated,
        SeatPriorityButtonDeactivated,
        /// <summary>
        /// ParticipantUpdated sits after the seat entries rather than beside ParticipantAdded and
        /// ParticipantRemoved, so its implicit value is 23.
        /// </summary>
        ParticipantUpdated,
        VotingDataUpdated,
        VotingStarted,
        VotingStopped,
        VotingOnHold,
        VotingResumed,
        VotingSelected,
        VotingInterimResult
    }
}
