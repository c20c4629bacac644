/*
 * Drives up to seven VISCA cameras on one serial line by framing commands and checking their
 * replies over a ViscaOverSerialConnection. InitCameras opens the port and sets numCams from the
 * address reply. Without broadcast, any camera number above numCams is refused: SendCommand
 * returns false and Inquiry returns null. SendCommand stamps the address byte into the message,
 * writes it and, when asked, hands off to waitReadResult, which picks out ack, completion and
 * collision replies by the camera's inbound address byte. Inquiry does the same write and read
 * under _lock and returns the raw reply frame.
 */
using System;
using System.Threading;

namespace Elrofen.Cameras.Serial.ViscaDriver
{
    public class ViscaCamerasOverSerial : ViscaCameras
    {
        ViscaOverSerialConnection ViscaConnect;
        /// <summary>
        /// Configured reply timeout, kept so that setPower can put it back on the connection after
        /// its longer wait.
        /// </summary>
        int timeout;

        public ViscaCamerasOverSerial(int commPort, int timeout, CameraType comMode) : base(comMode)
        {
            // The connection is created here but opened only in InitCameras; camera number n maps
            // to _cameras[n - 1], so numbers run from 1 to 7.
            ViscaConnect = new ViscaOverSerialConnection(commPort, timeout);
            ViscaConnect.Log += new ViscaOverSerialConnection.LogHandler(this.ViscaConnect_Log);
            // cameras 1-7
            _cameras = new ViscaCamera[] { new ViscaCamera(1, comMode), new ViscaCamera(2, comMode), new ViscaCamera(3, comMode), new ViscaCamera(4, comMode), new ViscaCamera(5, comMode), new ViscaCamera(6, comMode), new ViscaCamera(7, comMode) };
            this.timeout = timeout;
        }
        private void ViscaConnect_Log(string message, LogMessageType type)
        {
            this.OnLog(message, type);
        }
        public override void CloseCameras()
        {
            if (ViscaConnect!=null) ViscaConnect.Close();
        }

        /// <summary>
        /// Function to initialize the cameras by sending set address command to them.
        /// Key function, returns number of cameras. 
        /// </summary>
        /// <returns></returns>
        public override int InitCameras()
        {
            ViscaConnect.Open();
            bool saveBroadcastSetting = broadcast;
            // Broadcast is forced on so that SendCommand skips the numCams check and addresses the
            // frame to 0x88 rather than to one camera.
            broadcast = true;

            SendCommand(8, ViscaCommands.CamSetAddressB, false);
            OnLog("ViscaDriver InitCameras: Result of setaddress command is: ", LogMessageType.Rx);
            OnLog("ViscaDriver InitCameras: Sending command: ", LogMessageType.Tx);
            ViscaConnect.Write(VISCAUTIL.ConvertHexToBytes(VISCAUTIL.CamSetAddressB));
            // Broadcast is restored before the reply is read, so a missing or bad reply does not
            // leave it on for later commands.
            broadcast = saveBroadcastSetting;
            byte[] addressReply = ViscaConnect.read();
            // A reply shorter than four bytes, or one failing the HiMask check on its second byte,
            // throws here, and numCams keeps its earlier value.
            if (addressReply.Length < 4) throw new Exception("Visca response too short");
            if (HiMask(addressReply[1]) != 48) throw new Exception("ViscaDriver: Error in camera response:" + ResponseError(addressReply));
            // numCams is one less than the third reply byte: a reply with 4 there gives 3 cameras.
            numCams = addressReply[2] - 1;
            OnLog("ViscaDriver InitCameras: I found a total of " + numCams.ToString() + " Visca cameras", LogMessageType.Rx);
            return numCams;

        }

        public override void setPower(int CamNum, bool power, bool wait)
        {
            // Power changes get a 20000 ms wait, which is 400 polls of 50 ms in the connection's
            // read loops; the configured timeout is put back once base.setPower returns.
            ViscaConnect.Timeout = 20000;
            base.setPower(CamNum, power, wait);
            ViscaConnect.Timeout = timeout;
        }


        protected override bool SendChangePositionCommand(int camNum, byte[] msg, bool wait, int panVal, int tiltVal)
        {
            return SendCommand(camNum, msg, wait);
        }

        protected override bool SendChangeZoomCommand(int camNum, byte[] msg, bool wait, ushort level)
        {
            return SendCommand(camNum, msg, wait);
        }
        protected override bool SendCommand(int camNum, byte[] msg, bool wait, int allowedRetries = 0, bool longTimeout = false)
        {
            // Without broadcast, a camNum above numCams returns false without touching the port.
            if (!broadcast)
            {
                if (camNum > numCams)
                    return false;
            }
            // Frames already queued from earlier traffic are dropped, so the reply read below is
            // not taken from them.
            ViscaConnect.clearBuffers();
            if (broadcast)
            {
                // The first byte of the caller's array is overwritten in place, so the same array
                // carries the right address when it is resent after a collision.
                msg[0] = 0x88; // broadcast
            }
            else
            {
                msg[0] = _cameras[camNum - 1].AddressByteOut;
            }
            // Write and reply errors, timeouts included, are logged here and not passed on, so
            // true comes back once the camera number check has passed.
            try
            {
                ViscaConnect.Write(msg);
                if (wait)
                    waitReadResult(camNum, msg);
            }
            catch(Exception e)
            {
                OnLog("ViscaDriver: Camera " + camNum + " " + e.Message, LogMessageType.RxError);
            }
            return true;
        }
        /// <summary>
        /// Reads and checks the reply to a command already written, and throws when that reply is
        /// late, malformed or an error; SendCommand logs what is thrown.
        /// </summary>
        private void waitReadResult(int camNum, byte[] writeCommand)
        {
            byte[] result;
            if (broadcast)
            {
                // In broadcast mode any queued frame is taken, and only its length is compared
                // with the command's length.
                result = ViscaConnect.read();
                if (result.Length != writeCommand.Length) throw new Exception("Visca write command response not correct format");
                return;
            }
            else
            {
                // readSpecific takes the oldest queued frame that starts with this camera's
                // inbound address byte, so frames from other cameras stay queued.
                result = ViscaConnect.readSpecific(_cameras[camNum - 1].AddressByteIn);
                if (result.Length < 2) throw new Exception("Visca write command response not correct format");
                if (HiMask(result[1]) == 0x40) // ack
                {
                    // With waitcompletion set, a second frame from the same camera must follow and
                    // pass the 0x50 check, so the call waits for the camera to report completion,
                    // up to the connection timeout.
                    if (waitcompletion)
                    {
                        result = ViscaConnect.readSpecific(_cameras[camNum - 1].AddressByteIn);
                        if (result.Length < 2 || HiMask(result[1]) != 0x50) throw new Exception("ViscaDriver Error: Command not acknowledged!");
                        this.OnLog("ViscaDriver: Camera " + camNum + " indicates motion has been completed", LogMessageType.Rx);
                    }
                    return;
                }
                else if (HiMask(result[1]) == 0x50) // complete
                {
                    // A completion arrived before the ack, so the ack is read next; writeCommand
                    // is passed on, so a collision reply at this point is resent.
                    waitReadResult(camNum, writeCommand); // recurse for ack
                    return;
                }
                else if (HiMask(result[1]) == 0x60 && result[2] == 3) // syntax error, probably second PTZ
                {
                    // A 0x60 reply with 3 in its third byte counts as a collision: the same frame
                    // is written again and its reply is checked by a fresh call.
                    this.OnLog("ViscaDriver: Camera " + camNum + " -- collision.  Retrying.", LogMessageType.RxError);
                    ViscaConnect.Write(writeCommand); // resend
                    waitReadResult(camNum, writeCommand);
                    return;
                }
            }
            throw new Exception("ViscaDriver: Error in camera response:" + ResponseError(result));
        }
        protected override byte[] Inquiry(int camNum, byte[] msg)
        {
            // Holding _lock keeps two inquiries on this object from interleaving their writes and
            // reads.
            lock (_lock)
            {
                if (!broadcast) if (camNum > numCams) return null;
                byte b1 = msg[2];
                byte b2 = msg[3];
                ViscaConnect.clearBuffers();
                if (broadcast)
                {
                    msg[0] = 0x88;
                    ViscaConnect.Write(msg);
                    msg = ViscaConnect.read();
                }
                else
                {
                    msg[0] = _cameras[camNum - 1].AddressByteOut;
                    ViscaConnect.Write(msg);
                    msg = ViscaConnect.readSpecific(_cameras[camNum - 1].AddressByteIn);
                }
                // A valid inquiry reply has at least four bytes and passes the HiMask check
                // against 0x50; the whole frame, including its first byte and closing 0xFF, goes
                // back to the caller.
                if (msg.Length < 4) throw new Exception("Visca response too short");
                if (HiMask(msg[1]) != 0x50) throw new Exception("ViscaDriver: Error in camera response:" + ResponseError(msg));
                return msg;
            }
        }
    }
}
