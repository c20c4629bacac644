namespace Elrofen.Cameras
{
    /// <summary>
    /// Direction of a pan/tilt move.
    /// </summary>
    public enum MoveDirection
    {
        Stop,
        Up,
        Down,
        Left,
        Right,
        UpLeft,
        UpRight,
        DownLeft,
        DownRight
    }
}
