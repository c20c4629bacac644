using System;
using System.Windows.Controls;
using Elrofen.Cameras.Serial.Switcher;

namespace Elrofen.Cameras.UI
{
    /// <summary>
    /// Steers the cameras of a CameraControl from the stick and camera-select events that
    /// MainWindow hands on: the plain handlers drive the program camera, the ...Preview ones the
    /// camera on the switcher's preview. Until init hands in a CameraControl (MainWindow skips it
    /// when the start fails) they do nothing.
    /// </summary>
    public class UserCameraControl : UserControl
    {
        CameraControl cameraControl;

        public int NumberOfCams { get; set; }

        public void init(CameraControl cameraControl, string captureCardName, bool useOsprey, switcherType switcher)
        {
            this.cameraControl = cameraControl;
            NumberOfCams = cameraControl.NumberofCameras;
        }

        public void XYJoystickControl_OnMouseLeftDownButtonPressed(object o, MoveDirectionEventArgs m) { cameraControl?.moveRelative(m.Direction, m.Speed); }

        public void XYJoystickControl_OnMouseLeftUpButtonPressed(object o, MoveDirectionEventArgs m) { cameraControl?.moveStop(); }

        public void XYJoystickControl_OnMoveDirection(object o, MoveDirectionEventArgs m) { cameraControl?.moveRelative(m.Direction, m.Speed); }

        public void XYJoystickControl_OnMouseLeftDownButtonPressedPreview(object o, MoveDirectionEventArgs m) { cameraControl?.moveRelativePreview(m.Direction, m.Speed); }

        public void XYJoystickControl_OnMouseLeftUpButtonPressedPreview(object o, MoveDirectionEventArgs m) { cameraControl?.moveStopPreview(); }

        public void XYJoystickControl_OnMoveDirectionPreview(object o, MoveDirectionEventArgs m) { cameraControl?.moveRelativePreview(m.Direction, m.Speed); }

        public void ZJoystickControl_OnZoomStickMouseLeftDownButtonPressed(object o, ZoomEventArgs z) { zoom(z, false); }

        public void ZJoystickControl_OnZoomStickMouseLeftUpButtonPressed(object o, ZoomEventArgs z) { cameraControl?.ZoomStop(); }

        public void ZJoystickControl_OnZoomStickMouseMove(object o, ZoomEventArgs z) { zoom(z, false); }

        public void ZJoystickControl_OnZoomStickMouseLeftDownButtonPressedPreview(object o, ZoomEventArgs z) { zoom(z, true); }

        public void ZJoystickControl_OnZoomStickMouseLeftUpButtonPressedPreview(object o, ZoomEventArgs z) { cameraControl?.ZoomStopPreview(); }

        public void ZJoystickControl_OnZoomStickMouseMovePreview(object o, ZoomEventArgs z) { zoom(z, true); }

        public void SelectCam(int cam)
        {
            if (cameraControl != null) cameraControl.SelectCamera = cam;
        }

        public void SelectPreviewCam(int cam)
        {
            if (cameraControl != null) cameraControl.SelectCameraPreview = cam;
        }

        /// <summary>
        /// Takes the preview camera to program.
        /// </summary>
        public void ProgramPreviewCam()
        {
            if (cameraControl != null) cameraControl.SelectCamera = cameraControl.SelectCameraPreview;
        }

        /// <summary>
        /// The stick gives -8 (wide) to 8 (tele), 0 on release; the cameras take zoom speeds 0 to 7.
        /// </summary>
        void zoom(ZoomEventArgs z, bool preview)
        {
            if (cameraControl == null) return;
            int speed = Math.Abs(z.NewVirtJoyZoomSpeed) - 1;
            if (z.NewVirtJoyZoomSpeed > 0)
            {
                if (preview) cameraControl.ZoomTelePreview(speed); else cameraControl.ZoomTele(speed);
            }
            else if (z.NewVirtJoyZoomSpeed < 0)
            {
                if (preview) cameraControl.ZoomWidePreview(speed); else cameraControl.ZoomWide(speed);
            }
            else if (preview) cameraControl.ZoomStopPreview();
            else cameraControl.ZoomStop();
        }
    }
}
