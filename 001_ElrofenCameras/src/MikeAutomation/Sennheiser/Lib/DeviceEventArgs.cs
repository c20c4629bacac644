/*
 * Carries a general device event, either name, version, serial, product or MAC addresses, as a
 * string together with its kind. Private setters keep it unchanged after construction.
 */
using System;

namespace Elrofen.Cameras.MikeAutomation.Sennheiser.Lib
{
    public class DeviceEventArgs : EventArgs
    {
        #region eDEventType
        public enum eDeviceEventType
        {
            Name,
            Version,
            Serial,
            Product,
            MacAddresses
        }
        #endregion

        #region Members
        eDeviceEventType m_EventType;
        string m_StringValue;
        #endregion

        #region Constructors
        public DeviceEventArgs(eDeviceEventType type, string value)
        {
            this.EventType = type;
            this.StringValue = value;
        }
        #endregion

        #region Properties
        public eDeviceEventType EventType
        {
            get { return m_EventType; }
            private set { m_EventType = value; }
        }

        public string StringValue
        {
            get { return m_StringValue; }
            private set { m_StringValue = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Formats the kind and the value: Name with "Mic1" gives "Name : Mic1", and a null value
        /// leaves nothing after the colon.
        /// </summary>
        public override string ToString()
        {
            return $"{EventType} : {StringValue}";
        }
        #endregion
    }
}
