namespace Elrofen.Cameras.Serial.Switcher
{
    /// <summary>
    /// Delegate to write to a log out system
    /// </summary>
    public delegate void SwitchLogHandler(string message, LogMessageType type);
    /// <summary>
    ///  Delegate to write to a changing input system
    /// </summary>
    public delegate void SwitchInputHandler(int input);
    public enum switcherType
    {
        /// <summary>
        /// None = 0 is the default. Values are explicit, so a new switcher takes a number above 14.
        /// </summary>
        None = 0,
        Tieline = 1,
        Kramer = 2,
        Kramer8x8 = 3,
        KramerPIP = 4,
        ATEMTv = 5,
        ExtronMSW4VSRS = 6,
        Kramer401 = 7,
        ATEMTvHD = 8,
        NDI = 9,
        OBS = 10,
        ATEMMini = 11,
        ATEMConstellation = 12,
        ATEM2ME = 13,
        AvHSW10 = 14
    }
}
