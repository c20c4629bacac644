/*
 * Declares numeric codes for camera control buttons and a delegate type that takes no arguments
 * and returns nothing.
 */
namespace Elrofen.Cameras.UI
{
    public enum Buttons
    {
        None,
        SlowUp = 1,
        SlowDown = 2,
        SlowRight = 3,
        SlowLeft = 4,
        SlowUpRight = 5,
        SlowDownRight = 6,
        SlowDownLeft = 7,
        SlowUpLeft = 8,
        /// <summary>
        /// Each fast direction's value is its slow counterpart plus ten, so SlowUp (1) pairs with
        /// FastUp (11); values 9 and 10 are unassigned.
        /// </summary>
        FastUp = 11,
        FastDown = 12,
        FastRight = 13,
        FastLeft = 14,
        FastUpRight = 15,
        FastDownRight = 16,
        FastDownLeft = 17,
        FastUpLeft = 18,
        ZoomIn = 19,
        ZoomOut = 20,
        ZoomStop = 21,
    }

    public delegate void ResetCameras();
}
