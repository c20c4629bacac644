/*
 * Nine change kinds a Confero360 source can signal, numbered 0 (SeatAdded) to 8 by order.
 */
namespace Elrofen.Cameras.MikeAutomation.Confero360
{
    public enum EventType
    {
        SeatAdded,
        SeatRemoved,
        SeatChanged,
        SpeakersChanged,
        RequestsChanged,
        ParticipantPresenceChanged,
        SettingsChanged,
        LoudspeakerVolumeChanged,
        DefaultChannelSelectorVolumeChanged
    }
}
