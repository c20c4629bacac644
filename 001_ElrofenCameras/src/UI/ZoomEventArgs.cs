/*
 * Carries the zoom speed that ZJoystickControl computes, from -8 to 8, with 0 meaning stop.
 */
using System;

namespace Elrofen.Cameras.UI
{
    public class ZoomEventArgs : EventArgs
    {

        int _newVirtJoyZoomSpeed;


      

        public ZoomEventArgs(int newVirtJoyZoomSpeed)
        {
            _newVirtJoyZoomSpeed = newVirtJoyZoomSpeed;
        }

        public int NewVirtJoyZoomSpeed { get => _newVirtJoyZoomSpeed; set => _newVirtJoyZoomSpeed = value; }
    }
}
