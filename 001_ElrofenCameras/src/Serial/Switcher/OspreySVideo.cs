/*
 * Switches an Osprey capture card between S-Video and composite input. On OS version 5.1 it calls
 * functions in the native osprey.dll. On other versions, init builds a DirectShow filter graph and
 * binds the video input device whose name matches cardName. It then finds that device's crossbar
 * and records which input pins are S-Video or composite and which output pin feeds the video
 * decoder. init must succeed before setting SVideoOn has any effect, and CloseInterfaces releases
 * the graph objects init created.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using DirectShowLib;

namespace Elrofen.Cameras.Serial.Switcher
{

    /// <summary>
    /// Summary description for OspreySVideo.
    /// </summary>
    public class OspreySVideo
    {
        #region Unmanaged declarations
        /// <summary>
        /// Native driver entry points; init and SVideoOn treat a false result from the ones they
        /// call as failure.
        /// </summary>
        [DllImport("osprey.dll")]
        private extern static bool ChangeVideoSource(int state);
        [DllImport("osprey.dll")]
        private extern static bool ChangeVideoFormat(int format);
        [DllImport("osprey.dll")]
        private extern static bool ChangeBrightness(int brightness);
        [DllImport("osprey.dll")]
        private extern static int FindVideoFormat();
        [DllImport("osprey.dll")]
        private extern static int FindBrightness();
        [DllImport("osprey.dll")]
        private extern static bool StartDriver();
        #endregion

        #region Private data members
        private IMediaControl mediaCtrl = null;
        private IMediaEventEx mediaEvt = null;
        private IGraphBuilder graphBuilder = null;
        private ICaptureGraphBuilder2 capBuilder = null;
        private IAMCrossbar crossbar = null;

        /// <summary>
        /// Holds the routing last set through SVideoOn. On the DirectShow path init seeds it from
        /// the crossbar's current routing. On the native path init selects source 1, the same
        /// source SVideoOn uses for false.
        /// </summary>
        private bool sVideoOn = false;
        /// <summary>
        /// Guards the SVideoOn setter and is set only when init reaches its end, so on the
        /// DirectShow path a device with no crossbar leaves it false.
        /// </summary>
        private bool initialized = false;
        private string cardName = string.Empty;
        /// <summary>
        /// Crossbar input pin indices grouped by connector type; SVideoOn routes only to the first
        /// entry of each list.
        /// </summary>
        private List<int> compositePins = new List<int>();
        private List<int> sVideoPins = new List<int>();
        /// <summary>
        /// Index of the crossbar output pin of type Video_VideoDecoder; if several exist the last
        /// one found is kept, and it stays -1 when none is found.
        /// </summary>
        private int output = -1;
        private bool winXP = false;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="cardName">Capture card name</param>
        public OspreySVideo(string cardName)
        {
            // Selects the native driver path only for OS version 5.1 (Windows XP); every other
            // version uses the DirectShow graph.
            this.winXP = (Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor == 1);
            this.cardName = cardName;
        }

        #endregion

        #region Public functions

        public void init()
        {
            if (this.winXP)
            {
                // Use the native osprey drivers
                if (!StartDriver())
                {
                    throw new ApplicationException("Unable to initialize the Osprey framework.");
                }
                // Initialize the card
                if (!ChangeVideoSource(1))
                {
                    throw new ApplicationException("Unable to select video source.");
                }
                this.initialized = true;
            }
            else
            {
                // Use directshow confusion

                int hr = 0;
                // Find the filter
                IBaseFilter capFilter = null;
                try
                {
                    // Get the GraphBuilder object and query some interfaces.
                    this.graphBuilder = (IGraphBuilder)new FilterGraph();
                    this.capBuilder = (ICaptureGraphBuilder2)new CaptureGraphBuilder2();

                    this.mediaCtrl = (IMediaControl)this.graphBuilder;
                    this.mediaEvt = (IMediaEventEx)this.graphBuilder;

                    DsError.ThrowExceptionForHR(hr);

                    // Specify the graphbuilders required by the graph
                    hr = this.capBuilder.SetFiltergraph(this.graphBuilder);
                    DsError.ThrowExceptionForHR(hr);


                    // Find the filter based on the name.
                    DsDevice[] dd = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);
                    // Falls back to the first video input device when no name matches, and with
                    // duplicate names the last match wins. An empty device list throws here, and
                    // the catch below wraps it.
                    DsDevice d = dd[0];
                    foreach (DsDevice ds in dd)
                    {
                        if (ds.Name.Equals(this.cardName))
                        {
                            d = ds;
                        }
                    }


                    Guid filterGuid = typeof(IBaseFilter).GUID;

                    // Creates the filter object from the device moniker; the as-cast gives null
                    // when the object lacks IBaseFilter.
                    d.Mon.BindToObject(null, null, ref filterGuid, out object fobj);
                    capFilter = fobj as IBaseFilter;
                    hr = this.graphBuilder.AddFilter(capFilter, "Video Capture Filter");
                    DsError.ThrowExceptionForHR(hr);

                    // find the crossbar on the video capture device
                    int op = System.Environment.OSVersion.Version.Minor;
                    Console.WriteLine(op.ToString());
                    // Asks the capture graph builder for an IAMCrossbar along the capture pin's
                    // path; a failing HRESULT throws and is wrapped below.
                    hr = this.capBuilder.FindInterface(PinCategory.Capture, MediaType.Video,  capFilter, typeof(IAMCrossbar).GUID, out object o);
                    DsError.ThrowExceptionForHR(hr);
                    this.crossbar = o as IAMCrossbar;
                    if (this.crossbar != null)
                    {
                        IAMCrossbar iac = this.crossbar;

                        int o_pinCount = 0;
                        int rel_pin_count = 0;
                        int id = 0;

                        // get_PinCounts returns the output count first and then the input count,
                        // so rel_pin_count bounds the input loop and o_pinCount bounds the output
                        // loop.
                        iac.get_PinCounts(out o_pinCount, out rel_pin_count);

                        for (int i = 0; i < rel_pin_count; i++)
                        {
                            // true asks about input pins; a pin of any other connector type goes
                            // into neither list.
                            iac.get_CrossbarPinInfo(true, i, out id, out PhysicalConnectorType ct);
                            if (ct == PhysicalConnectorType.Video_SVideo)
                            {
                                this.sVideoPins.Add(i);
                            }
                            if (ct == PhysicalConnectorType.Video_Composite)
                            {
                                this.compositePins.Add(i);
                            }
                        }

                        if (this.sVideoPins.Count == 0)
                        {
                            // Caught by the catch below and rethrown wrapped, so init fails and
                            // initialized stays false.
                            throw new ApplicationException("No S-VIDEO inputs found: Falling back to Composite");
                        }

                        for (int i = 0; i < o_pinCount; i++)
                        {
                            iac.get_CrossbarPinInfo(false, i, out id, out PhysicalConnectorType ct);
                            if (ct == PhysicalConnectorType.Video_VideoDecoder)
                            {
                                this.output = i;
                                int cur = - 1;
                                // get_IsRoutedTo gives the input pin now feeding this output. For
                                // example, current source 2 with sVideoPins holding 2 sets
                                // sVideoOn true.
                                iac.get_IsRoutedTo(i, out cur);
                                System.Console.WriteLine("Current source: " + cur.ToString());
                                foreach (int s in this.sVideoPins)
                                {
                                    if (s == cur)
                                    {
                                        this.sVideoOn = true;
                                        break;
                                    }
                                }
                            }
                        }
                        this.initialized = true;
                    }
                }
                catch (Exception ex)
                {
                    // Every failure on the DirectShow path, including the no-S-Video case, comes
                    // out as an ApplicationException that carries only the inner message. Objects
                    // created before the failure stay in their fields until CloseInterfaces runs.
                    throw new ApplicationException("Failed to bulid osprey video filter graph: " + ex.Message);
                }


            }
        }

        /// <summary>
        /// Closes video source and releases resources
        /// </summary>
        public void CloseInterfaces()
        {
            // Releases only what init built of the DirectShow graph; the crossbar reference is
            // not released here.
            if (this.mediaCtrl != null) Marshal.ReleaseComObject(this.mediaCtrl);
            this.mediaCtrl = null;

            // Release DirectShow interfaces
            if (this.mediaEvt != null) Marshal.ReleaseComObject(this.mediaEvt);
            this.mediaEvt = null;

            // mediaCtrl and mediaEvt are the same FilterGraph object as graphBuilder, seen through
            // other interfaces. Each field is nulled after release, so a second call skips it.
            if (this.graphBuilder != null) Marshal.ReleaseComObject(this.graphBuilder);
            this.graphBuilder = null;

            // Release DirectShow interfaces
            if (this.capBuilder != null) Marshal.ReleaseComObject(this.capBuilder);
            this.capBuilder = null;
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Gets or sets a value indicating whether S-Video is on
        /// </summary>
        public bool SVideoOn
        {
            get { return this.sVideoOn; }
            set
            {
                // Before a successful init the setter is silently ignored and sVideoOn keeps its
                // value.
                if (this.initialized)
                {
                    // On the native path, true passes 4 and false passes 1 to ChangeVideoSource; a
                    // false result throws before sVideoOn changes.
                    if (this.winXP)
                    {
                        // Standard videos capturing XP machines
                        if (!ChangeVideoSource(value ? 4 : 1))
                        {
                            throw new Exception("Unable to select video source.");
                        }
                        this.sVideoOn = value;
                    }
                    else
                    {
                        // Others
                        if (value)
                        {
                            // Connects the decoder output found in init to the first S-Video or
                            // first composite pin; an empty pin list makes the [0] index throw.
                            this.crossbar.Route(this.output, this.sVideoPins[0]);
                        }
                        else
                        {
                            this.crossbar.Route(this.output, this.compositePins[0]);
                        }
                        this.sVideoOn = value;
                    }
                }
            }
        }
        #endregion
    }
}
