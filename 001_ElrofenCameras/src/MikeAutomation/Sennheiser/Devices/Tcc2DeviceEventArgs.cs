using System;
using Elrofen.Cameras.MikeAutomation.Sennheiser.Lib;

namespace Elrofen.Cameras.MikeAutomation.Sennheiser.Devices
{
    /// <summary>
    /// Carries one device setting or general device value reported by Tcc2DeviceHandler. Type and
    /// value are fixed at construction because the setters are private.
    /// </summary>
    public class Tcc2DeviceEventArgs : EventArgs
    {
        /// <summary>
        /// The first five members are the general device values, in the order of
        /// DeviceEventArgs.eDeviceEventType, so one converts to the other by number.
        /// </summary>
        public enum eTcc2DeviceEventType
        {
            Name,
            Version,
            Serial,
            Product,
            MacAddresses,
            Location,
            Position,
            Identify,
            CustomLedColor,
            CustomLedActive,
            MicMuteLedColor,
            MicOnLedColor,
            LedBrightness
        }

        eTcc2DeviceEventType m_EventType;
        object m_Value;

        /// <summary>
        /// The value is a string, bool, int or Tcc2DeviceHandler.eLedColor, as the type gives.
        /// </summary>
        public Tcc2DeviceEventArgs(eTcc2DeviceEventType type, object value)
        {
            this.EventType = type;
            this.Value = value;
        }

        public Tcc2DeviceEventArgs(DeviceEventArgs.eDeviceEventType type, string value)
            : this((eTcc2DeviceEventType)type, value)
        {
        }

        public eTcc2DeviceEventType EventType
        {
            get { return m_EventType; }
            private set { m_EventType = value; }
        }

        public object Value
        {
            get { return m_Value; }
            private set { m_Value = value; }
        }

        public override string ToString()
        {
            return $"{this.EventType} : {this.Value}";
        }
    }
}
