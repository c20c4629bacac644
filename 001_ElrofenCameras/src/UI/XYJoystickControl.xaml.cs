/*
 * A round on-screen joystick: a knob (dragCircle) is shifted by a TranslateTransform inside a
 * circular drag area, and its position becomes one of eight compass directions plus a speed,
 * reported through three events. Pointer input enters through ButtonDown on the knob or
 * OuterCircleDrag on the ring. Both capture the mouse and set isDrag. MoveDrag or MoveOuter then
 * measure the pointer's offset from the area centre, clamp the knob to the usable radius, and pass
 * the distance and a compass angle from getAngelBetweenPoints to EvaluateSpeedAndDirection, which
 * may snap the knob and raises OnMoveDirection. ButtonUp recentres the knob and raises
 * OnMouseLeftUpButtonPressed with Stop, while move1Direction and MoveStop drive the same knob and
 * events from code. The fields moveDirection, _speed, isDrag and the drag points are shared by all
 * these paths, and every input handler and both public commands do nothing while isJoystickEnabled
 * is false.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Af = Elrofen.StringObfuscatorHelper;

namespace Elrofen.Cameras.UI
{
    /// <summary>
    /// Interaction logic for XYJoystickControl.xaml
    /// </summary>
    public partial class XYJoystickControl : UserControl
    {
        /// <summary>
        /// InitializeComponent must run before any property below is used, since every brush, size
        /// and marker property reads or writes elements created from the XAML.
        /// </summary>
        public XYJoystickControl()
        {
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// Each brush and size property is a plain CLR wrapper that reads and writes a XAML shape
        /// directly, so it stores nothing itself and, not being a dependency property, cannot be
        /// the target of a data binding; this one maps to the inner knob shape's Fill.
        /// </summary>
        public Brush InnerCircleBackgroundBrush
        {
            get
            {
                return dragCircleInner.Fill;
            }
            set
            {
                dragCircleInner.Fill = value;
            }
        }
        /// <summary>
        /// Fill of the knob shape, the element that trTransformDrag moves.
        /// </summary>
        public Brush DragCircleBackgroundBrush
        {
            get
            {
                return dragCircle.Fill;
            }
            set
            {
                dragCircle.Fill = value;
            }
        }

        /// <summary>
        /// Maps to the outer ring's Stroke; the ring's Fill is set through OuterCircleBorderBrush
        /// below.
        /// </summary>
        public Brush OuterCircleBackgroundBrush
        {
            get
            {
                return outerCircle.Stroke;
            }
            set
            {
                outerCircle.Stroke = value;
            }
        }

        /// <summary>
        /// Thickness of that same ring Stroke.
        /// </summary>
        public double OuterCircleBackgroundBrushSize
        {
            get
            {
                return outerCircle.StrokeThickness;
            }
            set
            {
                outerCircle.StrokeThickness = value;
            }
        }

        public Brush OuterCircleBorderBrush
        {
            get
            {
                return outerCircle.Fill;
            }
            set
            {
                outerCircle.Fill = value;
            }
        }

        /// <summary>
        /// True means snapping mode: EvaluateSpeedAndDirection puts the knob on one of two fixed
        /// rings in the chosen direction and reports SlowSpeed or FastSpeed. It starts true, so a
        /// new control snaps until FreeJoystick is set.
        /// </summary>
        bool isSnapping = true;

        /// <summary>
        /// Inverse of isSnapping; the setter also shows the sixteen direction markers while
        /// snapping and collapses them in free mode. The field's initial value does not touch the
        /// markers, so their visibility comes from the XAML until this is first set.
        /// </summary>
        public bool FreeJoystick
        {
            get
            {
                return !isSnapping;
            }
            set
            {
                isSnapping = !value;
                if (isSnapping)
                {
                    this.directionMarker1.Visibility = Visibility.Visible;
                    this.directionMarker2.Visibility = Visibility.Visible;
                    this.directionMarker3.Visibility = Visibility.Visible;
                    this.directionMarker4.Visibility = Visibility.Visible;
                    this.directionMarker5.Visibility = Visibility.Visible;
                    this.directionMarker6.Visibility = Visibility.Visible;
                    this.directionMarker7.Visibility = Visibility.Visible;
                    this.directionMarker8.Visibility = Visibility.Visible;
                    this.directionMarker9.Visibility = Visibility.Visible;
                    this.directionMarker10.Visibility = Visibility.Visible;
                    this.directionMarker11.Visibility = Visibility.Visible;
                    this.directionMarker12.Visibility = Visibility.Visible;
                    this.directionMarker13.Visibility = Visibility.Visible;
                    this.directionMarker14.Visibility = Visibility.Visible;
                    this.directionMarker15.Visibility = Visibility.Visible;
                    this.directionMarker16.Visibility = Visibility.Visible;
                }
                else
                {
                    this.directionMarker1.Visibility = Visibility.Collapsed;
                    this.directionMarker2.Visibility = Visibility.Collapsed;
                    this.directionMarker3.Visibility = Visibility.Collapsed;
                    this.directionMarker4.Visibility = Visibility.Collapsed;
                    this.directionMarker5.Visibility = Visibility.Collapsed;
                    this.directionMarker6.Visibility = Visibility.Collapsed;
                    this.directionMarker7.Visibility = Visibility.Collapsed;
                    this.directionMarker8.Visibility = Visibility.Collapsed;
                    this.directionMarker9.Visibility = Visibility.Collapsed;
                    this.directionMarker10.Visibility = Visibility.Collapsed;
                    this.directionMarker11.Visibility = Visibility.Collapsed;
                    this.directionMarker12.Visibility = Visibility.Collapsed;
                    this.directionMarker13.Visibility = Visibility.Collapsed;
                    this.directionMarker14.Visibility = Visibility.Collapsed;
                    this.directionMarker15.Visibility = Visibility.Collapsed;
                    this.directionMarker16.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Speeds reported by snapping mode for the inner and outer snap ring; free mode and
        /// move1Direction do not use them.
        /// </summary>
        int _slowSpeed = 1;
        int _fastSpeed = 8;

        public int SlowSpeed
        {
            get
            {
                return _slowSpeed;
            }
            set
            {
                _slowSpeed = value;
            }
        }
        public int FastSpeed
        {
            get
            {
                return _fastSpeed;
            }
            set
            {
                _fastSpeed = value;
            }
        }
        #endregion



        #region private members

        /// <summary>
        /// Backing field for isJoystickEnabled.
        /// </summary>
        bool _isJoystickEnabled = true;

        /// <summary>
        /// True while a press on the knob or ring holds the mouse capture; MoveDrag and MoveOuter
        /// act only while it is set, and ButtonUp clears it.
        /// </summary>
        bool isDrag = false;
        /// <summary>
        /// Percentage of the usable radius above which snapping picks the outer ring and FastSpeed;
        /// at or below it the inner ring and SlowSpeed are used.
        /// </summary>
        private int SpeedMargin = 70;
        /// <summary>
        /// Base point for MoveDrag's relative movement: the knob offset grows by the pointer's
        /// change since this point, which then moves forward.
        /// </summary>
        private Point _dragStart;
        /// <summary>
        /// Offset of the press point from the knob's centre, set by ButtonDown and used by MoveDrag
        /// so the grabbed spot stays under the pointer.
        /// </summary>
        private Point _dragStartToCircleCenter;

        /// <summary>
        /// Latest pointer position in window coordinates, read at the start of each move.
        /// </summary>
        private Point _joystickCenter;
        /// <summary>
        /// Last direction, sent with every event; only ButtonUp resets it to Stop.
        /// </summary>
        private MoveDirection moveDirection = MoveDirection.Stop;
        /// <summary>
        /// Last speed: 0 at rest, 1 or 10 from move1Direction, 0 to 10 in free mode, SlowSpeed or
        /// FastSpeed when snapping.
        /// </summary>
        private int _speed = 0;

        /// <summary>
        /// Exponent of the speed curve; 3 makes speed grow with the cube of the distance, so small
        /// moves near the centre give low speeds.
        /// </summary>
        int _curveExtParameter = 3;

        #endregion

        #region public members

        /// <summary>
        /// Raised by EvaluateSpeedAndDirection on every processed pointer move, in both free and
        /// snapping mode.
        /// </summary>
        public delegate void MoveDirectionDelegate(object o, MoveDirectionEventArgs m);
        public event MoveDirectionDelegate OnMoveDirection;

        /// <summary>
        /// Raised when a drag starts (ButtonDown, OuterCircleDrag) and by move1Direction; the args
        /// carry the direction and speed held at that moment.
        /// </summary>
        public delegate void MouseLeftButtonDownDelegate(object o, MoveDirectionEventArgs m);
        public event MouseLeftButtonDownDelegate OnMouseLeftDownButtonPressed;

        /// <summary>
        /// Raised by ButtonUp at the end of a drag and by MoveStop, both times with
        /// MoveDirection.Stop and speed 0.
        /// </summary>
        public delegate void MouseLeftButtonUpDelegate(object o, MoveDirectionEventArgs m);
        public event MouseLeftButtonUpDelegate OnMouseLeftUpButtonPressed;


        /// <summary>
        /// Setting this also enables or disables the knob element itself.
        /// </summary>
        public bool isJoystickEnabled
        {
            get { return _isJoystickEnabled; }
            set
            {
                this._isJoystickEnabled = value;
                dragCircle.IsEnabled = _isJoystickEnabled;
            }
        }

        /// <summary>
        /// Setting this from outside starts or stops move processing in MoveDrag and MoveOuter
        /// without capturing or releasing the mouse.
        /// </summary>
        public bool isJoystickInDrag
        {
            get { return isDrag; }
            set { isDrag = value; }
        }


        /// <summary>
        /// Drives the knob from a button instead of the pointer: it places the knob at a fixed
        /// offset in one of eight directions and raises OnMouseLeftDownButtonPressed, not
        /// OnMoveDirection. Values above 8 count as fast variants and are shifted down by 10 to the
        /// matching slow member.
        /// </summary>
        public void move1Direction(Buttons direction)
        {
            try
            {
                if (isJoystickEnabled)
                {
                    // Slow reach is the drag area width / 8 minus half the knob width; fast reach
                    // is width / 2 minus half the knob width, the full usable radius.
                    bool isSpeedFast = false;
                    int _speedDivider = 8;

                    Buttons _direction = direction;

                    if ((int)direction > 8)
                    {
                        isSpeedFast = true;
                        _speedDivider = 2;
                        // Each fast member must equal its slow member plus 10, or the result
                        // matches no case below.
                        _direction = direction - 10;
                    }

                    // Per-axis offset for a diagonal: the reach divided by √2, which keeps
                    // diagonals at the same distance from the centre as straight moves. With width
                    // 200 and knob 40, fast reach is 100 − 20 = 80, so dx ≈ 56.57; slow reach is
                    // 25 − 20 = 5, so dx ≈ 3.54.
                    double dx = Math.Sqrt(Math.Pow(this.dragArea.ActualWidth / _speedDivider - this.dragCircle.Width / 2, 2) / 2);


                    // Y grows downward in WPF, so Down and the lower diagonals use positive Y.
                    switch (_direction)
                    {
                        case Buttons.SlowDown: // down
                            trTransformDrag.Y = (this.dragArea.ActualWidth / _speedDivider - this.dragCircle.Width / 2);
                            trTransformDrag.X = 0;
                            moveDirection = MoveDirection.Down;
                            break;

                        case Buttons.SlowDownLeft: //down-left
                            trTransformDrag.Y = dx;
                            trTransformDrag.X = -dx;
                            moveDirection = MoveDirection.DownLeft;
                            break;

                        case Buttons.SlowDownRight: //down-right
                            trTransformDrag.Y = dx;
                            trTransformDrag.X = dx;
                            moveDirection = MoveDirection.DownRight;
                            break;

                        case Buttons.SlowLeft: //left
                            trTransformDrag.X = (-this.dragArea.ActualWidth / _speedDivider + this.dragCircle.Width / 2);
                            trTransformDrag.Y = 0;
                            moveDirection = MoveDirection.Left;
                            break;

                        case Buttons.SlowRight: // right
                            trTransformDrag.X = (this.dragArea.ActualWidth / _speedDivider - this.dragCircle.Width / 2);
                            trTransformDrag.Y = 0;
                            moveDirection = MoveDirection.Right;
                            break;

                        case Buttons.SlowUp: //up
                            trTransformDrag.Y = (-this.dragArea.ActualWidth / _speedDivider + this.dragCircle.Width / 2);
                            trTransformDrag.X = 0;
                            moveDirection = MoveDirection.Up;
                            break;

                        case Buttons.SlowUpLeft: //up-left
                            trTransformDrag.Y = -dx;
                            trTransformDrag.X = -dx;
                            moveDirection = MoveDirection.UpLeft;
                            break;

                        case Buttons.SlowUpRight:// up-right
                            trTransformDrag.Y = -dx;
                            trTransformDrag.X = dx;
                            moveDirection = MoveDirection.UpRight;
                            break;
                        // An unmatched value leaves the knob and moveDirection unchanged, and the
                        // event below still fires with the previous direction.
                        default: break;
                    }
                    // The speed sent here is 10 or 1, not FastSpeed or SlowSpeed, and both _speed
                    // and the event are only set and raised when a handler is attached.
                    if (OnMouseLeftDownButtonPressed != null)
                    {
                        _speed = isSpeedFast == true ? 10 : 1;
                        MoveDirectionEventArgs md = new MoveDirectionEventArgs(moveDirection, _speed);
                        Console.WriteLine(Af.gj(-1211942662), moveDirection, _speed);
                        OnMouseLeftDownButtonPressed(this, md);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are written to the console and not passed on to the caller.
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Release from code: recentres the knob, zeroes the speed and raises
        /// OnMouseLeftUpButtonPressed with Stop, like ButtonUp but without touching mouse capture,
        /// isDrag or the moveDirection field.
        /// </summary>
        public void MoveStop()
        {
            try
            {
                if (isJoystickEnabled)
                {
                    trTransformDrag.X = 0;
                    trTransformDrag.Y = 0;
                    _speed = 0;
                    if (OnMouseLeftUpButtonPressed != null)
                    {
                        OnMouseLeftUpButtonPressed(this, new MoveDirectionEventArgs(MoveDirection.Stop, _speed));
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        #endregion

        #region events


        /// <summary>
        /// Press on the knob: records where it was grabbed, captures the mouse so MoveDrag keeps
        /// receiving moves outside the knob, and starts the drag. The down event carries the state
        /// from before the press, which after an earlier ButtonUp is Stop and 0.
        /// </summary>
        private void ButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (isJoystickEnabled)
            {
                dragCircle.Focus();
                FrameworkElement FE = sender as FrameworkElement;

                //_dragStart is the point where the mouse cursor was when we start moving
                _dragStart = e.GetPosition(null);

                //get the hitposition in regards to the circle instead of window
                _dragStartToCircleCenter = e.GetPosition(FE);

                //adjust the hitposition so its relative to the center of the circle instead of the puppet
                _dragStartToCircleCenter.X -= dragCircle.Width / 2;
                // Width is used for both axes, so the knob is treated as a circle.
                _dragStartToCircleCenter.Y -= dragCircle.Width / 2;

                FE.CaptureMouse();
                isDrag = true;
                // Marking the event handled stops the press from bubbling further up the element
                // tree.
                e.Handled = true;

                if (OnMouseLeftDownButtonPressed != null)
                {
                    MoveDirectionEventArgs md = new MoveDirectionEventArgs(moveDirection, _speed);
                    OnMouseLeftDownButtonPressed(this, md);
                }


            }
        }

        /// <summary>
        /// Ends a drag begun on the knob or the ring (EndButtonDragOuter forwards here); without a
        /// drag in progress a release does nothing.
        /// </summary>
        private void ButtonUp(object sender, MouseButtonEventArgs e)
        {

            if (isJoystickEnabled)
            {
                if (isDrag == true)
                {
                    (sender as FrameworkElement).ReleaseMouseCapture();
                    // Releasing capture and clearing isDrag together stop further move processing.
                    isDrag = false;
                    e.Handled = true;

                    //move back circle 
                    trTransformDrag.X = 0;
                    // Unlike MoveStop, this also resets moveDirection, so the next press reports
                    // Stop.
                    trTransformDrag.Y = 0;
                    _speed = 0;

                    moveDirection = MoveDirection.Stop;

                    if (OnMouseLeftUpButtonPressed != null)
                    {
                        MoveDirectionEventArgs md = new MoveDirectionEventArgs(moveDirection, _speed);
                        OnMouseLeftUpButtonPressed(this, md);
                    }
                }
            }
        }

        //move circle
        private void OuterCircleDrag(object sender, MouseButtonEventArgs e)
        {
            // Press on the ring: unlike ButtonDown it records no grab offset and calls MoveOuter
            // at once, so the knob jumps to the pointer and OnMoveDirection fires first; the down
            // event raised afterwards then carries the new direction and speed.
            if (isJoystickEnabled)
            {
                FrameworkElement FE = sender as FrameworkElement;

                _dragStart = e.GetPosition(null);

                FE.CaptureMouse();
                isDrag = true;
                e.Handled = true;
                MoveOuter(sender, e);
                if (OnMouseLeftDownButtonPressed != null)
                {
                    MoveDirectionEventArgs md = new MoveDirectionEventArgs(moveDirection, _speed);
                    OnMouseLeftDownButtonPressed(this, md);
                }
            }
        }

        /// <summary>
        /// Converts an offset from the centre (screen axes, y down) into compass degrees: 0 up, 90
        /// right, 180 down, 270 left, increasing clockwise. Atan gives −90..90 from the slope, and
        /// the sign of dx decides whether 90 (right half) or 270 (left half) is added.
        /// </summary>
        private double getAngelBetweenPoints(double dx, double dy)
        {
            double Angle = 0;

            if (dx != 0)
            {
                Angle = Math.Atan(dy / dx) * 180 / Math.PI;
            }

            bool isCosPos = dx > 0 ? true : false; //to the right is positive
            bool isSinPos = dy > 0 ? true : false; // to the bottom is positive


            // Examples: dx=1, dy=1 gives 45 + 90 = 135 (down-right); dx=−1, dy=−1 gives 45 + 270 =
            // 315 (up-left); dx=1, dy=0 gives 0 + 90 = 90 (right).
            if ((isCosPos == true) && (isSinPos == true))//bottom-right
            {
                Angle = Angle + 90.0;
            }

            if ((isCosPos == true) && (isSinPos == false)) //top-right
            {
                Angle = Angle + 90.0;
            }

            if ((isCosPos == false) && (isSinPos == false)) // top-left
            {
                Angle = Angle + 270.0;
            }

            if ((isCosPos == false) && (isSinPos == true)) //bottom - left
            {
                Angle = Angle + 270.0;
            }

            // A vertical offset has no slope, so it is set directly: 180 below the centre,
            // otherwise 0, which also covers the exact centre (0,0) and so reports an upward
            // angle.
            if (dx == 0)
            {
                Angle = isSinPos == true ? 180 : 0;
            }

            return Angle;
        }

        /// <summary>
        /// Turns distance and compass angle into a speed and one of eight directions, snaps the
        /// knob in snapping mode, and raises OnMoveDirection. The local named radius holds the full
        /// area width, so the usable radius is radius/2 − knob width/2.
        /// </summary>
        private void EvaluateSpeedAndDirection(double distance, double angle)
        {
            double radius = dragArea.ActualWidth;
            // Cubic curve scaled to 0..10 at full reach: width 200 and knob 40 give usable radius
            // 80; distance 40 yields round(40³·10/80³) = round(1.25) = 1, distance 80 yields 10.
            // Snapping mode replaces this value below.
            _speed = (int)Math.Round((Math.Pow(distance, _curveExtParameter) * 10) / Math.Pow(radius / 2 - dragCircle.Width / 2, _curveExtParameter)); //calculate command speed
            // The same distance as a percentage of the usable radius: 40 of 80 is 50, not above
            // SpeedMargin 70, so snapping picks the inner ring.
            double speedPersent = (distance * 100) / (radius / 2 - dragCircle.Width / 2);  // calculate % from total available range to get speed value
            Console.WriteLine(Af.gj(-1211942075) + _speed.ToString());

            // Sin 45° equals cos 45° (about 0.7071), the per-axis factor that puts diagonal snaps
            // as far out as straight ones.
            double cos45 = Math.Sin(45 * Math.PI / 180);


            // Each branch covers a 45° band around its direction, this one wrapping across 0/360.
            // Comparisons are strict, so an angle exactly on a band edge such as 22.5 matches no
            // branch and leaves moveDirection and the knob as they were.
            if (angle > 360 - 22.5 || angle < 22.5)
            {
                // isSnapping is true when FreeJoystick was set to false, i.e. in snapping
                // mode; otherwise the knob stays where the drag put it and only direction and raw
                // speed are reported.
                if (isSnapping)
                {

                    // Outer ring: the full usable radius (80 in the example) with FastSpeed; inner
                    // ring: width/4 minus half the knob (200/4 − 20 = 30) with SlowSpeed.
                    if (speedPersent > SpeedMargin)
                    {
                        trTransformDrag.X = 0;
                        trTransformDrag.Y = -(radius / 2 - dragCircle.Width / 2);
                        _speed = FastSpeed;
                    }
                    else
                    {
                        trTransformDrag.X = 0;
                        trTransformDrag.Y = -((radius / 4) - dragCircle.Width / 2);
                        _speed = SlowSpeed;
                    }
                }
                moveDirection = MoveDirection.Up;
            }
            else if ((angle > 22.5) && (angle < 67.5))
            {

                if (isSnapping)
                {

                    if (speedPersent > SpeedMargin)
                    {
                        // Diagonal snaps scale both axes by cos45, about 56.57 each on the outer
                        // ring in the example; up-right means +X and −Y.
                        trTransformDrag.X = cos45 * ((radius / 2 - dragCircle.Width / 2));
                        trTransformDrag.Y = -(cos45 * ((radius / 2 - dragCircle.Width / 2)));
                        _speed = FastSpeed;
                    }
                    else
                    {
                        trTransformDrag.X = cos45 * ((radius / 4) - dragCircle.Width / 2);
                        trTransformDrag.Y = -(cos45 * ((radius / 4) - dragCircle.Width / 2));
                        _speed = SlowSpeed;
                    }

                }

                moveDirection = MoveDirection.UpRight;
            }
            else if ((angle > 67.5) && (angle < 112.5))
            {
                if (isSnapping)
                {

                    if (speedPersent > SpeedMargin)
                    {
                        trTransformDrag.X = (radius / 2 - dragCircle.Width / 2);
                        trTransformDrag.Y = 0;
                        _speed = FastSpeed;
                    }
                    else
                    {
                        trTransformDrag.X = (radius / 4) - dragCircle.Width / 2;
                        trTransformDrag.Y = 0;
                        _speed = SlowSpeed;
                    }

                }

                moveDirection = MoveDirection.Right;
            }
            else if ((angle > 112.5) && (angle < 157.5))
            {

                if (isSnapping)
                {

                    if (speedPersent > SpeedMargin)
                    {
                        // Down-right: both axes positive because Y grows downward.
                        trTransformDrag.X = cos45 * ((radius / 2 - dragCircle.Width / 2));
                        trTransformDrag.Y = cos45 * ((radius / 2 - dragCircle.Width / 2));
                        _speed = FastSpeed;
                    }
                    else
                    {
                        trTransformDrag.X = cos45 * ((radius / 4) - dragCircle.Width / 2);
                        trTransformDrag.Y = cos45 * ((radius / 4) - dragCircle.Width / 2);
                        _speed = SlowSpeed;
                    }

                }
                moveDirection = MoveDirection.DownRight;
            }
            else if ((angle > 157.5) && (angle < 202.5))
            {
                if (isSnapping)
                {

                    if (speedPersent > SpeedMargin)
                    {
                        trTransformDrag.X = 0;
                        trTransformDrag.Y = (radius / 2 - dragCircle.Width / 2);
                        _speed = FastSpeed;
                    }
                    else
                    {
                        trTransformDrag.X = 0;
                        trTransformDrag.Y = (radius / 4) - dragCircle.Width / 2;
                        _speed = SlowSpeed;
                    }

                }
                moveDirection = MoveDirection.Down;
            }
            else if ((angle > 202.5) && (angle < 247.5))
            {
                if (isSnapping)
                {

                    if (speedPersent > SpeedMargin)
                    {
                        // The left-hand bands use negative X.
                        trTransformDrag.X = -(cos45 * ((radius / 2 - dragCircle.Width / 2)));
                        trTransformDrag.Y = cos45 * ((radius / 2 - dragCircle.Width / 2));
                        _speed = FastSpeed;
                    }
                    else
                    {
                        trTransformDrag.X = -(cos45 * ((radius / 4) - dragCircle.Width / 2));
                        trTransformDrag.Y = cos45 * ((radius / 4) - dragCircle.Width / 2);
                        _speed = SlowSpeed;
                    }

                }
                moveDirection = MoveDirection.DownLeft;
            }
            else if ((angle > 247.5) && (angle < 292.5))
            {
                if (isSnapping)
                {

                    if (speedPersent > SpeedMargin)
                    {
                        trTransformDrag.X = -((radius / 2 - dragCircle.Width / 2));
                        trTransformDrag.Y = 0;
                        _speed = FastSpeed;
                    }
                    else
                    {
                        trTransformDrag.X = -((radius / 4) - dragCircle.Width / 2);
                        trTransformDrag.Y = 0;
                        _speed = SlowSpeed;
                    }

                }
                moveDirection = MoveDirection.Left;
            }
            else if ((angle > 292.5) && (angle < 337.5))
            {

                if (isSnapping)
                {

                    if (speedPersent > SpeedMargin)
                    {
                        trTransformDrag.X = -(cos45 * ((radius / 2 - dragCircle.Width / 2)));
                        trTransformDrag.Y = -(cos45 * ((radius / 2 - dragCircle.Width / 2)));
                        _speed = FastSpeed;
                    }
                    else
                    {
                        trTransformDrag.X = -(cos45 * ((radius / 4) - dragCircle.Width / 2));
                        trTransformDrag.Y = -(cos45 * ((radius / 4) - dragCircle.Width / 2));
                        _speed = SlowSpeed;
                    }

                }

                moveDirection = MoveDirection.UpLeft;
            }

            // Raised on every call, even when no band matched, with whatever direction and speed
            // the fields hold.
            if (OnMoveDirection != null)
            {
                MoveDirectionEventArgs md = new MoveDirectionEventArgs(moveDirection, _speed);
                OnMoveDirection(this, md);
            }


        }


        /// <summary>
        /// A release on the ring is treated exactly like a release on the knob.
        /// </summary>
        private void EndButtonDragOuter(object sender, MouseButtonEventArgs e)
        {
            ButtonUp(sender, e);
        }

        //move puppet from outer circle drag
        void MoveOuter(object sender, MouseEventArgs e)
        {


            // Absolute placement for a drag begun on the ring: the knob centre follows the
            // pointer, clamped to the usable radius.
            if (isJoystickEnabled)
            {
                if (isDrag == true)
                {
                    _joystickCenter = e.GetPosition(null);
                    // ActualWidth is taken as the diameter for both axes, so the drag area is
                    // treated as square.
                    double radius = dragArea.ActualWidth;
                    double dx;
                    double dy;
                    double distance;
                    // The control must be hosted in a Window; the area's top-left is mapped into
                    // window coordinates so it can be compared with GetPosition(null).
                    Window win = Window.GetWindow(this);

                    Point position = dragArea.TransformToAncestor(win).Transform(new Point(0, 0));

                    dx = _joystickCenter.X - position.X - radius / 2;  // join joystick center with global coordinates  and move them to the center of the joystick
                    dy = _joystickCenter.Y - position.Y - radius / 2;
                    distance = Math.Sqrt(Math.Pow(dx, 2) + Math.Pow(dy, 2)); // distance from joystick center to drag center
                    Console.WriteLine((dx.ToString() + Af.gj(-1211925096) + dy.ToString()));
                    double angle = getAngelBetweenPoints(dx, dy);
                    double angleInRadians = angle * Math.PI / 180;

                    //check if drag overlaps outer circle
                    if ((distance < radius / 2 - dragCircle.Width / 2))
                    {
                        // Inside the usable radius the offset from the centre becomes the knob
                        // offset directly.
                        trTransformDrag.X = dx;
                        trTransformDrag.Y = dy;
                        _dragStart = _joystickCenter;
                    }
                    else
                    {
                        // Outside it the distance is clamped to the usable radius and the knob is
                        // put on that circle along the pointer's angle; with compass angles x =
                        // sin·R and y = −cos·R, so angle 90 gives (R, 0) and angle 180 gives (0,
                        // R).
                        distance = radius / 2 - dragCircle.Width / 2;
                        double movey = -(Math.Cos(angleInRadians) * ((radius / 2 - dragCircle.Width / 2)));
                        double movex = Math.Sin(angleInRadians) * ((radius / 2 - dragCircle.Width / 2));

                        Point newpos = new Point(movex, movey);
                        trTransformDrag.X = movex;
                        trTransformDrag.Y = movey;

                        _dragStart = newpos;
                    }

                    // A clamped distance gives speed 10 and 100 percent, above SpeedMargin, so
                    // pulling past the rim counts as full deflection.
                    EvaluateSpeedAndDirection(distance, angle);


                }
            }
        }

        //move puppet from puppet drag
        void MoveDrag(object sender, MouseEventArgs e)
        {
            // Relative movement for a drag begun on the knob: the knob offset grows by the
            // pointer's change since _dragStart, so the grabbed spot stays under the pointer.
            if (isJoystickEnabled)
            {
                if (isDrag == true)
                {
                    _joystickCenter = e.GetPosition(null);
                    double radius = dragArea.ActualWidth;
                    double dx;
                    double dy;
                    double distance;
                    Window win = Window.GetWindow(this);

                    Point position = dragArea.TransformToAncestor(win).Transform(new Point(0, 0));

                    dx = _joystickCenter.X - position.X - radius / 2;
                    dy = _joystickCenter.Y - position.Y - radius / 2;
                    // distance corrected by the point where the puppet was grabbed
                    distance = Math.Sqrt(Math.Pow(dx - _dragStartToCircleCenter.X, 2) + Math.Pow(dy - _dragStartToCircleCenter.Y, 2));
                    // The angle uses the raw pointer offset, while the distance above measures the
                    // knob centre by subtracting the grab offset.
                    double angle = getAngelBetweenPoints(dx, dy);
                    double angleInRadians = angle * Math.PI / 180;

                    //check if drag overlaps outer circle
                    if (distance < radius / 2 - dragCircle.Width / 2)
                    {
                        // Pointer delta since the previous move, both points in window
                        // coordinates; advancing _dragStart keeps each delta from being added
                        // twice.
                        trTransformDrag.X += _joystickCenter.X - _dragStart.X;
                        trTransformDrag.Y += _joystickCenter.Y - _dragStart.Y;
                        _dragStart = _joystickCenter;
                    }
                    else
                    {
                        // At the rim a target pointer position is rebuilt in window coordinates:
                        // the rim point at the pointer's angle, shifted to the area centre and by
                        // the grab offset, with movey negated to fit the downward Y axis; the knob
                        // then moves by that target's difference from _dragStart.
                        distance = radius / 2 - dragCircle.Width / 2;
                        double movey = Math.Cos(angleInRadians) * (radius / 2 - dragCircle.Width / 2);
                        double movex = Math.Sin(angleInRadians) * (radius / 2 - dragCircle.Width / 2);
                        movex = movex + position.X + radius / 2 + _dragStartToCircleCenter.X;
                        movey = -movey + position.Y + radius / 2 + _dragStartToCircleCenter.Y;

                        Point newpos = new Point(movex, movey);
                        trTransformDrag.X += movex - _dragStart.X;
                        trTransformDrag.Y += movey - _dragStart.Y;

                        _dragStart = newpos;
                    }

                    // Same evaluation as MoveOuter; in snapping mode the offset set above is
                    // replaced by a snap position when a band matches.
                    EvaluateSpeedAndDirection(distance, angle);
                }
            }
        }
        #endregion
    }
}
