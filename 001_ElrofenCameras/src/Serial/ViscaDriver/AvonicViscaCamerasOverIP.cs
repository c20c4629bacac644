/*
 * Drives VISCA cameras over TCP with one AvonicViscaOverIPConnection per configured address, where
 * camera number N uses the connection at index N - 1. Commands and inquiries run under the shared
 * _lock. Each one clears the connection's receive buffer, writes the bytes, then reads replies one
 * chunk at a time, and every read waits up to the connection's timeout. Pan/tilt and zoom moves
 * can then poll the camera until it reaches the target, resending the command when the reading
 * stops changing. InitCameras opens the connections and sets numCams, so it comes before any
 * command.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace Elrofen.Cameras.Serial.ViscaDriver
{
  public class AvonicViscaCamerasOverIP : ViscaCameras
  {
    private AvonicViscaOverIPConnection[] _connections;
    private int _timeout;

    public AvonicViscaCamerasOverIP(IPAddress[] ips, int timeout, CameraType comMode, bool logAllData = false) : base(comMode)
    {
      _connections = new AvonicViscaOverIPConnection[ips.Length];
      _cameras = new ViscaCamera[ips.Length];
      for (var i = 0; i < ips.Length; i++)
      {
        // Each reply read waits 1000 ms for CM60 and 2000 ms for other types. CM70 and CM93
        // connect on TCP port 1259, and all other types on 5678.
        _connections[i] = new AvonicViscaOverIPConnection(
          ips[i],
          ((comMode == CameraType.CM60) ? 1000 : 2000),
          ((comMode == CameraType.CM70 || comMode == CameraType.CM93) ? 1259 : 5678),
          logAllData);
        _connections[i].Log += ChildViscaConnection_LogHandler;
        _cameras[i] = new ViscaCamera(i + 1, comMode);
      }
      // This holds the configured count until InitCameras replaces it with the number of
      // connections that opened.
      numCams = ips.Length;
      _comMode = comMode;
      if (comMode == CameraType.CM70 || comMode == CameraType.CM93)
      {
        fastestTiltSpeed = 23;
      }

      _timeout = timeout;
    }

    private void ChildViscaConnection_LogHandler(string message, LogMessageType type)
    {
      OnLog(message, type);
    }

    public override void CloseCameras()
    {
      for (var i = 0; i < _connections.Length; i++)
      {
        _connections[i].Close();
      }
    }
    /// <summary>
    /// Powering off a camera stops the receive and keep-alive loops on its own connection;
    /// powering it on again reconnects, which starts them again.
    /// </summary>
    public override void setPower(int CamNum, bool power, bool wait)
    {
      if (!power)
      {
        _connections[CamNum - 1].tcpListenerTaskRunning = false;
      }
      else if (!_connections[CamNum - 1].tcpListenerTaskRunning)
      {
        _connections[CamNum - 1].Close();
        _connections[CamNum - 1].Open();
      }
      if (!power)
      {
        // CM70 and CM93 are also told to power off over HTTP on port 49152. Any failure there is
        // only written to the console and does not stop the call.
        if (_comMode == CameraType.CM70 || _comMode == CameraType.CM93)
        {
          try
          {
            using (var client = new HttpClient()
            {
              BaseAddress = new Uri(string.Format("http://{0}:49152", _connections[CamNum - 1].getIP()))
            })
            {
              client.GetAsync("?cmd=PowerOff&res=1").Wait();
            }
          }
          catch (Exception e) { Console.WriteLine(e.Message); }
        }
      }

      // The base call always gets wait as false, whatever the caller passed.
      base.setPower(CamNum, power, false);
    }

    /// <summary>
    /// Opens the connections in order and stops at the first one that fails. A failure on the first
    /// camera throws, while a later failure just ends the count. For example, with three addresses
    /// where the second fails, this returns 1 and the third is never opened.
    /// </summary>
    public override int InitCameras()
    {
      numCams = 0;
      for (var i = 0; i < _connections.Length; i++)
      {
        if (_connections[i].Open())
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
      return numCams;
    }

    private byte[] AddCRToMessage(byte[] msg)
    {
      return msg;
    }

    /// <summary>
    /// Returns true without sending when getPosition already reports the target. Otherwise the
    /// command is sent and its reply awaited. With wait set, the position is then polled every 200
    /// ms for up to 12 s, and at each 2 s mark (t = 2000, 4000, ...) the command is resent if pan
    /// and tilt are unchanged since the previous poll. The result is that of the last send.
    /// </summary>
    protected override bool SendChangePositionCommand(int camNum, byte[] msg, bool wait, int panVal, int tiltVal)
    {
      int[] position = getPosition(camNum);
      if (position[0] == panVal && position[1] == tiltVal)
      {
        return true;
      }

      var retVal = SendCommand(camNum, msg, true);
      if (retVal & wait)
      {
        Thread.Sleep(200);
        var t = 0;
        var prevPan = 0;
        var prevTilt = 0;
        while (t < 12000)
        {
          int[] currPos = getPosition(camNum);
          if (currPos[0] == panVal && currPos[1] == tiltVal)
          {
            break;
          }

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
      }
      return retVal;
    }

    /// <summary>
    /// The command is sent without waiting for a reply. With wait set, the zoom is polled every 200
    /// ms for up to 10 s and accepted within ten steps of the target, so level 1000 accepts 990 to
    /// 1010. Because level is promoted to int, a level below 10 gives a negative lower bound rather
    /// than wrapping.
    /// </summary>
    protected override bool SendChangeZoomCommand(int camNum, byte[] msg, bool wait, ushort level)
    {
      var retVal = SendCommand(camNum, msg, false);
      if (retVal & wait)
      {
        var t = 0;
        var prevcurzoom = (ushort)65535;
        while (t < 10000)
        {
          var curzoom = getZoom(camNum);
          if (curzoom >= (level - 10) && curzoom <= (level + 10))
          {
            break;
          }

          // From t = 600 on, a reading equal to the previous poll resends the command.
          if (t > 400 && prevcurzoom == curzoom)
          {
            // try again
            retVal = SendCommand(camNum, msg, false);
          }
          Thread.Sleep(200);
          t += 200;
          prevcurzoom = curzoom;
        }
      }
      return retVal;
    }

    protected override bool SendCommand(int camNum, byte[] msg, bool wait, int retries=0, bool longTimeout=false)
    {
      lock (_lock)
      {
        try
        {
          // Stale chunks are dropped first, so the following read sees only replies that arrive
          // after this write.
          _connections[camNum - 1].clearBuffers();
          _connections[camNum - 1].Write(msg);
          if (wait)
          {
            GetResponse(camNum, AddCRToMessage(msg));
          }
        }
        catch (Exception e)
        {
          // Any failure, including a read timeout or an exception from GetResponse, is logged and
          // returned as false instead of being thrown.
          OnLog("CAM " + camNum + " SEND FAILED : " + e.Message, LogMessageType.RxError);
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Reads one reply chunk and branches on HiMask of its second byte. 0x40 is accepted, and when
    /// waitcompletion is set a second chunk with 0x50 must follow. A leading 0x50 is skipped by
    /// reading again. 0x60 with third byte 3 resends the message and waits again, and anything else
    /// throws with the ResponseError text. Each nested call reads again, so this ends only on an
    /// accepted reply, a throw, or a read timeout.
    /// </summary>
    private void GetResponse(int camNum, byte[] originalmsg)
    {
      var rx = _connections[camNum - 1].read();

      if (HiMask(rx[1]) == 0x40)
      {
        if (waitcompletion)
        {
          rx = _connections[camNum - 1].read();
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
        GetResponse(camNum, originalmsg);
        return;
      }
      if (HiMask(rx[1]) == 0x60 && rx[2] == 3)
      {
        OnLog("CAMERA " + camNum + " SYNTAX ERROR, RESENDING COMMAND", LogMessageType.RxError);
        _connections[camNum - 1].Write(originalmsg);
        GetResponse(camNum, originalmsg);
        return;
      }

      throw new Exception("Unhandled Response from Camera!! Response: " + ResponseError(rx));
    }

    protected override byte[] Inquiry(int camNum, byte[] msg)
    {
      return Inquiry(camNum, msg, 0);
    }

    protected byte[] Inquiry(int camNum, byte[] sendMsg, int failureCount)
    {
      var reply = new byte[0];
      bool successFlag = false;

      lock (_lock)
      {
        // For a camera past the opened ones, with broadcast off, nothing is sent and null is
        // returned.
        if (!broadcast && camNum > numCams)
        {
          return null;
        }

        try
        {
          _connections[camNum - 1].clearBuffers();
          _connections[camNum - 1].Write(AddCRToMessage(sendMsg));
          // Chunks are read until one starts with 0x90 0x50, and any others are dropped. The loop
          // ends on such a chunk or when read throws its timeout exception.
          while (!successFlag)
          {
            var readVal = _connections[camNum - 1].read();
            if (readVal[0] == 0x90 && readVal[1] == 0x50)
            {
              reply = readVal;
              successFlag = true;
            }
          }
        }
        catch (Exception e)
        {
          OnLog("CAM " + camNum + " INQUIRY FAILED : " + e.Message, LogMessageType.RxError);
        }
      }
      if (successFlag)
      {
        return reply;
      }
      OnLog("Failure Count: " + failureCount.ToString(), LogMessageType.Rx);
      // failureCount rises twice per pass, so starting from 0 the passes log 0, 2, 4 and 6. That
      // makes four attempts before the final null.
      failureCount++;
      if (failureCount <= 5)
      {
        return Inquiry(camNum, sendMsg, ++failureCount);
      }
      OnLog("Camera: " + camNum + " never responded to inquiry", LogMessageType.RxError);
      return null;
    }
  }
}
