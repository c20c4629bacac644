/*
 * Lumens camera driver built on the UDP base, which creates its connections with
 * singleUDPServerForResponsesToAllCams false and starts the shared sequence counter at 2. setZoom,
 * setFocus and PanTiltAbs each raise _alsoAllow01SeqNumOnCompletion_lumenBugWorkaround just for
 * the length of the base call and lower it again afterwards.
 */
using System;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;


namespace Elrofen.Cameras.Serial.ViscaDriver
{
  public class LumensViscaCamerasOverIP : UDPViscaCamerasOverIP
  {
    public LumensViscaCamerasOverIP(IPAddress[] ips, int timeout, CameraType comMode, bool logAllData = false)
      : base(ips, timeout, comMode, false, logAllData)
    { 
      _sequenceNumber = 2;
    }

    public override void setZoom(int camNum, ushort level)
    {
      _alsoAllow01SeqNumOnCompletion_lumenBugWorkaround = true;
      base.setZoom(camNum, level);
      _alsoAllow01SeqNumOnCompletion_lumenBugWorkaround = false;
    }

    public override void setFocus(int camNum, ushort level)
    {
      _alsoAllow01SeqNumOnCompletion_lumenBugWorkaround = true;
      base.setFocus(camNum, level);
      _alsoAllow01SeqNumOnCompletion_lumenBugWorkaround = false;
    }

    public override void PanTiltAbs(int camNum, int panVal, int tiltVal)
    {
      _alsoAllow01SeqNumOnCompletion_lumenBugWorkaround = true;
      base.PanTiltAbs(camNum, panVal, tiltVal);
      _alsoAllow01SeqNumOnCompletion_lumenBugWorkaround = false;
    }

    /// <summary>
    /// InquiryNoCheckNumCams either returns a reply or throws, so a failed power inquiry ends up in
    /// the catch. The connection is then closed, reopened and asked once more, and a second failure
    /// returns false.
    /// </summary>
    protected override bool TestConnectWorked(int camnum)
    {
      try {
        // Inquire power status
        return InquiryNoCheckNumCams(camnum, Convert_Hex_Message.getInqMsg(CameraInquiryCode.CamPowerInq)) != null;
      }
      catch (Exception)
      {
        // Reopen the connection and inquire once more
        try
        {
          _connections[camnum - 1].Close();
          _connections[camnum - 1].Open(_comMode == CameraType.VC_A70P || _comMode == CameraType.VC_TR40);
          return InquiryNoCheckNumCams(camnum, Convert_Hex_Message.getInqMsg(CameraInquiryCode.CamPowerInq)) != null;
        }
        catch(Exception)
        {
          return false;
        }
      }
    }
  }
}
