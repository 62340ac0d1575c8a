using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using CalsaVo;
using SWTOOLS;
using TalriTra;

namespace SWCOM
{
    /// <summary>
    /// Transfers of files of a device (FTP_*), done as device requests through its data
    /// collector; the device catalogue of this system.
    /// </summary>
    public partial class SWCOM_Local
    {
        /// <summary>
        /// Job type of the device request for the event log: category (2), from and to (seconds
        /// since 1980, UTC, 4 each) follow; the answer is the entries as text lines.
        /// </summary>
        internal const byte Job_Ereignisse = 2;

        private class FTPTransfer
        {
            public volatile AuftragsStatus Status = AuftragsStatus.Busy;
            public volatile bool Abbruch;
            public object Data;
        }

        private readonly Dictionary<int, FTPTransfer> Transfers = new Dictionary<int, FTPTransfer>();
        private int LastHandle;

        public override AuftragsStatus FTP_EREIGNISSE_StartGetData(ushort BkId, ushort GrId, ushort Kategorie, DateTime VonUTC, DateTime BisUTC, out int Handle)
        {
            Handle = 0;
            Datensammler DS = DeviceTree?.DSList.FirstOrDefault(D => D.BKList.Any(BK => BK.ID == BkId));
            DSVerbindung V = DS == null ? null : GetVerbindung(DS.ID);
            if (V == null)
                return (AuftragsStatus)(int)eStatus.ErrNotConnected;
            Auftrag_Raw A = new Auftrag_Raw(eProtokoll.GERAET_Anfrage, (byte)BkId) { Timeout = TimeSpan.FromSeconds(30) };
            A.wByte((byte)GrId, 0);
            A.wUInt16(0, 1);
            A.wByte(Job_Ereignisse, 3);
            A.wUInt16(Kategorie, 4);
            A.wUInt32(swtools.TimeToTime1980(VonUTC), 6);
            A.wUInt32(swtools.TimeToTime1980(BisUTC), 10);
            FTPTransfer T = new FTPTransfer();
            lock (Transfers)
                Transfers[Handle = ++LastHandle] = T;
            Task.Run(async () =>
            {
                await V.Do(A);
                if (T.Abbruch)
                    T.Status = (AuftragsStatus)(int)eStatus.ErrAuftragAbgebrochen;
                else if (A.Status != eStatus.StatFertig)
                    T.Status = (AuftragsStatus)(int)A.Status;
                else
                {
                    try
                    {
                        T.Data = GARNENO_Ereignis_Controller.Parse(GarnenoData.rString(A.ReceiveData, 0, A.ReceiveData.Length, true));
                        T.Status = AuftragsStatus.Finished;
                    }
                    catch (FormatException)
                    {
                        T.Status = (AuftragsStatus)(int)eStatus.ErrUnexpectedData;
                    }
                }
            });
            return AuftragsStatus.Busy;
        }

        private FTPTransfer GetTransfer(int Handle)
        {
            lock (Transfers)
            {
                FTPTransfer T;
                return Transfers.TryGetValue(Handle, out T) ? T : null;
            }
        }

        public override AuftragsStatus FTP_GetProgress(int Handle, out float Progress, bool Abbruch)
        {
            FTPTransfer T = GetTransfer(Handle);
            Progress = T != null && T.Status == AuftragsStatus.Finished ? 100f : 0f;
            if (T == null)
                return (AuftragsStatus)(int)eStatus.ErrKeinAuftrag;
            if (Abbruch)
                T.Abbruch = true;
            return T.Status;
        }

        public override AuftragsStatus FTP_GetData(int Handle, Type DataType, out object Data)
        {
            FTPTransfer T = GetTransfer(Handle);
            Data = null;
            if (T == null)
                return (AuftragsStatus)(int)eStatus.ErrKeinAuftrag;
            if (T.Status != AuftragsStatus.Finished)
                return T.Status;
            lock (Transfers)
                Transfers.Remove(Handle);
            if (!DataType.IsInstanceOfType(T.Data))
                return (AuftragsStatus)(int)eStatus.ErrUnexpectedData;
            Data = T.Data;
            return AuftragsStatus.Finished;
        }

        /// <summary>
        /// Reads the catalogue MPSOURCES_&lt;TypNr&gt;_&lt;LANG&gt;.XML in SYSTEMDIR (a list of
        /// MPSOURCE elements as XML attributes, root MPSOURCES).
        /// </summary>
        public override Exception GetMPSources(ushort TypNr, string Lang, out List<MPSOURCE> MPSources)
        {
            MPSources = new List<MPSOURCE>();
            try
            {
                string File = FTools.GetSystempfad() + String.Format("MPSOURCES_{0}_{1}.XML", TypNr, Lang.ToUpperInvariant());
                using (FileStream FS = System.IO.File.OpenRead(File))
                    MPSources = (List<MPSOURCE>)new XmlSerializer(typeof(List<MPSOURCE>), new XmlRootAttribute("MPSOURCES")).Deserialize(FS);
                return null;
            }
            catch (Exception e)
            {
                return e;
            }
        }

        /// <summary>
        /// The time zones of this system by their names (on Linux "Europe/Berlin" and so on, as a
        /// device takes them).
        /// </summary>
        public override Exception GetTimeZones(out List<string> TimeZones)
        {
            TimeZones = TimeZoneInfo.GetSystemTimeZones().Select(Z => Z.Id).ToList();
            return null;
        }
    }
}
