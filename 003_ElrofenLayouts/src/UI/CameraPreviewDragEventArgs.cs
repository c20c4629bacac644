/*
 * Adds a camera position to the drag event data. The constructor does not set it, so it stays 0
 * until CameraPosition is assigned.
 */
namespace Elrofen.Layouts.UI
{
    public class CameraPreviewDragEventArgs : CameraDragEventArgs
    {
        private int _cameraPosition;
        public CameraPreviewDragEventArgs(bool isShot1, Seat seat, int presetID)
            : base(isShot1, seat, presetID)
        {
        }
        public int CameraPosition
        {
            get { return _cameraPosition; }
            set { _cameraPosition = value; }
        }
    }
}
