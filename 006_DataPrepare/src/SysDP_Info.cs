/*
 * Wraps a local SWCOM connection and its device tree of Datensammler, Buskoppler, Gerät and
 * data-point levels, and answers lookups against that tree. Either ReadDPsFromDevicetree or
 * Start_SWCAndReadDPsFromDevicetree has to run first, because both set SWC and DV, which the other
 * methods dereference. The lookups either walk the nested lists or use getDS and getGR, and they
 * return null or false when a level is missing. ReadNamesAndUnits takes jobs built by
 * DP_DescriptionWithNameAndUnitFromDevice, which borrows the same SWC; it polls them until they
 * finish, time out or are cancelled, and then copies their results into the descriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using SWCOM;
using DataPrepare.Properties;

namespace DataPrepare
{
    /// <summary>
    /// A handler returns true to stop the running operation, and ReadNamesAndUnits then gives up.
    /// </summary>
    [System.Runtime.InteropServices.Guid("BA25CBC5-8709-4B51-B69C-FD19517A918A")]
    public delegate bool OnCheckCancelHandler(string Message);

    public class SysDP_Info
    {
        /// <summary>
        /// Set by either read method. Every lookup except Get_SysDP reads through it.
        /// </summary>
        public DEVICETREE DV;

        internal SWCOM_Local SWC;

        /// <summary>
        /// Event to check, if the operation should be canceled
        /// </summary>
        public event OnCheckCancelHandler OnCheckCancel;

        public SysDP_Info()
        {
        }

        /// <summary>
        /// Reads the tree described by Params into DV without calling Start on the new SWC.
        /// </summary>
        public Exception ReadDPsFromDevicetree(string Params)
        {
            SWC = new SWCOM_Local();

            return SWC.ReadDeviceTree(DeviceTreeSource.LocalFile, Params, out DV);
        }

        /// <summary>
        /// DV is taken from the connection's DeviceTree whether or not Start returned an error.
        /// </summary>
        public Exception Start_SWCAndReadDPsFromDevicetree(string Params)
        {
            SWC = new SWCOM_Local();

            Exception Ex = SWC.Start(DeviceTreeSource.LocalFile, Params);
            DV = this.SWC.DeviceTree;
            return Ex;
        }

        /// <summary>
        /// Needs SWC, which only the two read methods create.
        /// </summary>
        public Exception Stop_SWC()
        {
            return SWC.Stop();
        }


        /// <summary>
        /// Returns the first Gerät with the requested ID under any Buskoppler of a Datensammler
        /// with the matching ID, or null. It scans the full tree instead of using getDS and getGR.
        /// </summary>
        public Gerät GetGerät(Byte DsId, Byte GrId)
        {
            foreach (Datensammler DS in DV.DSList)
            {
                if (DS.ID == DsId)
                {
                    foreach (Buskoppler BK in DS.BKList)
                    {
                        foreach (Gerät GR in BK.GRList)
                        {
                            if (GR.ID == GrId)
                                return GR;
                        }

                    }
                }
            }

            return null;
        }


        public DP_Base Get_SysDP(uint SysId)
        {
            byte dsID, grId;
            ushort dpId;
            // Splits the packed SysId into its Datensammler, Gerät and data-point IDs. The lookup
            // then goes through SWC.DeviceTree rather than DV.
            TalriTra.FTools.GetIDsFromSysID(SysId, out dsID, out grId, out dpId);
            Datensammler DS = this.SWC.DeviceTree.getDS(dsID);
            if (DS != null)
            {
                Gerät GR = DS.getGR(grId);
                if (GR != null)
                {
                    if (GR.DP.DPList.ContainsKey(dpId))
                        return GR.DP.DPList[dpId];
                }
            }

            return null;

        }

        /// <summary>
        /// Get descriptions for the channels of a device. 
        /// (Only channels that are mentioned in the <GRspez-DPInfo> Section of the Master-Devicetree).
        /// </summary>
        /// <returns>NULL when device does not have channels or no description is found</returns>
        public GRspez_DPInfo Get_GRspez_DPInfo(uint SysId)
        {
            byte dsID, grId;
            ushort dpId;
            TalriTra.FTools.GetIDsFromSysID(SysId, out dsID, out grId, out dpId);
            Datensammler DS = this.DV.getDS(dsID);
            if (DS == null)
                return null;
            Gerät GR = DS.getGR(grId);
            if (GR == null)
                return null;

            // Only data points listed for the device have an entry here, so an unlisted point
            // gives null even when the device exists.
            if (GR.GRspez_DPInfoList.ContainsKey(dpId))
                return GR.GRspez_DPInfoList[dpId];

            return null;
        }

        public bool DeviceHasChannels(byte DsId, byte GrId)
        {
            Datensammler DS = this.DV.getDS(DsId);
            if (DS == null)
                return false;
            Gerät GR = DS.getGR(GrId);
            if (GR == null)
                return false;
            // A device counts as having channels exactly when it has at least one GRspez_DPInfo
            // entry.
            return (GR.GRspez_DPInfoList.Count > 0);
        }


        /// <param name="OnlyChannels">Takes all devices that have GRspez-DPInfos. 
        /// These Dps are taken (DPs with no entry in GRspez-DPInfo are ignored). 
        /// Additionally Entries in GRspez_DPINfo must have attribute "Aktiv=1".
        /// Normal Dps only are taken when the attribite Aktiv_in_TCF=1.
        /// </param>
        public uint Get_AllActiveSysDPs(out SortedList<uint, DP_Base> DPs, bool OnlyChannels = false)
        {
            uint count = 0;
            DPs = new SortedList<uint, DP_Base>();
            foreach (Datensammler DS in this.DV.DSList)
            {
                foreach (Buskoppler BK in DS.BKList)
                {
                    foreach (Gerät GR in BK.GRList)
                    {
                        // With OnlyChannels, devices without any GRspez_DPInfo entry are skipped,
                        // and in the remaining devices only listed points pass the next check.
                        if (OnlyChannels && (GR.GRspez_DPInfoList.Count == 0))
                            continue;
                        foreach (DP_Base DP in GR.DP.DPList.Values)
                        {
                            if (OnlyChannels && (GR.GRspez_DPInfoList.ContainsKey(DP.ID) == false))
                                continue;
                            // A point needs Verarbeitung above zero plus either Aktiv_In_TCF set
                            // or a GRspez_DPInfo entry. For example, a listed point with
                            // Verarbeitung 2 and Aktiv_In_TCF 0 passes, while a point with
                            // Verarbeitung 0 never does. With OnlyChannels the listing already
                            // holds, so Aktiv_In_TCF no longer matters.
                            if ((DP.Verarbeitung > 0) && ((DP.Aktiv_In_TCF != 0) || (GR.GRspez_DPInfoList.ContainsKey(DP.ID))))
                            {
                                uint SysId = TalriTra.FTools.SetSysId((byte)DS.ID, (byte)GR.ID, DP.ID);
                                // The first point for a SysId wins, and count is raised only on an
                                // add, so it always equals DPs.Count.
                                if (DPs.ContainsKey(SysId) == false)
                                {
                                    DPs.Add(SysId, DP);
                                    count++;
                                }
                            }
                        }
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Count of GRs
        /// </summary>
        public int Get_All_DSs_and_GRs(out SortedList<ushort, Datensammler> DSs, out SortedList<uint, Gerät> GRs)
        {
            DSs = new SortedList<ushort, Datensammler>();
            GRs = new SortedList<uint, Gerät>();

            foreach (Datensammler DS in this.DV.DSList)
            {
                // SortedList.Add throws if two Datensammler share an ID.
                DSs.Add(DS.ID, DS);

                foreach (Buskoppler BK in DS.BKList)
                {
                    foreach (Gerät GR in BK.GRList)
                    {
                        
                        // Packs the Datensammler ID above the Gerät ID so that equal Gerät IDs
                        // under different Datensammler get different keys while Gerät IDs stay
                        // below 256. For example, DS 3 and GR 17 give 3*256+17 = 785.
                        uint GrId_New = GR.ID + DS.ID * 256u;
                        // A repeated key keeps the first Gerät.
                        if (GRs.ContainsKey(GrId_New)==false)
                            GRs.Add( GrId_New, GR);
                    }
                }
            }

            // The returned number counts devices only, not Datensammler.
            return GRs.Count();

        }


        /// <summary>
        /// Reads the Data Point Names and the units from the device.
        /// </summary>
        public Exception ReadNamesAndUnits(List<DP_DescriptionWithNameAndUnitFromDevice> DpDNUs)
        {
            List<SWCOM.SysAuftrag> SAs = new List<SysAuftrag>();
            foreach (var DNU in DpDNUs)
            {
                // A name is requested only when the description has none yet (null or whitespace)
                // and a name job exists. A unit is requested whenever its job exists.
                if ((DNU.DpD.Read_Name == null || DNU.DpD.Read_Name.Trim() == String.Empty) &&
                    DNU.SysId_Name != 0 && DNU.SA_Name != null)
                    SAs.Add(DNU.SA_Name);
                if (DNU.SysId_Unit != 0 && DNU.SA_Unit != null)
                    SAs.Add(DNU.SA_Unit);
              
            }

            Exception RetEx = null;

            Trace.WriteLine("Lese von Namen und Einheiten...");
            
            // Start Auftragsbearbeitung
            Stopwatch Stopp = Stopwatch.StartNew();
            
            float Progress_Percent;
            bool FinishedAllCommands;
            do
            {

                Exception Ex = SWC.DoAufträge(SAs, out Progress_Percent, out FinishedAllCommands);

                // Takes whole elapsed seconds modulo 5, so a progress line is written while
                // elapsed time is 0–0.999 s, 5–5.999 s, and so on.
                if (Stopp.ElapsedMilliseconds / 1000 % 5 == 0)
                    Trace.WriteLine(string.Format("Lese Namen und Einheiten...({0:F1}% gelesen)", Progress_Percent));

                if (Ex != null)
                {
                    // Errors inside individual jobs are remembered and polling continues. Any
                    // other error ends the loop, and it is returned after the results are copied.
                    if (Ex is FN_AuftragsListHasErrorsException)
                    {
                        // AuftragsListe hat Fehler bekommen -> Trotzdem weiter machen
                        RetEx = Ex;
                    }
                    else
                    {
                        RetEx = Ex;
                        break;
                    }
                  
                }

               
                if (OnCheckCancel != null)
                {
                    // Cancelling returns at once, so no job results reach the descriptions.
                    if (OnCheckCancel(String.Format(Resources.SysDP_Info_ProgressMsgReadNames, Progress_Percent)))
                    {
                        return new DataPreparerCanceledByUserException();
                    }
                }


                // Waits one second before polling again, and only when work remains.
                if (FinishedAllCommands == false)
                    System.Threading.Thread.Sleep(1000);

            } while (FinishedAllCommands == false && Stopp.ElapsedMilliseconds < (120 * 1000)); // 2 Minuten


            // Polling stops after 120 s of elapsed time even if jobs remain, and the results are
            // copied in either case.
            if (FinishedAllCommands)
                Trace.WriteLine("Das Lesen von Namen und Einheiten abgeschlossen!");
            else
                Trace.WriteLine("Das Lese von Namen und Einheiten wurde wegen Zeitüberschreitung abgebrochen!");

            // Ergebnisse in DPDs uebertragen
            foreach (var DNU in DpDNUs)
            {
                if (DNU.SA_Name != null)
                {
                    // Status 5 or above copies the value; a status below zero clears the field and
                    // logs it; statuses 0 to 4 leave the existing value untouched. This runs for
                    // each non-null job, including name jobs that were not queued because a name
                    // already existed.
                    if ((int)DNU.SA_Name.Status >= 5)
                        DNU.DpD.Read_Name = DNU.SA_Name.Value;
                    else if ((int)DNU.SA_Name.Status < 0)
                    {
                        DNU.DpD.Read_Name = String.Empty;
                        Trace.WriteLine(string.Format("Fehler beim Lesen des Namens von {0}: {1}", TalriTra.FTools.GetSysIdStr(DNU.DpD.SysId), DNU.SA_Name.Status));
                    }
                }
                if (DNU.SA_Unit != null)
                {
                    if ((int)DNU.SA_Unit.Status >= 5)
                        DNU.DpD.Unit = DNU.SA_Unit.Value;
                    else if ((int)DNU.SA_Unit.Status < 0)
                    {
                        DNU.DpD.Unit = String.Empty;
                        Trace.WriteLine(string.Format("Fehler beim Lesen der Einheit von {0}: {1}", TalriTra.FTools.GetSysIdStr(DNU.DpD.SysId), DNU.SA_Unit.Status));
                    }
                }
            }

            // Null unless DoAufträge reported an error, in which case the last error seen is
            // returned.
            return RetEx;
        }
        
    }

    /// <summary>
    /// Enthaelt alle Infos zu einem Key-Value-Paar pro Datensammler, 
    /// Buskoppler+Geraet oder Channel+DPset.
    /// </summary>
    public class DP_DescriptionWithNameAndUnitFromDevice
    {
        private SWCOM_Local SWC;
       
        public DataAccess_Base.DP_Description DpD;
        /// <summary>
        /// Zero means this field gets no job and is not read from the device.
        /// </summary>
        public uint SysId_Name;
        public uint SysId_Unit;
        public SysAuftrag_String SA_Name;
        public SysAuftrag_String SA_Unit;

        /// <summary>
        /// Needs SI.SWC to have been set by one of SysDP_Info's read methods, because the SysIds
        /// are translated through its DeviceTree. A zero SysId leaves the matching job null, and
        /// ReadNamesAndUnits then skips it.
        /// </summary>
        public DP_DescriptionWithNameAndUnitFromDevice(SysDP_Info SI, DataAccess_Base.DP_Description DpD, uint SysId_Name, uint SysId_Unit, Gerät GR)
        {
            this.SWC = SI.SWC;
            this.DpD = DpD;
            this.SysId_Name = SysId_Name;
            this.SysId_Unit = SysId_Unit;
            SysID SWCSysId;

            if (SysId_Name != 0)
            {
                SWCSysId = this.SWC.DeviceTree.Get_SWCSysId_From_SysIdNo(SysId_Name);

                // Creates a SPEC string job with a one-minute TimeSpan. For Modbus devices,
                // isASCII is cleared.
                SA_Name = new SysAuftrag_String(SWCSysId, AuftragsTyp.SPEC, new TimeSpan(0,1,0));
                if(GR.IsModbusDevice)
                    SA_Name.isASCII = false;
            }
            else
                SA_Name = null;


            if (SysId_Unit != 0)
            {
                SWCSysId = this.SWC.DeviceTree.Get_SWCSysId_From_SysIdNo(SysId_Unit);

                // Built the same way as the name job, including the Modbus isASCII setting.
                SA_Unit = new SysAuftrag_String(SWCSysId, AuftragsTyp.SPEC, new TimeSpan(0, 1, 0));
                if (GR.IsModbusDevice)
                    SA_Unit.isASCII = false;
            }
            else
                SA_Unit = null;
        }


    }

    

}
