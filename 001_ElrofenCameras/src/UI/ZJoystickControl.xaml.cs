/*
 * Turns a vertical mouse drag of ZoomRectangle inside the Checkbox track into a signed zoom speed
 * from -8 to 8 and reports it through three events. The ZoomEvent_ handlers put the rectangle's
 * centre under the cursor. The ZoomRectangle_ handlers keep the point where the rectangle was
 * grabbed and move it by the cursor's change between moves. Both paths capture the mouse on press
 * and clamp the rectangle to the track. They share _mouseCaptured, _firstMousePos and
 * _newVirtJoystickZoomSpeed, so a release from either path recentres the rectangle and reports
 * speed 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Elrofen.Cameras.UI
{
    /// <summary>
    /// Virtual zoom joystick control.
    /// </summary>
    public partial class ZJoystickControl : UserControl
    {
        public ZJoystickControl()
        {
            InitializeComponent();
        }

        public Brush BackgroundBrush
        {
            get { return backgroundRec.Fill; }
            set { backgroundRec.Fill = value; }
        }

        public Brush ZoomRectangleBrush
        {
            get { return ZoomRectangle.Fill; }
            set { ZoomRectangle.Fill = value; }
        }

        public delegate void ZoomStickMouseLeftButtonDownDelegate(object o, ZoomEventArgs m);
        public delegate void ZoomStickMouseLeftButtonUpDelegate(object o, ZoomEventArgs m);
        public delegate void ZoomStickMouseMoveDelegate(object o, ZoomEventArgs m);
        
        public event ZoomStickMouseLeftButtonDownDelegate OnZoomStickMouseLeftDownButtonPressed;
        public event ZoomStickMouseLeftButtonUpDelegate OnZoomStickMouseLeftUpButtonPressed;
        public event ZoomStickMouseMoveDelegate OnZoomStickMouseMove;

        #region zoom buttons

         /// <summary>
         /// _firstMousePos is the last cursor position handled, in window coordinates; the
         /// rectangle handlers add the movement since then to the translation.
         /// </summary>
         Point _firstMousePos, _currMousePos;
        /// <summary>
        /// Distance from the rectangle's centre to the point where it was pressed, used so the
        /// rectangle does not jump under the cursor.
        /// </summary>
        double _Yposition;
        bool _mouseCaptured = false;
        /// <summary>
        /// Last computed speed; it is 0 at rest and after a release.
        /// </summary>
        private int _newVirtJoystickZoomSpeed;
        private bool _isZoomEnabled = true;

        public bool isZoomEnabled
        {
            get { return _isZoomEnabled; }
            set
            {
                _isZoomEnabled = value;
                // Disabling the rectangle stops it from taking input, and every handler also
                // checks the field before acting.
                ZoomRectangle.IsEnabled = _isZoomEnabled;
            }
        }



        private void ZoomEvent_mouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only a release that ends a drag holding mouse capture does anything; other releases
            // pass through unhandled.
            if(_isZoomEnabled)
            if (_mouseCaptured == true)
            {
                (sender as FrameworkElement).ReleaseMouseCapture();
                _mouseCaptured = false;
                e.Handled = true;
                // A translation of 0 returns the rectangle to its resting centre, matching the
                // speed of 0 sent to listeners.
                TransformTranslater.X = 0;
                TransformTranslater.Y = 0;
                _newVirtJoystickZoomSpeed = 0;
                    if (OnZoomStickMouseLeftUpButtonPressed != null)
                    {
                        ZoomEventArgs args = new ZoomEventArgs(_newVirtJoystickZoomSpeed);
                        OnZoomStickMouseLeftUpButtonPressed(this, args);
                    }

              
            }
        }

        private void ZoomEvent_mouseDown(object sender, MouseButtonEventArgs e)
        {
            if(_isZoomEnabled)
            {
                FrameworkElement fe = sender as FrameworkElement;
                _firstMousePos = e.GetPosition(null);
                 fe.CaptureMouse();
                _mouseCaptured = true;
                e.Handled = true;

                // Running the move logic here places the rectangle under the cursor at once, so
                // the down event below carries the speed for the press position.
                ZoomEvent_mouseMove(sender, e);


            if (OnZoomStickMouseLeftDownButtonPressed != null)
            {
                ZoomEventArgs args = new ZoomEventArgs(_newVirtJoystickZoomSpeed);
                OnZoomStickMouseLeftDownButtonPressed(this, args);
            }

            }
        }

        private void ZoomEvent_mouseMove(object sender, MouseEventArgs e)
        {
            if(_isZoomEnabled)
            {
            if (_mouseCaptured == true)
            {
                Window parentWindow = Window.GetWindow(this);

                // Top edge of the track in window coordinates, the same space as
                // e.GetPosition(null).
                Point transformRectangleInWindow = Checkbox.TransformToAncestor(parentWindow).Transform(new Point(0, 0));
                double transformRectangleRelativeHeight = Checkbox.ActualHeight;

                _currMousePos = e.GetPosition(null);

                // Where the rectangle's top would sit, measured from the track top, with its
                // centre on the cursor; the allowed range is 0 to track height minus rectangle
                // height.
                double yPosition = _currMousePos.Y - transformRectangleInWindow.Y - ZoomRectangle.Height/2;
                Console.WriteLine("_Yposition "+ yPosition.ToString());

                if (yPosition < 0 )
                {
                    // Pinned at the top, the rectangle sits (track height - rectangle height) / 2
                    // above its centred resting place.
                    TransformTranslater.Y = 0 - transformRectangleRelativeHeight / 2 + ZoomRectangle.Height/2;

                    _firstMousePos = _currMousePos;
                    yPosition = 0;
                    

                }
                else if (yPosition > transformRectangleRelativeHeight - ZoomRectangle.Height)
                {
                    TransformTranslater.Y = transformRectangleRelativeHeight - transformRectangleRelativeHeight / 2 - ZoomRectangle.Height / 2;

                    _firstMousePos = _currMousePos;
                    yPosition = transformRectangleRelativeHeight -  ZoomRectangle.Height;
                    
                }
                else
                {
                    
                     // The rectangle's centre follows the cursor, measured as an offset from the
                     // track's centre.
                     TransformTranslater.Y = _currMousePos.Y - transformRectangleInWindow.Y  - transformRectangleRelativeHeight / 2;

                    _firstMousePos = _currMousePos;
                    
                }

                // Maps the clamped position linearly to the speed, negated so the top is positive.
                // With a track 200 high and a rectangle 40 high, half the range is 80: y=0 gives
                // 8, y=80 gives 0, y=120 gives -4, and y=160 gives -8.
                _newVirtJoystickZoomSpeed = - (int)Math.Round((yPosition- (transformRectangleRelativeHeight - ZoomRectangle.Height) / 2) * 8 / ( (transformRectangleRelativeHeight - ZoomRectangle.Height) / 2));
                if (OnZoomStickMouseMove != null)
                {
                    ZoomEventArgs args = new ZoomEventArgs(_newVirtJoystickZoomSpeed);
                    OnZoomStickMouseMove(this, args);
                }

            }
            }
        }

        #endregion

        private void ZoomRectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(_isZoomEnabled)
            {
                ZoomRectangle.Focus();

                if (OnZoomStickMouseLeftDownButtonPressed != null)
                {
                    // This fires before any move is handled, so it carries the speed from before,
                    // which is 0 after a release.
                    ZoomEventArgs args = new ZoomEventArgs(_newVirtJoystickZoomSpeed); OnZoomStickMouseLeftDownButtonPressed(this, args);
                }

                FrameworkElement fe = sender as FrameworkElement;
                _firstMousePos = e.GetPosition(null);
                _Yposition = e.GetPosition(fe).Y;
                // The press point within the rectangle minus half its height is the grab offset
                // from the rectangle's centre.
                _Yposition = _Yposition - ZoomRectangle.Height / 2;

                fe.CaptureMouse();
                _mouseCaptured = true;
                e.Handled = true;

            }
        }

        private void ZoomRectangle_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isZoomEnabled)
                if (_mouseCaptured == true)
                {
                    Window parentWindow = Window.GetWindow(this);

                    Point transformRectangleInWindow = Checkbox.TransformToAncestor(parentWindow).Transform(new Point(0, 0));
                    double transformRectangleRelativeHeight = Checkbox.ActualHeight;

                    _currMousePos = e.GetPosition(null);

                    // Taking away the grab offset gives the rectangle's top relative to the track,
                    // as though its centre were at the cursor.
                    double yPosition = (_currMousePos.Y - _Yposition) - transformRectangleInWindow.Y - ZoomRectangle.Height / 2;
                    Console.WriteLine("_Yposition " + yPosition.ToString());

                    if (yPosition < 0)
                    {
                        // At the top limit, the cursor position is moved to where it would be with
                        // the rectangle touching the top, so the change added next stops exactly
                        // at the edge.
                        _currMousePos.Y = transformRectangleInWindow.Y + ZoomRectangle.Height / 2 + _Yposition;

                        TransformTranslater.Y += _currMousePos.Y - _firstMousePos.Y;
                        _firstMousePos = _currMousePos;
                        yPosition = 0;


                    }
                    else if (yPosition > transformRectangleRelativeHeight - ZoomRectangle.Height)
                    {
                        _currMousePos.Y = transformRectangleInWindow.Y + transformRectangleRelativeHeight - ZoomRectangle.Height / 2 + _Yposition;

                        TransformTranslater.Y += _currMousePos.Y - _firstMousePos.Y;
                        _firstMousePos = _currMousePos;
                        yPosition = transformRectangleRelativeHeight - ZoomRectangle.Height;

                    }
                    else
                    {
                        // Adds only the cursor's change since the last move, so the grab point
                        // stays under the cursor.
                        TransformTranslater.Y += _currMousePos.Y - _firstMousePos.Y;

                        _firstMousePos = _currMousePos;

                    }

                    // Same mapping to -8 to 8 as in the track handler.
                    _newVirtJoystickZoomSpeed = -(int)Math.Round((yPosition - (transformRectangleRelativeHeight - ZoomRectangle.Height) / 2) * 8 / ((transformRectangleRelativeHeight - ZoomRectangle.Height) / 2));
                    if (OnZoomStickMouseMove != null)
                    {
                        ZoomEventArgs args = new ZoomEventArgs(_newVirtJoystickZoomSpeed);
                        OnZoomStickMouseMove(this, args);
                    }

                }
        }
    }
}
