/*
 * Abstracts a video switcher: open it, with or without reconnect, and close it; read its video
 * size; set black or DSK1; upload media bytes. Log text and input changes arrive through events.
 */
using Elrofen.Cameras.Serial.Switcher;

/// <summary>
/// Interface to access the video switcher classes
/// </summary>
internal interface ISwitcher
{
    event SwitchLogHandler Log;
    event SwitchInputHandler InputChanged;

    void Open(bool reconnect);
    void Close();
    bool Working { get; set; }
    switcherType SwitcherType { get; set; }
    int Index { get; set; }
    int Index2 { get; set; }
    int GetVideoHeight();
    int GetVideoWidth();
    void SetBlack(bool black);
    bool DSK1OnAir { set; }
    void UploadMedia(byte[] frameBuffer);
}
