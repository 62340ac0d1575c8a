/*
 * Defines the request status codes, protocol and read/write identifiers, the callback signatures
 * for bus scans, and DeviceInfo, which holds what a scan learns about one device. DeviceInfo
 * parses serial number and version from fixed positions of the identification string once, at
 * construction. Type number and name are set afterwards.
 */
using System;
using System.Collections.Generic;
using TalriTra;
using SWTOOLS;

namespace CalsaVo
{
    /// <summary>
    /// Status der Adressierung
    /// </summary>
    public enum eStatus
    {
        /// <summary>
        /// Negative values are failures, in two ranges: -1 to -321 here and -1001 to -1999 for the
        /// DevErr entries. Zero and the positive values further down are states.
        /// </summary>
        ErrReadWriteTimeout = -1,
        ErrChecksum = -3,
        ErrNichtBereit = -5,
        ErrZuWenigDaten = -6,
        ErrKeinAuftrag = -7,
        ErrDisconnectTimeout = -8, // Keine Antwort auf den Disconnect 
        ErrConnectTimeout = -9,
        ErrAuftragNotAssigned = -10,
        ErrNoData = -11,
        ErrAuftragListeVoll = -20,
        ErrAuftragBereitsVorhanden = -22,
        ErrAuftragAbgebrochen = -23,
        ErrUnexpectedData = -30,
        ErrBusy = -31,
        ErrProtokollfehler = -32,
        ErrFalscheDatenlaenge = -33,
        ErrAuftragPasstNichtZumProtokoll = -40,
        ErrAuftragNotSupported = -41,
        ErrProtokollNotSupported = -42,
        ErrBusTypNotSupported = -43,
        ErrUnexpectedCommand = -44,
        ErrCommandNotSupported = -45,
        ErrUnbekannterEMFehler = -99,
        ErrNotConnected = -100,
        ErrDataOuOfRange = -101,
        ErrNotANumber = -102,
        ErrUnknownConnectionType = -103,
        ErrWrongPassword = -200,
        ErrObjectDisposed = -300,
        ErrDeCompressFailed = -320,
        ErrCompressFailed = -321,

        DevErrGeraetAntwortetNicht = -1001,
        DevErrServerNichtErreichbar = -1002,
        DevErr0003 = -1003,
        DevErr0004 = -1004,
        DevErrUngültigerVerbindungsweg = -1005,
        DevErrProtokollFehler = -1006,
        DevErrBuskopplerNichtErreichbar = -1007,
        DevErrWarteAufDFUVerbindung = -1008,
        DevErrFehlerInEMIS1500 = -1009,
        DevErrZuVieleDaten = -1010,
        DevErrZeitDifferenzZuGross = -1011,
        DevErrAlarmwegExistiertNicht = -1012,
        DevErr0013 = -1013,
        DevErr0014 = -1014,
        DevErr0015 = -1015,
        DevErr0016 = -1016,
        DevErr0017 = -1017,
        DevErr0018 = -1018,
        DevErr0019 = -1019,
        DevErr0020 = -1020,
        DevErr0021 = -1021,
        DevErr0022 = -1022,
        DevErr0023 = -1023,
        DevErr0024 = -1024,
        DevErr0025 = -1025,
        DevErr0026 = -1026,
        DevErr0027 = -1027,
        DevErr0028 = -1028,
        DevErr0029 = -1029,
        DevErr0030 = -1030,
        DevErrGeraetBusy = -1031,
        DevErrAdressFehler = -1032,
        DevErr0033 = -1033,
        DevErr0034 = -1034,
        DevErr0035 = -1035,
        DevErr0036 = -1036,
        DevErrProtokollUnbekannt = -1129,
        DevErrDatenlängePasstNichtZumProtokoll = -1130,
        DevErrUnbekannterFehler = -1999,

        /// <summary>
        /// ScanPnet reads data from a request only when its status is StatFertig.
        /// </summary>
        StatNoError = 0,
        StatNochNichtGesendet = 2,
        StatInArbeit = 4,
        StatFertig = 6

    }

    public enum eProtokoll
    {
        NONE = 0,
        PNET_Anfrage = 0x10,
        AllgemeineAntwort = 0x11,
        GERAET_Anfrage = 0x12,
        EMIS_Befehl = 0x20,
        PLMASTER_Anfrage = 0x40,
        MBUS_Anfrage = 0x50,
        MODBUS_Anfrage = 0x60,
        EIBNK1_Anfrage = 0x80
    }

    public enum eRW
    {
        Write = 0x11,
        Read = 0x12
    }

    /// <summary>
    /// Each handler returns Abbruch as an out value, and ScanPnet passes it back as the Abbruch of
    /// its own request callback.
    /// </summary>
    public delegate void AddrCheckedEventHandler(byte BusAddr, eStatus Status, out bool Abbruch);
    public delegate void DeviceFoundEventHandler(DeviceInfo dvi, out bool Abbruch);
    public delegate void ScanCompleteEventHandler(SortedList<byte, DeviceInfo> dvis, Exception Searchresult);

    public class DeviceInfo
    {
        public byte BusAddr { get; set; }
        public string IdentStr { get; set; }
        public ushort TypNr { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Serial number and version have no setters, so only the two-argument constructor fills
        /// them.
        /// </summary>
        uint serNr;
        public uint SerNr { get { return serNr; } }
        int version;
        public int Version { get { return version; } }

        public DeviceInfo()
        {
            BusAddr = 0;
            IdentStr = string.Empty;
            TypNr = 0;
            Name = string.Empty;
            serNr = 0;
            version = 0;
        }

        public DeviceInfo(byte BusAddr, string IdentStr)
        {
            this.BusAddr = BusAddr;
            this.IdentStr = IdentStr;
            TypNr = 0;
            Name = string.Empty;
            // All characters from index 13 on must parse as an unsigned number, or SerNr stays 0.
            // An IdentStr shorter than 13 characters makes Substring throw, and exactly 13
            // characters gives 0.
            if (!(UInt32.TryParse(IdentStr.Substring(13), out serNr)))
            {
                serNr = 0;
            }
            // Characters 6 to 8 give Version, or 0 if they are not a number. Any string that
            // passed the check above is long enough.
            if (!Int32.TryParse(IdentStr.Substring(6, 3), out version))
            {
                version = 0;
            }
        }

        public override string ToString()
        {
            // Bus address 7 prints as 007, and the serial number is zero-padded to six digits.
            // Type text, version and name are right-aligned in 12, 5 and 25 characters, so lines
            // line up in a list.
            return String.Format("BusAddr: {0:D3}; Typ: {1,12}; SerNr: {2:D6}; Version: {3,5}; Name: {4,25}",
                BusAddr, FTools.GetGeräteTypStrFromTypNr(TypNr), SerNr, SWTOOLS.swtools.GetStrVersion(Version), Name);
        }
    }
}
