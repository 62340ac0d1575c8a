/*
 * Imports historical raw data from field devices into the database in time windows, copies
 * prepared values into coarser interval tables, and builds data point, collector and device
 * descriptions from the device tree for matching against the database. Import_HDB_Data works one
 * device at a time. It picks a start time from the oldest last-imported timestamp or from the
 * oldest raw file, then loads and prepares one window after another through a DataPreparer. That
 * DataPreparer's events go to static handlers here, which trace messages, forward cancel checks
 * and write prepared values with insert-only mode. A sys id filter limits which devices and data
 * points are processed, and a null or empty filter means all of them. The static OnCheckCancel
 * event is shared by every call, and a true answer stops the running import or fill.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DataAccess_Base;
using TalriTra;
using SWCOM;
using DataPreparerToolsAndDef;
using DataPrepare;



namespace DataPrepare
{

    /// <summary>
    /// Klasse zur Aufbereitung des Importes der HDB-Daten
    /// </summary>



    
    public class DataImport
    {

        /// <summary>
        /// Static, so a subscriber receives cancel checks from every import, fill and device-tree
        /// read in the process. It gets a progress message, and returning true stops the current
        /// operation. With no subscriber, the handlers below report no cancellation.
        /// </summary>
        public static event OnCheckCancelHandler OnCheckCancel;




        /// <summary>
        /// Used to fill DpType of each description built from the device tree. ZAEHLER and TIM_NUM
        /// are always Double_Analog whatever the display. Both STEUERINFO kinds are Enumerated and
        /// TIM_TEXT is Date. For REDUNDANT_INDEX, a REFERENCE data point is checked before the
        /// MASKED display test, so it gets Coded_Num even when masked.
        /// </summary>
        private static  DataPreparerToolsAndDef.DataBaseDPType Get_DatabaseDPTypeFromSwcomDataPoint( DP_Base DP)
        {

           // Maps a device data point to the database value type. MASKED display turns most
           // numeric kinds into Double_Binär, and anything not listed falls to Undefined.
           switch (DP.Verarbeitung)
			{
                case VerarbeitungsArt.NON_PROCESSED:
                case VerarbeitungsArt.LEIST_SUM:
                case VerarbeitungsArt.LEIST_CH1:
                case VerarbeitungsArt.AMP_CH1:
                case VerarbeitungsArt.ENERGIE:
                    if (DP.Darstellungsart == Darstellungsart.MASKED)
                        return DataPreparerToolsAndDef.DataBaseDPType.Double_Binär;
                    return DataPreparerToolsAndDef.DataBaseDPType.Double_Analog;

                case VerarbeitungsArt.STEUERINFO:
                    return DataPreparerToolsAndDef.DataBaseDPType.Enumerated;

                case VerarbeitungsArt.ZAEHLER:
                    return DataPreparerToolsAndDef.DataBaseDPType.Double_Analog;

				case VerarbeitungsArt.TIM_TEXT:
					return DataPreparerToolsAndDef.DataBaseDPType.Date;

				case VerarbeitungsArt.DIGITALINFO:
                    if (DP.Darstellungsart == Darstellungsart.MASKED)
                        return DataPreparerToolsAndDef.DataBaseDPType.Double_Binär;
                    return DataPreparerToolsAndDef.DataBaseDPType.Double_Analog;

                case VerarbeitungsArt.REDUNDANT_INDEX:
                    if (DP.Type == SWCOM.DataType.REFERENCE)
                        return DataPreparerToolsAndDef.DataBaseDPType.Coded_Num;
                    if (DP.Darstellungsart == Darstellungsart.MASKED)
                        return DataPreparerToolsAndDef.DataBaseDPType.Double_Binär;
                    return DataPreparerToolsAndDef.DataBaseDPType.Double_Analog;

                case VerarbeitungsArt.KONFIG_INFO:
                    if (DP.Darstellungsart == Darstellungsart.MASKED)
                        return DataPreparerToolsAndDef.DataBaseDPType.Double_Binär;
                    return DataPreparerToolsAndDef.DataBaseDPType.Double_Analog;

                case VerarbeitungsArt.STEUERINFO_NIO_RETRIGGERABLE:
                    return DataPreparerToolsAndDef.DataBaseDPType.Enumerated;
				
				case VerarbeitungsArt.TIM_NUM:
                    return DataPreparerToolsAndDef.DataBaseDPType.Double_Analog;

				case VerarbeitungsArt.USER_SPEC: 
                    if (DP.Darstellungsart == Darstellungsart.MASKED)
                        return DataPreparerToolsAndDef.DataBaseDPType.Double_Binär;
					return DataPreparerToolsAndDef.DataBaseDPType.Double_Analog;

                default:
                    return DataPreparerToolsAndDef.DataBaseDPType.Undefined;
			}
        }

        /// <summary>
        /// Ermittelt den zeitlich ältesten letzten importierten HDB-DP aller DPs in einem DS/GR
        /// </summary>
        /// <param name="DsId"></param>
        /// <param name="GrId"></param>
        /// <param name="DA"></param>
        /// <param name="OldestLastEntry"></param>
        /// <param name="HDBLoadMode"></param>
        /// <param name="SysIDFilter">Liste mit Datenpunkten die in die Verarbeitung einbezogen werden sollen (wenn die Liste null oder leer ist, werden alle DPs einbezogen)</param>
        /// <returns></returns>
        private static Exception GetOldestLastEntry_GR(ushort DsId, ushort GrId, IFRAKONET_DataAccess DA, out DP_Description OldestLastEntry, HDBLoadMode HDBLoadMode, System.Collections.Generic.SortedList<uint, uint> SysIDFilter = null)
        {

            // Finds, among the history-keeping data points of one collector and device, the one
            // whose last stored timestamp is oldest. Import resumes from that timestamp.
            System.Collections.Generic.SortedList<uint, DP_Description> DPDescriptions;

            // Stays null when no data point qualifies, for example when every candidate's
            // timestamp lies before the minimum valid timestamp. The caller then keeps its own
            // default start.
            OldestLastEntry = null;
            DateTime MinValidTimeStamp = DataPreparerConsts.GetMinValidTimeStamp();

            // On a read error, OldestLastEntry stays null and the error is returned before any
            // data point is looked at.
            Exception Ex = DA.Read_DpDescriptions(DsId, GrId,out DPDescriptions);
            if (Ex != null)
                return Ex;
            foreach (DP_Description DPD in DPDescriptions.Values)
            {
                // Filtered-out and history-less points are skipped before they can become the
                // candidate.
                if (!SysIdisUsed(DPD.SysId, SysIDFilter))
                    continue;
                if (!DPD.ProcessingHasHistory)
                    continue;

                // The first candidate must always have a valid timestamp, even in CheckAll mode.
                // Later ones replace it when they are older and either valid or CheckAll is set.
                // Example: with valid times of 10 and 12 March and an invalid time of 1 Jan 1970,
                // normal mode keeps 10 March, while CheckAll ends at 1970 once a valid candidate
                // was found first.
                if (OldestLastEntry != null)
                {
                    // The single | and & evaluate both sides. Because the operands are plain
                    // booleans, the result is the same as with || and &&.
                    if ((DPD.LastTimeStamp >= MinValidTimeStamp | HDBLoadMode == HDBLoadMode.CheckAll) & DPD.LastTimeStamp < OldestLastEntry.LastTimeStamp)
                        OldestLastEntry = DPD;
                }
                else
                    if (DPD.LastTimeStamp >= MinValidTimeStamp)
                        OldestLastEntry = DPD;
            }
            return null;
        }

        /// <summary>
        /// Gibt True zurück wenn das Device im SysIDFilter drin ist
        /// </summary>
        /// <param name="DS"></param>
        /// <param name="GR"></param>
        /// <param name="SysIdFilter"></param>
        /// <returns></returns>
        private static Boolean GRisUsed(UInt32 DS, UInt32 GR, SortedList<UInt32, UInt32> SysIdFilter)
        {
            // A null or empty filter admits every device.
            if (SysIdFilter == null || SysIdFilter.Count == 0)
                return true;

            byte B, DSID;
            ushort DPID;

            // The DS and GR parts of each filter entry are compared, and the DP part is ignored.
            // So a device counts as used when at least one of its data points is in the filter.
            foreach (uint SYSID in SysIdFilter.Values)
            {
                // Splits a sys id into collector id, device id and data point id. Only the first
                // two are compared below.
                TalriTra.FTools.GetIDsFromSysID(SYSID, out DSID, out B, out DPID);
                if (DS == DSID && GR == B)
                    return true;
            }
            return false;
           
        }
        /// <summary>
        /// Gibt True zurück wenn das SYSID im SysIDFilter drin ist
        /// </summary>
        /// <param name="SYSID"></param>
        /// <param name="SysIdFilter"></param>
        /// <returns></returns>
        private static Boolean SysIdisUsed(UInt32 SYSID, SortedList<UInt32, UInt32> SysIdFilter)
        {
            // An empty filter, for example one filled from a table with no history points, also
            // admits everything.
            if (SysIdFilter == null || SysIdFilter.Count == 0)
                return true;
            return SysIdFilter.ContainsKey(SYSID);
        }

        /// <summary>
        /// Adds to the given list every data point that the description table marks with
        /// HasHistoryInDB greater than zero. On a read error, nothing is added and the error is
        /// returned.
        /// </summary>
        private static  Exception Fill_SysIdFilter_From_DP_DescriptionTable(IFRAKONET_DataAccess DA, System.Collections.Generic.SortedList<uint, uint> SysIdFilter)
        {

            System.Collections.Generic.SortedList<uint,DP_Description> DPDescription;
            Exception Ex = DA.Read_DpDescriptions(0, 0, out DPDescription);
            if (Ex != null)
                return Ex;

           
            foreach (DP_Description DP in DPDescription.Values)
            {
                // HasHistoryInDB can be null, and such entries are treated like zero.
                if (DP.HasHistoryInDB != null &&  DP.HasHistoryInDB > 0)
                    
                    SysIdFilter.Add(DP.SysId,DP.SysId);
                
            }
            return null;
        }




        /// <summary>
        /// Importiert die HDB-Dateinen in die Datenbank
        /// </summary>
        /// <param name="dbInterval"></param>
        /// <param name="DA"></param>
        /// <param name="HDBLoadMode"></param>
        /// <param name="OldestTimeToSearchFrom"></param>
        /// <param name="DaysToReadFromHDBperDeviceBeforeImport"></param>
        /// <param name="SysIdFilter">Liste mit Datenpunkten die in die Verarbeitung einbezogen werden sollen (wenn die Liste null ist, 
        /// wird versucht die Liste aus Tabelle DP_Description zu holen (nur DPs die in DP_Description als HasHistoryInDB gekennzeichnet sind werden geladen --> Die Tabelle muss zuvor mit den Gerätebaumdaten abgeglichen warden!)(kann paar Minuten dauern
        /// </param>
        /// <param name="OnlyChannels">wenn der Wert True ist, werden nur Kanäle berücksichtigt (Devices die als OnlyChannel im DeviceTree vorhanden sind werden validiert)</param>
        /// <param name="Interpolate">wenn diese Einstellung auf True gesetzt ist, werden Wertesprünge aufgefüllt</param>
        /// <returns></returns>
        public static Exception Import_HDB_Data(DataPreparerToolsAndDef.DBInterval dbInterval, 
                                                IFRAKONET_DataAccess DA, 
                                                HDBLoadMode HDBLoadMode, 
                                                DateTime OldestTimeToSearchFrom, 
                                                int DaysToReadFromHDBperDeviceBeforeImport = 90, 
                                                String DeviceTreeFilterParams = "",
                                                SortedList<uint, uint> SysIdFilter = null,
                                                Boolean OnlyChannels = false,
                                                Boolean Interpolate = false)
        {
            // Ex collects the result of each step. At the end of the device loop, null is returned
            // whatever Ex last held.
            Exception Ex = null;
            // The enum value of the interval is its length in seconds. For example, Interv5Minuten
            // gives 300.
            uint IntervalSec = (uint)(int)dbInterval;

            // Normal window length per load. Example: the default of 90 days turns a start of 1
            // January into an end of 1 April.
            TimeSpan TS_90 =new TimeSpan(DaysToReadFromHDBperDeviceBeforeImport,0,0,0);
            // Window for manual devices. Those windows are also not clipped to the current time.
            TimeSpan TS_3650 = new TimeSpan(3650,0,0,0,0);

            TimeSpan TSDev = TS_90;
            
            DataPreparer DP = new DataPreparer( DA,SysIdFilter );
            // Subscribed before the try, and removed in the finally block so that DP drops its
            // references to the static handlers after every exit path. Removing with a new
            // delegate works because delegates to the same static method compare equal.
            DP.OnCheckCancel +=new OnCheckCancelHandler(D_OnCheckCancel);
            DP.OnDataPrepareForSysDPReady += new DataPreparer.OnDataPrepareForSysDPReadyHandler(D_OnDataPrepareForSysDPReady);
            DP.OnError += new OnErrorHandler(D_OnError);
          try
           {
           //-----------Wenn die SysID-Liste null ist, wird diese aus der DB-Tabelle DP_Description gefüllt
            if (SysIdFilter == null)
            {
                 // A null filter is replaced by the history points from DP_Description. If none
                 // exist, the empty list admits all devices and data points.
                 SysIdFilter = new SortedList<uint, uint>();
                 Ex = Fill_SysIdFilter_From_DP_DescriptionTable(DA, SysIdFilter);
                 if (Ex != null)
                 {
                     Trace.WriteLine(string.Format("{0}: Beim Füllen des Sys-ID-Filters ist folgender Fehler aufgetreten:\n{1}",DateTime.Now, Ex.Message));
                     return Ex;  
                 }
                 if (Ex != null)
                     return Ex;
                 DP.SysIdFilter = SysIdFilter;
            }
            //--------------------------------------------------------------------
            Boolean ImportNow = false;
 
            //wird verwendet um den Gerätebaum auszulesen
            SysDP_Info DVI = new SysDP_Info();



            Trace.WriteLine(string.Format("{0}: Lese FRAKONET-Gerätebaum...",DateTime.Now));
            // This device tree read is used only for the OnlyChannels test in the device loop.
            Ex = DVI.ReadDPsFromDevicetree(DeviceTreeFilterParams);

            if (Ex != null)
            {
                Trace.WriteLine(string.Format("{0}: Beim Lesen des  Gerätebaums ist folgender Fehler aufgetreten:\n{1}", DateTime.Now, Ex.Message));
                return Ex;
            }
            Trace.WriteLine(string.Format("{0}: Lesen des FRAKONET-Gerätebaums erfolgreich abgeschlossen!", DateTime.Now));
            //lesen der Geräte aus der DB
            Trace.WriteLine(string.Format("{0}: Lese Geräteliste aus DB...", DateTime.Now));
            System.Collections.Generic.SortedList<uint, GR_Description> GR_Descriptions;
            // Reads every device description from the database. The loop below works through them
            // in key order.
            Ex = DA.Read_GrDescriptions(0, 0, out GR_Descriptions);
            if (Ex != null)
            {
                Trace.WriteLine(string.Format("{0}: Beim Lesen der Geräteliste aus der DB ist folgender Fehler aufgetreten:\n{1}", DateTime.Now, Ex.Message));
                return Ex;
            }
            Trace.WriteLine(string.Format("{0}: Lesen der Geräteliste erfolgreich abgeschlossen!",DateTime.Now));
            // Taken once, in UTC, and used as the upper limit for every window of every device
            // during this run.
            DateTime CurrentDateTime = DateTime.UtcNow;

            foreach (DataAccess_Base.GR_Description GRD in GR_Descriptions.Values)
            {
                // Devices without any filtered data point are skipped entirely.
                if (!GRisUsed(GRD.DsId, GRD.GrId, SysIdFilter))
                    continue;
                if (OnlyChannels && !DVI.DeviceHasChannels((byte)GRD.DsId, (byte)GRD.GrId))
                    continue;

                // TSDev is set again for each device, so a manual device's long window does not
                // carry over to the next device.
                if (GRD.TypeNo == FTools.TypNoManualDevice )
                    TSDev = TS_3650;
                else
                    TSDev = TS_90;

                                             
                Trace.WriteLine(string.Format("{0}: DPs von DS{1} GR{2} werden importiert...",DateTime.Now,GRD.DsId,GRD.GrId ));
                // Fallback start used when no data point of this device has a valid last entry.
                DateTime d1 = new DateTime(1980, 1, 1);
                DateTime Oldest_HDB_Timestamp, ImportStart;
                Boolean DontSearchFirstTimestamp = false;



                DataAccess_Base.DP_Description OldestLastEntry;
                // First lookup of where this device's import stopped last time. A read error
                // aborts the whole import.
                Ex = GetOldestLastEntry_GR((ushort) GRD.DsId, (ushort) GRD.GrId,DA, out OldestLastEntry, HDBLoadMode, SysIdFilter);
                if (Ex != null)
                    return Ex;
 
                if (OldestLastEntry != null)
                    d1 = OldestLastEntry.LastTimeStamp;
            


            //-------------wenn das Ende der HDB-Daten, das mit anderen Aufgaben importierte Ende ist
                if (d1 > OldestTimeToSearchFrom) //auf OldestTimeToStartSearchFrom Prüfen
                {
                    ImportStart = d1;
                    DontSearchFirstTimestamp = true;
                }
                else
                {
                    //hier wird der erste Timestamp aus der Hdb-Datei geholt
                    Ex = DP.Get_Oldest_RAWDATA_TimeStamp((byte)GRD.DsId,(byte)GRD.GrId, out Oldest_HDB_Timestamp);
                   
                    //hier wird geprüft ob das Gerät HDB-Dateien hat

                    if (Oldest_HDB_Timestamp > DateTime.UtcNow) //Gerät hat keine HDB-Dateien
                    {
                        Trace.WriteLine(string.Format("{0}: Gerät DS{1:D2} GR{2:D2} hat keine HDB-Dateien!", DateTime.Now, GRD.DsId, GRD.GrId));
                        continue;
                    }

                    // The start is never earlier than OldestTimeToSearchFrom. If the oldest file
                    // time could not be read, OldestTimeToSearchFrom itself is used.
                    if (Ex == null)
                    {
                        ImportStart = Oldest_HDB_Timestamp;
                        if (ImportStart < OldestTimeToSearchFrom)
                            ImportStart = OldestTimeToSearchFrom;
                    }
                    else
                        ImportStart = OldestTimeToSearchFrom;
                    DontSearchFirstTimestamp = false;

                }

                // First window. Example: a start of 1 March with the 90-day window ends on 30 May.
                DateTime ImportEnd = ImportStart.Add(TSDev);
            //---------------------------
                do
                {
                // After a window produced data, and on the first resume pass, the start is taken
                // again from the oldest last entry, clamped to OldestTimeToSearchFrom. If no entry
                // qualifies, the new window starts where the old one ended.
                if (DontSearchFirstTimestamp )
                {
                    Ex = GetOldestLastEntry_GR((ushort) GRD.DsId, (ushort) GRD.GrId, DA, out OldestLastEntry, HDBLoadMode, SysIdFilter);
                   if (Ex != null)
                       return Ex;
                    if (OldestLastEntry != null)
                    {
                        ImportStart = OldestLastEntry.LastTimeStamp;
                        if (ImportStart < OldestTimeToSearchFrom)
                           ImportStart = OldestTimeToSearchFrom;
                    }
                    else
                    {
                        ImportStart = ImportEnd;
                    }

                    ImportEnd = ImportStart.Add(TSDev);
                }
                // Non-manual devices never load past CurrentDateTime. Once a window reaches it,
                // the loop condition ends this device.
                if (ImportEnd > CurrentDateTime && GRD.TypeNo != FTools.TypNoManualDevice)
                    ImportEnd = CurrentDateTime;

                Trace.WriteLine(string.Format("{0}: Lade HDB-Daten DS{1:D2} GR{2:D2} im Bereich {3} bis {4}", DateTime.Now, GRD.DsId, GRD.GrId,ImportStart,ImportEnd));

                
                // Checks once per window. A true answer ends the whole import with a cancel
                // exception, and the finally block still unsubscribes the handlers.
                if (OnCheckCancel != null)
                {
                    if (OnCheckCancel.Invoke(string.Format(global::DataPrepare.Properties.Resources.Lade_HDBDaten_DS1D2_GR2D2_im_Bereich_3_bis_4, DateTime.Now, GRD.DsId, GRD.GrId, ImportStart, ImportEnd)))
                        return new DataPreparerCanceledByUserException();
                }
                 
                DataPreparerToolsAndDef.RawDataSource RDsource;
                // Fills DP.HDBData for this device and time range. Its count decides below whether
                // there is anything to prepare.
                Ex = DP.LoadRawData((byte)GRD.DsId, (byte)GRD.GrId, ImportStart, ImportEnd, out RDsource);
            


                    // A load error ends only this device's loop. Processing moves on to the next
                    // device, and the error is not returned.
                    if (Ex != null) break;

                    if (DP.HDBData.Count > 0)
                        Trace.WriteLine(string.Format("{0}: Daten von {1} DPs gefunden. Für den ersten DP (Sys-ID {2}) wurden {3} Einträge gefunden",
                            DateTime.Now, DP.HDBData.Count, DP.HDBData.First().Key, DP.HDBData.First().Value.Count));
                    else
                        Trace.WriteLine(string.Format("{0}: Keine Daten im Zeitbereich gefunden!",DateTime.Now));



                    // Found data means the next window is positioned from the table again, not
                    // simply shifted.
                    DontSearchFirstTimestamp = DP.HDBData.Count > 0;

                // Empty window: shift the window forward by one length while its end is still
                // before CurrentDateTime, otherwise stop this device. The continue statement jumps
                // straight to the while condition.
                if (!DontSearchFirstTimestamp)
                {
                    if (ImportEnd < CurrentDateTime)
                    {
                        ImportStart = ImportEnd;
                        ImportEnd = ImportStart.Add(TSDev);

                        // Keeps the loop alive for a shifted window that starts before
                        // CurrentDateTime but ends after it. Example: with a 90-day window, an end
                        // 10 days from now still allows one more pass.
                        ImportNow = ImportStart < CurrentDateTime;
                        continue;

                    }
                    else
                        break;


                }

                Trace.WriteLine(string.Format("{0}: Aufbereitung und Import der Daten gestartet...", DateTime.Now));
      
                // Prepares the loaded data on the IntervalSec grid, interpolating value jumps when
                // Interpolate is true. Lists handed back through OnDataPrepareForSysDPReady are
                // written by D_OnDataPrepareForSysDPReady.
                Ex = DP.PrepareAndFillGaps(IntervalSec,Interpolate);
                // Cleared so that after a successful window only ImportEnd < CurrentDateTime can
                // repeat the loop.
                ImportNow = false;

                if (Ex != null)
                {
                    if (Ex is DataPreparerCanceledByUserException)
                        return Ex;
                    // No valid data in the window: skip ahead one window length and do not re-read
                    // the start from the table. Cancellation returns at once.
                    if (Ex is NoValidHDBDataFoundInTimerangeException)
                    {
                        Trace.WriteLine(string.Format("{0}: Keine gültigen HDB-Daten für mindestens ein DP von DS{1:D2} GR{2:D2} im Bereich {3} bis {4} gefunden!", DateTime.Now, GRD.DsId, GRD.GrId, ImportStart, ImportEnd));
                        ImportStart = ImportEnd;
                        ImportEnd = ImportStart.Add(TSDev);
                        DontSearchFirstTimestamp = false;
                        ImportNow = ImportStart < CurrentDateTime;
                    }
                    else
                    if (!(Ex is DatapointNotFoundInDPDescriptionTableException))
                        return Ex;
                    
                }
                    

              
            //---------------------------
            } while (ImportEnd < CurrentDateTime | ImportNow);
                
                
            }
           
            

            // Reached after all devices were processed.
            return null;
           }
            finally
           {
              DP.OnCheckCancel -= new OnCheckCancelHandler(D_OnCheckCancel);
              DP.OnDataPrepareForSysDPReady -= new DataPreparer.OnDataPrepareForSysDPReadyHandler(D_OnDataPrepareForSysDPReady);
              DP.OnError -= new OnErrorHandler(D_OnError);  
           }
        }

        /// <summary>
        /// Only the message is traced, followed by a line break. The returned true is passed back
        /// to DataPreparer.
        /// </summary>
        private static Boolean D_OnError( Exception Ex, String Message)
        {
            Trace.WriteLine(Message + ":\n");
            return true;
        }

        /// <summary>
        /// Forwards DataPreparer's cancel check to the static event. Without subscribers the answer
        /// is false, so the work continues.
        /// </summary>
        private static Boolean D_OnCheckCancel(String Message)
        {
            if (OnCheckCancel != null)
            {
                return OnCheckCancel.Invoke(Message);
            }

            return false;
        }


        /// <summary>
        /// Überträgt die Daten aus der DB-Tabelle PREP_DATA_300 in die DB-Tabelle PREP_DATA_900,
        /// und dann weiter in PREP_DATA_3600, PREP_DATA_86400 und PREP_DATA_604800
        /// </summary>
        public static Exception FillAllTables(IFRAKONET_DataAccess DA, System.Collections.Generic.SortedList<uint, uint> SysIdFilter)
        {
            // Each step reads the table that the previous step wrote: 300 to 900, 900 to 3600,
            // 3600 to 86400, then 86400 to 604800 seconds. The order therefore matters, and the
            // chain stops at the first error.
            Exception Ex = FillTable(DA, DBInterval.Interv5Minuten, DBInterval.Interv15Minuten,SysIdFilter);
            
            if (Ex!=null)
                return Ex;

            Ex = FillTable(DA, DBInterval.Interv15Minuten, DBInterval.IntervStunde,SysIdFilter);
            
            if (Ex!=null)
                return Ex;


            Ex = FillTable(DA, DBInterval.IntervStunde, DBInterval.IntervTag,SysIdFilter);
            
            if (Ex != null)
                return Ex;

            Ex = FillTable(DA, DBInterval.IntervTag, DBInterval.IntervWoche,SysIdFilter);
            
            if (Ex != null)
                return Ex;


           // Only reached when every step succeeded, so Ex is null here.
           return Ex;
        }

        public static Exception FillTable(IFRAKONET_DataAccess DA, DBInterval dbSourceInterv, DBInterval dbDestInterv, System.Collections.Generic.SortedList<uint, uint> SysIdFilter)
        {


            
                uint SourceInterv = (uint)(int)dbSourceInterv;
                uint DestInterv = (uint)(int)dbDestInterv;
                // The destination interval must be a whole multiple of the source, at least twice
                // its size. Example: 300 to 900 gives 900 % 300 = 0 and a ratio of 3, so it is
                // accepted. 300 to 300 gives a ratio of 1 and is rejected, as is 900 to 1200,
                // because 1200 % 900 = 300.
                if ((DestInterv % SourceInterv) != 0 || (DestInterv / SourceInterv) < 2)
                    return new NoValidIntervalForSourceAndDestinationTableException(DataPrepare.Properties.Resources.ErrorMsgUngültigeIntervalkombination);

        
                // A new DataPreparer is used for each table pair. Only the cancel handler is
                // attached, for the duration of the copy.
                DataPreparer DP = new DataPreparer(DA, SysIdFilter);

                Trace.WriteLine(string.Format("{0}: Übertrage Daten von Tabelle für {1}Sek.-Intervall nach Tabelle für {2}Sek.-Intervall", DateTime.Now, SourceInterv, DestInterv));
                DP.OnCheckCancel += new OnCheckCancelHandler(D_OnCheckCancel);
                // The error is traced with both table sizes and then returned unchanged to the
                // caller.
                Exception Ex = DP.FillTable(SourceInterv, DestInterv, SysIdFilter);
                DP.OnCheckCancel -= new OnCheckCancelHandler(D_OnCheckCancel);
                if (Ex == null)
                    Trace.WriteLine(string.Format("{0}: Übertragung der Daten erfolgreich abgeschlossen!", DateTime.Now));
                else
                    Trace.WriteLine(string.Format("{0}: Fehler beim Übertragen der Daten von PREP_DATA_{1} nach PREP_DATA_{2} aufgetreten!\n{3}", DateTime.Now, SourceInterv, DestInterv, Ex.Message));
                return Ex;

            

        }

        /// <summary>
        /// Writes one data point's prepared values into the table for Interval_Sec, cast back to
        /// DBInterval because the enum values equal seconds. Insert_Only mode is used, and the
        /// return value is true when the write succeeded. The trace reads the time range from the
        /// first and last list entries.
        /// </summary>
        private static Boolean D_OnDataPrepareForSysDPReady(IFRAKONET_DataAccess DA, uint SysId, uint Interval_Sec, System.Collections.Generic.List<DP_Value> HDBPreparedData)
        {


            Trace.WriteLine(string.Format("{0}: Schreibe in DB {1} im Bereich {2} bis {3}", DateTime.Now, FTools.GetSysIdStr(SysId), HDBPreparedData.First().TimeStamp, HDBPreparedData.Last().TimeStamp));
            Exception Ex = DA.Write_DpValues((DBInterval)(int)Interval_Sec, HDBPreparedData, DBImportMode.Insert_Only);
            return Ex==null;
        }

        /// <summary>
        /// Abgleich der DB-Tabelle DP_Description mit dem Gerätebaum
        /// </summary>
        /// <param name="DeviceTreeFilterParams">Filterparameter</param>
        /// <param name="OnlyChannels">wenn der Wert auf True gesetzt ist, werden nur Kanäle berücksichtigt (Devices die als OnlyChannel im DeviceTree vorhanden sind werden validiert)</param>
        /// <param name="ReadNamesAndUnitsFromDevices">The bite causes read names and units from real devices wich  are reported in device tree</param>
        /// <param name="SysIdFilter">Liste mit Datenpunkten die in die Verarbeitung einbezogen werden sollen (Wenn die Liste null ist werden alle gefundenen Datenpunkte übernommen)</param>
        /// <returns></returns>
        public static Exception Match_DescriptionTable_With_DeviceTree(IFRAKONET_DataAccess DA, 
                                                                       String DeviceTreeFilterParams = "" ,
                                                                       Boolean OnlyChannels = false,
                                                                       Boolean ReadNamesAndUnitsFromDevices = true,
                                                                       DataPreparerToolsAndDef.DPValues_Delete_Mode DpValueDeleteMode = DataPreparerToolsAndDef.DPValues_Delete_Mode.DeleteWhen_DSorGRorDPisDeleted,
                                                                       SortedList<uint, uint> SysIdFilter = null)
        {


            // Tells Match_Tables whether a filter was given at all. An empty but non-null filter
            // also counts as given.
            Boolean UseFilter = SysIdFilter != null;

            System.Collections.Generic.SortedList<uint,DataAccess_Base.DP_Description> DPsFromDV;
            System.Collections.Generic.SortedList<uint,DataAccess_Base.DS_Description> DSsFromDV;
            System.Collections.Generic.SortedList<uint,DataAccess_Base.GR_Description> GRsFromDV;



            // Collects collectors, devices and data points from the device tree. The database
            // tables are matched only when that step succeeded.
            Exception Ex = Get_DPs_From_DeviceTree(out DPsFromDV, out DSsFromDV, out GRsFromDV, DeviceTreeFilterParams, 
                OnlyChannels
                 , ReadNamesAndUnitsFromDevices
                 ,SysIdFilter);
            


            if (Ex == null)
                Ex = DA.Match_Tables(DPsFromDV, DSsFromDV, GRsFromDV, DpValueDeleteMode, ReadNamesAndUnitsFromDevices,UseFilter);
            return Ex;
           
        }

        private static Exception Get_DPs_From_DeviceTree(out System.Collections.Generic.SortedList<uint, DataAccess_Base.DP_Description> DPsFromDV,
                                                     out System.Collections.Generic.SortedList<uint, DataAccess_Base.DS_Description> DSsFromDV,
                                                     out System.Collections.Generic.SortedList<uint, DataAccess_Base.GR_Description> GRsFromDV,
                                                      String DeviceTreeFilterParams = "",
                                                      Boolean OnlyChannels = false,
                                                      Boolean ReadNamesAndUnitsFromDevices = true, 
                                                      System.Collections.Generic.SortedList<uint, uint> SysIdFilter = null)
        {

            // The out lists are created first, so callers get empty lists when the tree read
            // fails.
            DPsFromDV = new System.Collections.Generic.SortedList<uint, DataAccess_Base.DP_Description>();
            DSsFromDV = new System.Collections.Generic.SortedList<uint, DataAccess_Base.DS_Description>();
            GRsFromDV = new System.Collections.Generic.SortedList<uint, DataAccess_Base.GR_Description>();

      
            SysDP_Info SI = new SysDP_Info();
            SI.OnCheckCancel += new OnCheckCancelHandler(SI_OnCheckCancel);
    
            System.Collections.Generic.List<DP_DescriptionWithNameAndUnitFromDevice> DPDescriptionList = new System.Collections.Generic.List<DP_DescriptionWithNameAndUnitFromDevice>();
    
            Trace.WriteLine(string.Format("{0}: Lese Frakonet-Gerätebaum...", DateTime.Now));
            // Started before the try, but the error check sits inside it. That way Stop_SWC in the
            // finally block runs even when starting failed.
            Exception Ex =  SI.Start_SWCAndReadDPsFromDevicetree(DeviceTreeFilterParams);

            try
            {

            if (Ex != null)
                return Ex;

            Trace.WriteLine(string.Format("{0}: Lesen des Frakonet-Gerätebaums erfolgreich abgeschlossen.",DateTime.Now)); 
            
            System.Collections.Generic.SortedList<ushort,SWCOM.Datensammler> DSs;
            System.Collections.Generic.SortedList<uint,SWCOM.Gerät> GRs;

            // Both lists must hold entries. Otherwise a specific exception is returned, and the
            // finally block still stops the service.
            int Devices = SI.Get_All_DSs_and_GRs(out DSs, out GRs );
            
            // With no collectors or devices in the tree, the run aborts.
            if (DSs == null || DSs.Count == 0)
            {
                Trace.WriteLine(string.Format("{0}: Keine Datensammler im FRAKONET-Gerätebaum gefunden!", DateTime.Now));
                return new NoDataCollectorFoundInFrakonetDeviceTree(DataPrepare.Properties.Resources.ErrorMsgNoDSFound);
            }

            if (GRs == null || GRs.Count == 0)
            {
                Trace.WriteLine(string.Format("{0}: Keine Geräte im FRAKONET-Gerätebaum gefunden!", DateTime.Now));
                return new NoDeviceFoundInFrakonetDeviceTree(DataPrepare.Properties.Resources.ErrorMsgNoGRFound);
            }


            foreach (SWCOM.Datensammler DS in DSs.Values)
            {
                // Collector descriptions start with status 0 and are keyed by collector id.
                DataAccess_Base.DS_Description DSD = new DataAccess_Base.DS_Description() {   
                   DsId = (uint)DS.ID, 
                   Name = DS.Name, 
                   TypeNo = (Int16)DS.TypNr,
                   Description = DS.Description, 
                   Status = 0 };

                Trace.WriteLine(string.Format("{0}: {1}",DateTime.Now, DSD.ToString()));
                DSsFromDV.Add(DSD.DsId, DSD);
                
            }

            foreach (SWCOM.Gerät GR in GRs.Values)
            {
                // The collector id comes from the device's own parent collector.
                DataAccess_Base.GR_Description GRD = new DataAccess_Base.GR_Description(){
                   DsId = (uint)GR.BK.DS.ID,
                   GrId = (uint)GR.ID,
                   Name = GR.Name,
                   TypeNo = GR.TypNr,
                   Field = GR.Bereich,
                   Location = GR.Standort,
                   Description = GR.Description,
                   Status = 0,
                   Active = GR.Aktiv };

                Trace.WriteLine(string.Format("{0}: {1}", DateTime.Now, GRD.ToString()));
                // The key combines both ids. Example: DS 3, GR 5 gives 5 + 3 * 256 = 773.
                GRsFromDV.Add(GRD.GrId + GRD.DsId * 256, GRD);
            
                
            }


           //--------------------lesen aller aktiven DPs-----------------------
            System.Collections.Generic.SortedList<uint, SWCOM.DP_Base> SysDPs;
            // OnlyChannels is passed on here, so the device tree service decides which active data
            // points are returned.
            uint DPs = SI.Get_AllActiveSysDPs(out SysDPs,OnlyChannels );
            if (Ex != null)
                return Ex;

            //------------aktive Datenpunkte-----------------------

            foreach (System.Collections.Generic.KeyValuePair<uint, SWCOM.DP_Base> K in SysDPs)
            {
                uint NameId = 0, UnitId = 0;
                SWCOM.DP_Base DP = K.Value;

                if (!SysIdisUsed(K.Key, SysIdFilter))
                    continue;
             
                 // Reference points and redundant indexes never become descriptions.
                 if (DP.Type == SWCOM.DataType.REFERENCE ||
                     DP.Verarbeitung == SWCOM.VerarbeitungsArt.REDUNDANT_INDEX)
                    continue;
                             
                byte dsid, grid;
                ushort dpid;
                // Splits the key into collector, device and data point ids. These ids fill the
                // description and build the name and unit sys ids.
                TalriTra.FTools.GetIDsFromSysID(K.Key, out dsid, out grid, out dpid);
                // Can be null when the device is not in the tree. Channel info below can still
                // keep the data point.
                SWCOM.Gerät g = SI.GetGerät(dsid, grid);


                String uDefName = string.Empty, uDefField = string.Empty, uDefMedia = string.Empty, uDefLocation = string.Empty, uDefComment = string.Empty;

                // The name id is a sys id on the same collector and device, using the absolute
                // value of DP.NameID.
                if (DP.NameID != 0)
                    NameId = TalriTra.FTools.SetSysId(dsid, grid, (ushort)Math.Abs(DP.NameID));

                SWCOM.GRspez_DPInfo GrSpezInfo = SI.Get_GRspez_DPInfo(K.Key); 
                // Channel-specific info supplies the user-defined texts and keeps the data point
                // even if its device is missing or flagged OnlyChannels. Without that info, such
                // data points are dropped: a missing device with a trace line, an OnlyChannels
                // device silently.
                if (GrSpezInfo != null)
                {
                    uDefName = GrSpezInfo.Kanalname;
                    uDefField = GrSpezInfo.Bereich;
                    uDefMedia = GrSpezInfo.Medium;
                    uDefLocation = GrSpezInfo.Standort;
                    uDefComment = GrSpezInfo.Bemerkung;
                }
                else
                {
                    if (g == null)
                    {
                        Trace.WriteLine(string.Format("{0}: Das Gerät DS{1} GR{2} wurde im DeviceTree nicht gefunden! Der Datenpunkt {3} wird ignoriert",
                            DateTime.Now, dsid, grid, dpid));
                        continue;

                    }
                    else if (g.OnlyChannels)
                        continue;
                }

                String uDefUnit = DP.Einheit;
                // Built the same way as the name id, from the absolute value of DP.EinheitID.
                if (DP.EinheitID != 0)
                    UnitId = TalriTra.FTools.SetSysId(dsid, grid, (ushort) Math.Abs(DP.EinheitID));

                short ProcPrepare = DP.Verarbeitung_Prep;
                if (DP.Verarbeitung == SWCOM.VerarbeitungsArt.STEUERINFO) //bei Steuerinfos wird extra das Verfahren Values_wo_timeslope eingesetzt
                    ProcPrepare = 105;


                // g may be null when channel info existed but the device was not found in the tree.
                if (g != null && g.TypNr == FTools.TypNoManualDevice && DP.Darstellungsart == SWCOM.Darstellungsart.INDEX_UP_NON_SKIPPING)
                    ProcPrepare = 3;

                // Every description built here has HasHistoryInDB 0, which
                // Fill_SysIdFilter_From_DP_DescriptionTable does not select. Its timestamps start
                // at DateTime.MinValue.
                short HasHistoryInDB = 0;
               
                
                DataAccess_Base.DP_Description D = new DataAccess_Base.DP_Description(){
                    SysId = K.Key,
                    DsId = (uint)dsid,
                    GrId = (uint)grid,
                    DpId = (uint)dpid,
                    DP_Name = DP.Name,
                    UserDefined_Name = uDefName,
                    Field = uDefField,
                    Medium = uDefMedia,
                    Location = uDefLocation,
                    Comment = uDefComment,
                    Unit = uDefUnit,
                    

                    Processing = (short)DP.Verarbeitung,
                    Processing_Prep = ProcPrepare,
                    DpType = (short)Get_DatabaseDPTypeFromSwcomDataPoint(DP),
                    Native_Interval_sec = 0,
                    FirstTimeStamp = DateTime.MinValue,
                    LastTimeStamp = DateTime.MinValue,
                    LastValue = 0,
                    LastStatus = 0,
                    LastValidTimeStamp = DateTime.MinValue,
                    ValueOffset = 0,
                    HasHistoryInDB = HasHistoryInDB,
                    Status = 0 };

                // Keys come from the SortedList of sys ids, so Add does not meet a duplicate here.
                DPsFromDV.Add(D.SysId, D);

                    
                // Only data points that have a name id or a unit id are queued for reading texts
                // from the devices.
                if (NameId != 0 || UnitId != 0)
                    DPDescriptionList.Add(new DP_DescriptionWithNameAndUnitFromDevice(SI, D, NameId, UnitId, g));
            }

            if (ReadNamesAndUnitsFromDevices)
            {
                // A cancel is returned at once. Other errors are only traced, so the descriptions
                // keep the texts taken from the tree.
                Ex = SI.ReadNamesAndUnits(DPDescriptionList);
                if (Ex != null)
                {
                    if (Ex is DataPreparerCanceledByUserException)
                        return Ex;
                    Trace.WriteLine(string.Format("{0}: Beim Lesen der Namen und Einheiten aus den Geräten ist folgender Fehler aufgetreten:\n{1}", DateTime.Now, Ex.Message));
                }
            }
            }
            finally
            {
               // On normal completion the method returns Stop_SWC's result, not the traced read
               // error. An earlier return inside the try keeps its own exception, because that
               // value is taken before the finally block runs.
               Ex = SI.Stop_SWC();
            }
            return Ex;
        }

        /// <summary>
        /// Same forwarding as D_OnCheckCancel, used by SysDP_Info while the device tree is read.
        /// Without subscribers the answer is false.
        /// </summary>
        private static Boolean SI_OnCheckCancel(string Message)
        {
            if (OnCheckCancel != null)
            {
                return OnCheckCancel.Invoke(Message);
            }
            return false;
        }

        /// <summary>
        /// Überprüft die DPValue-Tabelle auf DPWiderholungen und Datensatzlücken (Führt notwendige Reparaturen durch!)
        /// </summary>
        /// <param name="DA"></param>
        /// <param name="AnzRecalculated"></param>
        public static Exception Check_DPs_And_RecalculateDataRow(IFRAKONET_DataAccess DA, out uint AnzRecalculated)
        {
            // Checks for repeated points and gaps in the value table and repairs them.
            // AnzRecalculated reports how many entries were recalculated.
            DataRecalculation DR = new DataRecalculation(DA);
            // A new DataRecalculation is created for each call, and both its result and its count
            // are passed through unchanged.
            return DR.Check_DPs_And_RecalculateDataRow(out AnzRecalculated);
        }


    }

}
