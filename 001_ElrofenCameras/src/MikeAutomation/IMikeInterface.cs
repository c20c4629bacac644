namespace Elrofen.Cameras.MikeAutomation
{
    /// <summary>
    /// Interface to access the microphone control classes
    /// </summary>
    public interface IMikeAutomation
    {
        /// <summary>
        /// Occurs when a log message is available on the mike processing
        /// </summary>
        event LogHandler Log;
        /// <summary>
        /// Occurs when a Move request needs to be processed
        /// </summary>
        event MoveHandler Move;
        /// <summary>
        /// Occurs when a Widhsot move requet needs to be processed
        /// </summary>
        event MoveHandler WideshotMove;

        /// <summary>
        /// Gets or sets a value indicating whether the microphone automation is on
        /// </summary>
        /// <value><c>true</c> if [mike automatic on]; otherwise, <c>false</c>.</value>
        bool MikeAutoOn { get; set; }
        
        /// <summary>
        /// Gets or sets the wideshot preset
        /// </summary>
        /// <value>The wideshot.</value>
        int Wideshot { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether the automatic wide shot is on
        /// </summary>
        /// <value><c>true</c> if [wide shot on]; otherwise, <c>false</c>.</value>
        bool WideshotOn { get; set; }
        
        /// <summary>
        /// Gets or sets the chairman's preset and channel number.
        /// </summary>
        /// <value>The chairman.</value>
        int Chairman { get; set; }

        /// <summary>
        /// Sends the get message.
        /// </summary>
        void SendGetMessage();

        /// <summary>
        /// Closes this instance.
        /// </summary>
        void Close();

        /// <summary>
        /// Connects this instance.
        /// </summary>
        void Connect();
    }

    /// <summary>
    /// Delegate to write to a log out system
    /// </summary>
    public delegate void LogHandler(string message, MikeMessageType type);

    /// <summary>
    /// Delegate to request a camera move to a preset
    /// </summary>
    public delegate void MoveHandler(int preset, string caption, bool saveCaption);

    /// <summary>
    /// Types of the microphone log messages
    /// </summary>
    public enum MikeMessageType
    {
        /// <summary>
        /// Values are explicit. The test logger uses RxEnd to end a console line.
        /// </summary>
        Tx = 1,
        Rx = 2,
        Error = 3,
        RxEnd = 4,
        VoteData = 5,
        NoActiveMic = 6,
        ApplicationEnded = 7
    }

    /// <summary>
    /// Connection types to the mikes
    /// </summary>
    public enum MicConnectionType
    {
        /// <summary>
        /// Connected via a serial port
        /// </summary>
        RS232,
        /// <summary>
        /// Connected via ethernet with direct IP or ARP listen
        /// </summary>
        Ethernet,
        /// <summary>
        /// Connected via ethernet listen
        /// </summary>
        EthernetListen,
        /// <summary>
        /// Connected via both serial and ethernet listen
        /// </summary>
        RS232_EthernetListen,
        /// <summary>
        /// Connected via Bonjour service with password
        /// </summary>
        BonjourWithPassword,
        /// <summary>
        /// Connected via ethernet listen using a password
        /// </summary>
        EthernetWithPassword,
        /// <summary>
        /// Connected via two networks with an optional OSC destination
        /// </summary>
        TwoEthernet,
        /// <summary>
        /// Connected via tile connection
        /// </summary>
        CeilingTile,
        /// <summary>
        /// Connected via tile connection specific to shure microphones
        /// </summary>
        CeilingTileShure
    }

    /// <summary>
    /// Brands of DIS Microphones.
    /// </summary>
    public enum mikeBrand
    {
        /// <summary>
        /// There are no explicit values, so the order sets the numbers, Bosch = 0 to Biamp = 11.
        /// Append new brands at the end to keep existing numbers.
        /// </summary>
        Bosch,
        Auditel,
        RCF,
        Beyer,
        Dalvator,
        DIS, 
        Brahler,
        Taiden,
        TOA,
        Shure,
        Sennheiser,
        Biamp,
    }

    /// <summary>
    /// Microphone models
    /// </summary>
    public enum mikeType
    {
        /// <summary>
        /// Values are explicit, and NA = 0 is what an unset field holds. 46 is unused, so a new
        /// type needs a number that is not taken.
        /// </summary>
        NA = 0,
        Bosch = 1,
        IML = 2,
        Auditel = 3,
        Auditel2 = 4,
        RCF = 5,
        BoschNoCaption = 6,
        RCFWithCam = 7,
        Beyer = 8,
        ASPartner = 9,
        DISserial = 10,
        DISwebservice = 11,
        DISBeyer = 12,
        DISwebserviceNoNames = 13,
        Dalvator = 14,
        DalvatorWithNames = 15,
        Beyer2 = 16,
        BoschOpenInterface = 17,
        DalvatorWithNamesTLVCAM5 = 18,
        BoschSMD = 19,
        BoschOpenInterfaceEthernet = 20,
        Sennheiser = 21,
        DIS5900 = 22,
        BeyerMCS50 = 23,
        BeyerQuinta = 24,
        DalvatorCocoon = 25,
        DalvatorCoConAPI = 26,
        DalvatorCoConAPINoName = 27,
        Brahler = 28,
        DCerno = 29,
        DalvatorNoNamesTLVCAM5 = 30,
        TaidenNoNames = 31,
        TaidenWithNames = 32,
        BeyerMCS200 = 33,
        BoschOpenInterfaceNoCheck = 34,
        TOATS900 = 35,
        BoschMultimedia = 36,
        /// <summary>
        /// The Quinta tests construct their device with this type.
        /// </summary>
        BeyerQuintaRS232 = 37,
        DalvatorG3 = 38, 
        ShureMXA910 = 39,
        ShureMXA910WithLapel = 40, 
        Sennheiser_ADN_CU1 = 41,
        ShureMXCW = 42,
        Sennheiser_ADN_D1 = 43,
        Confero360 = 44, 
        BiampDevio = 45,
        SennheiserTCC2 = 47
    }

}
