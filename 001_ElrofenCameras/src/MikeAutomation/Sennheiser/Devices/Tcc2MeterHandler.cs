using System;
using Newtonsoft.Json.Linq;
using Elrofen.Cameras.MikeAutomation.Sennheiser.Lib;

namespace Elrofen.Cameras.MikeAutomation.Sennheiser.Devices
{
    /// <summary>
    /// The array's meters under the base property "m": the beam's azimuth and elevation and the
    /// input peak level. Each is sent by the device while its feedback is enabled and raised on
    /// Events as an integer.
    /// </summary>
    public class Tcc2MeterHandler : ABaseHandler
    {
        public event EventHandler<Tcc2MeterEventArgs> Events;

        public Tcc2MeterHandler(SscCommon common)
            : base(common, "m")
        {
            Handlers.Add("beam", Beam_Changed);
            Handlers.Add("in1", Input_Changed);
        }

        public void EnableAzimuthFeedback()
        {
            Subscribe(new string[] { BaseProperty, "beam", "azimuth" });
        }

        public void DisableAzimuthFeedback()
        {
            Unsubscribe(true, new string[] { BaseProperty, "beam", "azimuth" });
        }

        public void EnableElevationFeedback()
        {
            Subscribe(new string[] { BaseProperty, "beam", "elevation" });
        }

        public void DisableElevationFeedback()
        {
            Unsubscribe(true, new string[] { BaseProperty, "beam", "elevation" });
        }

        public void EnableInputPeakLevelFeedback()
        {
            Subscribe(new string[] { BaseProperty, "in1", "peak" });
        }

        public void DisableInputPeakLevelFeedback()
        {
            Unsubscribe(true, new string[] { BaseProperty, "in1", "peak" });
        }

        /// <summary>
        /// data is the "beam" JProperty; one message may carry the azimuth, the elevation or both.
        /// </summary>
        private void Beam_Changed(JContainer data)
        {
            foreach (JProperty p in ((JObject)((JProperty)data).Value).Properties())
            {
                if (p.Name == "azimuth")
                    Events_Invoke(Tcc2MeterEventArgs.eTcc2MeterEventType.Azimuth, p.Value.ToObject<int>());
                else if (p.Name == "elevation")
                    Events_Invoke(Tcc2MeterEventArgs.eTcc2MeterEventType.Elevation, p.Value.ToObject<int>());
            }
        }

        private void Input_Changed(JContainer data)
        {
            JToken peak = ((JProperty)data).Value["peak"];
            if (peak != null)
                Events_Invoke(Tcc2MeterEventArgs.eTcc2MeterEventType.InputPeakLevel, peak.ToObject<int>());
        }

        private void Events_Invoke(Tcc2MeterEventArgs.eTcc2MeterEventType type, int value)
        {
            Events?.Invoke(this, new Tcc2MeterEventArgs(type, value));
        }
    }
}
