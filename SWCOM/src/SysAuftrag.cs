using System;
using CalsaVo;

namespace SWCOM
{
    /// <summary>
    /// State of a job or request. The numbers are those of the transport (023 eStatus): a negative
    /// status is the transport's error (eStatus, CALSAVO.Status.Text gives its text).
    /// </summary>
    public enum AuftragsStatus
    {
        Waiting = (int)eStatus.StatNochNichtGesendet,
        Busy = (int)eStatus.StatInArbeit,
        Finished = (int)eStatus.StatFertig,
        /// <summary>
        /// A bus scan: the connection to the data collector is being made; then BusyResp while the
        /// devices answer.
        /// </summary>
        Connecting = 3,
        BusyResp = 5,
        ConnectTimeout = (int)eStatus.ErrConnectTimeout,
        /// <summary>
        /// No job: a job taken out of the list (RemoveAuftrag) or none started yet.
        /// </summary>
        Nichts = (int)eStatus.StatNoError,
        Error = (int)eStatus.ErrReadWriteTimeout,
        Cancel = (int)eStatus.ErrAuftragAbgebrochen,
        UnexpectedData = (int)eStatus.ErrUnexpectedData,
        CrcError = (int)eStatus.ErrChecksum,
        InvalidLength = (int)eStatus.ErrFalscheDatenlaenge,
        BusLockBlocked = (int)eStatus.ErrBusy,
        /// <summary>
        /// The device does not answer (e.g. while it restarts).
        /// </summary>
        NotOnBus = (int)eStatus.DevErrGeraetAntwortetNicht,
        DeviceComFailed = (int)eStatus.DevErrBuskopplerNichtErreichbar,
        /// <summary>
        /// The device has no such data point or file.
        /// </summary>
        VarNotFound = (int)eStatus.DevErrAdressFehler,
        /// <summary>
        /// A transferred file (an event's attachment) could not be unpacked.
        /// </summary>
        EventUploadFailedBadData = (int)eStatus.ErrDeCompressFailed,
    }

    /// <summary>
    /// What a device job reads from its data point.
    /// </summary>
    public enum AuftragsTyp : byte
    {
        /// <summary>
        /// The text of the data point (e.g. the name or unit of another point).
        /// </summary>
        SPEC = 1,
        /// <summary>
        /// The value of the data point, read once (DoAuftrag hands it out, then reads anew when
        /// MinReadWriteIntervall has passed).
        /// </summary>
        ReadOnce = 3,
        /// <summary>
        /// The value of the data point, read again and again: DoAuftrag hands out the newest value
        /// while the next read runs.
        /// </summary>
        ReadAlways = 4,
        /// <summary>
        /// Writes the job's data to the data point; the device answers when it has taken it.
        /// </summary>
        WriteVerify_Once = 5,
        /// <summary>
        /// A measured value the device reads through its Modbus RTU side, read again and again like
        /// ReadAlways.
        /// </summary>
        MODBUS_RTU_30 = 30,
    }

    /// <summary>
    /// A job for one data point of a device (SysID), done by SWCOM_Local.DoAufträge through its
    /// data collector: a device request (eProtokoll.GERAET_Anfrage) with the bus coupler, then
    /// device (1), data point (2) and job type (1); the answer is the value.
    /// </summary>
    public abstract class SysAuftrag
    {
        private volatile AuftragsStatus status = AuftragsStatus.Waiting;

        public SysID SysId { get; }
        public AuftragsTyp Typ { get; }
        public TimeSpan Timeout { get; set; }
        public AuftragsStatus Status { get { return status; } set { status = value; } }
        /// <summary>
        /// DoAuftrag asks the device again only when the last answer is at least this old.
        /// </summary>
        public TimeSpan MinReadWriteIntervall { get; set; }
        public bool HasErrorOrWaitForConnection { get { return Status < 0 || Status == AuftragsStatus.Waiting; } }
        internal bool IsCyclic { get { return Typ == AuftragsTyp.ReadAlways || Typ == AuftragsTyp.MODBUS_RTU_30; } }

        protected SysAuftrag(SysID SysId, AuftragsTyp Typ, TimeSpan Timeout)
        {
            this.SysId = SysId;
            this.Typ = Typ;
            this.Timeout = Timeout;
        }

        internal Auftrag CreateAuftrag()
        {
            Auftrag_Raw A = GeraetAnfrage(SysId.BK, SysId.GR, SysId.DP, (byte)Typ, Timeout);
            AddSendData(A);
            return A;
        }

        /// <summary>
        /// A device request: on coupler BK, data GR (1), DP (2), the job type (1); what follows from
        /// byte 4 on is the job's.
        /// </summary>
        internal static Auftrag_Raw GeraetAnfrage(ushort BK, ushort GR, ushort DP, byte Typ, TimeSpan Timeout)
        {
            Auftrag_Raw A = new Auftrag_Raw(eProtokoll.GERAET_Anfrage, (byte)BK) { Timeout = Timeout };
            A.wByte((byte)GR, 0);
            A.wUInt16(DP, 1);
            A.wByte(Typ, 3);
            return A;
        }

        /// <summary>
        /// Takes the answer of a finished job.
        /// </summary>
        internal abstract void TakeResult(Auftrag A);

        internal virtual void AddSendData(Auftrag A) { }

        public override string ToString()
        {
            return String.Format("{0} {1} {2}", GetType().Name, Typ, SysId);
        }
    }

    /// <summary>
    /// A job whose value is a text: isASCII reads it in code page 1252, else each byte as one
    /// character (CalsaVo.GarnenoData.rString).
    /// </summary>
    public class SysAuftrag_String : SysAuftrag
    {
        public string Value { get; private set; } = String.Empty;
        public bool isASCII { get; set; } = true;

        public SysAuftrag_String(SysID SysId, AuftragsTyp Typ, TimeSpan Timeout) : base(SysId, Typ, Timeout) { }

        internal override void TakeResult(Auftrag A)
        {
            Value = GarnenoData.rString(A.ReceiveData, 0, A.ReceiveData.Length, isASCII);
        }
    }

    /// <summary>
    /// A job whose value is binary: written with the w* methods before it runs, read with the r*
    /// methods when it has finished (numbers high byte first, as the transport sends them).
    /// </summary>
    public abstract class SysAuftrag_Data_Base : SysAuftrag
    {
        private byte[] Data = new byte[0];

        protected SysAuftrag_Data_Base(SysID SysId, AuftragsTyp Typ, TimeSpan Timeout) : base(SysId, Typ, Timeout) { }

        internal override void AddSendData(Auftrag A)
        {
            A.wBytes(Data, 4, false);
        }

        internal override void TakeResult(Auftrag A)
        {
            if (Typ != AuftragsTyp.WriteVerify_Once)
                Data = A.ReceiveData;
        }

        public byte rByte(ushort Offset) { return Data[Offset]; }
        public ushort rUInt16(ushort Offset) { return GarnenoData.rUInt16(Data, Offset); }
        public uint rUInt32(ushort Offset) { return GarnenoData.rUInt32(Data, Offset); }
        public float rSingle(ushort Offset) { return GarnenoData.rSingle(Data, Offset); }
        public double rDouble(ushort Offset) { return GarnenoData.rDouble(Data, Offset); }
        public void wByte(byte Value, ushort Offset = 0) { GarnenoData.wByte(ref Data, Value, Offset); }
        public void wUInt16(ushort Value, ushort Offset = 0) { GarnenoData.wUInt16(ref Data, Value, Offset); }
        public void wUInt32(uint Value, ushort Offset = 0) { GarnenoData.wUInt32(ref Data, Value, Offset); }
        public void wString(string Value) { Data = System.Text.Encoding.GetEncoding(1252).GetBytes(Value); }
    }

    public class SysAuftrag_Data : SysAuftrag_Data_Base
    {
        public SysAuftrag_Data(SysID SysId, AuftragsTyp Typ, TimeSpan Timeout) : base(SysId, Typ, Timeout) { }
    }

    /// <summary>
    /// A job whose value is one double.
    /// </summary>
    public class SysAuftrag_Double : SysAuftrag_Data_Base
    {
        public double Value { get { return rDouble(0); } }

        public SysAuftrag_Double(SysID SysId, AuftragsTyp Typ, TimeSpan Timeout) : base(SysId, Typ, Timeout) { }
    }

    /// <summary>
    /// DoAufträge: at least one job of the list ended with an error status.
    /// </summary>
    public class FN_AuftragsListHasErrorsException : Exception
    {
        public FN_AuftragsListHasErrorsException(string Message) : base(Message) { }
    }
}
