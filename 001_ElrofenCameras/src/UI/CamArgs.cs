using System;

namespace Elrofen.Cameras.UI
{
    /// <summary>
    /// Carries the switcher source picked in AtemPreviewControl, as the number that
    /// CameraControl.SelectCamera takes.
    /// </summary>
    public class CamArgs : EventArgs
    {
        /// <summary>
        /// Cameras 1-4, 8 the S-Video input, and Unused a number above every camera, which moves
        /// and zooms skip.
        /// </summary>
        public enum AtemCamSourceType
        {
            Camera1 = 1,
            Camera2 = 2,
            Camera3 = 3,
            Camera4 = 4,
            Camera8 = 8,
            Unused = 9,
        }

        int _selectedCamera;

        public CamArgs(int selectedCamera)
        {
            _selectedCamera = selectedCamera;
        }

        public int SelectedCamera { get => _selectedCamera; }
    }
}
