using System;

namespace CALSAVO
{
    /// <summary>
    /// Parameters of a connection, as read from and written to an open-parameter string
    /// (ConnectionTools) or a .CON file (ConnectionFile). Which fields count depends on the
    /// GARNENOConnectionType.
    /// </summary>
    public class ComParam
    {
        public String IPAdr { get; set; } = String.Empty;
        public String ConnectionName { get; set; } = String.Empty;
        public String ModemName { get; set; } = String.Empty;
        public String TelNr { get; set; } = String.Empty;
        /// <summary>
        /// Bus coupler of an EMIS; -1 means none.
        /// </summary>
        public sbyte BkId { get; set; } = -1;
        public COMPort ComPort { get; set; } = COMPort.Com1;
    }

    /// <summary>
    /// Serial port number; the value is the number of the port.
    /// </summary>
    public enum COMPort : byte
    {
        Com1 = 1, Com2, Com3, Com4, Com5, Com6, Com7, Com8,
        Com9, Com10, Com11, Com12, Com13, Com14, Com15, Com16
    }

    /// <summary>
    /// Form of a .CON file: sectioned [EMKOM-CONFIGURATION] or the open-parameter string alone.
    /// </summary>
    public enum ConFileFormat
    {
        IniFile,
        OpenParamStr
    }

    /// <summary>
    /// Connection types of the open-parameter strings ("TYPE: key=value; ...").
    /// </summary>
    public enum GARNENOConnectionType
    {
        NONE,
        EMG_TCP,
        EMIS_TCP,
        EMIS_RAS,
        EM232_RS232,
        EM232_MODEM,
        EM232_WTCOMSRV,
        EMP_RS232,
        EMP_MODEM,
        EMP_WTCOMSRV,
        EML_RS232,
        EML_MODEM,
        EML_WTCOMSRV
    }

    /// <summary>
    /// Device types that may use a connection (ConnectionTools.GARNENOConnectionTypeErlaubt).
    /// </summary>
    public enum Gerätetyp
    {
        EMG,
        EMIS,
        EMISBK,
        EM232,
        EMPEMT,
        EML,
        /// <summary>
        /// No device chosen (AlriRex's connection dialog: empty connection list).
        /// </summary>
        Undefined
    }
}
