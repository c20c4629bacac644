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
    public class ZJoystickControl : UserControl, System.Windows.Markup.IComponentConnector
    {
        internal System.Windows.Controls.Grid Grid;
        internal System.Windows.Shapes.Rectangle backgroundRec;
        internal System.Windows.Controls.Viewbox viewbox;
        internal System.Windows.Controls.Viewbox ZoomZone;
        internal System.Windows.Shapes.Rectangle Checkbox;
        internal System.Windows.Shapes.Ellipse ZoomRectangle;
        internal System.Windows.Media.TranslateTransform TransformTranslater;
        private bool _contentLoaded;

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

         Point _firstMousePos, _currMousePos;
        double _Yposition;
        bool _mouseCaptured = false;
        private int _newVirtJoystickZoomSpeed;
        private bool _isZoomEnabled = true;

        public bool isZoomEnabled
        {
            get { return _isZoomEnabled; }
            set
            {
                _isZoomEnabled = value;
                ZoomRectangle.IsEnabled = _isZoomEnabled;
            }
        }



        private void ZoomEvent_mouseUp(object sender, MouseButtonEventArgs e)
        {
            if(_isZoomEnabled)
            if (_mouseCaptured == true)
            {
                (sender as FrameworkElement).ReleaseMouseCapture();
                _mouseCaptured = false;
                e.Handled = true;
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

                Point transformRectangleInWindow = Checkbox.TransformToAncestor(parentWindow).Transform(new Point(0, 0));
                double transformRectangleRelativeHeight = Checkbox.ActualHeight;

                _currMousePos = e.GetPosition(null);

                double yPosition = _currMousePos.Y - transformRectangleInWindow.Y - ZoomRectangle.Height/2;
                Console.WriteLine("_Yposition "+ yPosition.ToString());

                if (yPosition < 0 )
                {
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
                    
                     TransformTranslater.Y = _currMousePos.Y - transformRectangleInWindow.Y  - transformRectangleRelativeHeight / 2;

                    _firstMousePos = _currMousePos;
                    
                }

                _newVirtJoystickZoomSpeed = - (int)Math.Round((yPosition- (transformRectangleRelativeHeight - ZoomRectangle.Height) / 2) * 8 / ( (transformRectangleRelativeHeight - ZoomRectangle.Height) / 2));
                if (OnZoomStickMouseMove != null)
                {
                    ZoomEventArgs args = new ZoomEventArgs(_newVirtJoystickZoomSpeed);
                    OnZoomStickMouseLeftDownButtonPressed(this, args);
                }

            }
            }
        }

        #endregion

        /// <summary>
        /// Initializes the component.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Elrofen.Cameras;component/ui/zjoystickcontrol.xaml", System.UriKind.Relative);

            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.Grid = ((System.Windows.Controls.Grid)(target));
                    return;
                case 2:
                    this.backgroundRec = ((System.Windows.Shapes.Rectangle)(target));
                    return;
                case 3:
                    this.viewbox = ((System.Windows.Controls.Viewbox)(target));
                    return;
                case 4:
                    this.ZoomZone = ((System.Windows.Controls.Viewbox)(target));
                    return;
                case 5:
                    this.Checkbox = ((System.Windows.Shapes.Rectangle)(target));

                    this.Checkbox.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.ZoomEvent_mouseDown);

                    this.Checkbox.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler((object writer, MouseButtonEventArgs e) => ZoomEvent_mouseUp(writer, e));

                    this.Checkbox.MouseMove += new System.Windows.Input.MouseEventHandler(this.ZoomEvent_mouseMove);
                    return;
                case 6:
                    this.ZoomRectangle = ((System.Windows.Shapes.Ellipse)(target));

                    this.ZoomRectangle.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler((object writer, MouseButtonEventArgs e) => {
                        if(_isZoomEnabled)
                        {
                                ZoomRectangle.Focus();

                              if (OnZoomStickMouseLeftDownButtonPressed != null)
                            {
                                ZoomEventArgs args = new ZoomEventArgs(_newVirtJoystickZoomSpeed); OnZoomStickMouseLeftDownButtonPressed(this, args);
                            }

                            FrameworkElement fe = writer as FrameworkElement;
                            _firstMousePos = e.GetPosition(null);
                            _Yposition = e.GetPosition(fe).Y;
                            _Yposition = _Yposition - ZoomRectangle.Height / 2;

                            fe.CaptureMouse();
                            _mouseCaptured = true;
                            e.Handled = true;
                          
                        }
                         });

                    this.ZoomRectangle.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.ZoomEvent_mouseUp);

                    this.ZoomRectangle.MouseMove += new System.Windows.Input.MouseEventHandler((object writer, System.Windows.Input.MouseEventArgs c) =>
                    {
                        if (_isZoomEnabled)
                            if (_mouseCaptured == true)
                            {
                                Window parentWindow = Window.GetWindow(this);

                                Point transformRectangleInWindow = Checkbox.TransformToAncestor(parentWindow).Transform(new Point(0, 0));
                                double transformRectangleRelativeHeight = Checkbox.ActualHeight;

                                _currMousePos = c.GetPosition(null);

                                double yPosition = (_currMousePos.Y - _Yposition) - transformRectangleInWindow.Y - ZoomRectangle.Height / 2;
                                Console.WriteLine("_Yposition " + yPosition.ToString());

                                if (yPosition < 0)
                                {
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
                                    TransformTranslater.Y += _currMousePos.Y - _firstMousePos.Y;

                                    _firstMousePos = _currMousePos;

                                }

                                _newVirtJoystickZoomSpeed = -(int)Math.Round((yPosition - (transformRectangleRelativeHeight - ZoomRectangle.Height) / 2) * 8 / ((transformRectangleRelativeHeight - ZoomRectangle.Height) / 2));
                                if (OnZoomStickMouseMove != null)
                                {
                                    ZoomEventArgs args = new ZoomEventArgs(_newVirtJoystickZoomSpeed);
                                    OnZoomStickMouseLeftDownButtonPressed(this, args);
                                }

                            }
                    });
                    return;
                case 7:
                    this.TransformTranslater = ((System.Windows.Media.TranslateTransform)(target));
                    return;
            }
            this._contentLoaded = true;
        }
    }
}
