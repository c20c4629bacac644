using Elrofen.Cameras.MikeAutomation.Sennheiser.Lib;

namespace Elrofen.Cameras.MikeAutomation.Sennheiser.Devices
{
    /// <summary>
    /// The TCC2 ceiling array: an SSC client whose meter handler is registered with it.
    /// </summary>
    public class Tcc2 : SscCommon
    {
        public Tcc2()
            : base((byte)'\n')
        {
            MeterHandler = new Tcc2MeterHandler(this);
        }

        public Tcc2MeterHandler MeterHandler { get; private set; }
    }
}
