using System;

namespace Elrofen.Cameras.MikeAutomation.Sennheiser.Devices
{
    /// <summary>
    /// What Tcc2DeviceHandler raises on Events. Nothing the program creates makes that handler,
    /// so this holds only what the handler's code needs.
    /// </summary>
    public class Tcc2DeviceEventArgs : EventArgs
    {
        public enum eTcc2DeviceEventType
        {
            Location,
            Position,
            Identify,
            CustomLedColor,
            CustomLedActive,
            MicMuteLedColor,
            MicOnLedColor,
            LedBrightness
        }

        /// <summary>
        /// The type is an eTcc2DeviceEventType, or a DeviceEventArgs.eDeviceEventType for the
        /// general device data.
        /// </summary>
        public Tcc2DeviceEventArgs(Enum type, object value)
        {
        }
    }
}
