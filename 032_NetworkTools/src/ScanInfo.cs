/*
 * Holds one scanned host's IPv4 address, MAC address, type number, serial number and name. It
 * fills them by an ARP lookup, by reading the device over TCP on port 8000, or by parsing a text
 * line in the format ToString writes. Entries compare by address as an unsigned number, so sorting
 * a list orders it by IP.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using TalriTra; using SWTOOLS;
using CALSAVO;
using CalsaVo;
using System.Diagnostics;

namespace Network_Tools
{
    public class ScanInfo : IComparable, IComparer<ScanInfo>
    {
        public IPAddress IPAddr { get; set; }
        /// <summary>
        /// The six MAC octets are packed with the first octet highest, e.g. 00:50:C2:AB:0A:12 is
        /// 0x0050C2AB0A12; 0 means unknown.
        /// </summary>
        public UInt64 MacAddr { get; set; }

        public UInt32 IPAddr_int
        {
            get
            {
                return IPAddr.GetUIntValue();
            }
        }

        /// <summary>
        /// Stays zero until a read or a parse sets it; ToString treats 0 as no known type.
        /// </summary>
        public UInt16 TypNr { get; set; }
        public UInt32 SerNr { get; set; }
        public string Name { get; set; }

        public string ConnectionString
        {
            get
            {
                return string.Format("EMG_TCP:IPAdr={0}", IPAddr.ToString());
            }
        }

        /// <summary>
        /// Expects the bytes of a UInt32 from BitConverter.GetBytes: on a little-endian machine
        /// 0xC0A80108 arrives as 08,01,A8,C0 and is reversed to 192.168.1.8.
        /// </summary>
        public ScanInfo(Byte[] IPAddrBytes)
        {
            Byte[] ReverseBytes = new Byte[4];
            ReverseBytes[0] = IPAddrBytes[3];
            ReverseBytes[1] = IPAddrBytes[2];
            ReverseBytes[2] = IPAddrBytes[1];
            ReverseBytes[3] = IPAddrBytes[0];

            IPAddr = new IPAddress(ReverseBytes);
            MacAddr = 0;
        }

        /// <summary>
        /// Sonderkonstruktor um Typ etc aus Text-String vom PQM zu bekommen
        /// </summary>
        /// <param name="Line"></param>
        public ScanInfo(string Line)
        {
            // The octets are saved with leading zeros ("192.168.001.008"): each is read as a decimal number.
            string str_IP = swtools.GetEintrag(Line, 0, "IP-Addr.:", "=>").Trim();
            IPAddr = new IPAddress(Array.ConvertAll(str_IP.Split('.'), byte.Parse));

            // The '|' separators become ';' so that the MAC field ends at the next separator. Each
            // colon-separated part is read as hex, and more than six parts throws
            // IndexOutOfRangeException.
            string[] strMac = swtools.GetEintrag(Line.Replace('|', ';'), 0, "MAC-Addr.:", ";").Trim().Split(':');
            Byte[] Bytes = new Byte[6];
            int i = 0;
            foreach (string value in strMac)
            {
                Bytes[i++] = Convert.ToByte(value, 16);
            }
            MacAddr = ((UInt64)Bytes[0] << 40) + (((UInt64)Bytes[1]) << 32) + (((UInt64)Bytes[2]) << 24)
                + (((UInt64)Bytes[3]) << 16) + (((UInt64)Bytes[4]) << 8) + (((UInt64)Bytes[5]) << 0);

            string strTyp = swtools.GetEintrag(Line, 0, "|", "Ser-No.:").Trim();
            // A type text not in this list leaves TypNr at 0; the numbers match those that the
            // Network_Scan filters check.
            if (strTyp == "EM-MC 2200") TypNr = 825;
            if (strTyp == "EM-PQ 2300") TypNr = 800;
            if (strTyp == "PQM 1588") TypNr = 21;
            if (strTyp == "EMG 1500") TypNr = 60;
            if (strTyp == "EMIS 1500") TypNr = 20;

            string strSerNr = swtools.GetEintrag(Line, 0, "Ser-No.:", " |Name:").Trim();
            UInt32 tmp_SerNr;
            // SerNr keeps its default of 0 if the text is not a number.
            if (UInt32.TryParse(strSerNr, out tmp_SerNr)) SerNr = tmp_SerNr;

            Name = swtools.GetEintrag(Line, 0, "Name:", " ").Trim();
        }

        public bool GetMACAddress()
        {
            MacAddr = NetworkTools.GetMacAddress(IPAddr);
            return MacAddr != 0;
        }

        public override string ToString()
        {
            Byte[] IPArray = this.IPAddr.GetAddressBytes();

            string strIP = string.Format("{0:000}.{1:000}.{2:000}.{3:000}", IPArray[0], IPArray[1], IPArray[2], IPArray[3]);

            if (MacAddr == 0)
                return string.Format("IP-Addr.: {0} => MAC-Addr.: unkown!", strIP);
            else
            {
                byte[] MacArray = BitConverter.GetBytes(this.MacAddr);

                // Printed from index 5 down, so the highest octet comes first.
                string strMac = string.Format("{0:X2}:{1:X2}:{2:X2}:{3:X2}:{4:X2}:{5:X2}", MacArray[5], MacArray[4], MacArray[3], MacArray[2], MacArray[1], MacArray[0]);

                if (TypNr > 0)
                {
                    string strTyp = FTools.GetGeräteTypStrFromTypNr(TypNr);

                    // The type is right-aligned in ten characters, and the serial number is padded
                    // to six digits.
                    return string.Format("IP-Addr.: {0} => MAC-Addr.: {1} | {2,10} Ser-No.: {3:D6} Name: {4}", strIP, strMac, strTyp, SerNr, Name);
                }
                else
                    return string.Format("IP-Addr.: {0} => MAC-Addr.: {1}", strIP, strMac);
            }
        }

        #region IComparable Member

        public bool ReadFromDevice()
        {
            // The fields are cleared first. A request that fails later returns false but keeps
            // what was already read, e.g. TypNr stays set when the name request fails.
            TypNr = 0;
            Name = string.Empty;
            SerNr = 0;

            // The device answers on TCP port 8000 (PQM_Com).
            PQM_Com Verb = new PQM_Com(IPAddr.ToString(), 8000);
            // The connection attempt waits up to 2000 ms; each request below has its own 1000 ms
            // timeout.
            Verb.ConnectTimeout = 2000;
            if (!Verb.Connect())
                return false;

            try
            {
                // Typ der EMMC abfragen
                Auftrag Auftrag_ID = new Auftrag_PNET(eProtokoll.PNET_Anfrage, 0, 1, 0, 2, eRW.Read, null);
                Auftrag_ID.Timeout = new TimeSpan(0, 0, 0, 0, 1000);

                // Name der EMMC2200 erfragen
                Auftrag Auftrag_Name = new Auftrag_PNET(eProtokoll.PNET_Anfrage, 0, 2, 0, 40, eRW.Read, null);
                Auftrag_Name.Timeout = new TimeSpan(0, 0, 0, 0, 1000);

                // Seriennr. der EMMC2200 erfragen
                Auftrag Auftrag_SerNr = new Auftrag_PNET(eProtokoll.PNET_Anfrage, 0, 4, 3, 19, eRW.Read, null);
                Auftrag_SerNr.Timeout = new TimeSpan(0, 0, 0, 0, 1000);

                // Abfrage der Typ-ID
                if (!(Verb.Do_Auftrag_Async(Auftrag_ID).Result is NoError))
                    return false;
                // The three requests run one after another, each blocking on Result, and any error
                // ends the read. For type 70 the method returns false and TypNr stays 70.
                this.TypNr = Auftrag_ID.rUInt16(0);
                if (this.TypNr == 70) // 70 = EM-C
                    return false;

                // Abfrage des Namens
                if (!(Verb.Do_Auftrag_Async(Auftrag_Name).Result is NoError))
                    return false;
                this.Name = Auftrag_Name.rString();

                // Seriennr erfragen
                if (!(Verb.Do_Auftrag_Async(Auftrag_SerNr).Result is NoError))
                    return false;
                UInt32 Dummy;
                // Six characters from offset 13 of the reply hold the serial number; non-numeric
                // text sets SerNr to 0 and fails the read.
                if (UInt32.TryParse(Auftrag_SerNr.rString(13, 6), out Dummy))
                    SerNr = Dummy;
                else
                {
                    SerNr = 0;
                    return false;
                }

                return true;
            }
            finally
            {
                Verb.Close();
            }
        }

        public bool ReadFromPQM()
        {
            TypNr = 0;
            Name = string.Empty;
            SerNr = 0;

            // The device answers on TCP port 8000 (PQM_Com).
            PQM_Com Verb = new PQM_Com(IPAddr.ToString(), 8000);
            Verb.ConnectTimeout = 2000;
            if (!Verb.Connect())
                return false;

            try
            {
                // Typ der PQM-Gerätes abfragen
                Auftrag_EMIS Auftrag = new Auftrag_EMIS(1);
                Auftrag.Timeout = new TimeSpan(0, 0, 0, 0, 1000);

                if (!(Verb.Do_Auftrag_Async(Auftrag).Result is NoError))
                    return false;

                // One EMIS request carries all three values: the type in the first word, the
                // serial number in six characters from offset 38, and the name in 40 characters
                // from offset 44.
                this.TypNr = Auftrag.rUInt16(0);

                UInt32 Dummy;
                if (UInt32.TryParse(Auftrag.rString(38, 6), out Dummy))
                    SerNr = Dummy;
                else
                {
                    SerNr = 0;
                    return false;
                }

                Name = Auftrag.rString(44, 40, false);

                return true;
            }
            finally
            {
                Verb.Close();
            }
        }
        public int CompareTo(object obj)
        {
            ScanInfo Scaninfo1 = (ScanInfo)obj;
            return this.IPAddr.GetUIntValue().CompareTo(Scaninfo1.IPAddr.GetUIntValue());
        }

        #endregion

        #region IComparer<ScanInfo> Member

        public int Compare(ScanInfo x, ScanInfo y)
        {
            return x.CompareTo(y);
        }

        #endregion
    }

    public static class IPAddressExtention
    {
        public static UInt32 GetUIntValue(this IPAddress addr)
        {
            Byte[] _Addr = addr.GetAddressBytes();
            return (UInt32)(((UInt32)_Addr[0] << 24) + (((UInt32)_Addr[1]) << 16) + (((UInt32)_Addr[2]) << 8) + (((UInt32)_Addr[3]) << 0));
        }
    }
}
