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
        public AuftragsStatus Status { get { return status; } internal set { status = value; } }

        protected SysAuftrag(SysID SysId, AuftragsTyp Typ, TimeSpan Timeout)
        {
            this.SysId = SysId;
            this.Typ = Typ;
            this.Timeout = Timeout;
        }

        internal Auftrag CreateAuftrag()
        {
            Auftrag_Raw A = new Auftrag_Raw(eProtokoll.GERAET_Anfrage, (byte)SysId.BK) { Timeout = Timeout };
            A.wByte((byte)SysId.GR, 0);
            A.wUInt16(SysId.DP, 1);
            A.wByte((byte)Typ, 3);
            return A;
        }

        /// <summary>
        /// Takes the answer of a finished job.
        /// </summary>
        internal abstract void TakeResult(Auftrag A);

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
    /// DoAufträge: at least one job of the list ended with an error status.
    /// </summary>
    public class FN_AuftragsListHasErrorsException : Exception
    {
        public FN_AuftragsListHasErrorsException(string Message) : base(Message) { }
    }
}
