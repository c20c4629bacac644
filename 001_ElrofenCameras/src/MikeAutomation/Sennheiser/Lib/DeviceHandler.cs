namespace Elrofen.Cameras.MikeAutomation.Sennheiser.Lib
{
    /// <summary>
    /// The handler of general device data, under the base property "device". Its values go to
    /// TrigEvent, which only Tcc2DeviceHandler overrides, and nothing the program creates makes
    /// that handler: so this holds only what it needs.
    /// </summary>
    public class DeviceHandler : ABaseHandler
    {
        public DeviceHandler(SscCommon common)
            : base(common, "device")
        {
        }

        protected virtual void TrigEvent(DeviceEventArgs.eDeviceEventType type, string value)
        {
        }
    }
}
