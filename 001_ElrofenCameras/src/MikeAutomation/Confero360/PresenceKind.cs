/*
 * Two presence states: absent is 0 and local is 1.
 */
namespace Elrofen.Cameras.MikeAutomation.Confero360
{
    public enum PresenceKind
    {
        AbsentParticipantPresence,
        LocalParticipantPresence
    }
}
