/*
 * Converts connection settings between two on-disk formats: an INI file with an
 * [EMKOM-CONFIGURATION] section, and a single line holding an open-parameter string. Read looks at
 * the first line to tell the formats apart. For INI files it maps the Devicetype and
 * Connectiontype keys to a GARNENOConnectionType plus a ComParam, then has ConnectionTools build
 * the string. Save goes the other way: in IniFile format ConnectionTools parses the string back
 * into type and parameters, which become key=value lines; any other format writes the string
 * verbatim. Read turns every error into an empty string, and Save reports write errors as false
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace CALSAVO
{
    public static class ConnectionFile
    {
        public const string Extention = ".CON";

        /// <summary>
        /// Returns the open-parameter string for either format, or an empty string when the first
        /// line matches neither format. Any exception also yields an empty string, including a
        /// missing file and an empty file, where lines[0] throws and the catch handles it.
        /// </summary>
        public static string Read(string Filename)
        {
            try
            {
                var lines = System.IO.File.ReadAllLines(Filename, Encoding.UTF8);

                // Only the exact header as the first line selects INI parsing. The file is then
                // read again through IniFile, so the lines array here serves only to detect the
                // format.
                if(lines[0] == "[EMKOM-CONFIGURATION]")
                {
                    return GetOpenParamFromInifile(Filename);
                }
                else if((lines[0].StartsWith("EM")) && (lines[0].Contains("_")) && (lines[0].Contains(":")) && (lines[0].Contains("=")))
                {
                    return lines[0];
                }

                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The return value tells the caller whether the file was written. In IniFile format, false
        /// also means the string could not be turned into INI lines (unparsable, NONE or an
        /// unlisted type), and in that case no file is touched.
        /// </summary>
        public static bool Save(string Filename, string OpenParamStr, ConFileFormat Format)
        {
            if(Format == ConFileFormat.IniFile)
            {
                // Unlike the writes below, this conversion sits outside any try, so exceptions
                // raised during conversion reach the caller.
                var Lines = GetInifileFromOpenParam(OpenParamStr);

                if(Lines == null)
                {
                    return false;
                }
                else
                {
                    try
                    {
                        // WriteAllLines replaces an existing file. Each list entry becomes one
                        // line, with the section header first.
                        System.IO.File.WriteAllLines(Filename, Lines);
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }
            else
            {
                try
                {
                    // The string is written unchanged, so Read later returns it only if it still
                    // passes the first-line checks for the plain format.
                    System.IO.File.WriteAllText(Filename, OpenParamStr);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Encodes Quelle into bytes with EncQuelle, then decodes those bytes with EncZiel. ASCII
        /// text passes through unchanged. Other characters are reinterpreted: with code page 1252
        /// to UTF-8, the two characters "Ã¤" give bytes C3 A4, which decode as "ä".
        /// </summary>
        public static string StringConvert(Encoding EncQuelle, Encoding EncZiel, string Quelle)
        {
            return EncZiel.GetString(EncQuelle.GetBytes(Quelle));
        }

        /// <summary>
        /// Reads Devicetype and Connectiontype from the section and picks the connection type from
        /// their combination. Only the ComParam fields that type needs are filled. Unknown devices
        /// or connection kinds, and failed COM-number parsing, give NONE, which is still handed to
        /// ConnectionTools.
        /// </summary>
        private static string GetOpenParamFromInifile(string Filename)
        {
            // A fresh ComParam is used, so fields a branch does not set keep whatever default
            // ComParam gives them.
            ComParam Param = new ComParam();
            GARNENOConnectionType ConType;

            var inifile = new IniFiles.IniFile(Filename);

            var device = inifile.ReadValue("EMKOM-CONFIGURATION", "Devicetype");
            var conn = inifile.ReadValue("EMKOM-CONFIGURATION", "Connectiontype");

            if(device == "EMIS")
            {
                if(conn == "ETHER")
                {
                    ConType = GARNENOConnectionType.EMIS_TCP;
                    Param.IPAdr = inifile.ReadValue("EMKOM-CONFIGURATION", "ETHER_IP_Adresse");
                }
                else if(conn == "RAS")
                {
                    ConType = GARNENOConnectionType.EMIS_RAS;
                    // The RAS connection name is passed through StringConvert from code page 1252
                    // to UTF-8 before being stored.
                    Param.ConnectionName = StringConvert(Encoding.GetEncoding(1252), Encoding.UTF8, inifile.ReadValue("EMKOM-CONFIGURATION", "RAS_Connectionname"));
                    Param.IPAdr = inifile.ReadValue("EMKOM-CONFIGURATION", "RAS_IPAddress");
                }
                else
                {
                    ConType = GARNENOConnectionType.NONE;
                }
            }
            else if(device == "EMISBK")
            {
                // EMISBK maps to the same EMIS_TCP and EMIS_RAS types as EMIS. Only the coupler id
                // in BkId tells them apart, and GetInifileFromOpenParam relies on its sign to
                // choose the device name again.
                if(conn == "ETHER")
                {
                    ConType = GARNENOConnectionType.EMIS_TCP;
                    Param.IPAdr = inifile.ReadValue("EMKOM-CONFIGURATION", "ETHER_IP_Adresse");
                    var str = inifile.ReadValue("EMKOM-CONFIGURATION", "EMISIP_CouplerId");

                    // An invalid or out-of-range coupler id falls back to 0 rather than NONE. For
                    // example, "abc" throws FormatException and "200" overflows the sbyte range of
                    // -128..127; both give BkId 0.
                    try
                    {
                        Param.BkId = Convert.ToSByte(str);
                    }
                    catch (Exception)
                    {
                        Param.BkId = 0;
                    }
                }
                else if(conn == "RAS")
                {
                    ConType = GARNENOConnectionType.EMIS_RAS;
                    Param.ConnectionName = StringConvert(Encoding.GetEncoding(1252), Encoding.UTF8, inifile.ReadValue("EMKOM-CONFIGURATION", "RAS_Connectionname"));
                    Param.IPAdr = inifile.ReadValue("EMKOM-CONFIGURATION", "RAS_IPAddress");
                    // Same coupler-id handling as the ETHER branch above, here for the RAS
                    // connection.
                    var str = inifile.ReadValue("EMKOM-CONFIGURATION", "EMISIP_CouplerId");

                    try
                    {
                        Param.BkId = Convert.ToSByte(str);
                    }
                    catch (Exception)
                    {
                        Param.BkId = 0;
                    }
                }
                else
                {
                    ConType = GARNENOConnectionType.NONE;
                }
            }
            else if(device == "EMGPN")
            {
                // EMGPN supports only ETHER. Any other connection kind gives NONE.
                if(conn == "ETHER")
                {
                    ConType = GARNENOConnectionType.EMG_TCP;
                    Param.IPAdr = inifile.ReadValue("EMKOM-CONFIGURATION", "ETHER_IP_Adresse");
                }
                else
                {
                    ConType = GARNENOConnectionType.NONE;
                }
            }
            else if(device == "EM232")
            {
                if(conn == "RS232")
                {
                    ConType = GARNENOConnectionType.EM232_RS232;

                    // Convert.ToByte accepts 0..255, and the cast to COMPort does not check that
                    // the number is a defined enum member. For example, "3" becomes (COMPort)3,
                    // while "COM3" or "300" throws and turns the whole connection into NONE.
                    try
                    {
                        Param.ComPort = (COMPort)Convert.ToByte((inifile.ReadValue("EMKOM-CONFIGURATION", "RS232_ComNo")));
                    }
                    catch (Exception)
                    {
                        ConType = GARNENOConnectionType.NONE;
                    }
                }
                else if(conn == "TAPI")
                {
                    ConType = GARNENOConnectionType.EM232_MODEM;
                    // Modem name and phone number are copied as read, without the code-page
                    // conversion used for RAS names.
                    Param.ModemName = inifile.ReadValue("EMKOM-CONFIGURATION", "TAPI_Modem");
                    Param.TelNr = inifile.ReadValue("EMKOM-CONFIGURATION", "TAPI_TelephoneNo");
                }
                else if(conn == "COMSERVER")
                {
                    ConType = GARNENOConnectionType.EM232_WTCOMSRV;

                    // IPAdr is assigned before the COM number is parsed, so after a parse failure
                    // the type is NONE but IPAdr keeps the address.
                    try
                    {
                        Param.IPAdr = inifile.ReadValue("EMKOM-CONFIGURATION", "COMSRV_IPAddress");
                        Param.ComPort = (COMPort)Convert.ToByte((inifile.ReadValue("EMKOM-CONFIGURATION", "COMSRV_ComNo")));
                    }
                    catch (Exception)
                    {
                        ConType = GARNENOConnectionType.NONE;
                    }
                }
                else
                {
                    ConType = GARNENOConnectionType.NONE;
                }
            }
            else if(device == "EMP")
            {
                // EMP repeats the EM232 branches with its own connection types, using the same
                // keys and the same fallback to NONE.
                if(conn == "RS232")
                {
                    ConType = GARNENOConnectionType.EMP_RS232;

                    try
                    {
                        Param.ComPort = (COMPort)Convert.ToByte((inifile.ReadValue("EMKOM-CONFIGURATION", "RS232_ComNo")));
                    }
                    catch (Exception)
                    {
                        ConType = GARNENOConnectionType.NONE;
                    }
                }
                else if(conn == "TAPI")
                {
                    ConType = GARNENOConnectionType.EMP_MODEM;
                    Param.ModemName = inifile.ReadValue("EMKOM-CONFIGURATION", "TAPI_Modem");
                    Param.TelNr = inifile.ReadValue("EMKOM-CONFIGURATION", "TAPI_TelephoneNo");
                }
                else if(conn == "COMSERVER")
                {
                    ConType = GARNENOConnectionType.EMP_WTCOMSRV;

                    try
                    {
                        Param.IPAdr = inifile.ReadValue("EMKOM-CONFIGURATION", "COMSRV_IPAddress");
                        Param.ComPort = (COMPort)Convert.ToByte((inifile.ReadValue("EMKOM-CONFIGURATION", "COMSRV_ComNo")));
                    }
                    catch (Exception)
                    {
                        ConType = GARNENOConnectionType.NONE;
                    }
                }
                else
                {
                    ConType = GARNENOConnectionType.NONE;
                }
            }
            else if(device == "EML")
            {
                // EML repeats the same three connection kinds and key names as EM232 and EMP.
                if(conn == "RS232")
                {
                    ConType = GARNENOConnectionType.EML_RS232;

                    try
                    {
                        Param.ComPort = (COMPort)Convert.ToByte((inifile.ReadValue("EMKOM-CONFIGURATION", "RS232_ComNo")));
                    }
                    catch (Exception)
                    {
                        ConType = GARNENOConnectionType.NONE;
                    }
                }
                else if(conn == "TAPI")
                {
                    ConType = GARNENOConnectionType.EML_MODEM;
                    Param.ModemName = inifile.ReadValue("EMKOM-CONFIGURATION", "TAPI_Modem");
                    Param.TelNr = inifile.ReadValue("EMKOM-CONFIGURATION", "TAPI_TelephoneNo");
                }
                else if(conn == "COMSERVER")
                {
                    ConType = GARNENOConnectionType.EML_WTCOMSRV;

                    try
                    {
                        Param.IPAdr = inifile.ReadValue("EMKOM-CONFIGURATION", "COMSRV_IPAddress");
                        Param.ComPort = (COMPort)Convert.ToByte((inifile.ReadValue("EMKOM-CONFIGURATION", "COMSRV_ComNo")));
                    }
                    catch (Exception)
                    {
                        ConType = GARNENOConnectionType.NONE;
                    }
                }
                else
                {
                    ConType = GARNENOConnectionType.NONE;
                }
            }
            else
            {
                ConType = GARNENOConnectionType.NONE;
            }

            // Building the string is left entirely to ConnectionTools, including the NONE case.
            return ConnectionTools.GetOpenParamStrFromConnectionParams(ConType, Param);
        }

        /// <summary>
        /// Inverse of GetOpenParamFromInifile. It writes the same key names that method reads, so a
        /// saved INI file can be loaded again. Returns null when the string cannot be parsed,
        /// parses to NONE, or yields a type without a case below.
        /// </summary>
        private static string[] GetInifileFromOpenParam(string OpenParam)
        {
            GARNENOConnectionType ConType;
            ComParam Param;

            List<string> lines = new List<string>();
            // The header must come first: Read only recognises INI files by it, and every key
            // added after it belongs to that section.
            lines.Add("[EMKOM-CONFIGURATION]");

            if(ConnectionTools.GetConnectionParamsFromOpenParamStr(OpenParam, out ConType, out Param))
            {
                switch(ConType)
                {
                    // NONE produces no file content, so Save returns false.
                    case GARNENOConnectionType.NONE:
                        return null;

                    case GARNENOConnectionType.EMG_TCP:
                        lines.Add("Devicetype=EMGPN");
                        lines.Add("Connectiontype=ETHER");
                        lines.Add(string.Format("ETHER_IP_Adresse={0}", Param.IPAdr));
                        break;


                    case GARNENOConnectionType.EMIS_TCP:

                        // A negative BkId writes EMIS with no coupler line. Zero or above writes
                        // EMISBK plus EMISIP_CouplerId. For example, BkId -1 gives Devicetype=EMIS
                        // only, while 5 gives Devicetype=EMISBK and EMISIP_CouplerId=5.
                        if(Param.BkId < 0)
                            lines.Add("Devicetype=EMIS");
                        else
                            lines.Add("Devicetype=EMISBK");

                        lines.Add("Connectiontype=ETHER");
                        lines.Add(string.Format("ETHER_IP_Adresse={0}", Param.IPAdr));

                        if(Param.BkId >= 0)
                            lines.Add(string.Format("EMISIP_CouplerId={0}", Param.BkId));

                        break;


                    case GARNENOConnectionType.EMIS_RAS:

                        // Same BkId rule as the TCP case, applied to RAS connections.
                        if(Param.BkId < 0)
                            lines.Add("Devicetype=EMIS");
                        else
                            lines.Add("Devicetype=EMISBK");

                        lines.Add("Connectiontype=RAS");
                        // The connection name is written as stored in ComParam. On reading, this
                        // key is passed through the 1252-to-UTF-8 conversion.
                        lines.Add(string.Format("RAS_Connectionname={0}", Param.ConnectionName));
                        lines.Add(string.Format("RAS_IPAddress={0}", Param.IPAdr));

                        if(Param.BkId >= 0)
                            lines.Add(string.Format("EMISIP_CouplerId={0}", Param.BkId));

                        break;


                    case GARNENOConnectionType.EM232_RS232:
                        lines.Add("Devicetype=EM232");
                        lines.Add("Connectiontype=RS232");
                        // ComPort is written as its numeric byte value, which is the form
                        // Convert.ToByte expects when the file is read back.
                        lines.Add(string.Format("RS232_ComNo={0}", (byte)Param.ComPort));
                        break;


                    case GARNENOConnectionType.EM232_MODEM:
                        lines.Add("Devicetype=EM232");
                        lines.Add("Connectiontype=TAPI");
                        lines.Add(string.Format("TAPI_Modem={0}", Param.ModemName));
                        lines.Add(string.Format("TAPI_TelephoneNo={0}", Param.TelNr));
                        break;


                    case GARNENOConnectionType.EM232_WTCOMSRV:
                        lines.Add("Devicetype=EM232");
                        lines.Add("Connectiontype=COMSERVER");
                        lines.Add(string.Format("COMSRV_IPAddress={0}", Param.IPAdr));
                        // For a COM server both the IP address and the port number are written.
                        // Reading needs both, and a bad port number turns the type into NONE.
                        lines.Add(string.Format("COMSRV_ComNo={0}", (byte)Param.ComPort));
                        break;


                    case GARNENOConnectionType.EMP_RS232:
                        lines.Add("Devicetype=EMP");
                        lines.Add("Connectiontype=RS232");
                        lines.Add(string.Format("RS232_ComNo={0}", (byte)Param.ComPort));
                        break;


                    case GARNENOConnectionType.EMP_MODEM:
                        lines.Add("Devicetype=EMP");
                        lines.Add("Connectiontype=TAPI");
                        lines.Add(string.Format("TAPI_Modem={0}", Param.ModemName));
                        lines.Add(string.Format("TAPI_TelephoneNo={0}", Param.TelNr));
                        break;


                    case GARNENOConnectionType.EMP_WTCOMSRV:
                        lines.Add("Devicetype=EMP");
                        lines.Add("Connectiontype=COMSERVER");
                        lines.Add(string.Format("COMSRV_IPAddress={0}", Param.IPAdr));
                        lines.Add(string.Format("COMSRV_ComNo={0}", (byte)Param.ComPort));
                        break;


                    case GARNENOConnectionType.EML_RS232:
                        lines.Add("Devicetype=EML");
                        lines.Add("Connectiontype=RS232");
                        lines.Add(string.Format("RS232_ComNo={0}", (byte)Param.ComPort));
                        break;


                    case GARNENOConnectionType.EML_MODEM:
                        lines.Add("Devicetype=EML");
                        lines.Add("Connectiontype=TAPI");
                        lines.Add(string.Format("TAPI_Modem={0}", Param.ModemName));
                        lines.Add(string.Format("TAPI_TelephoneNo={0}", Param.TelNr));
                        break;


                    case GARNENOConnectionType.EML_WTCOMSRV:
                        lines.Add("Devicetype=EML");
                        lines.Add("Connectiontype=COMSERVER");
                        lines.Add(string.Format("COMSRV_IPAddress={0}", Param.IPAdr));
                        lines.Add(string.Format("COMSRV_ComNo={0}", (byte)Param.ComPort));
                        break;

                    // Connection types without a case here produce null, so Save returns false for
                    // them.
                    default:
                        return null;
                }

                return lines.ToArray();
            }
            else
            {
                // The string could not be parsed, so no INI lines are produced.
                return null;
            }
        }
    }
}
