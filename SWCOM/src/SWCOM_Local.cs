using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalsaVo;
using SWTOOLS;
using TalriTra;

namespace SWCOM
{
    /// <summary>
    /// Communication with the data collectors of the local device tree. Start reads the tree
    /// (DEVICETREE.XML in SYSTEMDIR) and makes one connection per data collector to the address of
    /// its entry (IPAdr:Port, the 023 transport PQM_Com), opened at its first job and again after
    /// it was lost; the jobs of a collector go over it one after the other.
    /// </summary>
    public partial class SWCOM_Local : SWCOM_Base
    {
        public const string DeviceTreeFilename = "DEVICETREE.XML";

        public DEVICETREE DeviceTree { get; private set; }

        private readonly Dictionary<ushort, DSVerbindung> Verbindungen = new Dictionary<ushort, DSVerbindung>();

        public static string DeviceTreeFile { get { return FTools.GetSystempfad() + DeviceTreeFilename; } }

        /// <summary>
        /// Reads the device tree (see DEVICETREE.Load for the filter) without starting the
        /// communication.
        /// </summary>
        public Exception ReadDeviceTree(DeviceTreeSource Source, string Filter, out DEVICETREE DT)
        {
            Exception Ex = DEVICETREE.Load(DeviceTreeFile, Filter, out DT);
            if (Ex == null)
                DeviceTree = DT;
            return Ex;
        }

        public Exception Start(DeviceTreeSource Source, string Filter)
        {
            DEVICETREE DT;
            Exception Ex = ReadDeviceTree(Source, Filter, out DT);
            if (Ex != null)
                return Ex;
            Stop();
            lock (Verbindungen)
                foreach (Datensammler DS in DT.DSList)
                    Verbindungen[DS.ID] = new DSVerbindung(DS.IPAdr, DS.Port);
            return null;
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

        private DSVerbindung GetVerbindung(ushort DsId)
        {
            lock (Verbindungen)
            {
                DSVerbindung V;
                return Verbindungen.TryGetValue(DsId, out V) ? V : null;
            }
        }

        /// <summary>
        /// Starts the jobs of the list that are not started yet and tells how far the list is:
        /// Percent of the jobs ended (Finished or error), Finished when all have. Called again until
        /// then. Returns FN_AuftragsListHasErrorsException while a job has ended with an error.
        /// </summary>
        public Exception DoAufträge(List<SysAuftrag> SAs, out float Percent, out bool Finished)
        {
            int Ready = 0, Errors = 0;
            foreach (SysAuftrag SA in SAs)
            {
                if (SA.Status == AuftragsStatus.Waiting)
                    StartAuftrag(SA);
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

        private void StartAuftrag(SysAuftrag SA)
        {
            if (SA.SysId == null)
            {
                SA.Status = (AuftragsStatus)(int)eStatus.ErrAuftragNotAssigned;
                return;
            }
            DSVerbindung V = GetVerbindung(SA.SysId.DS);
            if (V == null)
            {
                SA.Status = (AuftragsStatus)(int)eStatus.ErrNotConnected;
                return;
            }
            SA.Status = AuftragsStatus.Busy;
            Auftrag A = SA.CreateAuftrag();
            Task.Run(async () =>
            {
                await V.Do(A);
                if (A.Status == eStatus.StatFertig)
                    SA.TakeResult(A);
                SA.Status = (AuftragsStatus)(int)A.Status;
            });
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
            private bool Connected;
            private bool Closed;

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
                    Frei.Release();
                }
            }

            public void Close()
            {
                Closed = true;
                Pqm.Close();
            }
        }
    }
}
