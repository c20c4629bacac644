using System;

namespace Elrofen.Cameras.UI
{
    /// <summary>
    /// Carries a pan/tilt direction and speed (0 to 10) from the joystick.
    /// </summary>
    public class MoveDirectionEventArgs : EventArgs
    {
        MoveDirection _direction;

        int _speed;

        public MoveDirectionEventArgs(MoveDirection direction, int speed)
        {
            _direction = direction;
            _speed = speed;
        }

        public MoveDirection Direction { get => _direction; }

        public int Speed { get => _speed; }
    }
}
