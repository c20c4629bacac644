/*
 * Drives an NDI router that republishes one entry from a fixed, ordered list of source names,
 * chosen by a 1-based index. Open initializes the NDI library, then creates a router named after
 * this host and a finder whose discovered-source collection is watched. While AddedWithoutChanging
 * is zero, each change to that collection points the router at the first configured name, if that
 * source has been found. Setting Index looks up the matching name among the sources found so far.
 * Other switcher features return zero, do nothing or throw.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Net;
using System.Net.NetworkInformation;
using Elrofen.Cameras.Serial.Switcher;

namespace Elrofen.Cameras
{
    internal class NDISourceSwitcher : ISwitcher
    {
        bool _working = true;
        Serial.Switcher.switcherType _type = Serial.Switcher.switcherType.NDI;
        /// <summary>
        /// Configured source names; position 0 is the one chosen automatically on discovery, and
        /// Index n maps to position n-1.
        /// </summary>
        readonly string[] sources;
        int _index = 1;

        public NDISourceSwitcher(string[] sources)
        {
            this.sources = sources;
        }

        private NewTek.NDI.Router router;
        private NewTek.NDI.Finder finder;
        int AddedWithoutChanging = 0;
        public void Open(bool reconnect = false)
        {
            // A failed initialization is reported as an unsupported CPU when that check fails, and
            // otherwise as a general failure.
            if (!NewTek.NDIlib.initialize())
            {
                // Cannot run NDI. Most likely because the CPU is not sufficient (see SDK documentation).
                // you can check this directly with a call to NDIlib_is_supported_CPU()
                if (!NewTek.NDIlib.is_supported_CPU())
                    throw new Exception("CPU does not support NDI.");

                // not sure why, but it didn't work! (Internal error?)
                throw new Exception("Failed to initialize NDI.");
            }
            AddedWithoutChanging = 0;
            router = new NewTek.NDI.Router("Elrofen-" + Dns.GetHostName(), null);
            finder = new NewTek.NDI.Finder(true, null, null);
            // Subscribing after the finder exists means sources found during construction may only
            // be picked up on a later collection change.
            finder.Sources.CollectionChanged += Sources_CollectionChanged;
        }

        private void Sources_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rx("Collection changed: " + e.Action.ToString(), LogMessageType.Rx);
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (NewTek.NDI.Source item in e.NewItems)
                {
                    Rx("New source found " + item.Name + ".", LogMessageType.Rx);
                }
            }
            // This runs for every kind of collection change, not just Add, so a removal can also
            // re-point the router.
            if (AddedWithoutChanging == 0)
            { // Added new source and no source selected
                if (sources.Length > 0)
                { // Preffered source(s
                    foreach (NewTek.NDI.Source source in finder.Sources)
                    {
                        if (source.Name.Equals(sources[0]))
                        {
                            router.SelectedSource = source;
                            break;
                        }
                    }
                }
            }
        }

        protected void Rx(string Line, LogMessageType t)
        {
            // Log is raised only when something is subscribed, so with no subscribers messages are
            // dropped.
            if (Log != null)
                Log(Line, t);
        }

        public bool Working
        {
            get { return _working; }
            set { _working = value; }
        }

        public Serial.Switcher.switcherType SwitcherType
        {
            set { _type = value; }
            get { return _type; }
        }

        public int Index
        {
            get { return _index; }
            set
            {
                // Index is 1-based: with two sources, values 1 and 2 are accepted, while 0 or 3
                // only log an error and leave the index unchanged.
                if (value < 1 || value > sources.Length) {
                    Rx("Unknown source", LogMessageType.RxError);
                    return;
                }
                // This requires Open to have run, because finder is null before then. If the name
                // has not been discovered yet, nothing changes and nothing is logged.
                foreach (NewTek.NDI.Source source in finder.Sources)
                {
                    if (source.Name.Equals(sources[value -1]))
                    {
                        router.SelectedSource = source;
                        Rx("Now selected: " + router.SelectedSource.Name, LogMessageType.Tx);
                        _index = value;
                        break;
                    }
                }
            }
        }

        public int Index2
        {
            get { return 0; }
            // This switcher has no aux bus, so Index2 always reads 0 and any assignment throws.
            set { throw new Exception("No Aux switcher"); }
        }

        public bool DSK1OnAir
        {
            set {}
        }

        public event SwitchLogHandler Log;
        public event SwitchInputHandler InputChanged;
        /// <summary>
        /// Both objects are disposed but the fields are left set, so Open must be called again
        /// before further use.
        /// </summary>
        public void Close() {
            if (router != null)
                router.Dispose();
            if (finder != null)
                finder.Dispose();
        }

        public int GetVideoHeight()
        {
            return 0;
        }

        public int GetVideoWidth()
        {
            return 0;
        }

        public void SetBlack(bool onoff)
        {
        }

        public void UploadMedia(byte[] frameBuffer)
        {
            throw new NotSupportedException();
        }
    }
}
