/*
 * Hosts a live capture-device video feed inside a 16:9 panel and turns the user's clicks and drags
 * on its controls into events for the owning code. Joystick and zoom-stick input from the preview
 * and main sticks is re-raised under separate Preview and Program events, with this control as the
 * sender. The camera select buttons raise a program or preview selection event that carries a
 * camera source number. Fourteen drag areas each keep a pressed flag and an anchor point, set on
 * mouse down and cleared on left-button release. A mouse move that passes the system drag distance
 * starts a copy drag-and-drop carrying the area's element name. Init must run after construction
 * to apply the tooltip text and start capture, and DeInit disposes the chosen capture device.
 */
namespace Elrofen.Cameras.UI
{
	using System;
	using System.CodeDom.Compiler;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Ink;
	using System.Windows.Input;
	using System.Windows.Markup;
	using System.Windows.Media;
	using System.Windows.Media.Animation;
	using LanguageCore;
	using WPFMediaKit.DirectShow.Controls;

	/// <summary>
	///     Interaction logic for AtemPreviewControl.xaml
	/// </summary>
	public partial class AtemPreviewControl : UserControl
	{
		#region PanTiltControls Events...

		/// <summary>
		/// The three joystick delegates share one signature; separate types let subscribers tell
		/// down, up and move handlers apart while all receive the same MoveDirectionEventArgs.
		/// </summary>
		public delegate void MoveDirectionDelegate(object o, MoveDirectionEventArgs m);

		public delegate void MouseLeftButtonDownDelegate(object o, MoveDirectionEventArgs m);

		public delegate void MouseLeftButtonUpDelegate(object o, MoveDirectionEventArgs m);

		/// <summary>
		/// Preview events carry input from xyPreviewJoystick, and the matching Program events below
		/// carry input from xyMainJoystick.
		/// </summary>
		public event MoveDirectionDelegate OnMoveDirectionPreview;

		public event MouseLeftButtonDownDelegate OnMouseLeftDownButtonPressedPreview;

		public event MouseLeftButtonUpDelegate OnMouseLeftUpButtonPressedPreview;

		public event MoveDirectionDelegate OnMoveDirectionProgram;

		public event MouseLeftButtonDownDelegate OnMouseLeftDownButtonPressedProgram;

		public event MouseLeftButtonUpDelegate OnMouseLeftUpButtonPressedProgram;

		#endregion

		#region ZoomStickControls Events...

		/// <summary>
		/// Zoom-stick delegates mirror the joystick ones but carry ZoomEventArgs from the
		/// zPreviewJoystick and zMainJoystick sticks.
		/// </summary>
		public delegate void ZoomStickMouseLeftButtonDownDelegate(object o, ZoomEventArgs m);

		public delegate void ZoomStickMouseLeftButtonUpDelegate(object o, ZoomEventArgs m);

		public delegate void ZoomStickMouseMoveDelegate(object o, ZoomEventArgs m);

		public event ZoomStickMouseLeftButtonDownDelegate OnZoomStickMouseLeftDownButtonPressedPreview;

		public event ZoomStickMouseLeftButtonUpDelegate OnZoomStickMouseLeftUpButtonPressedPreview;

		public event ZoomStickMouseMoveDelegate OnZoomStickMouseMovePreview;

		public event ZoomStickMouseLeftButtonDownDelegate OnZoomStickMouseLeftDownButtonPressedProgram;

		public event ZoomStickMouseLeftButtonUpDelegate OnZoomStickMouseLeftUpButtonPressedProgram;

		public event ZoomStickMouseMoveDelegate OnZoomStickMouseMoveProgram;

		#endregion

		#region Eject/CopyToPreview Events...

		/// <summary>
		/// Raised by the eject/copy button with the button's RoutedEventArgs passed on unchanged.
		/// </summary>
		public delegate void ProgramFromPreviewEventDelegate(object o, EventArgs e);

		public event ProgramFromPreviewEventDelegate OnProgramFromPreviewEvent;

		#endregion

		#region Camera Selection Events...

		/// <summary>
		/// Both selection delegates pass a CamArgs built from a CamArgs.AtemCamSourceType value
		/// cast to int.
		/// </summary>
		public delegate void ProgramCameraSelectedDelegate(object o, CamArgs p);

		public delegate void PreviewCameraSelectedDelegate(object o, CamArgs c);

		public event ProgramCameraSelectedDelegate OnProgramCameraSelectedEvent;

		public event PreviewCameraSelectedDelegate OnPreviewCameraSelectedEvent;

		#endregion

		#region Drag Area State

		/// <summary>
		/// Each drag area has a pressed flag and an anchor point. MouseDown stores the anchor,
		/// MouseLeftButtonDown sets the flag and PreviewMouseLeftButtonUp clears it.
		/// dragArea_MouseMove needs both before it will start a drag.
		/// </summary>
		private bool previewUpMouseDown;
		private Point previewAnchorPointUp;
		private bool previewLeftMouseDown;
		private Point previewAnchorPointLeft;
		private bool previewDownMouseDown;
		private Point previewAnchorPointDown;
		private bool previewRightMouseDown;
		private Point previewAnchorPointRight;
		private bool programLeftMouseDown;
		private Point programAnchorPointLeft;
		private bool programDownMouseDown;
		private Point programAnchorPointDown;
		private bool programRightMouseDown;
		private Point programAnchorPointRight;
		private bool programUpMouseDown;
		private Point programAnchorPointUp;
		private bool zoomInMouseDownPreview;
		private Point zoomInAnchorPointPreview;
		private bool zoomOutMouseDownPreview;
		private Point zoomOutAnchorPointPreview;
		private bool zoomOutMouseDownProgram;
		private bool zoomInMouseDownProgram;
		private Point zoomOutAnchorPointProgram;
		private Point zoomInAnchorPointProgram;
		private bool auxOneMouseDown;
		private Point auxOneAnchorPoint;
		private bool auxTwoMouseDown;
		private Point auxTwoAnchorPoint;

		#endregion

		public AtemPreviewControl()
		{
			// Builds the elements declared in the XAML; no named element such as veSource or the
			// joysticks exists before this call.
			this.InitializeComponent();
		}

		/// <summary>
		/// Gives every drag area the same dragSave tooltip text. The chained assignment takes the
		/// value of trsl.dragSave once and stores it on all fourteen areas, so a new drag area
		/// needs adding here to get the tooltip.
		/// </summary>
		protected void setLanguage(CamTranslation trsl)
		{
			this.upGridPreview.ToolTip = this.leftGridPreview.ToolTip = this.downGridPreview.ToolTip = this.rightGridPreview.ToolTip = this.leftGridMain.ToolTip = this.downGridMain.ToolTip = this.rightGridMain.ToolTip = this.upGridMain.ToolTip = this.ZoomOutControlMain.ToolTip = this.ZoomInControlMain.ToolTip = this.AuxOneControl.ToolTip = this.AuxTwoControl.ToolTip = this.ZoomInControlPreview.ToolTip = this.ZoomOutControlPreview.ToolTip = trsl.dragSave;
		}

		/// <summary>
		/// Expose a Frame Holder Image for drawing
		/// </summary>
		protected Image frameHolder
		{
			// Hands derived controls the image element named unusedcameraImageControl so they can
			// draw frames into it.
			get { return this.unusedcameraImageControl; }
		}

		/// <summary>
		/// Finds the capture device whose name equals captureCameraName, ignoring case, assigns it
		/// to veSource and starts playback. The first matching device wins because of the break. An
		/// empty or null name, or a name that matches no device, leaves veSource idle.
		/// </summary>
		public virtual void Init(string captureCameraName, int inputwidth, int inputheight, int fps, CamTranslation trsl)
		{
			// Any exception from setLanguage, device enumeration or playback is caught and
			// dropped, so Init always returns normally. A null trsl therefore also skips the
			// camera start-up.
			try
			{
				this.setLanguage(trsl);

				if (!String.IsNullOrEmpty(captureCameraName))
				{
					foreach (DirectShowLib.DsDevice d in WPFMediaKit.DirectShow.Controls.MultimediaUtil.VideoInputDevices)
					{
						if (d.Name.ToLower().Equals(captureCameraName.ToLower()))
						{
							this.veSource.VideoCaptureDevice = d;
							// The requested size and frame rate are applied only when all three
							// are non-zero. For example 1280, 720, 0 leaves the device's own
							// defaults for width, height and rate.
							if (inputwidth != 0 && inputheight != 0 && fps != 0)
							{
								this.veSource.DesiredPixelWidth = inputwidth;
								this.veSource.DesiredPixelHeight = inputheight;
								this.veSource.FPS = fps;
							}
							// Playback starts only after the optional size and rate settings, so
							// they are in place when capture begins.
							this.veSource.Play();
							break;
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Can be called from any thread. Off the UI thread the change is marshalled with a
		/// synchronous Dispatcher.Invoke, so the caller waits until IsEnabled has been set.
		/// </summary>
		public void setEnabled(bool enable)
		{
			if (!this.Dispatcher.CheckAccess())
			{
				this.Dispatcher.Invoke(new Action(() => this.IsEnabled = enable));
			}
			else
			{
				this.IsEnabled = enable;
			}
		}

		/// <summary>
		/// Disposes the capture device picked in Init. If Init found no device, VideoCaptureDevice
		/// is null and nothing happens.
		/// </summary>
		public virtual void DeInit()
		{
			if (this.veSource != null && this.veSource.VideoCaptureDevice != null)
			{
				this.veSource.VideoCaptureDevice.Dispose();
			}
		}

		/// <summary>
		/// Control resized, maintain proper aspect ratio
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Fits puGrid to the largest 16:9 box inside the new size. For 1920x800 the ratio 2.4
			// exceeds 16/9, so height stays 800 and width becomes 800*16/9 = 1422.2. For 1280x1024
			// the ratio is 1.25, so width stays 1280 and height becomes 720. A 0x0 size gives NaN,
			// fails the test and yields a 0x0 grid.
			if (e.NewSize.Width / e.NewSize.Height > 16f / 9f)
			{
				this.puGrid.Height = e.NewSize.Height;
				this.puGrid.Width = e.NewSize.Height * 16.0 / 9.0;
			}
			else
			{
				this.puGrid.Width = e.NewSize.Width;
				this.puGrid.Height = e.NewSize.Width * 9.0 / 16.0;
			}
		}

		#region Joystick Events

		/// <summary>
		/// Each joystick handler below re-raises its matching public event with this control as
		/// sender, so subscribers never see the inner joystick. The null check avoids invoking an
		/// event that has no subscribers.
		/// </summary>
		private void xyPreviewJoystick_OnMouseLeftDownButtonPressed(object o, MoveDirectionEventArgs m)
		{
			if (this.OnMouseLeftDownButtonPressedPreview != null)
			{
				this.OnMouseLeftDownButtonPressedPreview(this, m);
			}
		}

		private void xyPreviewJoystick_OnMouseLeftUpButtonPressed(object o, MoveDirectionEventArgs m)
		{
			if (this.OnMouseLeftUpButtonPressedPreview != null)
			{
				this.OnMouseLeftUpButtonPressedPreview(this, m);
			}
		}

		private void xyPreviewJoystick_OnMoveDirection(object o, MoveDirectionEventArgs m)
		{
			if (this.OnMoveDirectionPreview != null)
			{
				this.OnMoveDirectionPreview(this, m);
			}
		}

		/// <summary>
		/// Main-joystick handlers feed the Program-side events rather than a separate Main set.
		/// </summary>
		private void xyMainJoystick_OnMouseLeftDownButtonPressed(object o, MoveDirectionEventArgs m)
		{
			if (this.OnMouseLeftDownButtonPressedProgram != null)
			{
				this.OnMouseLeftDownButtonPressedProgram(this, m);
			}
		}

		private void xyMainJoystick_OnMouseLeftUpButtonPressed(object o, MoveDirectionEventArgs m)
		{
			if (this.OnMouseLeftUpButtonPressedProgram != null)
			{
				this.OnMouseLeftUpButtonPressedProgram(this, m);
			}
		}

		private void xyMainJoystick_OnMoveDirection(object o, MoveDirectionEventArgs m)
		{
			if (this.OnMoveDirectionProgram != null)
			{
				this.OnMoveDirectionProgram(this, m);
			}
		}

		/// <summary>
		/// Zoom-stick handlers follow the same forwarding pattern. zMainJoystick maps to the
		/// Program events and zPreviewJoystick to the Preview events.
		/// </summary>
		private void zMainJoystick_OnZoomStickMouseLeftDownButtonPressed(object o, ZoomEventArgs m)
		{
			if (this.OnZoomStickMouseLeftDownButtonPressedProgram != null)
			{
				this.OnZoomStickMouseLeftDownButtonPressedProgram(this, m);
			}
		}

		private void zMainJoystick_OnZoomStickMouseLeftUpButtonPressed(object o, ZoomEventArgs m)
		{
			if (this.OnZoomStickMouseLeftUpButtonPressedProgram != null)
			{
				this.OnZoomStickMouseLeftUpButtonPressedProgram(this, m);
			}
		}

		private void zMainJoystick_OnZoomStickMouseMove(object o, ZoomEventArgs m)
		{
			if (this.OnZoomStickMouseMoveProgram != null)
			{
				this.OnZoomStickMouseMoveProgram(this, m);
			}
		}

		private void zPreviewJoystick_OnZoomStickMouseLeftDownButtonPressed(object o, ZoomEventArgs m)
		{
			if (this.OnZoomStickMouseLeftDownButtonPressedPreview != null)
			{
				this.OnZoomStickMouseLeftDownButtonPressedPreview(this, m);
			}
		}

		private void zPreviewJoystick_OnZoomStickMouseLeftUpButtonPressed(object o, ZoomEventArgs m)
		{
			if (this.OnZoomStickMouseLeftUpButtonPressedPreview != null)
			{
				this.OnZoomStickMouseLeftUpButtonPressedPreview(this, m);
			}
		}

		private void zPreviewJoystick_OnZoomStickMouseMove(object o, ZoomEventArgs m)
		{
			if (this.OnZoomStickMouseMovePreview != null)
			{
				this.OnZoomStickMouseMovePreview(this, m);
			}
		}

		#endregion

		#region Eject Button

		/// <summary>
		/// Eject/Copy Button 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void previewEject_Click(object sender, RoutedEventArgs e)
		{
			// Forwards the click's own RoutedEventArgs as the plain EventArgs of the delegate.
			if (this.OnProgramFromPreviewEvent != null)
			{
				this.OnProgramFromPreviewEvent(this, e);
			}
		}

		#endregion

		#region Program Camera Select Buttons

		/// <summary>
		/// Program Camera Select
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void pgm8_Click(object sender, RoutedEventArgs e)
		{
			// The CamArgs is built only when someone listens, so a click with no subscribers does
			// nothing. Each pgm button passes its own AtemCamSourceType value.
			if (this.OnProgramCameraSelectedEvent != null)
			{
				CamArgs ca = new CamArgs((int)CamArgs.AtemCamSourceType.Camera8);
				this.OnProgramCameraSelectedEvent(this, ca);
			}
		}

		private void pgm1_Click(object sender, RoutedEventArgs e)
		{
			if (this.OnProgramCameraSelectedEvent != null)
			{
				CamArgs ca = new CamArgs((int)CamArgs.AtemCamSourceType.Camera1);
				this.OnProgramCameraSelectedEvent(this, ca);
			}
		}

		private void pgm3_Click(object sender, RoutedEventArgs e)
		{
			if (this.OnProgramCameraSelectedEvent != null)
			{
				CamArgs ca = new CamArgs((int)CamArgs.AtemCamSourceType.Camera3);
				this.OnProgramCameraSelectedEvent(this, ca);
			}
		}

		private void pgm2_Click(object sender, RoutedEventArgs e)
		{
			if (this.OnProgramCameraSelectedEvent != null)
			{
				CamArgs ca = new CamArgs((int)CamArgs.AtemCamSourceType.Camera2);
				this.OnProgramCameraSelectedEvent(this, ca);
			}
		}

		private void pgm4_Click(object sender, RoutedEventArgs e)
		{
			if (this.OnProgramCameraSelectedEvent != null)
			{
				CamArgs ca = new CamArgs((int)CamArgs.AtemCamSourceType.Camera4);
				this.OnProgramCameraSelectedEvent(this, ca);
			}
		}

		#endregion

		#region Preview Camera Select Buttons

		/// <summary>
		/// Preview Camera Select
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void prv8_Click(object sender, RoutedEventArgs e)
		{
			// Same as the program buttons but raised on the preview selection event. prv1 to prv4
			// and prv8 map to Camera1 to Camera4 and Camera8.
			if (this.OnPreviewCameraSelectedEvent != null)
			{
				CamArgs ca = new CamArgs((int)CamArgs.AtemCamSourceType.Camera8);
				this.OnPreviewCameraSelectedEvent(this, ca);
			}
		}

		private void prv1_Click(object sender, RoutedEventArgs e)
		{
			if (this.OnPreviewCameraSelectedEvent != null)
			{
				CamArgs ca = new CamArgs((int)CamArgs.AtemCamSourceType.Camera1);
				this.OnPreviewCameraSelectedEvent(this, ca);
			}
		}

		private void prv3_Click(object sender, RoutedEventArgs e)
		{
			if (this.OnPreviewCameraSelectedEvent != null)
			{
				CamArgs ca = new CamArgs((int)CamArgs.AtemCamSourceType.Camera3);
				this.OnPreviewCameraSelectedEvent(this, ca);
			}
		}

		private void prv2_Click(object sender, RoutedEventArgs e)
		{
			if (this.OnPreviewCameraSelectedEvent != null)
			{
				CamArgs ca = new CamArgs((int)CamArgs.AtemCamSourceType.Camera2);
				this.OnPreviewCameraSelectedEvent(this, ca);
			}
		}

		private void prv4_Click(object sender, RoutedEventArgs e)
		{
			if (this.OnPreviewCameraSelectedEvent != null)
			{
				CamArgs ca = new CamArgs((int)CamArgs.AtemCamSourceType.Camera4);
				this.OnPreviewCameraSelectedEvent(this, ca);
			}
		}

		#endregion

		#region Preview Camera (Program Buttons)

		/// <summary>
		/// GetPosition(null) measures from the root of the window, and dragArea_MouseMove measures
		/// the current point the same way. Anchor and current position therefore share one frame
		/// even if the area moves within the layout.
		/// </summary>
		private void upRectPreview_MouseDown(object sender, MouseButtonEventArgs e)
		{
			this.previewAnchorPointUp = e.GetPosition(null);
		}

		private void upRectPreview_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.previewUpMouseDown = true;
		}

		/// <summary>
		/// The release is caught in the tunnelling Preview phase, so the flag is cleared even if a
		/// child element handles the bubbling button-up.
		/// </summary>
		private void upRectPreview_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.previewUpMouseDown = false;
		}

		private void leftRectPreview_MouseDown(object sender, MouseButtonEventArgs e)
		{
			this.previewAnchorPointLeft = e.GetPosition(null);
		}

		private void leftRectPreview_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.previewLeftMouseDown = true;
		}

		private void leftRectPreview_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.previewLeftMouseDown = false;
		}

		private void downRectPreview_MouseDown(object sender, MouseButtonEventArgs e)
		{
			this.previewAnchorPointDown = e.GetPosition(null);
		}

		private void downRectPreview_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.previewDownMouseDown = true;
		}

		private void downRectPreview_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.previewDownMouseDown = false;
		}

		private void rightRectPreview_MouseDown(object sender, MouseButtonEventArgs e)
		{
			this.previewAnchorPointRight = e.GetPosition(null);
		}

		private void rightRectPreview_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.previewRightMouseDown = true;
		}

		private void rightRectPreview_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.previewRightMouseDown = false;
		}

		#endregion

		#region Main Camera (Program Buttons)

		/// <summary>
		/// The main-camera areas keep their own flags and anchors, so pressing a preview area never
		/// arms a main area.
		/// </summary>
		private void leftRectMain_MouseDown(object sender, MouseButtonEventArgs e)
		{
			this.programAnchorPointLeft = e.GetPosition(null);
		}

		private void leftRectMain_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.programLeftMouseDown = true;
		}

		private void leftRectMain_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.programLeftMouseDown = false;
		}

		private void downRectMain_MouseDown(object sender, MouseButtonEventArgs e)
		{
			this.programAnchorPointDown = e.GetPosition(null);
		}

		private void downRectMain_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.programDownMouseDown = true;
		}

		private void downRectMain_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.programDownMouseDown = false;
		}

		private void rightRectMain_MouseDown(object sender, MouseButtonEventArgs e)
		{
			this.programAnchorPointRight = e.GetPosition(null);
		}

		private void rightRectMain_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.programRightMouseDown = true;
		}

		private void rightRectMain_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.programRightMouseDown = false;
		}

		private void upRectMain_MouseDown(object sender, MouseButtonEventArgs e)
		{
			this.programAnchorPointUp = e.GetPosition(null);
		}

		private void upRectMain_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.programUpMouseDown = true;
		}

		private void upRectMain_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.programUpMouseDown = false;
		}
		#endregion

		#region Preview Camera (Zoom Buttons)

		private void ZoomInControlPreview_MouseDown(object sender, MouseButtonEventArgs e)
		{
			this.zoomInAnchorPointPreview = e.GetPosition(null);
		}

		private void ZoomInControlPreview_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.zoomInMouseDownPreview = true;
		}

		private void ZoomInControlPreview_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.zoomInMouseDownPreview = false;
		}

		private void ZoomOutControlPreview_MouseDown(object sender, MouseButtonEventArgs e)
		{
			this.zoomOutAnchorPointPreview = e.GetPosition(null);
		}

		private void ZoomOutControlPreview_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.zoomOutMouseDownPreview = true;
		}

		private void ZoomOutControlPreview_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.zoomOutMouseDownPreview = false;
		}

		#endregion

		#region Main Camera (Zoom Buttons)

		/// <summary>
		/// The zoom areas use the same three-handler pattern. The flags and anchors are declared in
		/// a different order here, but each handler touches only its own pair.
		/// </summary>
		private void ZoomOutControlMain_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.zoomOutMouseDownProgram = true;
		}

		private void ZoomOutControlMain_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.zoomOutMouseDownProgram = false;
		}

		private void ZoomOutControlMain_MouseDown(object sender, MouseButtonEventArgs e)
		{
			this.zoomOutAnchorPointProgram = e.GetPosition(null);
		}

		private void ZoomInControlMain_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.zoomInMouseDownProgram = true;
		}

		private void ZoomInControlMain_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.zoomInMouseDownProgram = false;
		}

		private void ZoomInControlMain_MouseDown(object sender, MouseButtonEventArgs e)
		{
			this.zoomInAnchorPointProgram = e.GetPosition(null);
		}

		#endregion

		#region Additional Drag Areas

		/// <summary>
		/// The two auxiliary drag areas follow the same pattern and are also dragged by element
		/// name.
		/// </summary>
		private void AuxOneControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.auxOneMouseDown = true;
		}

		private void AuxOneControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.auxOneMouseDown = false;
		}

		private void AuxOneControl_MouseDown(object sender, MouseButtonEventArgs e)
		{
			this.auxOneAnchorPoint = e.GetPosition(null);
		}

		private void AuxTwoControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.auxTwoMouseDown = true;
		}

		private void AuxTwoControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.auxTwoMouseDown = false;
		}

		private void AuxTwoControl_MouseDown(object sender, MouseButtonEventArgs e)
		{
			this.auxTwoAnchorPoint = e.GetPosition(null);
		}

		#endregion

		#region Unused Buttons (left, right, etc.)

		/// <summary>
		/// The extra preview and program buttons send the Unused source type through the normal
		/// selection events, so subscribers must expect that value beside the camera numbers.
		/// </summary>
		private void _08Unused_Click(object sender, RoutedEventArgs e)
		{
			if (this.OnPreviewCameraSelectedEvent != null)
			{
				CamArgs ca = new CamArgs((int)CamArgs.AtemCamSourceType.Unused);
				this.OnPreviewCameraSelectedEvent(this, ca);
			}
		}

		private void _08UnusedPgm_Click(object sender, RoutedEventArgs e)
		{
			if (this.OnProgramCameraSelectedEvent != null)
			{
				CamArgs ca = new CamArgs((int)CamArgs.AtemCamSourceType.Unused);
				this.OnProgramCameraSelectedEvent(this, ca);
			}
		}

		#endregion

		#region Drag Area Moves

		/// <summary>
		/// Once a pressed drag area has been dragged past the system drag distance from its anchor,
		/// it starts a drag-and-drop that carries the area's name, to be dropped onto a preset in
		/// the layout (see the dragSave tooltip).
		/// </summary>
		private void dragArea_MouseMove(object sender, MouseEventArgs e, bool mouseDown, Point anchor)
		{
			// diff is the distance from the press point. For an anchor at (100,50) and a pointer
			// at (103,58), diff is (-3,-8). The drag starts if 3 exceeds the horizontal threshold
			// or 8 exceeds the vertical one.
			Vector diff = anchor - e.GetPosition(null);
			// All three tests are needed. The flag shows the press began on this area, the live
			// button state drops moves after a release that was missed, and the distance check
			// stops a plain click from starting a drag.
			if (mouseDown && e.LeftButton == MouseButtonState.Pressed &&
				(Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance))
			{
				FrameworkElement area = (FrameworkElement)sender;
				// DoDragDrop blocks until the drop ends. The data is the element Name string, so
				// renaming an area in XAML changes what a drop target receives.
				DragDrop.DoDragDrop(area, area.Name, DragDropEffects.Copy);
			}
		}

		/// <summary>
		/// Each MouseMove handler passes the pressed flag and anchor that belong to its own area
		/// into the shared drag routine.
		/// </summary>
		private void upRectPreview_MouseMove(object sender, MouseEventArgs e)
		{
			this.dragArea_MouseMove(sender, e, this.previewUpMouseDown, this.previewAnchorPointUp);
		}

		private void leftRectPreview_MouseMove(object sender, MouseEventArgs e)
		{
			this.dragArea_MouseMove(sender, e, this.previewLeftMouseDown, this.previewAnchorPointLeft);
		}

		private void downRectPreview_MouseMove(object sender, MouseEventArgs e)
		{
			this.dragArea_MouseMove(sender, e, this.previewDownMouseDown, this.previewAnchorPointDown);
		}

		private void rightRectPreview_MouseMove(object sender, MouseEventArgs e)
		{
			this.dragArea_MouseMove(sender, e, this.previewRightMouseDown, this.previewAnchorPointRight);
		}

		private void leftRectMain_MouseMove(object sender, MouseEventArgs e)
		{
			this.dragArea_MouseMove(sender, e, this.programLeftMouseDown, this.programAnchorPointLeft);
		}

		private void downRectMain_MouseMove(object sender, MouseEventArgs e)
		{
			this.dragArea_MouseMove(sender, e, this.programDownMouseDown, this.programAnchorPointDown);
		}

		private void rightRectMain_MouseMove(object sender, MouseEventArgs e)
		{
			this.dragArea_MouseMove(sender, e, this.programRightMouseDown, this.programAnchorPointRight);
		}

		private void upRectMain_MouseMove(object sender, MouseEventArgs e)
		{
			this.dragArea_MouseMove(sender, e, this.programUpMouseDown, this.programAnchorPointUp);
		}

		private void ZoomInControlPreview_MouseMove(object sender, MouseEventArgs e)
		{
			this.dragArea_MouseMove(sender, e, this.zoomInMouseDownPreview, this.zoomInAnchorPointPreview);
		}

		private void ZoomOutControlPreview_MouseMove(object sender, MouseEventArgs e)
		{
			this.dragArea_MouseMove(sender, e, this.zoomOutMouseDownPreview, this.zoomOutAnchorPointPreview);
		}

		private void ZoomOutControlMain_MouseMove(object sender, MouseEventArgs e)
		{
			this.dragArea_MouseMove(sender, e, this.zoomOutMouseDownProgram, this.zoomOutAnchorPointProgram);
		}

		private void ZoomInControlMain_MouseMove(object sender, MouseEventArgs e)
		{
			this.dragArea_MouseMove(sender, e, this.zoomInMouseDownProgram, this.zoomInAnchorPointProgram);
		}

		private void AuxOneControl_MouseMove(object sender, MouseEventArgs e)
		{
			this.dragArea_MouseMove(sender, e, this.auxOneMouseDown, this.auxOneAnchorPoint);
		}

		private void AuxTwoControl_MouseMove(object sender, MouseEventArgs e)
		{
			this.dragArea_MouseMove(sender, e, this.auxTwoMouseDown, this.auxTwoAnchorPoint);
		}

		#endregion

		/// <summary>
		/// Walks up the visual tree from current, checking current itself first, and returns the
		/// first element of type T. It returns null once GetParent reaches the root without a
		/// match.
		/// </summary>
		private static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
		{
			do
			{
				if (current is T)
				{
					return (T)current;
				}
				current = VisualTreeHelper.GetParent(current);
			} while (current != null);
			return null;
		}

		#region Joystick controls

		/// <summary>
		/// The getter reads only the preview joystick, while the setter writes both sticks so they
		/// stay in step. A value set directly on xyMainJoystick alone is not reflected here.
		/// </summary>
		public bool FreeJoystick
		{
			get
			{
				return this.xyPreviewJoystick.FreeJoystick;
			}
			set
			{
				this.xyPreviewJoystick.FreeJoystick = this.xyMainJoystick.FreeJoystick = value;
			}
		}

		/// <summary>
		/// Like FreeJoystick, FastSpeed is read from the preview stick and written to both sticks
		/// with one chained assignment.
		/// </summary>
		public int FastSpeed
		{
			get
			{
				return this.xyPreviewJoystick.FastSpeed;
			}
			set
			{
				this.xyPreviewJoystick.FastSpeed = this.xyMainJoystick.FastSpeed = value;
			}
		}

		/// <summary>
		/// SlowSpeed uses the same read-from-preview, write-to-both rule as FastSpeed and
		/// FreeJoystick.
		/// </summary>
		public int SlowSpeed
		{
			get
			{
				return this.xyPreviewJoystick.SlowSpeed;
			}
			set
			{
				this.xyPreviewJoystick.SlowSpeed = this.xyMainJoystick.SlowSpeed = value;
			}
		}

		#endregion
	}
}
