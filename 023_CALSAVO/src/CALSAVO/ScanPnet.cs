/*
 * Scans bus addresses 1 to 125 behind one coupler, using two connections to the same host on port
 * 8000. The first connection runs the batch of identification reads. Its callback reports each
 * checked address through onAddrChecked. For each answered address it stores a DeviceInfo, reads
 * type and name over the second connection and raises onDeviceFound. onScanComplete fires after
 * the batch, and both connections are then closed.
 */
using TalriTra;
using SWTOOLS;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CalsaVo
{
    public enum ScanAsyncState { inactive, running, completed }

    public class ScanPnet
    {
        public ScanAsyncState ScanAsyncState = ScanAsyncState.inactive;

        /// <summary>
        /// Keyed by bus address and cleared at the start of each scan that connects.
        /// </summary>
        public SortedList<byte, DeviceInfo> DVs = new SortedList<byte, DeviceInfo>();
        private PQM_Com pqm;
        private PQM_Com pqm2;
        private bool abbruch;
        private Exception lastEx;

        public Exception LastEx { get { return lastEx; } }

        public event AddrCheckedEventHandler onAddrChecked;
        public event DeviceFoundEventHandler onDeviceFound;
        public event ScanCompleteEventHandler onScanComplete;

        public ScanPnet(string IpAddr)
        {
            pqm = new PQM_Com(IpAddr, 8000);
            pqm2 = new PQM_Com(IpAddr, 8000);
            lastEx = null;
        }

        public async Task<Exception> Scan_Async(byte BkId)
        {
            lastEx = null;
            abbruch = false;

            pqm.OnAuftragReady += Pqm_OnAuftragReady;
            pqm2.OnAuftragReady += Pqm2_OnAuftragReady;

            // Because && short-circuits, pqm2 is never connected when pqm fails.
            if (!(pqm.Connect() && pqm2.Connect()))
            {
                // Returns the error of the connection that failed; the handlers are detached and
                // the first connection closed, so a later scan starts the same way.
                pqm.OnAuftragReady -= Pqm_OnAuftragReady;
                pqm2.OnAuftragReady -= Pqm2_OnAuftragReady;
                pqm.Close();
                return (pqm.LastEx is NoError) ? pqm2.LastEx : pqm.LastEx;
            }

            try
            {
                DVs.Clear();

                List<Auftrag> As = new List<Auftrag>();

                for (byte dnr = 1; dnr <= 125; dnr++)
                {
                    Auftrag_PNET Ai = new Auftrag_PNET(BkId, dnr, 4, 3, 19, eRW.Read);

                    As.Add(Ai);
                }

                // onScanComplete receives DVs together with the batch result stored here.
                lastEx = await pqm.Do_Aufträge_Async(As, 1000);

                onScanComplete?.Invoke(DVs, lastEx);
            }
            finally
            {
                // Runs even if the batch or a subscriber throws, so the next Scan_Async does not
                // attach the handlers twice.
                pqm.OnAuftragReady -= Pqm_OnAuftragReady;
                pqm2.OnAuftragReady -= Pqm2_OnAuftragReady;
                pqm.Close();
                pqm2.Close();
            }

            return pqm.LastEx;
        }

        private void Pqm2_OnAuftragReady(Auftrag A, out bool Abbruch)
        {
            Abbruch = false;
        }

        private void Pqm_OnAuftragReady(Auftrag A, out bool Abbruch)
        {
            Abbruch = false;
            Auftrag_PNET AP = A as Auftrag_PNET;
            List<Auftrag> As = new List<Auftrag>();

            // With no subscriber, Abbruch stays false. When a device is found, onDeviceFound
            // replaces the value set here.
            onAddrChecked?.Invoke(AP.BusAdr, AP.Status, out Abbruch);

            if (A.Status == eStatus.StatFertig)
            {
                DeviceInfo DI = new DeviceInfo(AP.BusAdr, AP.rString());
                DVs.Add(DI.BusAddr, DI);

                Auftrag_PNET Ai2check = new Auftrag_PNET(AP.Buskoppler, AP.BusAdr, 1, 0, 2, eRW.Read);
                Auftrag_PNET AiName = new Auftrag_PNET(AP.Buskoppler, AP.BusAdr, 2, 0, 25, eRW.Read);
                As.Add(Ai2check);
                As.Add(AiName);
                // Blocks the callback until both follow-up reads end. Each read is used only if it
                // reached StatFertig, so a failed read leaves TypNr at 0 or Name empty.
                pqm2.Do_Aufträge_Async(As, 500).Wait();

                if (Ai2check.Status == eStatus.StatFertig)
                {
                    DI.TypNr = Ai2check.rUInt16(0);
                }
                if (AiName.Status == eStatus.StatFertig)
                {
                    DI.Name = AiName.rString().Trim();
                }
                onDeviceFound?.Invoke(DI, out Abbruch);
            }
        }
    }
}
