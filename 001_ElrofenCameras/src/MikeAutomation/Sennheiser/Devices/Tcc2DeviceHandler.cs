/*
 * Keeps a local copy of a remote device's location, position, identify flag and LED settings,
 * reached through the shared SscCommon, and raises Events when the device reports a change. The
 * constructor maps each top-level property name to a private handler and subscribes to the
 * matching paths under BaseProperty. The inherited DispatchMessage then routes each incoming
 * object to the handler named by its first property. Each handler parses the value, compares it
 * with a cached field and raises an event only when the value differs. Property setters only send
 * a value to the device, so the cached field, and with it the getter, changes only after the
 * device reports back.
 */
using System;
using Newtonsoft.Json.Linq;
using Elrofen.Cameras.MikeAutomation.Sennheiser.Lib;

namespace Elrofen.Cameras.MikeAutomation.Sennheiser.Devices
{
    public class Tcc2DeviceHandler : DeviceHandler
    {
        /// <summary>
        /// Backing delegate for Events. It is read directly when an event is raised and replaced
        /// atomically by the add and remove accessors.
        /// </summary>
        event EventHandler<Tcc2DeviceEventArgs> m_Events;

        public Tcc2DeviceHandler(SscCommon common)
            : base(common)
        {
            // Each key must equal the first property name of a dispatched object. Dictionary.Add
            // throws on a duplicate key, so each name can be registered only once.
            Handlers.Add("location", Location_Changed);
            Handlers.Add("position", Position_Changed);
            Handlers.Add("identify", Identify_Changed);
            Handlers.Add("led", Led_Changed);

            // Each path is BaseProperty followed by nested keys, and these leaf paths match the
            // nesting the handlers below unpack, for example led, hsm, color.
            Subscribe(new string[] { BaseProperty, "location" });
            Subscribe(new string[] { BaseProperty, "position" });
            Subscribe(new string[] { BaseProperty, "identify", "identify" });
            Subscribe(new string[] { BaseProperty, "led", "hsm", "color" });
            Subscribe(new string[] { BaseProperty, "led", "hsm", "active" });
            Subscribe(new string[] { BaseProperty, "led", "mute", "color" });
            Subscribe(new string[] { BaseProperty, "led", "on", "color" });
            Subscribe(new string[] { BaseProperty, "led", "output" });
        }

        /// <summary>
        /// The accessors keep add and remove lock-free. Each one reads the current delegate and
        /// builds the combined or reduced delegate. CompareExchange stores the result only if
        /// m_Events still equals that snapshot; if another thread changed it in the meantime, the
        /// loop retries with the new value.
        /// </summary>
        public event EventHandler<Tcc2DeviceEventArgs> Events
        {
            add
            {
                EventHandler<Tcc2DeviceEventArgs> snapshot;
                EventHandler<Tcc2DeviceEventArgs> exchanged;
                do
                {
                    snapshot = m_Events;
                    exchanged = (EventHandler<Tcc2DeviceEventArgs>)System.Delegate.Combine(snapshot, value);
                } while (System.Threading.Interlocked.CompareExchange(ref m_Events, exchanged, snapshot) != snapshot);
            }
            remove
            {
                EventHandler<Tcc2DeviceEventArgs> snapshot;
                EventHandler<Tcc2DeviceEventArgs> exchanged;
                do
                {
                    snapshot = m_Events;
                    exchanged = (EventHandler<Tcc2DeviceEventArgs>)System.Delegate.Remove(snapshot, value);
                } while (System.Threading.Interlocked.CompareExchange(ref m_Events, exchanged, snapshot) != snapshot);
            }
        }

        /// <summary>
        /// Holds the last value the device reported. It starts empty, so a first report of an empty
        /// location raises no event.
        /// </summary>
        private string mLocation = string.Empty;
        public string Location
        {
            get { return mLocation; }
            // Only sends the value. mLocation stays the same until Location_Changed receives the
            // device's report, so reading Location right after setting it can still return the old
            // value.
            set { Send(value, new string[] { BaseProperty, "location" }); }
        }

        private string mPosition = string.Empty;
        public string Position
        {
            get { return mPosition; }
            set { Send(value, new string[] { BaseProperty, "position" }); }
        }

        private bool mIdentify;
        public bool Identify
        {
            get { return mIdentify; }
            set { Send(value, new string[] { BaseProperty, "identify", "identify" }); }
        }

        /// <summary>
        /// Unknown is the first member, so it is the default of the color fields below;
        /// unrecognised color strings also map to it.
        /// </summary>
        public enum eLedColor
        {
            Unknown,
            LightGreen,
            Green,
            Blue,
            Red,
            Yellow,
            Orange,
            Cyan,
            Pink,
        }

        private eLedColor mCustomLedColor;
        public eLedColor CustomLedColor
        {
            get { return mCustomLedColor; }
            set
            {
                // Unknown has no string form and converts to null, which is passed to Send as it
                // is.
                string colorString = ConvertLedColorToString(value);
                Send(colorString, new string[] { BaseProperty, "led", "hsm", "color" });
            }
        }

        private bool mCustomLedActive;
        public bool CustomLedActive
        {
            get { return mCustomLedActive; }
            set { Send(value, new string[] { BaseProperty, "led", "hsm", "active" }); }
        }

        private eLedColor mMicMuteLedColor;
        public eLedColor MicMuteLedColor
        {
            get { return mMicMuteLedColor; }
            set
            {
                string colorString = ConvertLedColorToString(value);
                Send(colorString, new string[] { BaseProperty, "led", "mute", "color" });
            }
        }

        private eLedColor mMicOnLedColor;
        public eLedColor MicOnLedColor
        {
            get { return mMicOnLedColor; }
            set
            {
                string colorString = ConvertLedColorToString(value);
                Send(colorString, new string[] { BaseProperty, "led", "on", "color" });
            }
        }

        private int mLedBrightness;
        public int LedBrightness
        {
            get { return mLedBrightness; }
            set { Send(value, new string[] { BaseProperty, "led", "output" }); }
        }

        /// <summary>
        /// Receives the location JProperty itself, so Value is the location text.
        /// </summary>
        private void Location_Changed(JContainer data)
        {
            string s = ((JProperty)data).Value.ToString();
            // Raises an event only on a change: if the cache holds "Hall" and "Hall" arrives
            // again, nothing is raised.
            if (mLocation != s)
            {
                mLocation = s;
                Events_Invoke(Tcc2DeviceEventArgs.eTcc2DeviceEventType.Location, s);
            }
        }

        private void Position_Changed(JContainer data)
        {
            string s = ((JProperty)data).Value.ToString();
            if (mPosition != s)
            {
                mPosition = s;
                Events_Invoke(Tcc2DeviceEventArgs.eTcc2DeviceEventType.Position, s);
            }
        }

        private void Identify_Changed(JContainer data)
        {
            // The identify value is an object: data.First is that object and its First is the
            // inner property. For identify: { identify: true } this yields true; other inner names
            // are ignored.
            JProperty property = (JProperty)data.First.First;
            if (property.Name == "identify")
            {
                bool b = property.Value.ToObject<bool>();
                if (mIdentify != b)
                {
                    mIdentify = b;
                    Events_Invoke(Tcc2DeviceEventArgs.eTcc2DeviceEventType.Identify, b);
                }
            }
        }

        private void Led_Changed(JContainer data)
        {
            // Only the first property inside the led object is examined, for example hsm in led: {
            // hsm: { color: "red" } }. Its name picks the branch, and names that match no branch
            // are dropped.
            JProperty property = (JProperty)data.First.First;

            if (property.Name == "hsm")
                Hsm_Changed(property);
            else if (property.Name == "mute")
                Mute_Changed(property);
            else if (property.Name == "on")
                On_Changed(property);
            else if (property.Name == "output")
                Output_Changed(property);
        }

        private void Hsm_Changed(JContainer data)
        {
            // Unpacks two levels, the same way as Identify_Changed: data is the hsm property, and
            // its first inner property is either color or active.
            JProperty property = (JProperty)data.First.First;
            if (property.Name == "color")
            {
                eLedColor e = ConvertStringToLedColor(property.Value.ToString());
                if (mCustomLedColor != e)
                {
                    mCustomLedColor = e;
                    Events_Invoke(Tcc2DeviceEventArgs.eTcc2DeviceEventType.CustomLedColor, e);
                }
            }
            else if (property.Name == "active")
            {
                bool b = property.Value.ToObject<bool>();
                if (mCustomLedActive != b)
                {
                    mCustomLedActive = b;
                    Events_Invoke(Tcc2DeviceEventArgs.eTcc2DeviceEventType.CustomLedActive, b);
                }
            }
        }

        private void Mute_Changed(JContainer data)
        {
            JProperty property = (JProperty)data.First.First;
            if (property.Name == "color")
            {
                eLedColor e = ConvertStringToLedColor(property.Value.ToString());
                if (mMicMuteLedColor != e)
                {
                    mMicMuteLedColor = e;
                    Events_Invoke(Tcc2DeviceEventArgs.eTcc2DeviceEventType.MicMuteLedColor, e);
                }
            }
        }

        private void On_Changed(JContainer data)
        {
            JProperty property = (JProperty)data.First.First;
            if (property.Name == "color")
            {
                eLedColor e = ConvertStringToLedColor(property.Value.ToString());
                if (mMicOnLedColor != e)
                {
                    mMicOnLedColor = e;
                    Events_Invoke(Tcc2DeviceEventArgs.eTcc2DeviceEventType.MicOnLedColor, e);
                }
            }
        }

        private void Output_Changed(JContainer data)
        {
            // output holds a plain value rather than an object, so the value is read from the
            // property itself. Brightness starts at 0, so a first report of 0 raises nothing.
            int i = ((JProperty)data).Value.ToObject<int>();
            if (mLedBrightness != i)
            {
                mLedBrightness = i;
                // There is no int overload of Events_Invoke, so the event arguments are built and
                // raised here.
                m_Events?.Invoke(this, new Tcc2DeviceEventArgs(Tcc2DeviceEventArgs.eTcc2DeviceEventType.LedBrightness, i));
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive. violet maps to Pink, and anything else, including
        /// "Green" with a capital letter, yields Unknown.
        /// </summary>
        private eLedColor ConvertStringToLedColor(string s)
        {
            if (s == "lightgreen") return eLedColor.LightGreen;
            if (s == "green") return eLedColor.Green;
            if (s == "blue") return eLedColor.Blue;
            if (s == "red") return eLedColor.Red;
            if (s == "yellow") return eLedColor.Yellow;
            if (s == "orange") return eLedColor.Orange;
            if (s == "cyan") return eLedColor.Cyan;
            if (s == "violet") return eLedColor.Pink;
            else return eLedColor.Unknown;
        }

        private string ConvertLedColorToString(eLedColor e)
        {
            switch (e)
            {
                case eLedColor.LightGreen: return "lightgreen";
                case eLedColor.Green: return "green";
                case eLedColor.Blue: return "blue";
                case eLedColor.Red: return "red";
                case eLedColor.Yellow: return "yellow";
                case eLedColor.Orange: return "orange";
                case eLedColor.Cyan: return "cyan";
                // Pink is sent as violet, the reverse of the mapping above, so a value survives a
                // round trip.
                case eLedColor.Pink: return "violet";
                default: return null;
            }
        }

        /// <summary>
        /// Passes base device events, such as name or serial, through the same Events, wrapped in
        /// Tcc2DeviceEventArgs.
        /// </summary>
        protected override void TrigEvent(DeviceEventArgs.eDeviceEventType type, string value)
        {
            m_Events?.Invoke(this, new Tcc2DeviceEventArgs(type, value));
        }

        #region OnEvents
        /// <summary>
        /// One overload per payload type. m_Events?.Invoke reads the delegate once, so a concurrent
        /// unsubscribe cannot leave it null between the check and the call.
        /// </summary>
        private void Events_Invoke(Tcc2DeviceEventArgs.eTcc2DeviceEventType type, string value)
        {
            m_Events?.Invoke(this, new Tcc2DeviceEventArgs(type, value));
        }

        private void Events_Invoke(Tcc2DeviceEventArgs.eTcc2DeviceEventType type, bool value)
        {
            m_Events?.Invoke(this, new Tcc2DeviceEventArgs(type, value));
        }

        private void Events_Invoke(Tcc2DeviceEventArgs.eTcc2DeviceEventType type, eLedColor value)
        {
            m_Events?.Invoke(this, new Tcc2DeviceEventArgs(type, value));
        }
        #endregion
    }
}
