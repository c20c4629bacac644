/*
 * Base for VISCA-over-IP drivers that reach each camera through one UDPViscaOverIPConnection,
 * where camera number N uses the connection at index N - 1. Each VISCA message is wrapped in an
 * 8-byte header holding a payload type, the message length and a sequence number. That number
 * comes from one counter shared by all cameras and is also passed to the connection's read.
 * Commands and inquiries run under the shared _lock, which the keep-alive task also takes whenever
 * it reopens a connection. InitCameras opens and tests the connections through the subclass's
 * TestConnectWorked, then starts a task that pings one camera every 5 s; CloseCameras stops that
 * task.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace Elrofen.Cameras.Serial.ViscaDriver
{
  public abstract class UDPViscaCamerasOverIP : ViscaCameras
  {
    protected UDPViscaOverIPConnection[] _connections;
    private int _timeout;
    /// <summary>
    /// Shared by all cameras and advanced under _lock for every command and inquiry. Control
    /// commands use 0 instead.
    /// </summary>
    protected long _sequenceNumber;
    private Task _keepAliveTask;
    private bool _keepAliveTaskRunning;
    protected bool _alsoAllow01SeqNumOnCompletion_lumenBugWorkaround;
    private bool _pingConnectionTest;
    private bool _logAllData;
    private UdpClient _udpClient = new UdpClient();

    public UDPViscaCamerasOverIP(IPAddress[] ips, int timeout, CameraType comMode, bool singleUDPServerForResponsesToAllCams, bool logAllData = false) : base(comMode)
    {
      _connections = new UDPViscaOverIPConnection[ips.Length];
      _cameras = new ViscaCamera[ips.Length];
      _logAllData = logAllData;
      for (var i = 0; i < ips.Length; i++)
      {
        // Each connection gets the opposite of singleUDPServerForResponsesToAllCams. The Lumens
        // subclass passes false; the SRG subclass passes true and feeds replies in from its own
        // socket.
        _connections[i] = new UDPViscaOverIPConnection(ips[i], timeout, !singleUDPServerForResponsesToAllCams, logAllData);
        _connections[i].Log += ChildViscaConnection_LogHandler;
        _cameras[i] = new ViscaCamera(i + 1, comMode);
      }
      numCams = ips.Length;
      _comMode = comMode;
      if (comMode == CameraType.D70)
      {
        fastestTiltSpeed = 23;
      }

      _timeout = timeout;
    }

    private void ChildViscaConnection_LogHandler(string message, LogMessageType type)
    {
      OnLog(message, type);
    }

    /// <summary>
    /// The keep-alive task gets up to 500 ms to finish. If it is in its 5 s sleep, it sees the
    /// cleared flag when it wakes and exits.
    /// </summary>
    public override void CloseCameras()
    {
      _keepAliveTaskRunning = false;
      if (_keepAliveTask != null)
      {
        _keepAliveTask.Wait(500);
      }
      if (_connections != null)
      {
        for (var i = 0; i < _connections.Length; i++)
        {
          _connections[i].Close();
        }
      }
    }

    /// <summary>
    /// Opens and tests each connection in order, stopping at the first failure; a failure on the
    /// first camera throws. The keep-alive task then checks one camera every 5 s in turn. With
    /// numCams 3 it visits indexes 0, 1, 2, 0, ..., so each camera is pinged every 15 s.
    /// </summary>
    public override int InitCameras()
    {
      numCams = 0;
      for (var i = 0; i < _connections.Length; i++)
      {
        // Open gets true only for VC_A70P and VC_TR40, and every reopen below uses the same rule.
        _connections[i].Open(_comMode == CameraType.VC_A70P || _comMode == CameraType.VC_TR40);
        if (TestConnectWorked(i + 1))
        {
          numCams++;
        }
        else
        {
          if (i == 0)      // fail only if first camera can't open as expected in the system
          {
            throw new Exception("First camera failed to initialize at " + _connections[i].getIP().ToString() + ". Try closing other software that may be connected to the device.");
          }
          break;       // otherwise exit when no more cameras are in the config
        }
      }

      _keepAliveTaskRunning = true;
      _keepAliveTask = Task.Run(() =>
      {
        int cameraIndex = 0;
        while (_keepAliveTaskRunning)
        {
          UDPViscaOverIPConnection overIpConnection = _connections[cameraIndex];
          try
          {
            if(_comMode != CameraType.CR_N500 && _comMode != CameraType.CR_N300)    // does not work in N series - the comms just stop!
            { 
              PingConnectionTest(overIpConnection);
            }
          }
          catch (Exception e)
          {
            OnLog("Exception raised by function PingConnectionTest. Most likely reason: server emidiately sends the same datagram that triggers the trow when we attempt to receive the response to our ping. Ignoring...", LogMessageType.RxError);
            lock (_lock)
            {
              // A failed ping already reopens inside PingConnectionTest. Any other exception
              // reopens the connection here under _lock, without closing it first.
              overIpConnection.Open(_comMode == CameraType.VC_A70P || _comMode == CameraType.VC_TR40);
            }
          }

          cameraIndex = (cameraIndex + 1) % numCams;
          Thread.Sleep(5000);
        }
      });

      return numCams;
    }

    /// <summary>
    /// Sends one ICMP ping to the camera's address. A status other than Success, or a
    /// PingException, closes and reopens the connection.
    /// </summary>
    protected void PingConnectionTest(UDPViscaOverIPConnection connection)
    {
      var valid = false;
      var pinger = new Ping();
      try
      {
        if (_logAllData)
        {
          OnLog("Sending ping to camera: " + connection.getIP()?.ToString(), LogMessageType.Tx);
        }
        valid = pinger.Send(connection.getIP()).Status == IPStatus.Success;}
      catch (PingException e)
      {
        OnLog("Got PingException on Send" + e.Message, LogMessageType.RxError);
      }
      if (!valid)
      {
        // Under the lock, so a command or inquiry in progress on this connection is not cut off.
        lock (_lock)
        {
          connection.Close();
          connection.Open(_comMode == CameraType.VC_A70P || _comMode == CameraType.VC_TR40);
        }
      }
    }

    /// <summary>
    /// Prefixes the message with an 8-byte header: two payload-type bytes, the length as 2
    /// big-endian bytes, and the sequence number as 4 big-endian bytes. For a 5-byte message with
    /// sequence 258, bytes 2 to 7 are 00 05 00 00 01 02 and the result is 13 bytes long.
    /// </summary>
    private byte[] UDPPayloadHeaderBytes(byte[] message, ViscaPayloadType payloadType, long sequenceNumber)
    {
      var udpBytes = new byte[(message.Length + 8)];
      udpBytes[0] = Convert_Hex_Message.getUDPViscaPayloadTypeBytes(payloadType)[0];
      udpBytes[1] = Convert_Hex_Message.getUDPViscaPayloadTypeBytes(payloadType)[1];
      udpBytes[2] = (byte)(message.Length >> 8);
      udpBytes[3] = (byte)(message.Length);
      udpBytes[4] = (byte)(sequenceNumber >> 24);
      udpBytes[5] = (byte)(sequenceNumber >> 16);
      udpBytes[6] = (byte)(sequenceNumber >> 8);
      udpBytes[7] = (byte)(sequenceNumber);
      for (var i = 0; i < message.Length; i++)
      {
        udpBytes[(8 + i)] = message[i];
      }
      return udpBytes;
    }

    protected override bool SendCommand(int camNum, byte[] msg, bool wait, int allowedRetries = 0, bool longTimeout = false)
    {
      lock (_lock)
      {
        try
        {
          // The number is taken and advanced under _lock, so two senders never get the same one.
          var seqNum = _sequenceNumber++;
          var udpBytes = UDPPayloadHeaderBytes(msg, ViscaPayloadType.VISCACommand, seqNum);
          _connections[camNum - 1].Write(udpBytes);
          if (wait)
          {
            // The wrapped bytes are passed for syntax-error resends, which reuse this sequence
            // number. The raw message is passed for retries, which go back through SendCommand and
            // get a new one.
            GetResponse(camNum, udpBytes, msg, seqNum, false, allowedRetries, longTimeout);
          }
        }
        catch (Exception e)
        {
          OnLog("CAM " + camNum + " SEND FAILED : " + e.Message, LogMessageType.RxError);
          return false;
        }
      }
      return true;
    }

    protected bool SendVISCAControlCommand(int camNum)
    {
      lock (_lock)
      {
        try
        {
          // Control command with payload 0x01 and sequence 0. Its reply is read with a null
          // sequence number.
          var udpBytes = UDPPayloadHeaderBytes(new byte[]{ 0x01 }, ViscaPayloadType.VISCAControlCommand, 0);
          _connections[camNum - 1].Write(udpBytes);
          GetResponse(camNum, udpBytes, new byte[] { 0x01 }, null, true, 0, false);
        }
        catch (Exception e)
        {
          OnLog("CAM " + camNum + " SEND FAILED : " + e.Message, LogMessageType.RxError);
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Reads one reply and handles it as follows. A control reply ending in 0x01 is accepted.
    /// Otherwise HiMask of the second byte decides: 0x40 is an acknowledge, followed by a required
    /// 0x50 completion when waitcompletion is set. 0x50 leads to another read, and 0x60 with third
    /// byte 3 resends and reads again. Any other outcome, including an exception from read, falls
    /// through to the retry below. The nested calls pass zero retries and a normal timeout.
    /// </summary>
    private void GetResponse(int camNum, byte[] originalCommandUDPWrappedBytes, byte[] originalmsg, long? originalExpectedSequenceNumber, bool EXPECTED_CONTROL_RESPONSE, int allowedRetries, bool longTimeout)
    {
      string retryMessage = string.Empty;
      try
      {
        var rx = _connections[camNum - 1].read(originalExpectedSequenceNumber, !EXPECTED_CONTROL_RESPONSE, longTimeout, false);

        if (EXPECTED_CONTROL_RESPONSE)
        {
          // A control reply that does not end in 0x01 is not rejected here; it is checked as a
          // VISCA reply below.
          var replyHeader = new byte[] { rx[0], rx[1] };
          var controlReplyHeader = Convert_Hex_Message.getUDPViscaPayloadTypeBytes(ViscaPayloadType.VISCAControlReply);
          if (replyHeader[0] == controlReplyHeader[0] && replyHeader[1] == controlReplyHeader[1])
          {
            // This is a response to our control request.
            // The final byte should be 01 which is the accepted version of VISCA
            if (rx[rx.Length - 1] == 0x01)
            {
              // Status == ACK
              return;
            }
          }
        }
        if (HiMask(rx[1]) == 0x40)
        {
          if (waitcompletion)
          {
            rx = _connections[camNum - 1].read(originalExpectedSequenceNumber, true, longTimeout, true);
            if (rx.Length < 2 || HiMask(rx[1]) != 0x50)
            {
              throw new Exception("Camera response error!");
            }

            OnLog("Camera " + camNum + " Response OK", LogMessageType.Rx);
          }
          return;
        }
        if (HiMask(rx[1]) == 0x50)
        {
          GetResponse(camNum, originalCommandUDPWrappedBytes, originalmsg, originalExpectedSequenceNumber, false, 0, false);
          return;
        }
        if (HiMask(rx[1]) == 0x60 && rx[2] == 3)
        {
          OnLog("CAMERA " + camNum + " SYNTAX ERROR, RESENDING COMMAND", LogMessageType.RxError);
          _connections[camNum - 1].Write(originalCommandUDPWrappedBytes);
          GetResponse(camNum, originalCommandUDPWrappedBytes, originalmsg, originalExpectedSequenceNumber, false, 0, false);
          return;
        }
        // These two errors get an extra log line, then go on to the retry like any other.
        if (ResponseError(rx).Equals("Pan/Tilt Position value out of range!") || ResponseError(rx).StartsWith("Internal Failure Error Type: :"))
        {
          OnLog("CAMERA " + camNum + " GOT '"+ ResponseError(rx) + "'!!!", LogMessageType.RxError);
        }

        retryMessage = ResponseError(rx);
      }
      catch (Exception e)
      {
        retryMessage = e.Message;
      }

      OnLog("CAMERA RESPONSE ERROR, RESENDING COMMAND " + allowedRetries.ToString() + ". Try closing other software that may be connected to the device.", LogMessageType.RxError);
      // Each retry sends the command again with a new sequence number and one fewer retry; once
      // none are left, or the retry fails too, the last error is thrown.
      if (allowedRetries > 0 && SendCommand(camNum, originalmsg, true, --allowedRetries))
      {
        return;
      }
      throw new Exception("Unhandled Response from Camera!! Response: " + retryMessage);
    }

    protected override byte[] Inquiry(int camNum, byte[] msg)
    {
      return Inquiry(camNum, msg, 0);
    }

    /// <summary>
    /// Makes a single attempt and does not check numCams, so it works while InitCameras is still
    /// counting. It returns a reply whose second byte has HiMask 0x50, or throws; it never returns
    /// null.
    /// </summary>
    protected byte[] InquiryNoCheckNumCams(int camNum, byte[] msg)
    {
      int maxFailureCount = 3;
      lock (_lock)
      {
        try
        {
          var seqNum = _sequenceNumber++;
          _connections[camNum - 1].Write(UDPPayloadHeaderBytes(msg, ViscaPayloadType.VISCAInquiry, seqNum));
          msg = _connections[camNum - 1].read(seqNum, true, false, false);
          if (HiMask(msg[1]) != 0x50)
          {
            throw new Exception("Camera response error! " + ResponseError(msg));
          }

          return msg;
        }
        catch (Exception e)
        {
          OnLog("CAM " + camNum + " INQUIRY FAILED : " + e.Message, LogMessageType.RxError);
        }

        throw new Exception("Camera " + camNum + " never responded to inquiry despite " + maxFailureCount + " attempts!");
      }
    }
    /// <summary>
    /// Returns null for a camera past numCams unless broadcast is set. Failed attempts recurse
    /// while still holding _lock, so no other command runs between the retries.
    /// </summary>
    protected byte[] Inquiry(int camNum, byte[] msg, int failureCount)
    {
      int maxFailureCount = 3;
      lock (_lock)
      {
        if (!broadcast && camNum > numCams)
        {
          return null;
        }

        try
        {
          var seqNum = _sequenceNumber++;
          _connections[camNum - 1].Write(UDPPayloadHeaderBytes(msg, ViscaPayloadType.VISCAInquiry, seqNum));
          var response = _connections[camNum - 1].read(seqNum, true, false, false);
          if (HiMask(response[1]) != 0x50)
          {
            throw new Exception("Camera response error! " + ResponseError(response));
          }

          return response;
        }
        catch (Exception e)
        {
          OnLog("CAM " + camNum + " INQUIRY FAILED : " + e.Message, LogMessageType.RxError);
        }

        // failureCount goes up twice per pass, as in the TCP driver: from 0, that is three attempts.
        failureCount++;
        if (failureCount <= maxFailureCount)
        {
          return Inquiry(camNum, msg, ++failureCount);
        }

        throw new Exception("Camera " + camNum + " never responded to inquiry despite " + maxFailureCount + " attempts!");
      }
    }

    protected abstract bool TestConnectWorked(int camnum);

    protected override bool SendChangePositionCommand(int camNum, byte[] msg, bool wait, int panVal, int tiltVal)
    {
      // CR_N300 and CR_N500 send without waiting for a reply. With wait set, their position is
      // polled every 200 ms until the constructor's timeout, and pan and tilt are each accepted
      // within one step of the target.
      if (_comMode == CameraType.CR_N300 || _comMode == CameraType.CR_N500)
      {
        var retVal = SendCommand(camNum, msg, false);
        if (retVal & wait)
        {
          Thread.Sleep(200);
          var t = 0;
          var prevPan = 0;
          var prevTilt = 0;
          // The ±1 bounds wrap at the range ends, pan 0 to 0xFFFFF and tilt 0 to 0xFFFF. A pan
          // target of 0 accepts 0xFFFFF, 0 and 1.
          var panValMinus = panVal - 1 < 0 ? 0xFFFFF : panVal - 1;
          var panValPlus = panVal + 1 > 0xFFFFF ? 0 : panVal + 1;
          var tiltValMinus = tiltVal - 1 < 0 ? 0xFFFF : tiltVal - 1;
          var tiltValPlus = tiltVal + 1 > 0xFFFF ? 0 : tiltVal + 1;
          while (t < _timeout)
          {
            int[] currPos = getPosition(camNum);
            if ((currPos[0] == panVal || currPos[0] == panValMinus || currPos[0] == panValPlus)
              && (currPos[1] == tiltVal || currPos[1] == tiltValMinus || currPos[1] == tiltValPlus))
            {
              break;
            }
            // At each 2 s mark, a position unchanged since the previous poll triggers a resend.
            if (t > 0 && t % 2000 == 0 && prevPan == currPos[0] && prevTilt == currPos[1])
            {
              // try again
              retVal = SendCommand(camNum, msg, false);
            }
            Thread.Sleep(200);
            t += 200;
            prevPan = currPos[0];
            prevTilt = currPos[1];
          }
          // Running out of time is only logged; the return value still comes from the last send.
          if (t>=_timeout)
          {
            OnLog("CAM " + camNum + " 'N' series timeout. Goal " + panValMinus.ToString() + "<" + panVal.ToString() + "<" + panValPlus + " or " + tiltValMinus.ToString() + "<" + tiltVal.ToString() + "<" + tiltValPlus + ". Must have gotten out of range by 1. Moving on...", LogMessageType.RxError);
          }
        }
        return retVal;
      }
      else
      {
        // Other models wait for the command's reply whatever wait is, and do not poll the
        // position.
        return SendCommand(camNum, msg, true);
      }
    }

    protected override bool SendChangeZoomCommand(int camNum, byte[] msg, bool wait, ushort level)
    {
      // Passes wait through and allows two full retries via GetResponse.
      return SendCommand(camNum, msg, wait, 2);
    }
  }
}
