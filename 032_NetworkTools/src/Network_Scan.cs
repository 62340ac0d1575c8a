/*
 * Scans an inclusive range of IPv4 addresses in parallel, with one ThreadPool work item per
 * address. Each work item looks up the MAC address by ARP and reads type, serial number and name
 * from candidate hosts. It adds hosts that pass the type filters to Scaninfos and raises
 * DeviceFound, then counts itself done and raises Progress. The work item that brings the done
 * count up to the total raises ScanCompleted with the shared list.
 */
using CALSAVO;
using TalriTra;
using MelsaLix;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Text;
using System.Threading;
using static SWTOOLS.swtools;

namespace Network_Tools
{
    public class Network_Scan
    {
        public List<ScanInfo> Scaninfos;
        /// <summary>
        /// Set from the return value of Progress on a worker thread, and read by the queuing loop
        /// in StartScan.
        /// </summary>
        private bool CloseRequested;

        private UInt32 iMinIPAddr;
        private UInt32 iMaxIPAddr;

        public event Progress_EventHandler Progress;
        public event ScanCompleted_EventHandler ScanCompleted;
        public event DeviceFound_EventHandler DeviceFound;

        private UInt32 AnzahlReady;
        private UInt32 AnzahlAll;

        bool Filter_EMMC2200;
        bool Filter_EMPQ2300;
        bool Filter_PQM1588;
        bool DeepSearch;

        public Network_Scan()
        {
            Scaninfos = new List<ScanInfo>();
        }

        public void StartScan(IPAddress MinIPAddr, IPAddress MaxIPAddr, 
            bool Filter_EMMC2200, bool Filter_EMPQ2300, bool Filter_PQM1588, bool DeepSearch)
        {
            this.Filter_EMMC2200 = Filter_EMMC2200;
            this.Filter_EMPQ2300 = Filter_EMPQ2300;
            this.Filter_PQM1588 = Filter_PQM1588;
            this.DeepSearch = DeepSearch;

            // alle Ergebnisse löschen
            Scaninfos.Clear();

            // Pool auf maximale Threads setzen
            ThreadPool.SetMinThreads(512, 512);
            ThreadPool.SetMaxThreads(512, 512);

            // Anzahl der Suche-Adressen berechnen IP-Range berechnen
            iMinIPAddr = MinIPAddr.GetUIntValue();
            iMaxIPAddr = MaxIPAddr.GetUIntValue();
            AnzahlAll = (iMaxIPAddr - iMinIPAddr) + 1;

            // Threads starten und abfragen.
            AnzahlReady = 0;
            for (UInt32 IPAddr = iMinIPAddr; IPAddr <= iMaxIPAddr; IPAddr++)
            {
                // Once a Progress handler returns true, no more addresses are queued; the done
                // count then stays below AnzahlAll and ScanCompleted is not raised.
                if (CloseRequested)
                    return;

                // GetBytes puts the lowest octet first on little-endian machines; the ScanInfo
                // constructor reverses the four bytes back into address order.
                ScanInfo SVC = new ScanInfo(BitConverter.GetBytes(IPAddr));

                // Thread mit IP-Addr starten
                ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProc), SVC);

                WpfApplication.DoEvents();
            }
        }

        /// <summary>
        /// These are static, so all Network_Scan instances share them: sync1 lets one device read
        /// and list update run at a time, and sync2 guards the done count and the event calls.
        /// </summary>
        static object sync1 = new object();
        static object sync2 = new object();

        private void ThreadProc(Object stateInfo)
        {
            ScanInfo SVC = stateInfo as ScanInfo;

            #region Mac-Adresse abfragen
            Thread.Sleep(1); // kuze Pause bevorm nächste Mac-Adresse abgefragt wird
            SVC.GetMACAddress();
            #endregion

            // A MAC of zero means no ARP answer, and the host is only counted. A known MAC goes on
            // if it is in the device range, if DeepSearch is set, or if no type filter is chosen.
            if (SVC.MacAddr > 0)
            {
                // Mac-Address ist bekannt
                if (GARNENO_MAC_Filter(SVC) || DeepSearch || !(Filter_EMMC2200 || Filter_EMPQ2300 || Filter_PQM1588))
                {
                    lock (sync1)
                    {
                        #region Daten aus Gerät einlesen
                        bool Readed = false;
                        if (GARNENO_MAC_Filter(SVC) || DeepSearch)
                        {
                            // ReadFromPQM runs only if ReadFromDevice fails; each of them clears
                            // TypNr, Name and SerNr first.
                            Readed = SVC.ReadFromDevice() || SVC.ReadFromPQM();
                        }
                        #endregion

                        #region Typ filtern
                        // With no type filter, every host with a known MAC is added, whether it
                        // was read or not.
                        if (GARNENO_Device_Filter(SVC))
                        {
                            this.Scaninfos.Add(SVC);

                            if (DeviceFound != null)
                                DeviceFound(SVC);
                        }
                        #endregion
                    }
                }
            }

            #region Ergebins verbuchen
            lock (sync2)
            {
                AnzahlReady++;

                if (Progress != null)
                    CloseRequested = Progress(SVC, AnzahlReady, AnzahlAll);

                // Anzahl der Ergebnisse mit Gesamtzahl der Suche vergleichen.
                if ((AnzahlReady >= AnzahlAll) && (ScanCompleted != null))
                {
                    // alles bereits fertig
                    // aufrufen...
                    ScanCompleted(this.Scaninfos);
                }
            }
            #endregion
        }

        public bool GARNENO_MAC_Filter(ScanInfo Scaninfo)
        {
            // check if MAC address is like (00-50-C2-AB-0X-XX)
           
            byte[] MacArray = BitConverter.GetBytes(Scaninfo.MacAddr);
            // The 64-bit value is split little-endian, so index 5 is the first MAC octet:
            // 0x0050C2AB0A12 gives 12,0A,AB,C2,50,00 and passes, because index 1 is 0x0A.
            return (MacArray[5] == 0x00) && (MacArray[4] == 0x50) && (MacArray[3] == 0xC2) && (MacArray[2] == 0xAB) 
                && (MacArray[1] <= 0x0F);
                
        }
           
        /// <summary>
        /// 825, 800 and 21 are the type numbers that ScanInfo assigns to EM-MC 2200, EM-PQ 2300 and
        /// PQM 1588.
        /// </summary>
        public bool GARNENO_Device_Filter(ScanInfo Scaninfo)
        {
            if (Filter_EMMC2200 || Filter_EMPQ2300 || Filter_PQM1588)
            {
                // Nach bestimmtem Device filtern...
                if (Filter_EMMC2200 && Scaninfo.TypNr == 825)
                    return true;

                if (Filter_EMPQ2300 && Scaninfo.TypNr == 800)
                    return true;

                if (Filter_PQM1588 && Scaninfo.TypNr == 21)
                    return true;

                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
