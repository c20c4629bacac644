/*
 * UDP VISCA driver that receives replies from every camera on one shared local socket bound to
 * port 52381. Each datagram is handed to the connection whose address matches the sender. The
 * receive loop starts before the base InitCameras runs, so the VISCA control command that tests
 * each camera can be answered. CloseCameras stops the loop and closes that socket before the base
 * closes the connections.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Elrofen.Cameras.Serial.ViscaDriver
{
  public class SRGViscaCamerasOverIP : UDPViscaCamerasOverIP
  {
    private Task _recvLoopTask;
    private Socket _clientDatagramSocket;
    private bool _recvLoopRunning;

    public SRGViscaCamerasOverIP(IPAddress[] ips, int timeout, CameraType comMode, bool logAllData = false)
      : base(ips, timeout, comMode, true, logAllData) { }

    public override void CloseCameras()
    {
      if (_clientDatagramSocket != null)
      {
        _recvLoopRunning = false;
        _clientDatagramSocket.Close();
      }
      base.CloseCameras();
    }

    public override int InitCameras()
    {
      var bytes = new byte[0];
      _clientDatagramSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
      IPEndPoint clientEP = new IPEndPoint(IPAddress.Any, 52381);
      _clientDatagramSocket.Bind(clientEP);
      EndPoint Remote = new IPEndPoint(IPAddress.Any, 0);
      _recvLoopRunning = true;   // Continue looping until it is time to exit
      _recvLoopTask = Task.Run(() =>
      {
        try
        {
          while (_recvLoopRunning)
          {
            bytes = new byte[1024];
            var bytesReceived = _clientDatagramSocket.ReceiveFrom(bytes, ref Remote);
            // Trailing zero bytes are trimmed back from the received length. A 6-byte datagram
            // ending in 0xFF keeps all 6 bytes, one ending in two zero bytes keeps 4, and an
            // all-zero datagram is skipped.
            int lastNonZeroByteIndex = Math.Min(bytesReceived, bytes.Length) - 1;
            while (lastNonZeroByteIndex >= 0 && bytes[lastNonZeroByteIndex] == 0)
            {
              lastNonZeroByteIndex--;
            }
            if (lastNonZeroByteIndex < 0)
            {
              continue;
            }
            var newBytes = new byte[lastNonZeroByteIndex + 1];
            Array.Copy(bytes, newBytes, lastNonZeroByteIndex + 1);
            IPEndPoint actualRemote = (IPEndPoint)Remote;
            // The sender is matched by its address text, and a datagram from an address with no
            // connection is dropped.
            foreach (var connection in _connections)
            {
              if (connection.getIP().ToString() == actualRemote.Address.ToString())
              {
                connection.AddToInputBuffer(newBytes);
                break;
              }
            }
          }
        }
        catch (SocketException e)
        {
          // A SocketException ends the receive loop; it is logged here and the loop is not started
          // again.
          OnLog("Error in reading stream -- '" + e.Message, LogMessageType.RxError);
        }
      });
      // Initialize the int numcams before testing inquiries
      return base.InitCameras();
    }

    protected override bool TestConnectWorked(int camnum)
    {
      return SendVISCAControlCommand(camnum);    // Sends a VISCA control command to check if a unit is reachable on the configured port
    }
  }
}
