/*
 * Holds a fixed catalog of device definitions, each pairing a brand, a type value and a connection
 * type with starting values such as ports, serial speed and flags. Definitions() builds the 49
 * entries on its first call, keeps them in a static array, and returns that same array on later
 * calls. Definitions(bool) returns either that cache or a copy filtered on SaveNames. Every entry
 * is identified by MicTypeID, which Equals and GetHashCode both use. The constructor ties
 * SaveNames to WithNames, and the catalog code then adjusts ports, speeds and flags entry by
 * entry.
 */
using System.Collections.Generic;
using System.Linq;

namespace Elrofen.Cameras.MikeAutomation
{
    public class MicDefinition
    {
        /// <summary>
        /// Null until Definitions() first runs, then shared by every caller.
        /// </summary>
        private static MicDefinition[] _definitions;
        public mikeBrand Brand;
        public mikeType OldType;
        public MicConnectionType MicConnectionType;

        /// <summary>
        /// ToString returns this, so any display that relies on ToString shows it; names repeat
        /// across entries, as with IDs 18 and 19.
        /// </summary>
        public string Name = string.Empty;
        /// <summary>
        /// Setting WithNames in the constructor forces SaveNames to true, but the reverse does not
        /// hold, and later assignments to either field are not linked.
        /// </summary>
        public bool WithNames;
        public bool SaveNames;

        /// <summary>
        /// Default for every entry that does not set it; ID 8 sets both addresses to empty.
        /// </summary>
        public string Address = "127.0.0.1";
        public string Address2 = "127.0.0.1";
        public int EthernetPort;
        public int EthernetPort2;

        public int RS232Port;
        /// <summary>
        /// Stays 9600 unless an entry sets another speed: ID 0 keeps 9600, while ID 2 uses 38400.
        /// </summary>
        public int RS232Speed = 9600;

        public int MicTypeID;

        /// <summary>
        /// Only IDs 8, 35 and 45 assign these.
        /// </summary>
        public string BonjourUsername = string.Empty;
        public string BonjourPassword = string.Empty;

        /// <summary>
        /// Set to true only for IDs 8, 32, 33, 35 and 38.
        /// </summary>
        public bool VoteCap;

        public bool VoteEnabled;

        /// <summary>
        /// These five defaults apply to every entry; ID 47 restates the same values, and IDs 39 and
        /// 48 restate wait_time.
        /// </summary>
        public int low_audio_threshold = 20;
        public int high_audio_threshold = 50;
        public int wait_time = 2000;
        public int elevation_centre = 75;
        public int slice_count = 8;

        public bool ChairOverride;
        public bool ShowFirstSpeaker;

        /// <summary>
        /// Set on six no-name variants (IDs 9, 19, 22, 24, 28 and 33), each of which also has
        /// SaveNames cleared, so the withNamesOnly filter drops them.
        /// </summary>
        public bool Hidden;

        /// <summary>
        /// chairOverride and showFirstSpeaker default to false; only ID 35 passes true for both.
        /// </summary>
        public MicDefinition(int micTypeID, mikeBrand brand, mikeType oldType, MicConnectionType micConnectionType, string name, bool withNames, bool chairOverride = false, bool showFirstSpeaker = false)
        {
            this.Brand = brand;
            this.OldType = oldType;
            this.MicConnectionType = micConnectionType;
            this.Name = name;
            this.WithNames = withNames;
            this.MicTypeID = micTypeID;
            this.ChairOverride = chairOverride;
            this.ShowFirstSpeaker = showFirstSpeaker;
            // Runs before any change made after construction, so clearing SaveNames afterwards, as
            // the hidden variants do, overrides it.
            if (this.WithNames == true)
            {
                this.SaveNames = true;
            }
        }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Equality ignores every field except MicTypeID, matching GetHashCode, so two ID 18
        /// instances built separately compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return ((MicDefinition)obj).MicTypeID == MicTypeID;
        }

        public override int GetHashCode()
        {
            return MicTypeID;
        }

        /// <summary>
        /// The unfiltered case returns the shared cache once it exists; on the very first call it
        /// falls through and returns a copy, while Definitions() fills the cache.
        /// </summary>
        public static MicDefinition[] Definitions(bool withNamesOnly)
        {
            if (_definitions != null && !withNamesOnly)
            {
                return _definitions;
            }

            MicDefinition[] allDefinitions = Definitions();
            MicDefinition[] definitions;

            // The shared cache keeps the full list; a filtered list is the caller's own.
            if (withNamesOnly)
            {
                // Filters on SaveNames, not WithNames: with the current data this drops the six
                // hidden variants, ID 42, and every entry built without names.
                definitions = allDefinitions.Where(a => a.SaveNames).ToArray();
            }
            else
            {
                // ToArray copies the array but not the entries, so changing a field on a returned
                // definition also changes the cached one.
                definitions = allDefinitions.ToArray();
            }

            return definitions;
        }

        public static MicDefinition[] Definitions()
        {
            // Later calls return the same array instance, so callers share both the array and its
            // entries.
            if (_definitions != null)
            {
                return _definitions;
            }

            List<MicDefinition> list = new List<MicDefinition>();

            // IDs run from 0 to 49 with 20 absent. OldType does not identify an entry, since
            // several use mikeType.NA and IDs 44 and 46 share one value.
            list.Add(new MicDefinition(0, mikeBrand.Auditel, mikeType.Auditel, MicConnectionType.RS232, "Default", false, false, false));
            list.Add(new MicDefinition(1, mikeBrand.Auditel, mikeType.Auditel2, MicConnectionType.RS232, "Default With Names", true, false, false));
            // Entries with no RS232Speed line, such as IDs 0, 1 and 7, keep the 9600 default.
            MicDefinition item = new MicDefinition(2, mikeBrand.Beyer, mikeType.Beyer, MicConnectionType.RS232, "38400 Baud",false, false, false);
            item.RS232Speed = 38400;
            list.Add(item);
            MicDefinition item2 = new MicDefinition(3, mikeBrand.Beyer, mikeType.Beyer2, MicConnectionType.RS232, "38400 Baud With Names", false, false, false);
            item2.RS232Speed = 38400;
            list.Add(item2);
            MicDefinition item3 = new MicDefinition(4, mikeBrand.Beyer, mikeType.BeyerMCS200, MicConnectionType.RS232, "MCS200 115200 Baud", false, false, false);
            item3.RS232Speed = 115200;
            list.Add(item3);
            MicDefinition item4 = new MicDefinition(5, mikeBrand.Beyer, mikeType.BeyerMCS50, MicConnectionType.RS232, "MCS50 19200 Baud", false, false, false);
            list.Add(item4);
            MicDefinition item5 = new MicDefinition(6, mikeBrand.Beyer, mikeType.BeyerQuinta, MicConnectionType.Ethernet, "Quinta/MCS201/TSP-2004", false, false, false);
            item5.EthernetPort = 23;
            list.Add(item5);
            MicDefinition item6 = new MicDefinition(7, mikeBrand.Bosch, mikeType.Bosch, MicConnectionType.RS232, "Inteless System", true, false, false);
            list.Add(item6);
            MicDefinition item7 = new MicDefinition(8, mikeBrand.Bosch, mikeType.BoschMultimedia, MicConnectionType.BonjourWithPassword, "Multimedia System", true, false, false);
            item7.BonjourUsername = "ReadOnly";
            item7.BonjourPassword = string.Empty;
            item7.Address2 = string.Empty;
            item7.Address = string.Empty;
            item7.VoteCap = true;
            list.Add(item7);
            // ID 9 shares its name with ID 7, but it is hidden, and the SaveNames value the
            // constructor set from withNames is cleared again.
            MicDefinition item8 = new MicDefinition(9, mikeBrand.Bosch, mikeType.BoschNoCaption, MicConnectionType.RS232, "Inteless System", true, false, false);
            item8.Hidden = true;
            item8.SaveNames = false;
            list.Add(item8);
            MicDefinition item9 = new MicDefinition(10, mikeBrand.Bosch, mikeType.BoschOpenInterface, MicConnectionType.RS232, "Open Interface", false, false, false);
            item9.RS232Speed = 19200;
            list.Add(item9);
            MicDefinition item10 = new MicDefinition(11, mikeBrand.Bosch, mikeType.BoschOpenInterfaceEthernet, MicConnectionType.Ethernet, "Open Interface - Ethernet", false, false, false);
            item10.EthernetPort = 9451;
            list.Add(item10);
            MicDefinition item11 = new MicDefinition(12, mikeBrand.Bosch, mikeType.BoschOpenInterfaceNoCheck, MicConnectionType.RS232, "Open Interface - No Checksum", false, false, false);
            item11.RS232Speed = 19200;
            list.Add(item11);
            MicDefinition item12 = new MicDefinition(13, mikeBrand.Bosch, mikeType.BoschSMD, MicConnectionType.Ethernet, "SMD", true, false, false);
            item12.EthernetPort = 20002;
            list.Add(item12);
            MicDefinition item13 = new MicDefinition(14, mikeBrand.Brahler, mikeType.Brahler, MicConnectionType.RS232, "Brahler System", false, false, false);
            list.Add(item13);
            MicDefinition item14 = new MicDefinition(15, mikeBrand.DIS, mikeType.DIS5900, MicConnectionType.Ethernet, "5900EIP", false, false, false);
            item14.EthernetPort = 3142;
            list.Add(item14);
            // ID 16 sets both RS232Speed and EthernetPort, matching its combined connection type.
            MicDefinition item15 = new MicDefinition(16, mikeBrand.DIS, mikeType.DISBeyer, MicConnectionType.RS232_EthernetListen, "Using 3rd Party", false, false, false);
            item15.RS232Speed = 115200;
            item15.EthernetPort = 1977;
            list.Add(item15);
            MicDefinition item16 = new MicDefinition(17, mikeBrand.DIS, mikeType.DISserial, MicConnectionType.RS232, "Serial Protocol", false, false, false);
            list.Add(item16);
            MicDefinition item17 = new MicDefinition(18, mikeBrand.DIS, mikeType.DISwebservice, MicConnectionType.EthernetListen, "Webservice", true, false, false);
            // IDs 16, 18 and 19 use 1977, the same value DISWebServiceAuto starts its port field
            // with.
            item17.EthernetPort = 1977;
            list.Add(item17);
            MicDefinition item18 = new MicDefinition(19, mikeBrand.DIS, mikeType.DISwebserviceNoNames, MicConnectionType.EthernetListen, "Webservice", true, false, false);
            item18.EthernetPort = 1977;
            item18.SaveNames = false;
            item18.Hidden = true;
            list.Add(item18);
            MicDefinition item19 = new MicDefinition(21, mikeBrand.RCF, mikeType.RCF, MicConnectionType.Ethernet, "Default", true, false, false);
            item19.EthernetPort = 1024;
            list.Add(item19);
            MicDefinition item20 = new MicDefinition(22, mikeBrand.RCF, mikeType.RCFWithCam, MicConnectionType.Ethernet, "Default", true, false, false);
            item20.EthernetPort = 1024;
            item20.SaveNames = false;
            item20.Hidden = true;
            list.Add(item20);
            MicDefinition item21 = new MicDefinition(23, mikeBrand.Taiden, mikeType.TaidenWithNames, MicConnectionType.Ethernet, "Default With Names", true, false, false);
            item21.EthernetPort = 6070;
            list.Add(item21);
            MicDefinition item22 = new MicDefinition(24, mikeBrand.Taiden, mikeType.TaidenNoNames, MicConnectionType.Ethernet, "Default With Names", true, false, false);
            item22.EthernetPort = 6070;
            item22.SaveNames = false;
            item22.Hidden = true;
            list.Add(item22);
            MicDefinition item23 = new MicDefinition(25, mikeBrand.Dalvator, mikeType.Sennheiser, MicConnectionType.RS232, "19200 Baud", false, false, false);
            item23.RS232Speed = 19200;
            list.Add(item23);
            MicDefinition item24 = new MicDefinition(26, mikeBrand.Dalvator, mikeType.Dalvator, MicConnectionType.RS232, "19200 Baud", false, false, false);
            item24.RS232Speed = 19200;
            list.Add(item24);
            MicDefinition item25 = new MicDefinition(27, mikeBrand.Dalvator, mikeType.DalvatorWithNames, MicConnectionType.RS232, "19200 Baud With Names", true, false, false);
            item25.RS232Speed = 19200;
            list.Add(item25);
            MicDefinition item26 = new MicDefinition(28, mikeBrand.Dalvator, mikeType.DalvatorNoNamesTLVCAM5, MicConnectionType.RS232, "19200 Baud - TLVCAM5 With Names", true, false, false);
            item26.RS232Speed = 19200;
            item26.SaveNames = false;
            item26.Hidden = true;
            list.Add(item26);
            MicDefinition item27 = new MicDefinition(29, mikeBrand.Dalvator, mikeType.DalvatorWithNamesTLVCAM5, MicConnectionType.RS232, "19200 Baud - TLVCAM5 With Names", true, false, false);
            item27.RS232Speed = 19200;
            list.Add(item27);
            MicDefinition item28 = new MicDefinition(30, mikeBrand.Dalvator, mikeType.DCerno, MicConnectionType.EthernetListen, "Native API via Dalvator G2Gateway", false, false, false);
            item28.EthernetPort = 9050;
            list.Add(item28);
            MicDefinition item29 = new MicDefinition(31, mikeBrand.Dalvator, mikeType.DalvatorCocoon, MicConnectionType.RS232, "19200 Baud Cocoon", false, false, false);
            item29.RS232Speed = 19200;
            list.Add(item29);
            MicDefinition item30 = new MicDefinition(32, mikeBrand.Dalvator, mikeType.DalvatorCoConAPI, MicConnectionType.Ethernet, "CoConAPI", true, false, false);
            item30.EthernetPort = 8890;
            item30.VoteCap = true;
            list.Add(item30);
            MicDefinition item31 = new MicDefinition(33, mikeBrand.Dalvator, mikeType.DalvatorCoConAPINoName, MicConnectionType.Ethernet, "CoConAPI", true, false, false);
            item31.EthernetPort = 8890;
            item31.SaveNames = false;
            item31.Hidden = true;
            item31.VoteCap = true;
            list.Add(item31);
            MicDefinition item32 = new MicDefinition(34, mikeBrand.TOA, mikeType.TOATS900, MicConnectionType.RS232, "TS-900S v1.05", false, false, false);
            list.Add(item32);
            // ID 35 sets Address explicitly to the same value as the field default.
            MicDefinition item33 = new MicDefinition(35, mikeBrand.Bosch, mikeType.NA, MicConnectionType.EthernetWithPassword, "Manager MS", true, true, true);
            item33.VoteCap = true;
            item33.BonjourUsername = "ReadOnly";
            item33.BonjourPassword = "ReadOnly";
            item33.Address = "127.0.0.1";
            list.Add(item33);
            MicDefinition item34 = new MicDefinition(36, mikeBrand.Beyer, mikeType.BeyerQuintaRS232, MicConnectionType.RS232, "MCS201 RS232", false, false, false);
            item34.RS232Speed = 57600;
            list.Add(item34);
            MicDefinition item35 = new MicDefinition(37, mikeBrand.Dalvator, mikeType.DalvatorG3, MicConnectionType.EthernetListen, "Native API via Dalvator API Server", false, false, false);
            item35.EthernetPort = 9050;
            list.Add(item35);
            MicDefinition item36 = new MicDefinition(38, mikeBrand.Dalvator, mikeType.NA, MicConnectionType.Ethernet, "CoConAPI", false, false, false);
            item36.EthernetPort = 8890;
            item36.VoteCap = true;
            list.Add(item36);
            MicDefinition item37 = new MicDefinition(39, mikeBrand.Shure, mikeType.NA, MicConnectionType.CeilingTileShure, "Default", false, false, false);
            item37.EthernetPort = 2202;
            item37.wait_time = 2000;
            list.Add(item37);
            MicDefinition item38 = new MicDefinition(40, mikeBrand.Shure, mikeType.NA, MicConnectionType.TwoEthernet, "Default (DEPRECATED)", false, false, false);
            // One local value feeds both ports of this TwoEthernet entry, so both start at 2202.
            int ethernetPort = 2202;
            item38.EthernetPort = ethernetPort;
            item38.EthernetPort2 = ethernetPort;
            list.Add(item38);
            MicDefinition item39 = new MicDefinition(41, mikeBrand.Sennheiser, mikeType.Sennheiser_ADN_CU1, MicConnectionType.Ethernet, "ADN CU-1", false, false, false);
            item39.EthernetPort = 53252;
            list.Add(item39);
            MicDefinition item40 = new MicDefinition(42, mikeBrand.Shure, mikeType.ShureMXCW, MicConnectionType.Ethernet, "Shure MXCW", false, false, false);
            item40.EthernetPort = 2202;
            // Set after construction, so SaveNames stays false for ID 42, and the withNamesOnly
            // filter leaves it out.
            item40.WithNames = true;
            list.Add(item40);
            MicDefinition item41 = new MicDefinition(43, mikeBrand.Sennheiser, mikeType.Sennheiser_ADN_D1, MicConnectionType.Ethernet, "ADN D-1", false, false, false);
            item41.EthernetPort = 53252;
            list.Add(item41);
            MicDefinition item42 = new MicDefinition(44, mikeBrand.Dalvator, mikeType.Confero360, MicConnectionType.Ethernet, "Device Independent Ethernet (DIE)", true, false, false);
            item42.EthernetPort = 9080;
            list.Add(item42);
            // Both values are set to empty, the same as the field defaults.
            MicDefinition item43 = new MicDefinition(45, mikeBrand.Biamp, mikeType.BiampDevio, MicConnectionType.EthernetWithPassword, "EICP", false, false, false);
            item43.EthernetPort = 4030;
            item43.BonjourPassword = "";
            item43.BonjourUsername = "";
            list.Add(item43);
            MicDefinition item44 = new MicDefinition(46, mikeBrand.Dalvator, mikeType.Confero360, MicConnectionType.Ethernet, "API over HTTPS", true, false, false);
            item44.EthernetPort = 9443;
            list.Add(item44);
            MicDefinition item45 = new MicDefinition(47, mikeBrand.Sennheiser, mikeType.SennheiserTCC2, MicConnectionType.CeilingTile, "TCC2 Control", false, false, false);
            item45.EthernetPort = 45;
            item45.low_audio_threshold = 20;
            item45.high_audio_threshold = 50;
            item45.elevation_centre = 75;
            item45.slice_count = 8;
            list.Add(item45);
            MicDefinition item46 = new MicDefinition(48, mikeBrand.Shure, mikeType.NA, MicConnectionType.CeilingTileShure, "Default", false, false, false);
            item46.EthernetPort = 2202;
            item46.wait_time = 2000;
            list.Add(item46);
            MicDefinition item47 = new MicDefinition(49, mikeBrand.Dalvator, mikeType.NA, MicConnectionType.EthernetListen, "Native API via Dalvator G2 Gateway (TCP)", false, false, false);
            item47.EthernetPort = 9050;
            list.Add(item47);

            // The cache is assigned only after every entry is built, so a returned array is always
            // complete.
            _definitions = list.ToArray();


            MicDefinition[] definitions = _definitions;
            // Each entry is written to the console once, when the cache is first built.
            for (int i = 0; i < definitions.Length; i++)
            {
                MicDefinition micDefinition = definitions[i];
                System.Console.WriteLine(micDefinition.MicTypeID + " - " + micDefinition.Brand + " " + micDefinition.Name + ", " + micDefinition.WithNames);
            }

            return _definitions;
        }
    }
}
