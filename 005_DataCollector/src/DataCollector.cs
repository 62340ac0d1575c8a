using Modbus_Client;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using SWTOOLS;
using OBRINO_Config = OBRINO_Konfiguration.OBRINO_Config;
using OBRINOTools = OBRINO_Tools.OBRINOTools;
using DataView = OBRINO_Konfiguration.DataView;
using RegisterRangeDescription = OBRINO_Konfiguration.RegisterRangeDescription;
using Datapoint = OBRINO_Konfiguration.Datapoint;
using ReadStatus = OBRINO_Konfiguration.ReadStatus;
using SerialPort_Emulation;
using System.Reflection;
using OBRINO_Konfiguration;
using System.Xml.Serialization;

namespace Data_Collector
{
    /// <summary>
    /// Handhabt die Verbindung zum Modbus, welche Datenviews (die richtigen!?) vom Device gelesen werden sollen und
    /// liest in einem Thread laufend zyklisch die Datenpunkte der anfragenden Datenviews aus.
    /// </summary>
    public class DataCollector
    {
        /// <summary>
        /// Das OBRINO-Konfigurationsobjekt (siehe auch OBRINO.XML).
        /// </summary>
        public OBRINO_Config OBRINO;

        /// <summary>
        /// Guarded by SyncCollectorThread through the ConSetup property.
        /// </summary>
        private ConnectionSetup conSetup;

        /// <summary>
        /// Struktur zur Ablage aller Datenpunkte (KEY: DatapointsID, Value mit Datenpunkten)
        /// </summary>
        private SortedList<DataviewID, DataView_DataPoints> datapointValuesOfDataViews;

        /// <summary>
        /// Der ModBusClient für die Verbindung zum Modbus.
        /// </summary>
        private ModbusClient mbClient;

        /// <summary>
        /// Only one collector thread runs at a time; Start waits for the previous one to end before
        /// creating a new one.
        /// </summary>
        private Thread CollectorThread;
        /// <summary>
        /// Volatile so that the collector loop sees a Stop request set from another thread without
        /// caching the flag.
        /// </summary>
        private volatile bool AbortCollectorThread;

        /// <summary>
        /// Ermittlung der aktuellen Konfiguration. Wenn das CollectorThread-Programm bereits gestartet wurde,
        /// muss die Thread-Konfiguration (OBRINO_Config) zvor aus dem Thread herausgeholt werden!
        /// </summary>
        public ConnectionSetup ConSetup
        {
            get
            {
                lock (SyncCollectorThread)
                {
                    return conSetup;
                }
            }
            set
            {
                lock (SyncCollectorThread)
                {
                    conSetup = value;
                }
            }
        }

        /// <summary>
        /// Read once when the class is first used; a later change to Param_ServerShutdownTimeout
        /// does not change this start value.
        /// </summary>
        public static int ShutdownCounterStartValue = OBRINOTools.Param_ServerShutdownTimeout;
        public static int ShutdownCounter = ShutdownCounterStartValue;
        public static object ShutdownCounterSyncObj = new object();

        /// <summary>
        /// Struktur zur Ablage aller Datenpunkte (KEY: DatapointsID, Value mit Datenpunkten)
        /// </summary>
        public SortedList<DataviewID, DataView_DataPoints> DatapointValuesOfDataViews
        {
            get
            {
                lock (SyncCollectorThread)
                {
                    return datapointValuesOfDataViews;
                }

            }
            set
            {
                lock (SyncCollectorThread)
                {
                    datapointValuesOfDataViews = value;
                }
            }
        }

        /// <summary>
        /// Called when the service is being used to push the idle shutdown further away.
        /// </summary>
        public static void ResetShutdownCounter()
        {
            lock (ShutdownCounterSyncObj)
                ShutdownCounter = ShutdownCounterStartValue;
        }

        /// <summary>
        /// Returns true only once the counter is below zero, so with a start value of 3000 and
        /// steps of 500 the seventh call fires, about 3.5 seconds of idle.
        /// </summary>
        public static bool DecShutDownCounterAndCheckIfZero(int DecValue)
        {
            lock (ShutdownCounterSyncObj)
            {
                ShutdownCounter -= DecValue;
                return ShutdownCounter < 0;
            }
        }


        // Synchronisierung für verschiedene kritische Zugriff in Verbindung mit dem CollectorThread.
        private readonly object SyncCollectorThread = new object();                     
        // Synchronisierung für DatapointValuesOfDataViews.
        public object SyncDatapointValuesOfDataViews = new object();                     

        /// <summary>
        /// Dataviews, deren Datenpunkte gerade nicht von irgendeinem Datenanforderer genutzt werden,
        /// i.e. ihren Metadatensatz bisher nicht per "ReqData"-Anforderung abgefragt haben, werden nach 
        /// einem gewissen Zeitabstand zum letzten Zugriff wieder von der Liste der abzufragenden Datenpunkte gelöscht!
        /// </summary>
        List<DataView_DataPoints> ExpiredList = new List<DataView_DataPoints>();
        
        /// <summary>
        /// Normaler Konstruktor. 
        /// </summary>
        public DataCollector()
        {
            // Einlesen des Configfiles.
            OBRINO = new OBRINO_Config();
            System.Exception Ex;            
            // A missing or broken OBRINO.XML is fatal: the exception is thrown from the constructor,
            // so no half-configured collector exists.
            Ex = OBRINO_Config.Load(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location).ibksl() + "CONFIG\\OBRINO.XML", out OBRINO);
            if (Ex != null)
                throw Ex;
            DatapointValuesOfDataViews = new SortedList<DataviewID, DataView_DataPoints>();
        }

        /// <summary>
        /// Ermittelt für die spezifizierte DataView und den zugehörigen Gerätespeicher ein DeviceDataViewPointsPair-Objekt 
        /// in dem alle aktuellsten Werte der zugehörigen Datenpunkte hinterlegt sind.
        /// </summary>
        /// <param name="DeviceId">Die Id (1-16) des Gerätespeicher, dem die DataView zugeordnet wurde.</param>
        /// <param name="DataviewId">Die Id (z.B. 3 für Dateview 3")  der DataView.</param>
        /// <returns>Liefert das zugehörige DataView_DataPoints-Objekt.</returns>
        public DataView_DataPoints GetDataViewDatapoints(byte DeviceId, int DataviewId)
        {
            // Linear search: the key holds the dataview ID string, but the caller passes a number,
            // so each entry's ID is parsed (for example "DV03" gives 3) before comparing.
            lock(SyncDatapointValuesOfDataViews)
                foreach (DataView_DataPoints DVP in DatapointValuesOfDataViews.Values)
                {
                    int DV;
                    if ((int.TryParse(SWTOOLS.swtools.GetEintrag(DVP.DataView.ID, 0, "DV", "", true), out DV)) &&
                        (DeviceId == DVP.DeviceId) &&
                        (DV == DataviewId))
                    {
                        return DVP;
                    }
                }
            return null;
        }

        /// <summary>
        /// Startet den DataCollector-Thread.
        /// </summary>
        /// <param name="Con_Setup">(optional) Mit der Angabe des Parameters wird ConnnectionSettings nicht von der Datei eingelesen
        /// sondern direkt uubergeben.</param>
        /// <returns>Evtl. Fehlerexception beim Starten des Threads.</returns>
        public Exception Start(ConnectionSetup Con_Setup = null)
        {

            // Falls der Thread läuft, muss erst gewartet werden ...
            while ((CollectorThread != null) && CollectorThread.IsAlive)
                Thread.Sleep(1);

            // The flag must be cleared before the new thread starts, otherwise a previous Stop
            // would end the new loop at once.
            AbortCollectorThread = false;
            CollectorThread = new Thread(DoDataCollect);
            CollectorThread.Name = "CollectorThread";
            try
            {
                // Lesen der Verbindungseinstellungen aus dem Configurations-File.
                if (Con_Setup != null)
                    ConSetup = Con_Setup;
                else
                {
                    // Loading into a fresh object means a failed load leaves defaults in ConSetup,
                    // but Start returns the error and the thread is not started.
                    ConSetup = new ConnectionSetup();
                    Exception EX = ConSetup.Load();
                    if (EX != null) return EX;
                }
                switch (ConSetup.ModbusConnectionType)
                {
                    case ModBusConnectionType.Serial:
                        mbClient = new ModbusClient(ConSetup.COMPort, ConSetup.Parity, ConSetup.StopBits, ConSetup.Baudrate);
                        break;
                    case ModBusConnectionType.SerialviaTCP:
                        // The boolean selects Modbus RTU framing over the TCP socket for the
                        // Ethernet-to-RS485 converter; false below selects Modbus TCP framing.
                        mbClient = new ModbusClient(ConSetup.IPAddr, (int)ConSetup.Port, true);
                        break;
                    case ModBusConnectionType.TCP:
                        mbClient = new ModbusClient(ConSetup.IPAddr, (int)ConSetup.Port, false);
                        break;
                    default:
                        // Unknown connection types fall back to a serial connection.
                        mbClient = new ModbusClient(ConSetup.COMPort, ConSetup.Parity, ConSetup.StopBits, ConSetup.Baudrate);
                        break;

                }
                CollectorThread.Start();
                return null;
            }
            catch (Exception Ex)
            {
                return Ex;
            }
        }

        /// <summary>
        /// Anhalten des DataCollector-Threads.
        /// </summary>
        public void Stop()
        {
            // Join blocks until the loop sees the flag, which can take one full read cycle plus
            // the 500 ms pause; Stop before Start throws because CollectorThread is still null.
            // A thread that Start created but did not start (no CONSETUP.XML) is not joined.
            AbortCollectorThread = true;
            if (CollectorThread.IsAlive)
                CollectorThread.Join();
        }


        /// <summary>
        /// Fügt eine Dateview (plus assoziierte Datenpunkte, denen Datapointvalue-Objekte zugeordnet werden)
        /// in die DatapointValuesOfDataViews-Struktur ein, so dass diese für das Auslesen und von Webprogrammen
        /// Bereitstellen vorgesehen wird.
        /// </summary>
        /// <param name="DeviceId">Der Gerätespeicher, zu dem die Datenview gehört.</param>
        /// <param name="DV">Die Datenview.</param>
        public void AddDataView(byte DeviceId, DataView DV)
        {
            lock (SyncDatapointValuesOfDataViews)
            {
                // A value object is built for every datapoint even if the view is already
                // registered; in that case the new object is discarded and the existing values and
                // timestamps are kept.
                DataView_DataPoints DVpoints = new DataView_DataPoints(DeviceId, DV);
                // generieren der Datapointvalue-Objekte, die jeweils einem Datenpunkt zugeordnet werden.
                foreach (RegisterRangeDescription RRD in DV.RegisterRangeDescriptions)
                    foreach (Datapoint DP in RRD.Datapoints)
                    {
                        // NaN with status Undefined marks a value that has never been read, distinct
                        // from a read error.
                        DVpoints.DpValues.Add(DP, new DatapointValue(DVpoints) { Dp = DP, Status = ReadStatus.Undefined, TimestampTryRead = DateTime.MinValue, TimestampValidRead = DateTime.MinValue, Value = double.NaN  });
                    }
                // The key combines device and dataview, so the same dataview can be collected for
                // several devices at once.
                DataviewID dvid = new DataviewID(DeviceId, DV.ID);
                if (!DatapointValuesOfDataViews.ContainsKey(dvid))
                    DatapointValuesOfDataViews.Add(dvid, DVpoints);
            }
        }

        /// <summary>
        /// Wie "AddDataView(byte DeviceId, DataView DV)", jedoch wird hier nicht das direkte Dataview-Objekt spezifiziert,
        /// sondern lediglich die Dataviewid und das zugehörige Dataview-Objekt aus der Dataviewkonfigurationsdatei (siehe DataViewConfiguration.xml)
        /// herausgesucht.
        /// </summary>
        /// <param name="DeviceId">Der Gerätespeicher, zu dem die Datenview gehört.</param>
        /// <param name="DataviewId">Die Datenview id (1-n), d.i. die "Dataview nn" aus der Konfigurationsdatei.</param>
        /// <returns>Liefert true, wenn DataviewId lt. Konfigurationsdatei existiert.</returns>
        public bool AddDataView(byte DeviceId, int DataviewId)
        {
            // Returns false without change if the configuration has no dataview with this number.
            DataView DV = OBRINO.GetDataView(DataviewId);
            if (DV != null)
                AddDataView(DeviceId, DV);
            return (DV != null);
        }

        /// <summary>
        /// Entfernt eine Dataview (plus assoziierte Datenpunkte, denen Datapointvalue-Objekte zugeordnet werden)
        /// aus der DatapointValuesOfDataViews-Struktur.
        /// </summary>
        /// <param name="DeviceId">Der Gerätespeicher, zu dem die Datenview gehört.</param>
        /// <param name="DV">Die Datenview.</param>
        public void RemoveDataView(byte DeviceId, DataView DV)
        {
            // Removing a view that is not registered is a no-op.
            lock (SyncDatapointValuesOfDataViews)
                DatapointValuesOfDataViews.Remove(new DataviewID(DeviceId, DV.ID));
        }

        /// <summary>
        /// Zyklische Datenabfrage aus der Modbus.
        /// </summary>
        private void DoDataCollect()
        {
            LogText.Write_Line(Loglevel.Debug, "DataCollector-Thread gestartet!", TimeMode.Time_Date_ms);
            // Der Zeitpunkt des letzten Reconnects.
            DateTime LastReconnect = DateTime.MinValue;
            // Shutdownstatue
            bool DoShutdown = false;
            // A pass takes at least 500 ms: reconnect attempt, one read of all views, then the
            // pause.
            while (!AbortCollectorThread)
            {
                // Wenn nicht verbunden, jedoch Datenpunkte zum Auslesen vorliegen, wird alle 5 Sekunden
                // versucht, wieder eine Verbindung herzustellen.
                if ((!mbClient.Connected) && 
                    (DatapointValuesOfDataViews.Count > 0) &&
                    (DateTime.Now > LastReconnect.AddSeconds(5)))
                {
                    // Reconnect is tried only when views are waiting and at most every 5 seconds,
                    // so an unreachable device is not hammered and no connection is held when
                    // nothing is requested.
                    if (mbClient.Connect())
                        LogText.Write_Line(Loglevel.Info, "Verbindung erfolgreich hergestellt!", TimeMode.Time_Date_ms);
                    else
                        LogText.Write_Line(Loglevel.Info, "Verbindung konnte nicht hergestellt werden!", TimeMode.Time_Date_ms);
                    LastReconnect = DateTime.Now;
                }
                if (mbClient.Connected)
                {
                    // False means every view has expired, so the link is dropped until a new view
                    // is added.
                    if (!ReadDatapoints())
                    {
                        mbClient.Disconnect();
                        LogText.Write_Line(Loglevel.Info, "Verbindung getrennt!", TimeMode.Time_Date_ms);
                    }
                }
                else
                    SetDatapointStatusIfNotConnected();

                // Erst mal 500 ms Pausieren.
                Thread.Sleep(500);

                // A timeout of zero or less disables the idle shutdown completely.
                if (OBRINOTools.Param_ServerShutdownTimeout > 0)
                {
                    // Subtracts the 500 ms pause only, so the real idle time is somewhat longer
                    // than the configured timeout because reads add to each pass.
                    if (DecShutDownCounterAndCheckIfZero(500))
                    {
                        // Wenn ein shutdown-timeout definiert wurde und der ZEitpunkt, wo die Zeit abgelaufen ist, erreicht wurde, muss der Server heruntergefahren werden.
                        DoShutdown = true;
                        break;
                    }
                }
            }

            // Ende des DataCollector Threads.
            mbClient.Disconnect();
            LogText.Write_Line(Loglevel.Debug, "DataCollector-Thread beendet!", TimeMode.Time_Date_ms);

            // Beenden wegen Timeout?
            if (DoShutdown)
            {
                AssemblyName AN = Assembly.GetEntryAssembly().GetName();
                LogText.Write_Line(Loglevel.Info, string.Format("{0} V{1} beendet", AN.Name, AN.Version), TimeMode.Time_Date_ms);
                // Ends the whole process, not only this thread; whoever is blocked in Stop never
                // returns.
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Wenn aktuell die Verbindung zum ModBus unterbrochen ist, werden alle eingetragenen Datenpunkte
        /// dementsprechend gekennzeichnet.
        /// </summary>
        private void SetDatapointStatusIfNotConnected()
        {
            lock (SyncDatapointValuesOfDataViews)
            {
                foreach (DataView_DataPoints DVD in DatapointValuesOfDataViews.Values)
                {
                    DataviewID dvid = new DataviewID(DVD.DeviceId, DVD.DataView.ID);
                    foreach (RegisterRangeDescription RRG in DVD.DataView.RegisterRangeDescriptions)
                        foreach (Datapoint DP in RRG.Datapoints)
                        {
                            // Keys are rebuilt from the entry being iterated, so this lookup
                            // always finds the same entry; values only get reset when the
                            // datapoint is present in DpValues.
                            if (DatapointValuesOfDataViews.ContainsKey(dvid) &&
                                DatapointValuesOfDataViews[dvid].DpValues.ContainsKey(DP))
                            {
                                DatapointValuesOfDataViews[dvid].DpValues[DP].Value = double.NaN;
                                DatapointValuesOfDataViews[dvid].DpValues[DP].Status = ReadStatus.ServerError;
                                DatapointValuesOfDataViews[dvid].DpValues[DP].TimestampTryRead = DateTime.Now;
                                // Anzeige des gelesenen Datenpunktwerts.
                                LogText.Write_Line(Loglevel.Debug_Raw, DatapointValuesOfDataViews[dvid].DpValues[DP].ToString(), TimeMode.Time_Date_ms);
                            }

                        }
                }
            }
        }

        /// <summary>
        /// Liest die gerade aktuell gewünschten Register-Ranges aus dem modBus aus.
        /// </summary>
        /// <returns>true=alles ok, false=Ende des DataCollector-Threads erfolgt.</returns>
        private bool ReadDatapoints()
        {
            // Expired views are still read in this pass and removed only afterwards, because the
            // list cannot be changed while it is being enumerated.
            ExpiredList.Clear();
            lock (SyncDatapointValuesOfDataViews)
            {
                foreach (DataView_DataPoints dvps in DatapointValuesOfDataViews.Values)
                {
                    // D.h. es wurde seit mehreren Sekunden kein Zugriff mehr auf die Datenpunkte dieser Dataview vorgenommen!
                    if (dvps.Expired)
                        ExpiredList.Add(dvps);
                    DataviewID dvid = new DataviewID(dvps.DeviceId, dvps.DataView.ID);
                    foreach (RegisterRangeDescription rrg in dvps.DataView.RegisterRangeDescriptions)
                    {
                        ReadDatapointsOfRegisterRange(dvps, dvid, rrg);
                    }
                }
            }
            // Erst ausserhalb vom Lock die "expired"-Eigenschaft der Dataviews entfernen, um evtl. Deadlocks zu vermeiden.
            if (ExpiredList.Count > 0)
            {
                // Removal runs after all reads, so views expiring during this pass are caught next
                // time.
                lock (SyncDatapointValuesOfDataViews)
                {
                    foreach (DataView_DataPoints dvps in ExpiredList)
                    {
                        datapointValuesOfDataViews.Remove(new DataviewID(dvps.DeviceId, dvps.DataView.ID));
                        LogText.Write_Line(Loglevel.Debug, string.Format("Datenpunkte von Dataview {0} \"{1}\" wurden entfernt!", dvps, dvps.DataView.Name), TimeMode.Time_Date_ms);
                    }
                }
            }
            // Wenn kein einziger Austragseintrag in DatapointValuesOfDataViews-Struktur mehr vorliegt, die Verbindung mit dem Device trennen.
            return (DatapointValuesOfDataViews.Count > 0);
        }

        /// <summary>
        /// Liest den Registerbereich eines Geräts aus und bestückt die vorliegenden Datenpunktfelder mit den gelesenen Werten.
        /// </summary>
        /// <param name="dvps">Das Dataview (von mehreren Geräten).</param>
        /// <param name="dvid">Eindeutige Dataview-ID.</param>
        /// <param name="rrg">Die Datenpunkte (von einem Gerät).</param>
        private void ReadDatapointsOfRegisterRange(DataView_DataPoints dvps, DataviewID dvid, RegisterRangeDescription rrg)
        {
            try
            {
                // The device ID is used as the Modbus unit address.
                int[] components = mbClient.ReadHoldingRegisters(rrg.StartAddr, rrg.RegisterCount, dvps.DeviceId);
                foreach (Datapoint DPoint in rrg.Datapoints)
                {
                    double ConvertedValue = double.NaN;
                    switch (DPoint.DataType)
                    {
                        case DataType.Int16:
                            // Casting the raw register to Int16 reinterprets it as signed, so
                            // 0xFFFF gives -1, while the Uint16 case below gives 65535.
                            ConvertedValue = (Int16)components[DPoint.Offset];
                            break;
                        case DataType.Uint16:
                            ConvertedValue = (UInt16)components[DPoint.Offset];
                            break;
                        case DataType.Int32:
                            // 32-bit values use LowHigh order: the register at Offset holds the
                            // low word and Offset+1 the high word.
                            ConvertedValue = ModbusClient.ConvertRegistersToInt32(components, ModbusClient.RegisterOrder.LowHigh, DPoint.Offset);
                            break;
                        case DataType.Uint32:
                            // Reinterprets the signed result as unsigned, so -1 gives 4294967295.
                            ConvertedValue = (UInt32)ModbusClient.ConvertRegistersToInt32(components, ModbusClient.RegisterOrder.LowHigh, DPoint.Offset);
                            break;
                        case DataType.Single:
                            ConvertedValue = ModbusClient.ConvertRegistersToFloat(components, ModbusClient.RegisterOrder.LowHigh, DPoint.Offset);
                            break;
                        case DataType.Reserved:
                            ConvertedValue = double.NaN;
                            break;
                        default:
                            if ((DPoint.DataType >= DataType.Uint32_Bit00) && (DPoint.DataType <= DataType.Uint32_Bit31))
                            {
                                int IVal = ModbusClient.ConvertRegistersToInt32(components, ModbusClient.RegisterOrder.LowHigh, DPoint.Offset);
                                // The bit number comes from the distance between the enum value
                                // and Uint32_Bit00, so Uint32_Bit05 tests bit 5; this relies on the
                                // Uint32_BitNN members being consecutive.
                                int IBit = DPoint.DataType - DataType.Uint32_Bit00;
                                // Bit datapoints are reported as 1 or 0; with value 0x24, bit 2
                                // gives 1 and bit 3 gives 0.
                                ConvertedValue = ((IVal & (1 << IBit)) != 0) ? 1 : 0;
                            }
                            else if ((DPoint.DataType >= DataType.Uint16_Bit00) && (DPoint.DataType <= DataType.Uint16_Bit15))
                            {
                                UInt16 UVal = (UInt16)components[DPoint.Offset];
                                int UBit = DPoint.DataType - DataType.Uint16_Bit00;
                                ConvertedValue = ((UVal & (1 << UBit)) > 0) ? 1 : 0;
                            }
                            else
                                ConvertedValue = double.NaN;
                            break;
                    }
                    // Eintrag des Wertes in das vorbereitete Objekt.
                    lock (SyncCollectorThread)
                    {
                        // The view may have been removed between the read and here, so the entry
                        // is looked up again before writing.
                        if (DatapointValuesOfDataViews.ContainsKey(dvid) &&
                            DatapointValuesOfDataViews[dvid].DpValues.ContainsKey(DPoint))
                        {
                            DatapointValue DPV = DatapointValuesOfDataViews[dvid].DpValues[DPoint];
                            DPV.Value = ConvertedValue;
                            DPV.Status = ReadStatus.Valid;
                            DPV.TimestampTryRead = DateTime.Now;
                            DPV.TimestampValidRead = DateTime.Now;
                            // Anzeige des gelesenen Datenpunktwerts.
                            LogText.Write_Line(Loglevel.Debug_Raw, DPV.ToString(), TimeMode.Time_Date_ms);
                        }
                    }

                }
            }
            catch (Exception Ex)
            {
                // A failed request marks every datapoint of the range with the same error status
                // and NaN, keeping TimestampValidRead from the last good read.
                foreach (Datapoint DPoint in rrg.Datapoints)
                {
                    // Eintrag dass hier gerade ein Fehler beim Datenpunktelesen aufgetreten ist.
                    if (DatapointValuesOfDataViews.ContainsKey(dvid) &&
                        DatapointValuesOfDataViews[dvid].DpValues.ContainsKey(DPoint))
                    {
                        DatapointValue DPV = DatapointValuesOfDataViews[dvid].DpValues[DPoint];
                        DPV.Value = double.NaN;
                        if (Ex is TimeoutException)
                            DPV.Status = ReadStatus.Timeout;
                        else if (Ex is IOException)
                        {
                            DPV.Status = ReadStatus.ServerError;
                            // An IOException triggers a reconnect for every datapoint of the
                            // range, not once per failure.
                            mbClient.Reconnect();
                        }
                        else
                            DPV.Status = ReadStatus.ReadError;
                        DPV.TimestampTryRead = DateTime.Now;
                        // Anzeige des gelesenen Datenpunktwerts.
                        LogText.Write_Line(Loglevel.Debug_Raw, DPV.ToString(), TimeMode.Time_Date_ms);
                    }

                }
            }
        }
    }
}
