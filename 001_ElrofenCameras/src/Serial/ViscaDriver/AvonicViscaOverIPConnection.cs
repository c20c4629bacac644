using System;
using System.Collections;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Elrofen.Cameras.Serial.ViscaDriver
{
  /// <summary>
  /// One TCP link to one camera; a background task moves received chunks into recvBuffer, and
  /// read() takes them out in arrival order.
  /// </summary>
  public class AvonicViscaOverIPConnection
  {
    private ArrayList recvBuffer = new ArrayList();
    private TcpClient _client;
    private int timeout = 1000;     //time out to wait for a response in milliseconds
    private IPAddress _ip;
    NetworkStream ns;
    public bool tcpListenerTaskRunning;
    private Task tcpListenerTask;
    private Task KeepAliveTask;
    public event LogHandler Log;
    private bool _logAllData;
    private int _port = 5678;

    public AvonicViscaOverIPConnection(IPAddress ip, int timeout, int port=5678, bool logAllData=false)
    {
      // The timeout is in milliseconds and bounds each read() call, which polls in 50 ms steps.
      this.timeout = timeout;
      _logAllData=logAllData;
      _ip = ip;
      _port = port;
      this.recvBuffer = new ArrayList();
    }

    public IPAddress getIP() { return _ip; }

    public void AddToInputBuffer(byte[] data)
    {
      LogAllData(data, LogMessageType.Rx);
      lock (recvBuffer.SyncRoot)
      {
        this.recvBuffer.Add(data);
      }
    }

    void _port_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
    {
      if (Log != null) Log("Communication Port Error: " + e.EventType.ToString(), LogMessageType.RxError);
    }

    public int Timeout { get { return this.timeout; } set { this.timeout = value; } }

    public bool Open()
    {
      _client = new TcpClient();

      try
      {
        _client.Connect(_ip, _port);
        ns = _client.GetStream();

        byte[] bytes = new byte[0];
        var stream = ns;
        tcpListenerTaskRunning = true;
        // Writes the CamPowerOn message every 30 s for as long as the listener flag stays set and
        // this connection has not been replaced by a later Open.
        KeepAliveTask = Task.Run(() =>
        {
          try
          {
            while (tcpListenerTaskRunning && stream == ns)
            {
              this.Write(Convert_Hex_Message.getMessage(ViscaCommands.CamPowerOn));
              Thread.Sleep(30 * 1000);
            }
          }
          catch (Exception ex)
          {
            Console.WriteLine(ex.ToString());
          }
        });
        tcpListenerTask = Task.Run(() =>
        {
          try
          {
            while (tcpListenerTaskRunning && stream == ns)
            {
              bytes = new byte[1024];
              // Each chunk is cut after its last non-zero byte, so trailing zero bytes in a reply
              // are lost. A zero-byte read means the camera closed the link.
              if (stream.Read(bytes, 0, bytes.Length) == 0)
              {
                throw new System.IO.IOException("Connection closed by the camera");
              }
              int lastNonZeroByteIndex = Array.FindLastIndex(bytes, (x) => x != 0);
              // The check is greater than 0, so a chunk whose only non-zero byte is its first is
              // dropped.
              if (lastNonZeroByteIndex > 0)
              {
                var newBytes = new byte[lastNonZeroByteIndex + 1];
                Array.Copy(bytes, newBytes, lastNonZeroByteIndex + 1);
                AddToInputBuffer(newBytes);
              }
            }
          }
          catch (Exception e)
          {
            // Reconnects only if the loop was not stopped on purpose and no later Open replaced
            // this connection; after Close() the flag is false and the exception is ignored.
            if (tcpListenerTaskRunning && stream == ns)
            {
              Log("Error in monitoring tcp stream -- closing and restarting connection. '" + e.Message, LogMessageType.RxError);
              Thread.Sleep(500);
              // Checked again, since Close or a reconnecting Write may have run during the pause.
              if (tcpListenerTaskRunning && stream == ns)
              {
                Close();
                Open();
              }
            }
          }
        });
        return true;
      }
      catch (Exception e)
      {
        Console.WriteLine(e.ToString());
        return false;
      }
    }
    public void Close()
    {
      tcpListenerTaskRunning = false;
      if (_client != null) _client.Close();
    }
    /// <summary>
    /// Reconnects first if the socket has dropped. The write is asynchronous and not awaited, so
    /// the full length is returned before the bytes are sent.
    /// </summary>
    public int Write(byte[] WriteBytes)
    {
      try
      {
        if (!_client.Connected)
        {
          Close();
          Open();
        }
        LogAllData(WriteBytes, LogMessageType.Tx);
        ns.WriteAsync(WriteBytes, 0, WriteBytes.Length);
        return WriteBytes.Length;
      }
      catch(Exception e) { Console.WriteLine(e.ToString()); }
      return 0;
    }

    private void LogAllData(byte[] data, LogMessageType type)
    {
      var prefix = "AVO_OVER_IP " + ((type == LogMessageType.Rx) ? "Rec" : "Snt") + ": ";
      string message = "IP: " + _ip.ToString() + " message: ";
      foreach (var b in data)
      {
        message += b.ToString("x2") + ":";
      }
      Console.WriteLine(prefix + message);
      if(_logAllData && Log!=null)
      {
        // The Log event is raised on a pool thread, so handlers must not assume they run on the
        // caller's thread.
        Task.Run(() => Log(message, type));
      }
    }

    public void clearBuffers()
    {
      lock (this.recvBuffer.SyncRoot)
      {
        // Cleared in place, so the listener and read keep locking the same SyncRoot.
        this.recvBuffer.Clear();
      }
    }

    /// <summary>
    /// Returns the oldest buffered chunk, or throws TimeoutException once the wait reaches timeout
    /// ms.
    /// </summary>
    public byte[] read()
    {
      int i = 0;
      bool readSuccess = false;
      byte[] retBytes = new byte[0];
      while (i < timeout)
      {
        lock (this.recvBuffer.SyncRoot)
        {
          if (this.recvBuffer != null && this.recvBuffer.Count > 0)
          {
            for (int currReadBud = 0; currReadBud < recvBuffer.Count; currReadBud++)
            {
              retBytes = (byte[])this.recvBuffer[currReadBud];
              this.recvBuffer.RemoveAt(currReadBud);
              readSuccess = true;
              break;
            }
          }
          // If the backlog passes 10000 chunks, the oldest 9000 are dropped.
          if (this.recvBuffer.Count > 10000)
          {
            this.recvBuffer.RemoveRange(0, 9000);
          }
        }
        if (readSuccess)
        {
          return retBytes;
        }
        Thread.Sleep(50);
        i += 50;
      }
      Log("CAM:"+_ip.ToString()+" read exceeded time ("+timeout.ToString()+"ms) throwing timeout exception", LogMessageType.RxError);
      throw new TimeoutException("Failed to read from serial in a timely manner");
    }

    public delegate void LogHandler(string message, LogMessageType type);
  }
}
