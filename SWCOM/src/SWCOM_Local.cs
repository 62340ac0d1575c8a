using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalsaVo;
using HDBreader;
using SWTOOLS;
using TalriTra;

namespace SWCOM
{
    /// <summary>
    /// Communication with the data collectors of the local device tree. Start reads the tree
    /// (DEVICETREE.XML in SYSTEMDIR); one connection per data collector of the tree to the address
    /// of its entry (IPAdr:Port, the 023 transport PQM_Com; without an IPAdr 127.0.0.1), made and
    /// opened at its first job and opened again after it was lost; the jobs of a collector go over
    /// it one after the other.
    /// </summary>
    public partial class SWCOM_Local : SWCOM_Base
    {
        public const string DeviceTreeFilename = "DEVICETREE.XML";

        public DEVICETREE DeviceTree { get; private set; }

        private readonly Dictionary<ushort, DSVerbindung> Verbindungen = new Dictionary<ushort, DSVerbindung>();

        public static string DeviceTreeFile { get { return FTools.GetSystempfad() + DeviceTreeFilename; } }

        /// <summary>
        /// Reads the device tree (see DEVICETREE.Load for the filter) without starting the
        /// communication: DEVICETREE.XML in SYSTEMDIR, of the OPC system in OPC_SYSTEMDIR; the
        /// configured system's needs its SYSTEM.DTD. A missing file gives an empty tree and
        /// DeviceTreeNotFoundException.
        /// </summary>
        public Exception ReadDeviceTree(DeviceTreeSource Source, string Filter, out DEVICETREE DT)
        {
            DT = null;
            string Pfad = Source == DeviceTreeSource.OPC_System ? FTools.GetOPCSystempfad() : FTools.GetSystempfad();
            if (String.IsNullOrEmpty(Pfad))
                return new NoSystemPathDefinedException("Es ist kein Systempfad eingetragen!");
            if (Source == DeviceTreeSource.GarnenoNetSystem && !File.Exists(Pfad + "SYSTEM.DTD"))
                return new NoSYSTEM_DTD_File_Found(String.Format("Keine SYSTEM.DTD in {0} gefunden.", Pfad));
            Exception Ex = DEVICETREE.Load(DeviceTreePfad = Pfad + DeviceTreeFilename, Filter, out DT);
            if (DT != null)
                DeviceTree = DT;
            return Ex;
        }

        public Exception Start(DeviceTreeSource Source, string Filter)
        {
            DEVICETREE DT;
            Exception Ex = ReadDeviceTree(Source, Filter, out DT);
            if (DT == null)
                return Ex;
            Stop();
            return Ex;
        }

        public Exception Stop()
        {
            lock (Verbindungen)
            {
                foreach (DSVerbindung V in Verbindungen.Values)
                    V.Close();
                Verbindungen.Clear();
            }
            return null;
        }

        /// <summary>
        /// The connection to data collector DsId of the tree, made when first needed; a collector
        /// without an address is the data collector on this machine (127.0.0.1).
        /// </summary>
        private DSVerbindung GetVerbindung(ushort DsId)
        {
            lock (Verbindungen)
            {
                DSVerbindung V;
                Datensammler DS;
                if (!Verbindungen.TryGetValue(DsId, out V) && (DS = DeviceTree?.getDS(DsId)) != null)
                    Verbindungen[DsId] = V = new DSVerbindung(String.IsNullOrEmpty(DS.IPAdr) ? "127.0.0.1" : DS.IPAdr, DS.Port) { WartezeitBisTrennen = WartezeitBisTrennen };
                return V;
            }
        }

        /// <summary>
        /// Steps the jobs of the list: a job that has not ended goes through DoAuftrag, so do cyclic
        /// ones (ReadAlways, MODBUS_RTU_30), which take the newest value each time. Percent of the
        /// jobs ended (Finished or error), Finished when all have; called again until then.
        /// Returns FN_AuftragsListHasErrorsException while a job has ended with an error.
        /// </summary>
        public override Exception DoAufträge(List<SysAuftrag> SAs, out float Percent, out bool Finished)
        {
            int Ready = 0, Errors = 0;
            foreach (SysAuftrag SA in SAs)
            {
                float P;
                bool F;
                if (SA.IsCyclic || (SA.Status != AuftragsStatus.Finished && SA.Status >= 0))
                    DoAuftrag(SA, out P, out F);
                if (SA.Status < 0)
                    Errors++;
                if (SA.Status == AuftragsStatus.Finished || SA.Status < 0)
                    Ready++;
            }
            Percent = SAs.Count == 0 ? 100f : Ready * 100f / SAs.Count;
            Finished = Ready == SAs.Count;
            if (Errors > 0)
                return new FN_AuftragsListHasErrorsException(String.Format("{0} von {1} Aufträgen sind fehlerhaft.", Errors, SAs.Count));
            return null;
        }

        /// <summary>
        /// A device job in the list: the last answer of its data point and type, kept for the
        /// callers that ask with new job objects.
        /// </summary>
        private class Eintrag
        {
            public Auftrag A;
            public volatile bool Läuft;
            public AuftragsStatus Status = AuftragsStatus.Waiting;
            public DateTime Ende;
            public bool Abgeholt;
        }

        private readonly Dictionary<string, Eintrag> Aufträge = new Dictionary<string, Eintrag>();

        private static string Key(SysID ID, AuftragsTyp Typ)
        {
            return String.Format("{0}/{1}/{2}/{3}", ID.BK, ID.GR, ID.DP, Typ);
        }

        /// <summary>
        /// Does a device job a step: the first call for its data point and type sends it to the
        /// data collector, later calls (with this or a new job object) take its answer: Finished,
        /// and the error when it ended with one. A job that reads once or writes is sent anew
        /// when its answer was taken and is at least MinReadWriteIntervall old; a cyclic job
        /// (ReadAlways, MODBUS_RTU_30) hands out its newest answer while the next read runs.
        /// </summary>
        public override Exception DoAuftrag(SysAuftrag SA, out float Progress, out bool Finished)
        {
            Progress = 0;
            Finished = false;
            if (SA.SysId == null)
            {
                SA.Status = (AuftragsStatus)(int)eStatus.ErrAuftragNotAssigned;
                Finished = true;
                return new InvalidOperationException(SA.ToString());
            }
            lock (Aufträge)
            {
                Eintrag E;
                string K = Key(SA.SysId, SA.Typ);
                bool Alt = Aufträge.TryGetValue(K, out E) && !E.Läuft && E.Abgeholt && DateTime.Now - E.Ende >= SA.MinReadWriteIntervall;
                if (E == null || (Alt && !SA.IsCyclic))
                {
                    Aufträge[K] = E = new Eintrag();
                    Start(SA, E);
                }
                else if (Alt)
                    Start(SA, E);
                if (E.A == null)
                {
                    SA.Status = E.Status;
                    return null;
                }
                E.Abgeholt = true;
                SA.Status = E.Status;
                Progress = 100f;
                Finished = true;
                if (E.Status < 0)
                    return new InvalidOperationException(String.Format("{0}: {1}", SA, E.Status));
                SA.TakeResult(E.A);
                return null;
            }
        }

        private void Start(SysAuftrag SA, Eintrag E)
        {
            DSVerbindung V = GetVerbindungOfBK(SA.SysId.DS != 0 ? SA.SysId.DS : (ushort?)null, SA.SysId.BK);
            if (V == null)
            {
                E.Status = (AuftragsStatus)(int)eStatus.ErrNotConnected;
                E.Ende = DateTime.Now;
                E.A = SA.CreateAuftrag();
                return;
            }
            E.Läuft = true;
            if (E.A == null)
                E.Status = AuftragsStatus.Busy;
            Auftrag A = SA.CreateAuftrag();
            Task.Run(async () =>
            {
                await V.Do(A);
                lock (Aufträge)
                {
                    E.A = A;
                    E.Status = A.Status == eStatus.StatFertig ? AuftragsStatus.Finished : (AuftragsStatus)(int)A.Status;
                    E.Ende = DateTime.Now;
                    E.Abgeholt = false;
                    E.Läuft = false;
                }
            });
        }

        public override void RemoveAuftrag(SysID ID, AuftragsTyp Typ)
        {
            lock (Aufträge)
                Aufträge.Remove(Key(ID, Typ));
        }

        public override bool IsConnected(ushort BkId)
        {
            DSVerbindung V = GetVerbindungOfBK(null, BkId);
            return V != null && V.Connected;
        }

        public override Gerät GetGerät(ushort DsId, ushort GrId)
        {
            return DeviceTree?.getDS(DsId)?.getGR(GrId);
        }

        /// <summary>
        /// The connection to data collector DsId, or (null) to the one coupler BkId belongs to.
        /// </summary>
        private DSVerbindung GetVerbindungOfBK(ushort? DsId, ushort BkId)
        {
            Datensammler DS = DeviceTree?.DSList.FirstOrDefault(D => DsId == null ? D.BKList.Any(BK => BK.ID == BkId) : D.ID == DsId);
            return DS == null ? null : GetVerbindung(DS.ID);
        }

        /// <summary>
        /// Starts fetching the alarm protocol of data collector DsId from TBeginUTC / RefId on
        /// (the entries logged after TBeginUTC, and those at TBeginUTC from RefId on). EAP is made
        /// when null; its Status tells when the request has ended. Returns an error only when the
        /// request cannot be started (collector not in the started tree, request still running).
        /// </summary>
        public Exception StartGetEMISAlarms(byte DsId, DateTime TBeginUTC, ushort RefId, ref EMIS_AlarmProtokoll EAP)
        {
            DSVerbindung V = GetVerbindung(DsId);
            if (V == null)
                return new InvalidOperationException(String.Format("DS{0:00} ist nicht im gestarteten Gerätebaum!", DsId));
            if (EAP == null)
                EAP = new EMIS_AlarmProtokoll();
            if (EAP.Status == AuftragsStatus.Busy)
                return new InvalidOperationException(String.Format("Das Alarmprotokoll von DS{0:00} wird noch gelesen!", DsId));

            EAP.DSid = DsId;
            EAP.TBeginUTC = TBeginUTC;
            EAP.Refid = RefId;
            EAP.AlarmStrings = new List<string>();
            EAP.Status = AuftragsStatus.Busy;

            Auftrag_EMIS A = new Auftrag_EMIS(EMIS_AlarmProtokoll.EMIS_Befehl_AlarmProtokoll);
            A.wUInt32(swtools.TimeToTime1980(TBeginUTC), 0);
            A.wUInt16(RefId, 4);
            EMIS_AlarmProtokoll P = EAP;
            Task.Run(async () =>
            {
                if (!P.Abbruch)
                    await V.Do(A);
                if (P.Abbruch)
                {
                    P.Status = (AuftragsStatus)(int)eStatus.ErrAuftragAbgebrochen;
                    return;
                }
                if (A.Status == eStatus.StatFertig)
                {
                    string Text = GarnenoData.rString(A.ReceiveData, 0, A.ReceiveData.Length, true);
                    P.AlarmStrings = Text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    P.Alarmcounter += P.AlarmStrings.Count;
                }
                P.Status = (AuftragsStatus)(int)A.Status;
            });
            return null;
        }

        /// <summary>
        /// The connection to one data collector.
        /// </summary>
        private class DSVerbindung
        {
            private readonly PQM_Com Pqm;
            private readonly SemaphoreSlim Frei = new SemaphoreSlim(1);
            public volatile bool Connected;
            private bool Closed;
            public TimeSpan WartezeitBisTrennen = Timeout.InfiniteTimeSpan;
            private int Zähler;

            public DSVerbindung(string IPAdr, int Port)
            {
                Pqm = new PQM_Com(IPAdr, Port);
            }

            public async Task Do(Auftrag A)
            {
                await Frei.WaitAsync().ConfigureAwait(false);
                try
                {
                    if (!Closed && !Connected)
                        Connected = Pqm.Connect();
                    if (Closed || !Connected)
                    {
                        A.Status = eStatus.ErrNotConnected;
                        return;
                    }
                    await Pqm.Do_Auftrag_Async(A).ConfigureAwait(false);
                    if (A.Status == eStatus.ErrNotConnected)
                        Connected = false;
                }
                finally
                {
                    int Nr = ++Zähler;
                    Frei.Release();
                    if (WartezeitBisTrennen != Timeout.InfiniteTimeSpan)
                        _ = Task.Delay(WartezeitBisTrennen).ContinueWith(async T => await Trennen(Nr));
                }
            }

            /// <summary>
            /// Closes the connection when no job came after job Nr; the next job opens it again.
            /// </summary>
            private async Task Trennen(int Nr)
            {
                await Frei.WaitAsync().ConfigureAwait(false);
                if (Nr == Zähler && Connected)
                {
                    Pqm.Close();
                    Connected = false;
                }
                Frei.Release();
            }

            public void Close()
            {
                Closed = true;
                Pqm.Close();
            }
        }
    }
}
