/*
 * Turns Tcc2 meter feedback into camera preset moves. Connect builds a Tcc2, hooks its meter and
 * Responding events, enables azimuth, elevation and input peak level feedback, then connects. Each
 * meter event updates one stored reading and re-evaluates all three. Sound at or above the high
 * threshold that lasts over a second within one azimuth slice moves to that slice's preset, or to
 * preset sliceCount+1 when elevation was high. Sound at or below the low threshold for five
 * seconds raises WideshotMove when WideshotOn is set, and a lost Responding starts a background
 * reconnect loop that _closing stops.
 */
using System.Threading.Tasks;

using Elrofen.Cameras.MikeAutomation.Sennheiser.Devices;
using Elrofen.Cameras.MikeAutomation.Sennheiser.Lib;

namespace Elrofen.Cameras.MikeAutomation.Sennheiser
{
    public class SennheiserTCC2 : IMikeAutomation
    {
        /// <summary>
        /// Preset number passed to WideshotMove after a quiet period.
        /// </summary>
        private int _CameraWideShot;
        private bool _bMikeAutomationOn;
        private bool _bMikeVoteSystem = false;
        private int _iElevationCentre = 75;
        private int _iSliceCount = 8;
        /// <summary>
        /// Both thresholds are compared with the raw InputPeakLevel value; these defaults equal
        /// what the constructor produces for 50 and 20.
        /// </summary>
        private int _iHighAudioThreshold = -45;
        private int _iLowAudioThreshold = -72;
        /// <summary>
        /// Degrees per azimuth slice; slice n, counted from 0, maps to tracking preset n+1.
        /// </summary>
        private int _iAzimuthSlice = 45;
        /// <summary>
        /// Quiet time in ms before WideshotMove; _iDetectionTime is how long loud sound must last
        /// before a tracking move.
        /// </summary>
        private const int _iWideShotDeactivationTime = 5000;
        private const int _iDetectionTime = 1000;
        private bool _bWideShotAudioEnabled = false;

        public event LogHandler Log;
        public event MoveHandler Move;
        public event MoveHandler WideshotMove;

        private int _iChairMike;
        private Tcc2 _Tcc2;
        private string _address;

        /// <summary>
        /// _dWideShotDeactivationTimestamp, SliceCentre and ElevationValue record when loud sound
        /// began, its azimuth and, if at or above centre, its elevation;
        /// _dWideShotActivationTimestamp records when quiet began.
        /// </summary>
        private System.DateTime? _dWideShotDeactivationTimestamp;
        private System.DateTime? _dWideShotActivationTimestamp;
        private int? _dWideShotDeactivationSliceCentre;
        private int? _dWideShotDeactivationElevationValue;
        /// <summary>
        /// Latest readings; each meter event replaces only one, so decisions combine it with the
        /// last known other two.
        /// </summary>
        private int _int_Azimuth;
        private int _int_InputPeakLevel;
        private int _int_Elevation;

        private int _port = 45;

        private bool _closing=false;

        #region Public Methods

        /// <summary>
        /// Maps thresholds given as 0 to 100 onto -90 to 0: 50 gives 0.5*90-90 = -45, 20 gives -72.
        /// Convert.ToInt32 rounds to the nearest integer, ties to even. The slice width uses
        /// integer division: 8 slices give 45 degrees, and sliceCount 0 throws
        /// DivideByZeroException.
        /// </summary>
        public SennheiserTCC2(string address, int port, double highAudioThreshold, double lowAudioThreshold, int elevationCentre, int sliceCount)
        {
            _address = address;
            _port = port;
            _iLowAudioThreshold = System.Convert.ToInt32(((lowAudioThreshold / 100) * 90) - 90);
            _iHighAudioThreshold = System.Convert.ToInt32(((highAudioThreshold / 100) * 90) - 90);
            _iElevationCentre = elevationCentre;
            _iAzimuthSlice = 360 / sliceCount;
            _iSliceCount = sliceCount;
        }

        public bool MikeAutoOn
        {
            get { return _bMikeAutomationOn; }
            set { _bMikeAutomationOn = value; }
        }

        public bool VoteOn
        {
            get { return _bMikeVoteSystem; }
            set { _bMikeVoteSystem = value; }
        }

        public int Wideshot
        {
            get { return _CameraWideShot; }
            set { _CameraWideShot = value; }
        }

        public bool WideshotOn
        {
            get { return _bWideShotAudioEnabled; }
            set { _bWideShotAudioEnabled = value; }
        }

        public int Chairman
        {
            get { return _iChairMike; }
            set { _iChairMike = value; }
        }



        /// <summary>
        /// Does nothing once _Tcc2 is null, so a second call has no effect. Responding is unhooked
        /// before Dispose, so _Tcc2_Responding no longer runs for this instance after that.
        /// </summary>
        public void Close ()
        {
            if (_Tcc2 != null)
            {
                _Tcc2.MeterHandler.DisableInputPeakLevelFeedback();
                _Tcc2.MeterHandler.DisableAzimuthFeedback();
                _Tcc2.MeterHandler.DisableElevationFeedback();
                _Tcc2.Close();
                _Tcc2.MeterHandler.Events -= MeterHandler_Events;
                _Tcc2.Responding -= _Tcc2_Responding;
                _Tcc2.Dispose();
                _Tcc2 = null;
                // Stops a running reconnect loop; a later responding loss clears it and starts anew.
                _closing = true;
            }
        }

        /// <summary>
        /// Handlers and feedback are set up before connecting. A false result and any exception
        /// both end in the same exception, with the caught message appended when there was one.
        /// </summary>
        public void Connect ()
        {
            string message = null;
            try
            {
                _Tcc2 = new Tcc2();

                _Tcc2.MeterHandler.Events += MeterHandler_Events;

                _Tcc2.Responding += _Tcc2_Responding;

                _Tcc2.MeterHandler.EnableAzimuthFeedback();
                _Tcc2.MeterHandler.EnableElevationFeedback();
                _Tcc2.MeterHandler.EnableInputPeakLevelFeedback();

                if (_Tcc2.Connect(_address, _port))
                {
                    return;
                }
            }
            catch (System.Exception ex)
            {
                message = ex.Message;
            }

            throw new System.Exception("Could not connect to the mike automation device. " + (message ?? string.Empty));
        }

        public void SendGetMessage()
        {

        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// The preset is truncated to int; slice selection passes whole numbers such as 3.0, giving
        /// 3.
        /// </summary>
        protected void OnMove(double preset, string caption, bool saveCaption)
        {
            if (Move != null)
            {
                Move((int)preset, caption, saveCaption);
            }
        }

        protected void OnWideshotMove(int preset, string caption, bool saveCaption)
        {
            if (WideshotMove != null)
            {
                WideshotMove(preset, caption, saveCaption);
            }
        }

        protected void OnLog(string message, MikeMessageType type)
        {
            if (Log != null)
            {
                Log(message, type);
            }
        }
        #endregion

        /// <summary>
        /// On loss, reconnect on a background task up to 30 times, 10 s apart. _closing doubles as
        /// a stop flag: the responding event or Close sets it true, which ends the loop.
        /// </summary>
        private void _Tcc2_Responding(object sender, SscRespondingEventArgs e)
        {
            if (e.Responding == false)
            {
                OnLog("Responding lost to mikeserver", MikeMessageType.RxEnd);
                // c is captured by the task and counts attempts; the log shows 30 - c, so the
                // first attempt reads 29.
                int c = 0;
                _closing = false;
                // Disconnects before retrying; the null-conditional skips this if Close already
                // cleared _Tcc2.
                _Tcc2?.Disconnect();
                Task.Run(
                    () =>
                    {
                        while (_closing == false && c < 30)
                        {
                            c++;

                            OnLog("Re-connecting to Mikeserver, Attempt: " + (30 - c).ToString() + " of  30", MikeMessageType.RxEnd);

                            // If _Tcc2 was cleared no attempt is made and it counts as a failure;
                            // a successful connect ends the loop.
                            if (_Tcc2?.Connect(_address, _port) ?? false)
                            {
                                break;
                            }

                            // Blocks a pool thread for 10 s between attempts, so 30 failures take
                            // about five minutes.
                            Task.Delay(10000).Wait();
                        }
                    });
            }
            else
            {
                OnLog("Responding to mikeserver", MikeMessageType.RxEnd);
                _closing = true;
            }
        }


       
        #region Tcc2 Event Handling

        public void MeterHandler_Events(object sender, Tcc2MeterEventArgs e)
        {
            // Only the three meter types update state; any other type still re-runs the evaluation
            // with unchanged readings.
            switch (e.EventType)
            {
                case Tcc2MeterEventArgs.eTcc2MeterEventType.Elevation:
                    _int_Elevation = e.IntValue;
                    break;
                case Tcc2MeterEventArgs.eTcc2MeterEventType.Azimuth:
                    _int_Azimuth = e.IntValue;
                    break;
                case Tcc2MeterEventArgs.eTcc2MeterEventType.InputPeakLevel:
                    _int_InputPeakLevel = e.IntValue;
                    break;
            }

            bool bSameSlice = false;
            if (_dWideShotDeactivationSliceCentre.HasValue)
            {
                // Compares slice indexes of the current and onset azimuths: with 45-degree slices,
                // 100 and 130 are both slice 2, while 140 is slice 3.
                bSameSlice = (System.Math.Floor((float)_int_Azimuth / _iAzimuthSlice)) ==
                       (System.Math.Floor((float)_dWideShotDeactivationSliceCentre.Value / _iAzimuthSlice));
            }

            bool bHighElevation = false;
            if (this._dWideShotDeactivationElevationValue.HasValue)
            {
                // True only if an onset elevation was recorded and the current elevation is still
                // at or above centre.
                bHighElevation = _int_Elevation >= this._iElevationCentre;
            }



            // Leaving the onset slice restarts loud timing, since the timestamp is cleared too;
            // dropping below centre only forgets the elevation.
            if (bSameSlice != true)
            {
                this._dWideShotDeactivationSliceCentre = null;
                _dWideShotDeactivationTimestamp = null;
            }

            if (bHighElevation != true)
            {
                this._dWideShotDeactivationElevationValue = null;
            }


            if (_int_InputPeakLevel >= _iHighAudioThreshold)
            {
                if (_dWideShotDeactivationTimestamp.HasValue)
                {
                    // Loud sound has lasted over 1000 ms in one slice. Example: azimuth 130 with
                    // 45-degree slices gives floor(2.89)+1 = preset 3.
                    if (_dWideShotDeactivationTimestamp < System.DateTime.Now.AddMilliseconds(-_iDetectionTime))
                    {
                        double dCameraSelection = System.Math.Floor((float)_int_Azimuth / _iAzimuthSlice) + 1;

                        // High elevation wins and selects preset sliceCount+1, e.g. 9 with 8
                        // slices. Reaching here with a timestamp means the slice check held, since
                        // a slice change cleared the timestamp above.
                        if (bHighElevation)
                        {
                            OnMove(this._iSliceCount + 1, string.Empty, false);
                            OnLog(string.Format("High Audio {0}: WideShot Preset {1}", _int_Elevation, this._iSliceCount + 1), MikeMessageType.RxEnd);
                        }
                        else if (bSameSlice == true)
                        {
                            OnMove(dCameraSelection, string.Empty, false);
                            OnLog(string.Format("High Audio {0}: Tracking Preset {1}", this._int_InputPeakLevel, dCameraSelection), MikeMessageType.RxEnd);

                        }
                        // Clearing the onset data means continued loud sound must last another
                        // second before the next move.
                        _dWideShotDeactivationTimestamp = null;
                        _dWideShotDeactivationSliceCentre = null;
                        this._dWideShotDeactivationElevationValue = null;
                        return;
                    }
                }
                else if (_dWideShotDeactivationTimestamp == null)
                {
                    // First loud reading: records onset time, azimuth and, only at or above
                    // centre, elevation.
                    _dWideShotDeactivationTimestamp = System.DateTime.Now;
                    _dWideShotDeactivationSliceCentre = _int_Azimuth;
                    if (_int_Elevation >= this._iElevationCentre)
                    {
                        this._dWideShotDeactivationElevationValue = _int_Elevation;
                    }
                }

                // Any loud reading cancels quiet timing.
                _dWideShotActivationTimestamp = null;
                return;
            }
            else if (_int_InputPeakLevel <= _iLowAudioThreshold)
            {
                // After 5000 ms at or below the low threshold with WideshotOn set, WideshotMove
                // fires and the timer is cleared, then restarted by the next check, so steady
                // quiet repeats the wideshot every five seconds. With WideshotOn off the timer
                // keeps running.
                if (_dWideShotActivationTimestamp.HasValue)
                {
                    if (_dWideShotActivationTimestamp < System.DateTime.Now.AddMilliseconds(-_iWideShotDeactivationTime) && WideshotOn)
                    {
                        OnWideshotMove(Wideshot, string.Empty, false);
                        OnLog(string.Format("Low Audio  {0}ms Absence: WideShot Preset Activited", _iWideShotDeactivationTime), MikeMessageType.RxEnd);

                        _dWideShotActivationTimestamp = null;
                    }
                }

                if (_dWideShotActivationTimestamp == null)
                {
                    _dWideShotActivationTimestamp = System.DateTime.Now;
                }
            }

            // Quiet and middle-range readings clear loud onset data; readings between the
            // thresholds leave the quiet timer running.
            _dWideShotDeactivationTimestamp = null;
            _dWideShotDeactivationSliceCentre = null;
            this._dWideShotDeactivationElevationValue = null;
        }
        #endregion
    }
}
