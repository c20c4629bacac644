/*
 * Forwards the switcher preview control's joystick, zoom-stick and camera-selection events to the
 * user camera control, and builds and starts the camera and switcher controller when the window
 * loads. The constructor subscribes every event once. Program-side gestures reach the user
 * control's plain handlers, and preview-side gestures reach its Preview variants. Window_Loaded
 * creates the controller and initialises the cameras, then the switcher, and then binds the user
 * control to the controller; the preview is initialised afterwards in a separate step.
 * Window_Closing closes the controller only when one was created.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using LanguageCore;
using Elrofen.Cameras.Serial;
using Elrofen.Cameras.UI;


namespace Elrofen.Cameras
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Created in Window_Loaded, so it stays null if the constructor there throws;
        /// Window_Closing then has nothing to close.
        /// </summary>
        CameraControl cameraControl;

        /// <summary>
        /// Each subscription lasts for the window's lifetime. Each lambda only passes sender and
        /// arguments through, so the user control's handlers receive the preview control as sender.
        /// </summary>
        public MainWindow()
        {
            this.InitializeComponent();
            // These are the program-side gestures: XY joystick down, up and move, and zoom-stick
            // down, up and move. Mouse-up goes through the named method below, which forwards the
            // same way.
            this.AtemPreviewControl.OnMouseLeftDownButtonPressedProgram += new UI.AtemPreviewControl.MouseLeftButtonDownDelegate((a, b) => { this.UserCameraControl.XYJoystickControl_OnMouseLeftDownButtonPressed(a, b); });
            this.AtemPreviewControl.OnMouseLeftUpButtonPressedProgram += new UI.AtemPreviewControl.MouseLeftButtonUpDelegate(AtemPreviewControl_OnMouseLeftUpButtonPressedProgram);
            this.AtemPreviewControl.OnMoveDirectionProgram += new UI.AtemPreviewControl.MoveDirectionDelegate((a, b) => { this.UserCameraControl.XYJoystickControl_OnMoveDirection(a, b); });
            this.AtemPreviewControl.OnZoomStickMouseLeftDownButtonPressedProgram += new UI.AtemPreviewControl.ZoomStickMouseLeftButtonDownDelegate((a, c) => { this.UserCameraControl.ZJoystickControl_OnZoomStickMouseLeftDownButtonPressed(a, c); });
            this.AtemPreviewControl.OnZoomStickMouseLeftUpButtonPressedProgram += new UI.AtemPreviewControl.ZoomStickMouseLeftButtonUpDelegate((a, c) => { this.UserCameraControl.ZJoystickControl_OnZoomStickMouseLeftUpButtonPressed(a, c); });
            this.AtemPreviewControl.OnZoomStickMouseMoveProgram += new UI.AtemPreviewControl.ZoomStickMouseMoveDelegate((a, c) => { this.UserCameraControl.ZJoystickControl_OnZoomStickMouseMove(a, c); });



            // Preview-side gestures mirror the program-side ones but go to the handlers with the
            // Preview suffix.
            this.AtemPreviewControl.OnMouseLeftDownButtonPressedPreview += new UI.AtemPreviewControl.MouseLeftButtonDownDelegate((a, b) => { this.UserCameraControl.XYJoystickControl_OnMouseLeftDownButtonPressedPreview(a, b); });
            this.AtemPreviewControl.OnMouseLeftUpButtonPressedPreview += new UI.AtemPreviewControl.MouseLeftButtonUpDelegate((a, b) => { this.UserCameraControl.XYJoystickControl_OnMouseLeftUpButtonPressedPreview(a, b); });
            this.AtemPreviewControl.OnMoveDirectionPreview += new UI.AtemPreviewControl.MoveDirectionDelegate((a, b) => { this.UserCameraControl.XYJoystickControl_OnMoveDirectionPreview(a, b); });
            this.AtemPreviewControl.OnZoomStickMouseLeftDownButtonPressedPreview += new UI.AtemPreviewControl.ZoomStickMouseLeftButtonDownDelegate((a, c) => { this.UserCameraControl.ZJoystickControl_OnZoomStickMouseLeftDownButtonPressedPreview(a, c); });
            this.AtemPreviewControl.OnZoomStickMouseLeftUpButtonPressedPreview += new UI.AtemPreviewControl.ZoomStickMouseLeftButtonUpDelegate((a, c) => { this.UserCameraControl.ZJoystickControl_OnZoomStickMouseLeftUpButtonPressedPreview(a, c); });
            this.AtemPreviewControl.OnZoomStickMouseMovePreview += new UI.AtemPreviewControl.ZoomStickMouseMoveDelegate((a, c) => { this.UserCameraControl.ZJoystickControl_OnZoomStickMouseMovePreview(a, c); });
            // Selecting a preview camera calls SelectPreviewCam, selecting a program camera calls
            // SelectCam, and a program-from-preview request calls ProgramPreviewCam.
            this.AtemPreviewControl.OnPreviewCameraSelectedEvent += new UI.AtemPreviewControl.PreviewCameraSelectedDelegate(AtemPreviewControl_OnPreviewCameraSelectedEvent);
            this.AtemPreviewControl.OnProgramCameraSelectedEvent += new UI.AtemPreviewControl.ProgramCameraSelectedDelegate((a, c) => { this.UserCameraControl.SelectCam(c.SelectedCamera); });
            this.AtemPreviewControl.OnProgramFromPreviewEvent += new UI.AtemPreviewControl.ProgramFromPreviewEventDelegate(AtemPreviewControl_OnProgramFromPreviewEvent);
        }

        void AtemPreviewControl_OnProgramFromPreviewEvent(object sender, EventArgs e)
        {
            this.UserCameraControl.ProgramPreviewCam();
        }
        void AtemPreviewControl_OnPreviewCameraSelectedEvent(object sender, CamArgs e)
        {
            this.UserCameraControl.SelectPreviewCam(e.SelectedCamera);
        }

        void AtemPreviewControl_OnMouseLeftUpButtonPressedProgram(object sender, MoveDirectionEventArgs e)
        {
            this.UserCameraControl.XYJoystickControl_OnMouseLeftUpButtonPressed(sender, e);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cameras and switcher are set up in one try block; if any step throws, the later
                // steps are skipped and the preview below is still attempted.
                // The switcher's and the cameras' addresses are settings (App.config).
                var settings = System.Configuration.ConfigurationManager.AppSettings;
                // switcherAddress is passed as read. cameraAddresses is a comma-separated list
                // parsed entry by entry. A missing key makes Split throw on null, and a malformed
                // entry makes IPAddress.Parse throw FormatException. Both happen before the
                // constructor runs, so cameraControl stays null and the message box below reports
                // the error.
                cameraControl = new CameraControl(3, 20, 6000, Serial.Switcher.switcherType.ATEMTv, CameraType.SRG, "10.208.2.121", false, settings["switcherAddress"], false, 10, false, true, Array.ConvertAll(settings["cameraAddresses"].Split(','), IPAddress.Parse), false, false, null, false);
                
                // The cameras are initialised before the switcher, and the user control is bound
                // last. If any of these steps throws, cameraControl is already set, so
                // Window_Closing still closes it even though the later steps never ran.
                cameraControl.initCameras(false);
                cameraControl.initSwitcher();
                this.UserCameraControl.init(cameraControl, "10.208.2.121", false, cameraControl.SwitcherType);
                this.UserCameraControl.NumberOfCams = 2;
            }
            catch (Exception ex)
            {
                // ex.ToString() shows the exception type, message and stack trace.
                MessageBox.Show(ex.ToString());
            }
            try
            {
                // Because this has its own try block, a preview failure gets its own message box,
                // separate from any controller failure.
                this.AtemPreviewControl.Init("10.208.2.121", 720, 576, 25, new CamTranslation());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            cameraControl?.closeControl(true);
        }
    }

    
}
