/*
 * Carries one meter reading, either elevation, azimuth or input peak level, as an integer together
 * with its kind. Both setters are private, so the values are fixed at construction.
 */
using System;

namespace Elrofen.Cameras.MikeAutomation.Sennheiser.Devices
{
    public class Tcc2MeterEventArgs : EventArgs
    {
        public enum eTcc2MeterEventType
        {
            Elevation,
            Azimuth,
            InputPeakLevel
        }

        eTcc2MeterEventType m_EventType;
        int m_IntValue;

        public Tcc2MeterEventArgs(eTcc2MeterEventType type, int value)
        {
            this.EventType = type;
            this.IntValue = value;
        }

        public eTcc2MeterEventType EventType
        {
            get { return m_EventType; }
            private set { m_EventType = value; }
        }

        public int IntValue
        {
            get { return m_IntValue; }
            private set { m_IntValue = value; }
        }

        /// <summary>
        /// Formats the kind and the value: Azimuth with 42 gives "Azimuth : 42". An integer cast to
        /// eTcc2MeterEventType outside the three members gives "Unknown".
        /// </summary>
        public override string ToString()
        {
            switch (this.EventType)
            {
                case eTcc2MeterEventType.Elevation:
                case eTcc2MeterEventType.Azimuth:
                case eTcc2MeterEventType.InputPeakLevel:
                    return $"{this.EventType} : {this.IntValue}";
                default: return "Unknown";
            }
        }
    }
}
