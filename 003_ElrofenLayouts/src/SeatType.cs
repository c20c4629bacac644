namespace Elrofen.Layouts
{
    /// <summary>
    /// Defines the kinds of seat or preset that can be placed on a layout
    /// </summary>
    public enum SeatType
    {
        /// <summary>
        /// Numbering starts at 1, so default(SeatType) is 0 and matches no member; each later
        /// member counts up from here, e.g. WideShot is 12.
        /// </summary>
        SpeakerPreset = 1,
        ChairpersonPreset,
        MayorPreset,
        PublicPreset,
        Officer,
        DoorPreset,
        PodiumPreset,
        OHPPreset,
        GalleryPreset,
        PanelPreset,
        ResultPreset,
        WideShot,
        SpeakerRed,
        SpeakerGreen,
        SpeakerPurple,
        SpeakerYellow,
        SpeakerWhite,
        SpeakerBlack,
        SpeakerPicure
    }
}
