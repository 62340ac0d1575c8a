using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SWTOOLS;
using TalriTra;


namespace CALSAVO
{
    /// <summary>
    /// Holds no state: every method works only on its arguments, so the methods can be called in
    /// any order.
    /// </summary>
    public static class ConnectionTools
    {
        /// <summary>
        /// Bei Syntaxfehlern, kein <key> vorhanden, etc. wird String.Empty zurückgegeben.
        /// </summary>
        private static String GetEntry(String st, String key)
        {
            String Result = System.String.Empty;
            // Each ';'-separated item is one name=value pair. Only the first matching pair counts,
            // and a value that itself contains '=' is cut off at that sign.
            String[] arr = st.Split(';');
            foreach (String Item in arr)
            {
                String[] arr2 = Item.Split('=');
                if (arr2[0].Trim().ToUpper() == key.ToUpper())
                {
                    Result = arr2[1];
                    break;
                }
            }
            return Result;
        }

        /// <summary>
        /// Fills CT and CP from OpenParam and returns whether the entry is complete for its type.
        /// CT is set as soon as the type is recognised, so after a false return CT may already name
        /// a type while CP is only partly filled. Use CT and CP only when the result is true.
        /// </summary>
        public static bool GetConnectionParamsFromOpenParamStr(
            String OpenParam, out GARNENOConnectionType CT, out ComParam CP)
        {
            CP = new ComParam();
            CT = GARNENOConnectionType.NONE;
            // Kann String aufteilen...
            String[] arr = OpenParam.Split(':');
            // Text before the first ':' selects the type, and arr[1] holds the pairs. Anything
            // after a second ':' is ignored, so no value may contain ':'.
            if (arr.Length < 2) return false;

            // Letter case of the type name does not matter, but it is not trimmed, so "EMIS_TCP
            // :..." falls to the default case and returns false.
            switch (arr[0].ToUpper())
            {
                case "EMG_TCP":
                    CT = GARNENOConnectionType.EMG_TCP;
                    CP.IPAdr = ConnectionTools.GetEntry(arr[1], "IPAdr");
                    try
                    {
                        // An address that fails swtools.IsValidIPAddr is turned into a
                        // FormatException, so one handler clears IPAdr and returns false. If the
                        // check throws PlatformNotSupportedException instead, the address is kept
                        // unchecked and the entry counts as valid.
                        if (!swtools.IsValidIPAddr(CP.IPAdr)) throw new FormatException();
                        return true;
                    }
                    catch (FormatException) { CP.IPAdr = String.Empty; return false; }
                    catch (PlatformNotSupportedException) { return true; }

                case "EMIS_TCP":
                    CT = GARNENOConnectionType.EMIS_TCP;
                    CP.IPAdr = ConnectionTools.GetEntry(arr[1], "IPAdr");
                    try
                    {
                        // BkId is optional. A missing key gives "", which Convert.ToSByte rejects,
                        // and a value outside -128..127 such as "200" overflows, so both cases end
                        // as -1. A negative BkId is what the writer, GetInfoStr and the Erlaubt
                        // check read as no BkId.
                        CP.BkId = Convert.ToSByte(ConnectionTools.GetEntry(arr[1], "BkId"));
                    }
                    catch (Exception)
                    {
                        CP.BkId = -1;
                    }
                    try
                    {
                        if (!swtools.IsValidIPAddr(CP.IPAdr)) throw new FormatException();
                        return true;
                    }
                    catch (FormatException) { CP.IPAdr = String.Empty; return false; }
                    catch (PlatformNotSupportedException) { return true; }

                case "EMIS_RAS":
                    CT = GARNENOConnectionType.EMIS_RAS;
                    CP.ConnectionName = ConnectionTools.GetEntry(arr[1], "ConnectionName");
                    // A RAS entry must have a connection name before anything else is read. After
                    // that, the IP address and BkId are handled exactly as for EMIS_TCP.
                    if (CP.ConnectionName == String.Empty) return false;
                    CP.IPAdr = ConnectionTools.GetEntry(arr[1], "IPAdr");
                    try
                    {
                        CP.BkId = Convert.ToSByte(ConnectionTools.GetEntry(arr[1], "BkId"));
                    }
                    catch (Exception)
                    {
                        CP.BkId = -1;
                    }
                    try
                    {
                        if (!swtools.IsValidIPAddr(CP.IPAdr)) throw new FormatException();
                        return true;
                    }
                    catch (FormatException) { CP.IPAdr = String.Empty; return false; }
                    catch (PlatformNotSupportedException) { return true; }

                case "EM232_RS232":
                    CT = GARNENOConnectionType.EM232_RS232;
                    // The port is read as a byte and cast to COMPort, so any number from 0 to 255
                    // is accepted. A missing or non-numeric value makes Convert.ToByte throw, and
                    // the entry is then invalid.
                    try { CP.ComPort = (COMPort)Convert.ToByte(ConnectionTools.GetEntry(arr[1], "COMPort")); return true; }
                    catch (Exception) { return false; }
                case "EM232_MODEM":
                    CT = GARNENOConnectionType.EM232_MODEM;
                    // Modem entries need both ModemName and TelNr. An empty value for either,
                    // including one written as "ModemName=", returns false.
                    CP.ModemName = ConnectionTools.GetEntry(arr[1], "ModemName");
                    if (CP.ModemName == String.Empty) return false;
                    CP.TelNr = ConnectionTools.GetEntry(arr[1], "TelNr");
                    if (CP.TelNr == String.Empty) return false;
                    return true;
                case "EM232_WTCOMSRV":
                    CT = GARNENOConnectionType.EM232_WTCOMSRV;
                    CP.IPAdr = ConnectionTools.GetEntry(arr[1], "IPAdr");
                    try
                    {
                        if (!swtools.IsValidIPAddr(CP.IPAdr)) throw new FormatException();
                    }
                    catch (FormatException) { CP.IPAdr = String.Empty; return false; }
                    catch (PlatformNotSupportedException) { return true; }
                    try { CP.ComPort = (COMPort)Convert.ToByte(ConnectionTools.GetEntry(arr[1], "COMPort")); return true; }
                    catch (Exception) { return false; }

                // The EMP and EML cases below repeat the EM232 rules for RS232, MODEM and WTCOMSRV
                // and differ only in the CT they set.
                case "EMP_RS232":
                    CT = GARNENOConnectionType.EMP_RS232;
                    try { CP.ComPort = (COMPort)Convert.ToByte(ConnectionTools.GetEntry(arr[1], "COMPort")); return true; }
                    catch (Exception) { return false; }
                case "EMP_MODEM":
                    CT = GARNENOConnectionType.EMP_MODEM;
                    CP.ModemName = ConnectionTools.GetEntry(arr[1], "ModemName");
                    if (CP.ModemName == String.Empty) return false;
                    CP.TelNr = ConnectionTools.GetEntry(arr[1], "TelNr");
                    if (CP.TelNr == String.Empty) return false;
                    return true;
                case "EMP_WTCOMSRV":
                    CT = GARNENOConnectionType.EMP_WTCOMSRV;
                    CP.IPAdr = ConnectionTools.GetEntry(arr[1], "IPAdr");
                    try
                    {
                        if (!swtools.IsValidIPAddr(CP.IPAdr)) throw new FormatException();
                    }
                    catch (FormatException) { CP.IPAdr = String.Empty; return false; }
                    catch (PlatformNotSupportedException) { return true; }
                    try { CP.ComPort = (COMPort)Convert.ToByte(ConnectionTools.GetEntry(arr[1], "COMPort")); return true; }
                    catch (Exception) { return false; }

                case "EML_RS232":
                    CT = GARNENOConnectionType.EML_RS232;
                    try { CP.ComPort = (COMPort)Convert.ToByte(ConnectionTools.GetEntry(arr[1], "COMPort")); return true; }
                    catch (Exception) { return false; }
                case "EML_MODEM":
                    CT = GARNENOConnectionType.EML_MODEM;
                    CP.ModemName = ConnectionTools.GetEntry(arr[1], "ModemName");
                    if (CP.ModemName == String.Empty) return false;
                    CP.TelNr = ConnectionTools.GetEntry(arr[1], "TelNr");
                    if (CP.TelNr == String.Empty) return false;
                    return true;
                case "EML_WTCOMSRV":
                    CT = GARNENOConnectionType.EML_WTCOMSRV;
                    CP.IPAdr = ConnectionTools.GetEntry(arr[1], "IPAdr");
                    try
                    {
                        if (!swtools.IsValidIPAddr(CP.IPAdr)) throw new FormatException();
                    }
                    catch (FormatException) { CP.IPAdr = String.Empty; return false; }
                    catch (PlatformNotSupportedException) { return true; }
                    try { CP.ComPort = (COMPort)Convert.ToByte(ConnectionTools.GetEntry(arr[1], "COMPort")); return true; }
                    catch (Exception) { return false; }
                // Any other type name, including "NONE", returns false and leaves CT at NONE.
                default:
                    return false;
            }
        }


        /// <summary>
        /// Builds the open-parameter string for CT from CP in the key=value form the parser reads.
        /// A string written here and parsed again gives back the same type and values, provided no
        /// value contains ':', ';' or '='. NONE and unknown types give an empty string, which the
        /// parser rejects because it has no ':'.
        /// </summary>
        public static String GetOpenParamStrFromConnectionParams(
          GARNENOConnectionType CT, ComParam CP)
        {
            switch (CT)
            {
                case GARNENOConnectionType.NONE:
                    return String.Empty;
                case GARNENOConnectionType.EMG_TCP:
                    return String.Format("EMG_TCP: IPAdr={0}", CP.IPAdr);
                case GARNENOConnectionType.EMIS_TCP:
                    if (CP.BkId < 0)
                        return String.Format("EMIS_TCP: IPAdr={0}", CP.IPAdr);
                    else
                        return String.Format("EMIS_TCP:IPAdr={0}; BkId={1}", CP.IPAdr, CP.BkId);
                case GARNENOConnectionType.EMIS_RAS:
                    if (CP.BkId < 0)
                        return String.Format("EMIS_RAS: ConnectionName={0}; IPAdr={1}", CP.ConnectionName, CP.IPAdr);
                    else
                        return String.Format("EMIS_RAS: ConnectionName={0}; IPAdr={1}; BkId={2}",
                            CP.ConnectionName, CP.IPAdr, CP.BkId);
                case GARNENOConnectionType.EM232_RS232:
                    // ComPort is written as its byte value, which matches the Convert.ToByte read
                    // in the parser.
                    return String.Format("EM232_RS232: COMPort={0}", (byte)CP.ComPort);
                case GARNENOConnectionType.EM232_MODEM:
                    return String.Format("EM232_MODEM: ModemName={0}; TelNr={1}", CP.ModemName, CP.TelNr);
                case GARNENOConnectionType.EM232_WTCOMSRV:
                    return String.Format("EM232_WTCOMSRV: IPAdr={0}; COMPort={1}", CP.IPAdr, (byte)CP.ComPort);
                case GARNENOConnectionType.EMP_RS232:
                    return String.Format("EMP_RS232: COMPort={0}", (byte)CP.ComPort);
                case GARNENOConnectionType.EMP_MODEM:
                    return String.Format("EMP_MODEM: ModemName={0}; TelNr={1}", CP.ModemName, CP.TelNr);
                case GARNENOConnectionType.EMP_WTCOMSRV:
                    return String.Format("EMP_WTCOMSRV: IPAdr={0}; COMPort={1}", CP.IPAdr, (byte)CP.ComPort);
                case GARNENOConnectionType.EML_RS232:
                    // No blank follows the ':' here; since keys are trimmed on parsing, this reads
                    // the same as the other formats.
                    return String.Format("EML_RS232:COMPort={0}", (byte)CP.ComPort);
                case GARNENOConnectionType.EML_MODEM:
                    return String.Format("EML_MODEM: ModemName={0}; TelNr={1}", CP.ModemName, CP.TelNr);
                case GARNENOConnectionType.EML_WTCOMSRV:
                    return String.Format("EML_WTCOMSRV: IPAdr={0}; COMPort={1}", CP.IPAdr, (byte)CP.ComPort);
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Returns display text for OpenParam by parsing it and filling the resource template for
        /// its type. An unparsable or incomplete string gives the VerbInfo_NichtDefiniert text, and
        /// so do NONE and unknown types.
        /// </summary>
        public static String GetInfoStr(String OpenParam)
        {
            GARNENOConnectionType CT;
            ComParam CP;

            if (!ConnectionTools.GetConnectionParamsFromOpenParamStr(OpenParam, out CT, out CP))
            {
                return Properties.Resources.VerbInfo_NichtDefiniert;
            }
            else
            {
                switch (CT)
                {
                    case GARNENOConnectionType.NONE:
                        return Properties.Resources.VerbInfo_NichtDefiniert;
                    case GARNENOConnectionType.EMG_TCP:
                        return String.Format(Properties.Resources.VerbInfo_EMG_TCP, CP.IPAdr);
                    case GARNENOConnectionType.EMIS_TCP:
                        // The sign of BkId picks the template with or without BkId, using the same
                        // rule as the string writer.
                        if (CP.BkId < 0)
                            return String.Format(Properties.Resources.VerbInfo_EMIS_TCP_ohneBKID, CP.IPAdr);
                        else
                            return String.Format(Properties.Resources.VerbInfo_EMIS_TCP_mitBKID, CP.IPAdr, CP.BkId);
                    case GARNENOConnectionType.EMIS_RAS:
                        if (CP.BkId < 0)
                            return String.Format(Properties.Resources.VerbInfo_EMIS_RAS_ohneBKID, CP.ConnectionName, CP.IPAdr);
                        else
                            return String.Format(Properties.Resources.VerbInfo_EMIS_RAS_mitBKID, CP.ConnectionName, CP.IPAdr, CP.BkId);
                    case GARNENOConnectionType.EM232_RS232:
                        // Here ComPort is passed as the enum, so String.Format inserts its member
                        // name, or the number when the value names no member. The open-parameter
                        // string holds the byte value instead.
                        return String.Format(Properties.Resources.VerbInfo_EM232_RS232, CP.ComPort);
                    case GARNENOConnectionType.EM232_MODEM:
                        return String.Format(Properties.Resources.VerbInfo_EM232_MODEM, CP.ModemName, CP.TelNr);
                    case GARNENOConnectionType.EM232_WTCOMSRV:
                        // WTCOMSRV templates receive the port as {0} and the address as {1}, the
                        // reverse of their order in the open-parameter string. The resource texts
                        // must place them that way.
                        return String.Format(Properties.Resources.VerbInfo_EM232_WTCOMSRV, CP.ComPort, CP.IPAdr);
                    case GARNENOConnectionType.EMP_RS232:
                        return String.Format(Properties.Resources.VerbInfo_EMP_RS232, CP.ComPort);
                    case GARNENOConnectionType.EMP_MODEM:
                        return String.Format(Properties.Resources.VerbInfo_EMP_MODEM, CP.ModemName, CP.TelNr);
                    case GARNENOConnectionType.EMP_WTCOMSRV:
                        return String.Format(Properties.Resources.VerbInfo_EMP_WTCOMSRV, CP.ComPort, CP.IPAdr);
                    case GARNENOConnectionType.EML_RS232:
                        return String.Format(Properties.Resources.VerbInfo_EML_RS232, CP.ComPort);
                    case GARNENOConnectionType.EML_MODEM:
                        return String.Format(Properties.Resources.VerbInfo_EML_MODEM, CP.ModemName, CP.TelNr);
                    case GARNENOConnectionType.EML_WTCOMSRV:
                        return String.Format(Properties.Resources.VerbInfo_EML_WTCOMSRV, CP.ComPort, CP.IPAdr);
                    default:
                        return Properties.Resources.VerbInfo_NichtDefiniert;
                }
            }
        }

        /// <summary>
        /// Copies ErlaubteGeräte into a list and searches it, so the result is true when GT occurs
        /// at least once. An empty array gives false, and a null array makes AddRange throw
        /// ArgumentNullException.
        /// </summary>
        public static bool GerätetypErlaubt(Gerätetyp[] ErlaubteGeräte, Gerätetyp GT)
        {
            List<Gerätetyp> list = new List<Gerätetyp>();
            list.AddRange(ErlaubteGeräte);
            return list.IndexOf(GT) >= 0;
        }

        /// <summary>
        /// Tells whether a connection of type CT may be used with the allowed device types. Each
        /// type maps to a single Gerätetyp, except the EMIS types, where CP.BkId decides. CP is
        /// read only in those EMIS cases, and NONE or an unknown type is never allowed.
        /// </summary>
        public static bool GARNENOConnectionTypeErlaubt(
            Gerätetyp[] ErlaubteGeräte, GARNENOConnectionType CT, ComParam CP)
        {
            List<Gerätetyp> list = new List<Gerätetyp>();
            list.AddRange(ErlaubteGeräte);
            switch (CT)
            {
                case GARNENOConnectionType.NONE:
                    return false;
                case GARNENOConnectionType.EMG_TCP:
                    return list.IndexOf(Gerätetyp.EMG) >= 0;
                case GARNENOConnectionType.EMIS_TCP:
                    // A TCP entry without BkId fits a plain EMIS or an EMISBK, while one with a
                    // BkId needs EMISBK. For example, allowed {EMIS} with BkId 3 gives false.
                    if (CP.BkId < 0)
                        return list.IndexOf(Gerätetyp.EMIS) >= 0 || list.IndexOf(Gerätetyp.EMISBK) >= 0;                        
                    else 
                        return list.IndexOf(Gerätetyp.EMISBK) >= 0;
                case GARNENOConnectionType.EMIS_RAS:
                    // Unlike TCP, a RAS entry without BkId accepts only EMIS and not EMISBK.
                    if (CP.BkId < 0)
                        return list.IndexOf(Gerätetyp.EMIS) >= 0;
                    else
                        return list.IndexOf(Gerätetyp.EMISBK) >= 0;
                case GARNENOConnectionType.EM232_RS232:
                    return list.IndexOf(Gerätetyp.EM232) >= 0;
                case GARNENOConnectionType.EM232_MODEM:
                    return list.IndexOf(Gerätetyp.EM232) >= 0;
                case GARNENOConnectionType.EM232_WTCOMSRV:
                    return list.IndexOf(Gerätetyp.EM232) >= 0;
                case GARNENOConnectionType.EMP_RS232:
                    return list.IndexOf(Gerätetyp.EMPEMT) >= 0;
                case GARNENOConnectionType.EMP_MODEM:
                    return list.IndexOf(Gerätetyp.EMPEMT) >= 0;
                case GARNENOConnectionType.EMP_WTCOMSRV:
                    return list.IndexOf(Gerätetyp.EMPEMT) >= 0;
                case GARNENOConnectionType.EML_RS232:
                    return list.IndexOf(Gerätetyp.EML) >= 0;
                case GARNENOConnectionType.EML_MODEM:
                    return list.IndexOf(Gerätetyp.EML) >= 0;
                case GARNENOConnectionType.EML_WTCOMSRV:
                    return list.IndexOf(Gerätetyp.EML) >= 0;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Extrahiert die IP-Adresse aus einem EMIS- oder BK-
        /// ConnectionString.
        /// </summary>
        public static String Get_IPAdr_From_EMIS_BK_ConnectionStr(
          String EMIS_BK_ConnectionStr)
        {
            // Suche nach: <TCPIP IP-ADR="127.0.0.1" ...>
            return EMIS_BK_ConnectionStr.GetEintrag(1, "TCPIP IP-ADR=\"", "\"", false);            
        }

        /// <summary>
        /// Parses the text GetEintrag returns for the TypNr=\" … \" delimiters. The result 0 stands
        /// both for a missing attribute and for text that is not a number from 0 to 65535, such as
        /// "70000".
        /// </summary>
        public static UInt16 Get_BKTypNr_From_EMIS_BK_ConnectionStr(
          String EMIS_BK_ConnectionStr)
        {
            UInt16 Result;
            String st = EMIS_BK_ConnectionStr.GetEintrag(1, "TypNr=\"", "\"", false);
            // TryParse already leaves 0 on failure; this assignment only states that fallback
            // explicitly.
            if (!UInt16.TryParse(st, out Result)) Result = 0;
            return Result;
        }
    }
}
