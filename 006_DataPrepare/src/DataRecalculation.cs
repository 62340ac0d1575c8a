using System;
using System.Collections.Generic;
using System.Linq;

using DataAccess_Base;
using DataPreparerToolsAndDef;
using System.Diagnostics;


namespace DataPrepare
{
    public class DataRecalculation
    {
        IFRAKONET_DataAccess DA;
        DataPreparer DPrep;


        public DataRecalculation(IFRAKONET_DataAccess DA)
        {
            this.DA = DA;
            // The second constructor argument is passed as null.
            this.DPrep = new DataPreparer(DA, null);
        }


        private Exception CheckAndPrepare_ManualEnteredDPs(SortedList<uint, DP_Description> DPs, SortedList<uint, GR_Description> GRs)
        {
            Exception exc = null;
            foreach (var DP in DPs.Values)
            {
                // Group key combines GrId with DsId shifted by 256; a missing key throws
                // KeyNotFoundException instead of returning an error.
                var GR = GRs[DP.GrId + ((uint)DP.DsId * 256u)];
                if (GR.TypeNo == TalriTra.FTools.TypNoManualDevice) // Manual Entered Data
                {
                    if (DP.LastValidTimeStamp_sec < DP.LastTimeStamp_sec)
                    {
                        Trace.WriteLine($"Die Einträge des manuell eingegebenen Datenpunkts {DP} werden wegen einer Änderung ab dem {DP.LastValidTimeStamp} gelöscht! Sie werden im weiteren Importverlauf wieder importiert.");
                        //löschen der Datenpunkt-Eintraege bei manuell eingegebenen DPs
                        exc = DA.Delete_DpValues(DP.SysId,DP.LastValidTimeStamp.AddSeconds(1));
                        if (exc != null)
                            return exc;
                        else
                            Trace.WriteLine($"Die Einträge von Datenpunkt {DP} wurden erfolgreich gelöscht!");
                    }
                }
            }
            return null; //nothing found
        }


    


        /// <summary>
        /// Check all DP descriptions for changed data
        /// and recalculate each affected datapoint individually 
        /// (in each case some minutes - calculation depends from file database performance 
        /// and current load from server process!)
        /// </summary>
        /// <param name="AnzRecalculated"></param>
        /// <returns></returns>
        public Exception Check_DPs_And_RecalculateDataRow(out uint AnzRecalculated)
        {
            AnzRecalculated = 0;
            Exception Exc;
            SortedList<uint, DP_Description> DPs;
            SortedList<uint, GR_Description> GRs;


            //Read all descriptions
            Exc = DA.Read_DpDescriptions(0x00, 0x00, out DPs);
            if (Exc != null) return Exc;  //ERROR: 

            Exc = DA.Read_GrDescriptions(0x00, 0x00, out GRs);
            if (Exc != null) return Exc;  //ERROR: 

            
            // Returns the first deletion error and stops, so later manual points are not processed
            // in that run.
            Exc = CheckAndPrepare_ManualEnteredDPs(DPs, GRs);
            if (Exc != null) return Exc;  //ERROR: 


            // Descriptions are read again because the deletions above change the stored time
            // stamps of manually entered points; the first list would be stale.
            Exc = DA.Read_DpDescriptions(0x00, 0x00, out DPs);
            if (Exc != null) return Exc;  //ERROR: 
            foreach (DP_Description CurDP in DPs.Values)
            {
                if (CurDP.DpType != 5) continue; //nur für D-Werte erlaubt

                //Compare last calculation time stamp with last modification time stamp
                if (DataPreparerTools.CompareTimeStampsRast(CurDP.LastValidTimeStamp, CurDP.LastTimeStamp, DBInterval.Interv5Minuten) < 0) //timestamps are different, recalculation is needed
                {
                    AnzRecalculated++;
                    Trace.WriteLine($"Beim Datenpunkt {CurDP} ist ab {CurDP.LastValidTimeStamp} eine Neuberechnung erforderlich...");

                    // A failed recalculation is only logged; the loop continues and the method
                    // still returns null, and the failed point is still counted.
                    Exc = DA.Recalculate_DpValues(CurDP);

                    if (Exc == null)
                        Trace.WriteLine($"OK! Neuberechnung von Datenpunkt {CurDP} erfolgreich abgeschlossen!");                  
                    else
                        Trace.WriteLine($"FEHLER! Beim Neuberechnen von Datenpunkt {CurDP} ist folgender Fehler aufgetreten!\n{Exc}");
                }
            }

            

            return null;
        }
    }
}
