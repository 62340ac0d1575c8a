/*
 * Runs a console service that polls data collectors for alarm records, stores them as raw alarms,
 * copies them into prepared alarm tables and keeps a per-alarm status list up to date. Main loads
 * and stores the configuration, sets up logging through init(), applies command-line overrides,
 * starts the communication module and opens the databases, then hands control to CollectAlarms.
 * CollectAlarms keeps one alarm request per compatible collector and restarts each request once it
 * finishes or fails, in a loop that polls once a second. Each batch goes through GetAlarms,
 * CopyNewRawAlarmsToPrepAlarms and UpdatePrepAlarmStatusTable in that order, all sharing one
 * in-memory status list. A life-check file is written at most every five seconds, and a key press
 * or a command file ends the loop.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using SWTOOLS;

using SWCOM;
using DB_Password;
using DataAccess_Base;
using DataAccess_Database;

using DataPreparerToolsAndDef;
using DataPrepare;
using DataPreparer_Config;

using TalriTra;

namespace AlarmCollectorApp
{
  /// <summary>
  /// Inside Program_AlarmCollector the name LogTextWriter resolves to the nested class declared
  /// there, so init() builds that nested writer and not this type.
  /// </summary>
  internal class LogTextWriter
  {
  }

  class Program_AlarmCollector
  {
    #region Constants
    /// <summary>
    /// Its TraceError level, read from the application config under the name "Debug", decides
    /// whether per-collector read errors and each heartbeat write are traced.
    /// </summary>
    private static TraceSwitch DebugSwitch = new TraceSwitch("Debug", "Debug Switch in Config file");
    private static string LogfileName = "TRACE.LOG";
    #endregion

    #region Variables
    /// <summary>
    /// Value from swtools.TimeToTime1980 for the last heartbeat write; it starts at 0, so the first
    /// WriteHeartBeat call writes the file.
    /// </summary>
    static uint LastHeartBeat = 0;
    /// <summary>
    /// Assigned in Main before the polling loop starts, because CheckCancel reads it on every pass.
    /// </summary>
    private static CommandFile FCommand;
    #endregion

    #region Class LogTextWriter
    /// <summary>
    /// Trace sink that appends each line to TRACE.LOG in the data directory, rolls the file over
    /// once it grows too large, and echoes lines to the console.
    /// </summary>
    public class LogTextWriter : TextWriter
    {


      #region Constants
      /// <summary>
      /// Size limit in bytes; a file larger than 20,000,000 bytes is moved aside before the next
      /// line is written.
      /// </summary>
      private const int MaxLength = 20000000;
      #endregion

      #region Variables
      string FilePath;
      #endregion

      #region Constructor
      /// <summary>
      /// Reads swtools.DataDir, so init() must set DataDir before it creates this writer.
      /// </summary>
      public LogTextWriter()
      {
        //Logdatei - soll im Releasefall im gleichen Verzeichnis liegen

        FilePath = SWTOOLS.swtools.DataDir + LogfileName;
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
      }
      #endregion

      #region Public Properties
      public override System.Text.Encoding Encoding
      {
        get { return System.Text.Encoding.UTF8; }
      }
      #endregion

      #region Public Methods
      /// <summary>
      /// Only this overload writes to the file; the base class's other Write overloads end in
      /// TextWriter.Write(char), which does nothing.
      /// </summary>
      public override void WriteLine(string value)
      {
        //Logdatei - soll im Releasefall im gleichen Verzeichnis liegen
        try
        {

          if (File.Exists(FilePath) == true)
          {
            FileInfo FI = new FileInfo(FilePath);
            // For TRACE.LOG the backup name is TRACE_OLD.LOG in the same folder, so only one
            // earlier file is kept.
            if (FI.Length > MaxLength)
            {
              //Backup machen
              string extension = Path.GetExtension(FilePath);
              string name = Path.GetFileNameWithoutExtension(FilePath);
              string path = Path.GetDirectoryName(FilePath);

              string backuppathname = Path.Combine(path, name) + "_OLD" + extension;
              // Any earlier backup is deleted first so that File.Move does not fail on an existing
              // target; a failed delete is ignored, and a failing Move then lands in the outer
              // catch.
              try
              {
                File.Delete(backuppathname);
              }
              catch (Exception)
              {
              }
              File.Move(FilePath, backuppathname);
            }
          }
          // This check runs again after the move, so a freshly rolled-over log starts with the
          // header line before the new entry.
          if (File.Exists(FilePath) == false)
          {
            using (StreamWriter w = File.AppendText(FilePath))
            {
              //	Add some text to the file.
              w.WriteLine(string.Format("*** Logfile gestartet am {0} ***", DateTime.Now));
              w.WriteLine(value);
            }
          }
          else
          {
            // Console echo happens only on this branch, so the line that starts a new file is not
            // echoed.
            using (StreamWriter w = File.AppendText(FilePath))
            {
              w.WriteLine(value);
              Console.WriteLine(value);
            }
          }
        }
        catch (Exception)
        {
          // Every error ends here: the line is dropped and the directory is recreated so that the
          // next call can succeed.
          Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        }
      }

      #endregion
    }
    #endregion

    #region Constants
    /// <summary>
    /// Given to DB_password to obtain the Firebird password for the fixed database user.
    /// </summary>
    private const string key = "<db-password-key>";

    #endregion

    #region MAIN

    /// <summary>
    /// Each failure before the database step returns early; once the databases are open, the nested
    /// finally blocks disconnect them and then stop the communication module, on every exit path.
    /// </summary>
    static void Main(string[] args)
    {
      // Handle Unhandled Exceptions
      AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

      // The life-check is written once the command folder exists, before the rest of the setup, so a
      // slow startup does not look like a dead service.
      string Command_Path = FTools.GetSystempfad() + @"KONFIGPRGDATA\DATAPREPARER\";
      if (!Directory.Exists(Command_Path))
        Directory.CreateDirectory(Command_Path);
      // Called before any configuration is read; later calls come from the polling loop and are
      // throttled to one write every five seconds.
      WriteHeartBeat();
      FCommand = new CommandFile(Command_Path + "DATAPREPARER.INI", "DATAPREPARER.INI");

      // The folder of the Firebird PREP database path is created whatever database type the
      // configuration chooses, because the configuration is loaded only afterwards.
      string pathtodummy = Path.GetDirectoryName(DataPreparerTools.GetDataBasePath(DB_Type.FIREBIRD, DB_PREPRAW.PREP));
      if (!Directory.Exists(pathtodummy))
        Directory.CreateDirectory(pathtodummy);

      DataPreparer_Config.DatapreparerConfig config;
      // When loading fails, the code carries on with the configuration it got back; this message
      // goes out before init() adds the log listener, so it does not reach TRACE.LOG.
      Exception ex = DataPreparer_Config.DatapreparerConfig.LoadConfig(out config);
      if (ex != null)
        Trace.WriteLine(string.Format(@"Fehler beim Laden der Konfiguration! Standardkonfiguration wird verwendet!" + "\n{0}", ex));

      bool close;

      #region Password version for Firebird
      // For Firebird the user name and password in the configuration are replaced before it is
      // stored.
      if (config.DB_Type == DB_Type.FIREBIRD)
      {
        config.DB_UserName = "garneno";
        DB_password db_pw = new DB_password(key);
        config.DB_Password = db_pw.Get_Firebird_PW_For_User_GARNENO();

      }
      #endregion

      //Erstell Config-Datei, falls diese nicht existiert
      ex = DataPreparer_Config.DatapreparerConfig.StoreConfig(config);
      // Storing writes the configuration back, creating the file if it is missing; a failure ends
      // the program before logging is set up.
      if (ex != null)
      {
        Trace.WriteLine(@"FEHLER! Beim Laden der AlarmCollector-Konfigurationsdatei (DATAPREPARER.XML) ist folgender Fehler aufgetreten:" + "\n" + ex.Message);
        return;
      }

      // From here on, Trace output also goes to TRACE.LOG.
      init();

      Trace.WriteLine(string.Format("Verwendete Einstellungen:" + "\n{0}", config));
      Trace.WriteLine(string.Empty);

      // Command-line overrides are applied after the configuration has been stored, so they affect
      // only this run and are not written back.
      ex = CheckCommandLineParams(config, args, out close);
      if (ex != null)
      {
        Trace.WriteLine(@"FEHLER! Beim Verarbeiten der Komandozeilenparameter ist folgender fehlerhaft aufgetreten:" + "\n" + ex.Message);
        return;
      }
      DataPreparerTools.SetCulture(config.Culture);

      //Standard-Start um kommunizieren zu können
      SWCOM_Local SWC = new SWCOM_Local();
      Trace.WriteLine(string.Format(@"{0}: Gerätebaum wird gelesen...", DateTime.Now));
      // The device tree is read from the local file and limited by the DS filter, which may have
      // been merged with the command-line filter just before.
      ex = SWC.Start(DeviceTreeSource.LocalFile, config.DS_Filter);
      if (ex != null)
      {
        Trace.WriteLine(@"FEHLER! Beim Starten des Kommunikationsmoduls ist folgender Fehler aufgetreten:" + "\n" + ex.Message);
        return;
      }

      Trace.WriteLine(string.Format(@"{0}: OK! Gerätebaum erfolgreich eingelesen! folgende Datensammler werden überwacht:", DateTime.Now));
      // Only EMIS1500-compatible collectors are listed, which matches the ones CollectAlarms
      // polls.
      foreach (Datensammler DS in SWC.DeviceTree.DSList)
      {
        if (FTools.isEMIS1500_Compatible(DS.TypNr))
          Trace.WriteLine(string.Format("  DS{0:00}:{1}", DS.ID, DS.Name));
      }

      //Datenbank-Verbindung
      try
      {
        IFRAKONET_DataAccess DA = new DataAccessDatabase();
        ex = DA.Connect_All();
        if (ex != null)
        {
          Trace.WriteLine(@"FEHLER! Beim Öffnen der Datenbank ist folgender Fehler aufgetreten:" + "\n" + ex.Message);
          return;
        }
        Trace.WriteLine(string.Format(@"{0}: OK! Verbindung zu den Datenbanken erfolgreich hergestellt!", DateTime.Now));

        try
        {
          //Read/Write DB-Description and update DB-Colums of all Channels depending on device-tree
          //Read: From XmlFile
          //Write: To DB
          //Matching: Determine and remove channels that are not present in TP
          //Update: Overwrite AName and AUnit from TP
          SortedList<uint, uint> ImportedSysIds = null;
          // The description table is matched against the device tree before collecting starts, so
          // the alarm tables refer to the current channels.
          ex = DataImport.Match_DescriptionTable_With_DeviceTree(DA, config.DS_Filter, config.OnlyChannels, config.ReadNamesAndUnits, config.Delete_Mode, ImportedSysIds);
          if (ex != null)
          {
            // A user cancellation ends the program without an error message; the finally blocks
            // still disconnect and stop the module.
            if (ex is DataPreparerCanceledByUserException)
              return;
            //DLL Failiure
            Trace.WriteLine(string.Format(@"{0}: Fehler beim Abgleichen der Datenpunktbeschreibung:" + "\n{1}", DateTime.Now, ex));
            return;
          }

          //eigentliche Aufgabe des AlarmCollectors ausführen:
          Trace.WriteLine(string.Format(@"{0}: Überwachung der Datensammler läuft...", DateTime.Now));
          // Blocks until cancellation is requested or a request cannot be restarted.
          ex = CollectAlarms(SWC, DA);
          Trace.WriteLine(string.Format(@"{0}: Überwachung der Datensammler wurde beendet!", DateTime.Now));
          if (ex != null)
          {
            //DLL Failiure
            Trace.WriteLine(@"FEHLER! Beim Sammlern der Alarme ist folgender Fehler aufgetreten:" + "\n" + ex.Message);
            return;
          }
          //Verbindung schließen
        }
        finally
        {
          // Runs whether collecting ended normally, by cancellation or with an exception, as long
          // as the database object was created.
          Trace.WriteLine(string.Format(@"{0}: Verbindung zu den Datenbanken wird getrennt...", DateTime.Now));
          DA.Disconnect_All();
          Trace.WriteLine(string.Format(@"{0}: Verbindung zu den Datenbanken wurde erfolgreich getrennt!", DateTime.Now));
        }
      }
      finally
      {
        // Stopping the module and removing the handler also happen when the database connection
        // could not be opened.
        Trace.WriteLine(string.Format(@"{0}: Das Kommunikationsmodul wird beendet...", DateTime.Now));
        SWC.Stop();
        Trace.WriteLine(string.Format(@"{0}: Das Kommunikationsmodul wurde beendet!", DateTime.Now));

        //Unregister eventhandler
        AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

        Trace.WriteLine(DateTime.Now.ToString() + string.Format(" *** AlarmCollector V{0} beendet! ***", swtools.GetMainAssemblyName().Version.ToString()));
      }
    }

    #endregion

    #region CollectAlarms
    /// <summary>
    /// Returns null after a requested cancel, or the first error from starting an alarm request or
    /// from reading the initial status list; errors while handling a finished batch are only traced
    /// and the loop goes on.
    /// </summary>
    private static Exception CollectAlarms(SWCOM_Local SWC, IFRAKONET_DataAccess DA)
    {
      // One running alarm request per compatible collector, keyed by collector ID.
      SortedList<ushort, EMIS_AlarmProtokoll> EAPs = new SortedList<ushort, EMIS_AlarmProtokoll>();
      // Holds every collector ID from the device tree, compatible or not, and limits the console
      // alarm list; SortedList.Add throws if an ID appears twice.
      SortedList<ushort, ushort> UsedIDs = new SortedList<ushort, ushort>();
      Exception ex = null;
      RAW_Alarm LastRawAlarm = null;
      // Lives for the whole loop and is handed by reference to the status update and to the
      // acknowledgement check, so all of them work on the same list.
      SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status> AlarmStatusList = new SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status>();

      foreach (Datensammler DS in SWC.DeviceTree.DSList)
      {
        UsedIDs.Add(DS.ID, DS.ID);
        EMIS_AlarmProtokoll EAP = null;
        DateTime StartTimestamp = DateTime.MinValue;
        ushort StartRefId = 0;
        if (!FTools.isEMIS1500_Compatible(DS.TypNr))
          continue;
        // With no stored raw alarm the request starts at DateTime.MinValue and reference ID 0, so
        // reference ID 1 is asked for.
        ex = DA.Read_LastRawAlarm((uint)DS.ID, out LastRawAlarm);
        if (ex == null)
        {
          StartTimestamp = LastRawAlarm.Alarm_Timestamp;
          StartRefId = LastRawAlarm.Ref_Id;
        }

        // The request asks for alarms after the last stored one: for a last stored reference ID of
        // 41, reading starts at 42 from that timestamp.
        ex = SWC.StartGetEMISAlarms((byte)DS.ID, StartTimestamp, (ushort)(StartRefId + 1), ref EAP);
        if (ex != null) 
          return ex;

        // Keyed by the DS ID the request reports; a second request with the same ID would make Add
        // throw.
        EAPs.Add(EAP.DSid, EAP);
      }


      //Hole als erstes die akteuelle Alarmstatus-Liste von der DB
      ex = DA.Read_PrepAlarmStatusList(0, ref AlarmStatusList);
      if (ex != null)
        return ex;

      bool cancel = false;

      // The body always runs at least once, so after a cancel request one more pass is made with
      // Abbruch set on every request before the loop ends.
      do
      {
        Thread.Sleep(1000);
        bool success = true;

        bool HasNewAlarms = false;

        //Cancel Handling
        cancel = CheckCancel(string.Empty);
        // Requests that are still running are left alone; only finished or failed ones are handled
        // and restarted in this pass.
        foreach (KeyValuePair<ushort, EMIS_AlarmProtokoll> KVP in EAPs)
        {
          EMIS_AlarmProtokoll EAP = KVP.Value;
          if (cancel == true)
            EAP.Abbruch = true;
          // A negative status marks a failed read; it stops this pass's heartbeat and the request
          // is restarted below with its previous start point.
          if (EAP.Status < 0)
          {
            success = false;
            if (DebugSwitch.TraceError) Trace.WriteLine(string.Format("{0}, Fehler {1} beim Lesen von DS{2:00}!", DateTime.Now, EAP.Status, EAP.DSid));
          }

          if (EAP.Status == AuftragsStatus.Finished || EAP.Status < 0)
          {
            if (EAP.Status == AuftragsStatus.Finished)
            {
              if (EAP.AlarmStrings.Count > 0)
              {
                //Alarme aus den Strings holen
                List<RAW_Alarm> Alarms;
                // The list holds every line that parsed, even when an error is returned, so parsed
                // alarms are still stored.
                ex = GetAlarms(EAP, out Alarms);
                if (Alarms.Count > 0)
                {
                  // Existing rows are updated, so alarms that come back again after a restart do
                  // not make the write fail.
                  ex = DA.Write_RawAlarms(Alarms, DBImportMode.Insert_or_UpdateWhenExists);
                  if (ex == null)
                  {
                    //Kopiere neue Alarme von der RAW_ALARM-Tabelle in die PREP_ALARM-Tabelle
                    List<PREP_Alarm> NewPrepAlarmsOfAllDS;
                    // Runs over all collectors, not only the one whose request finished.
                    ex = CopyNewRawAlarmsToPrepAlarms(DA, out NewPrepAlarmsOfAllDS);
                    if (ex != null)
                    {
                      Trace.WriteLine(string.Format("{0}: Beim Kopieren der neuen Alarme von Tabelle RAW_ALARM in PREP_ALARM ist folgender Fehler aufgetreten:" + "\n{1}", DateTime.Now, ex.Message));
                    }
                    else
                    {
                      // HasNewAlarms is set even when the status update fails, so the console list
                      // is printed from the in-memory status.
                      ex = UpdatePrepAlarmStatusTable(DA, NewPrepAlarmsOfAllDS, ref AlarmStatusList);
                      HasNewAlarms = true;

                      if (ex != null)
                      {
                        Trace.WriteLine(string.Format("{0}: Beim Aktualisieren der Alarmstatus-Tabelle folgender Fehler aufgetreten:" + "\n{1}", DateTime.Now, ex.Message));
                      }
                    }
                  }
                  else
                  {
                    Trace.WriteLine(string.Format("{0}: Beim Schreiben der gelesenen Alarme in Tabelle RAW_ALARM ist folgender Fehler aufgetreten:" + "\n{1}", DateTime.Now, ex.Message));
                    // After a failed raw write the request's Alarmcounter is set back to 0 before
                    // it is restarted.
                    EAP.Alarmcounter = 0;
                  }
                }
              }
            }
            // The next request starts from the newest raw alarm now in the database, which takes
            // in what was just written.
            if (EAP.Status == AuftragsStatus.Finished)
            {
              //Nächste Alarme abfragen
              ex = DA.Read_LastRawAlarm((uint)EAP.DSid, out LastRawAlarm);
              if (ex == null)
              {
                EAP.TBeginUTC = LastRawAlarm.Alarm_Timestamp;
                EAP.Refid = LastRawAlarm.Ref_Id;
              }
              else
              {
                // Falls back to 1 January 2000 and reference ID 0, so the whole log from that date
                // is requested again.
                EAP.TBeginUTC = new DateTime(2000, 1, 1);
                EAP.Refid = 0;
                Trace.WriteLine(string.Format("{0}: Beim Lesen des letzten Alarms von DS{1:00} aus der Tabelle RAW_ALARM ist folgender Fehler aufgetreten:" + "\n{2}", DateTime.Now, EAP.DSid, ex.Message));
                Trace.WriteLine(string.Format("Es werden deshalb alle Alarm von DS{0:00} ab {1} gelesen!", EAP.DSid, EAP.TBeginUTC));
              }
            }
            else
              Trace.WriteLine(string.Format("{0}: Der Datensammler DS{1:00} ist nicht erreichbar und wird deshalb ignoriert! Gemeldeter Status: {2}",DateTime.Now, EAP.DSid, EAP.Status));


            // A failed request keeps its old TBeginUTC and Refid and is restarted with them; a
            // start error ends CollectAlarms.
            ex = SWC.StartGetEMISAlarms((byte)EAP.DSid, EAP.TBeginUTC, EAP.Refid, ref EAP);
            if (ex != null)
              return ex;
          }
        }

        // The heartbeat is written only when no request was in an error state during this pass.
        if (success == true)
          WriteHeartBeat();
        else
        {
          if (DebugSwitch.TraceError) Trace.WriteLine(string.Format("{0}: Fehler beim Lesen eines DS", DateTime.Now));
        }

        if (HasNewAlarms == true)
        {
          HasNewAlarms = false;
          ShowAktiveAlarmsInConsole(ref AlarmStatusList, UsedIDs);
        }

        //Alarme, welche in die Tabelle RAW_ALARM reingekommen sind, aber noch im den Tabellen der PREP-EMIS-DB stehen,
        //da diese Alarme vom PrepTool noch nicht quittiert wurden, müssen nun ebenfalls in die PREP-EMIS-DB eingetragen werden
        ex = DA.CheckForQuittedAlarmsInRawTableAndUpdatePrepTables(ref AlarmStatusList);
        // Runs every pass, with or without new alarms, and updates the shared status list by
        // reference.
        if (ex != null)
        {
          Trace.WriteLine(string.Format("{0}: Beim Übertragen der Quittierten Alarme in die PREP_EMIS-DB ist folgender Fehler aufgetreten:" + "\n{1}", DateTime.Now, ex));
        }
      } while (cancel == false);

      return null;
    }
    #endregion

    #region GetAlarms
    /// <summary>
    /// Turns each alarm text line of a finished request into a raw alarm record carrying the
    /// request's collector ID.
    /// </summary>
    private static Exception GetAlarms(EMIS_AlarmProtokoll EAP, out List<RAW_Alarm> Alarms)
    {
      Alarms = new List<RAW_Alarm>();
      Exception ex = null;
      foreach (string Line in EAP.AlarmStrings)
      {
        uint AId;
        uint SysId;
        ushort RefId;
        DateTime TBegin;
        string AText;
        ushort AStatus;
        ushort AGruppe;
        // A line that cannot be parsed is skipped. The other lines are still returned together
        // with the last parse error, so the caller can still store the lines that were parsed.
        Exception ParseEx = EAP.ParseLine(Line, out TBegin, out RefId, out AId, out SysId, out AText, out AStatus, out AGruppe);
        if (ParseEx == null)
        {
          // New raw alarms start with an empty acknowledging user.
          RAW_Alarm RA = new RAW_Alarm
          {
            Alarm_Timestamp = TBegin,
            Ds_Id = EAP.DSid,
            Alarm_Id = AId,
            Ref_Id = RefId,
            Alarm_Text = AText,
            Alarm_Status = AStatus,
            User_Quit = string.Empty,
            SysId = SysId,
          };

          Alarms.Add(RA);
        }
        else
        {
          Trace.WriteLine(string.Format("{0}: FEHLER! Beim Lesen des Alarmprotokolls von DS{1} ist folgender Fehler aufgetreten:" + "\n{2}", DateTime.Now, EAP.DSid, ParseEx.Message));
          ex = ParseEx;
        }

      }
      return ex;
    }
    #endregion

    #region CopyNewRawAlarmsToPrepAlarms
    /// <summary>
    /// Brings the prepared alarm table of every described collector up to date from the raw table
    /// and returns, through the out list, every alarm it copied across all collectors.
    /// </summary>
    private static Exception CopyNewRawAlarmsToPrepAlarms(IFRAKONET_DataAccess DA, out List<PREP_Alarm> NewPrepAlarmsOfAllDS)
    {
      NewPrepAlarmsOfAllDS = new List<PREP_Alarm>();
      SortedList<uint, DS_Description> DSs;
      // The out list starts empty, so on an early return the caller gets only what was collected
      // before the error.
      Exception ex = DA.Read_DsDescriptions(0, out DSs);
      if (ex != null)
        return ex;
      foreach (DS_Description DS in DSs.Values)
      {
        //Lese alle vorhandenen Alarme von der RAW-DB (immer ab dem letzen vorhandenen in der PREP-DB)
        PREP_Alarm PrepAlarmForReading;
        // The newest prepared alarm marks where copying picks up for this collector.
        ex = DA.Read_LastPrepAlarm(DS.DsId, out PrepAlarmForReading);
        List<PREP_Alarm> PrepAlarm = new List<PREP_Alarm>();
        // When no prepared alarm can be read, copying starts at 1 January 2000, reference ID 0 and
        // alarm ID 0.
        if (ex != null)
        {
          //letztern Alarm von der PREP_DB konnte nicht gelesen werden
          PrepAlarmForReading = new PREP_Alarm(null);
          PrepAlarmForReading.Ds_Id = (ushort)DS.DsId;
          PrepAlarmForReading.Alarm_Timestamp = new DateTime(2000, 1, 1);
          PrepAlarmForReading.Ref_Id = 0;
          PrepAlarmForReading.Alarm_Id = 0;
        }
        List<RAW_Alarm> RawAlarms;
        // Reading starts at the timestamp of the last prepared alarm, so alarms with that same
        // timestamp come back again and are filtered below.
        ex = DA.Read_RawAlarms(DS.DsId, PrepAlarmForReading.Alarm_Timestamp, DateTime.MaxValue, out RawAlarms);
        if (ex != null)
          return ex;

        foreach (RAW_Alarm RawAlarm in RawAlarms)
        {
          // With a last prepared alarm at 10:00:00 with reference ID 7, raw alarms at 10:00:00
          // with reference IDs 5 and 7 are skipped and reference ID 8 is copied; every raw alarm
          // with a later timestamp is copied whatever its reference ID.
          if (RawAlarm.Alarm_Timestamp == PrepAlarmForReading.Alarm_Timestamp &&
            RawAlarm.Ref_Id <= PrepAlarmForReading.Ref_Id) //wir haben ihn schon
            continue;

          PREP_Alarm PP = new PREP_Alarm(RawAlarm);

          Trace.WriteLine(string.Format("{0}: {1}", DateTime.Now, PP));
          PrepAlarm.Add(PP);
          NewPrepAlarmsOfAllDS.Add(PP);
        }

        // Writes happen per collector, so an error on a later collector leaves the earlier
        // collectors' writes in place.
        if (PrepAlarm.Count > 0)
          ex = DA.Write_PrepAlarms(PrepAlarm, DBImportMode.Insert_or_UpdateWhenExists);
        if (ex != null)
          return ex;
      }
      return null;
    }
    #endregion

    #region UpdatePrepAlarmStatusTable
    /// <summary>
    /// Applies new prepared alarms to the in-memory status list and writes the whole list to the
    /// database.
    /// </summary>
    private static Exception UpdatePrepAlarmStatusTable(IFRAKONET_DataAccess DA,
                                                        List<PREP_Alarm> NewAlarms,
                                                        ref SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status> AlarmStatusList)
    {
      Exception ex = null;

      //Erstelle einmalig, falls nicht vorhanden, fertige Liste mit aktiven Alarmen aus der RAWDB und speichere
      // diese in der Prep_AlarmStatusTable

      if (AlarmStatusList.Count == 0)
      {
        //die Liste war leer, entweder konnte sie nicht gelesen werden, dann liegt vermutlich ein fehler vor 
        // oder es stehen wirklich keine Alarmeeinträge in der Statusliste in der DB

        ex = DA.Read_PrepAlarmStatusList(0, ref AlarmStatusList);
        // An empty list is read from the database again before the code decides it really is
        // empty.
        if (ex != null)
          return ex;
        // Still empty means the status list has to be rebuilt: for each collector, every prepared
        // alarm since its last reset-all entry is replayed.
        if (AlarmStatusList.Count == 0)
        {
          //Lese letzen ResetAllAlarms-Indicator aus der DB, gehe von diesem aus die vorhandenen Alarme durch
          SortedList<ushort, PREP_Alarm> LastResetAlarmsList;
          ex = DA.ReadLastResetAllAlarmsEntries(out LastResetAlarmsList);
          if (ex != null)
            return ex;
          // Entries that are null are skipped, since a collector with no reset-all entry has
          // nothing to replay.
          foreach (PREP_Alarm LastReset in LastResetAlarmsList.Values)
          {
            if (LastReset == null)
              continue;
            List<PREP_Alarm> MissingAlarms;
            ex = DA.Read_PrepAlarms((uint)LastReset.Ds_Id, LastReset.Alarm_Timestamp, DateTime.MaxValue, out MissingAlarms);
            if (ex != null)
              return ex;
            AddOrUpdateAlarmsToAlarmStatus(DA, MissingAlarms, ref AlarmStatusList);
          }
        }
      }

      //Falls neue Alarme vorhanden sind, die Status-Liste aktualisieren und in die Datenbank schreiben
      if (NewAlarms.Count > 0)
        AddOrUpdateAlarmsToAlarmStatus(DA, NewAlarms, ref AlarmStatusList);

      // Runs even when there were no new alarms, so a rebuilt list is stored as well.
      ex = DA.Write_PrepAlarmStatusList(AlarmStatusList, DBImportMode.Insert_or_UpdateWhenExists, true);

      return ex;
    }
    /// <summary>
    /// Alarms are applied in list order; the timestamp checks keep an older message from
    /// overwriting a newer one.
    /// </summary>
    private static void AddOrUpdateAlarmsToAlarmStatus(IFRAKONET_DataAccess DA, List<PREP_Alarm> Alarms, 
                                                                  ref SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status> AlarmStatusList)
    {
      foreach (PREP_Alarm PA in Alarms)
      {
        //Tritt dieser  Alarme in der Alarmstatusliste auf?
        PrepAlarmStatus_Key Key;
        PREP_Alarm_Status Status;
        // A reset-all entry closes every alarm of the same collector that came earlier and is
        // still active or active_acknowledged, by setting its going time to the reset time. It adds no status
        // entry of its own.
        if (PA.IsResetAllAlarms)
        {
          //Setze für alle bisherigen Commings, welche noch kein Going besitzen, das Outgoing
          foreach (PREP_Alarm_Status Old_Status in AlarmStatusList.Values)
          {
            // Example: a reset at 12:00 sets the going time to 12:00 for an alarm that came at
            // 11:00 and is still active; an alarm that came at 12:30 stays untouched.
            if (Old_Status.Ds_Id == PA.Ds_Id && 
                Old_Status.Timestamp_Comming < PA.Alarm_Timestamp && 
                (Old_Status.Status == AlarmStatus.active || Old_Status.Status == AlarmStatus.active_acknowledged))
            {
              Old_Status.Timestamp_Going = PA.Alarm_Timestamp;
              Old_Status.StatusIsUpToDate = false;
            }
          }
        }
        else
        { 
          //Alarm-IDs sind für jeden DS einmalig => nur nach Key DS-ID + Alarm-ID suchen
          Key = new PrepAlarmStatus_Key(PA.Ds_Id, PA.Alarm_Id);
                                                       

          // An alarm that is already known keeps its existing entry, so its earlier coming, going
          // and acknowledgement times stay the starting point.
          if (AlarmStatusList.ContainsKey(Key))
            Status = AlarmStatusList[Key];
          else // total neuer Alarm
          {
            // Sys_Id is built from the collector, group and data point of the alarm; the
            // timestamps are left for the checks below.
            Status = new PREP_Alarm_Status
            {
              Ds_Id = PA.Ds_Id,
              Alarm_Id = PA.Alarm_Id,
              Sys_Id = FTools.SetSysId((byte)PA.Ds_Id, (byte)PA.Gr_Id, PA.Dp_Id),
              Gr_Id = PA.Gr_Id,
              Dp_Id = PA.Dp_Id,
              Alarm_Text = PA.Alarm_Text,
              User_Quit = PA.User_Quit,
            };
            AlarmStatusList.Add(Key, Status);
          }
          //Neueste COMMING-Meldung wählen (unter der Vorraussetzung, dass es auch eine Meldung gibt:
          if (PA.Alarm_Status == (ushort)AlarmStatus.active &&
            //ODER es gibt neuere Meldungen als die in Status eingetragene
            (PA.Alarm_Timestamp > Status.Timestamp_Comming ||
            DataPreparerTools.DateTimeIsEqual(Status.Timestamp_Comming, DateTime.MaxValue)))
          {
            // A newer coming message starts a new occurrence: going and acknowledgement times go
            // back to DateTime.MaxValue and the acknowledging user is cleared. Example: coming
            // 08:00 and going 09:00, then an active message at 10:00 gives coming 10:00 and going
            // MaxValue.
            Status.Alarm_Text = PA.Alarm_Text;
            Status.Timestamp_Comming = PA.Alarm_Timestamp;
            Status.Timestamp_Going = DateTime.MaxValue;
            Status.Timestamp_Quit = DateTime.MaxValue;
            Status.User_Quit = string.Empty;
          }
          else if (PA.Alarm_Status == (ushort)AlarmStatus.inactive &&
            //ODER es gibt neuere Meldungen als die in Status eingetragene
            (PA.Alarm_Timestamp > Status.Timestamp_Going ||
            DataPreparerTools.DateTimeIsEqual(Status.Timestamp_Going, DateTime.MaxValue)))
          {
            // Going is set when it is still MaxValue or the message is newer; with coming at 10:00
            // and going at MaxValue, an inactive message at 09:00 still sets going to 09:00.
            Status.Alarm_Text = PA.Alarm_Text;
            Status.Timestamp_Going = PA.Alarm_Timestamp;
          }
          else if (PA.Alarm_Status == (ushort)AlarmStatus.active_acknowledged &&
            //ODER es gibt neuere Meldungen als die in Status eingetragene
            (PA.Alarm_Timestamp > Status.Timestamp_Quit ||
            DataPreparerTools.DateTimeIsEqual(Status.Timestamp_Quit, DateTime.MaxValue)))
          {
            // Acknowledgement time and user are taken only from a message newer than the stored
            // acknowledgement, or when none is stored yet.
            Status.Alarm_Text = PA.Alarm_Text;
            Status.Timestamp_Quit = PA.Alarm_Timestamp;
            Status.User_Quit = PA.User_Quit;
          }
          //Wenn diese Alarme an diesem Alarmstatus etwas geändert haben, dann wird das Flag auf false gesetzt
          Status.StatusIsUpToDate = false;
        }
      }
    }
    #endregion
    #region ShowAktiveAlarmsInConsole
    /// <summary>
    /// Prints the status entries that are active or active but acknowledged to the console; a null
    /// list prints nothing.
    /// </summary>
    private static void ShowAktiveAlarmsInConsole(ref SortedList<PrepAlarmStatus_Key, PREP_Alarm_Status> AlarmStatusList,
                                                  SortedList<ushort, ushort> UsedDSs)
    {
      if (AlarmStatusList == null)
        return;
      Console.WriteLine(string.Empty);
      Console.WriteLine(string.Format("Aktive Alarme vom {0}:", DateTime.Now));
      Console.WriteLine("------------------------------------------------------------------------------------------------------------------------");
      foreach (PREP_Alarm_Status status in AlarmStatusList.Values)
      {
        if (UsedDSs.ContainsKey(status.Ds_Id) == false)
          continue;
        // Active means active or active_acknowledged. Only collectors from the current device tree are
        // listed.
        if (status.Status == AlarmStatus.active || status.Status == AlarmStatus.active_acknowledged)
          Console.WriteLine(status.ToString());
      }
      Console.WriteLine("------------------------------------------------------------------------------------------------------------------------");
      Console.WriteLine(string.Empty);
    }

    #endregion

    #region GetDSIdsFromfilter
    /// <summary>
    /// Linear search that keeps the ID list free of duplicates.
    /// </summary>
    static bool IDExists(byte ID, List<byte> IDs)
    {
      foreach (byte b in IDs)
      {
        if (b == ID)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Appends the IDs from one filter string to the shared list, keeping the order in which they
    /// first appear.
    /// </summary>
    static Exception GetDSIdsFromfilter(string Filter, ref List<byte> dsIDs)
    {
      // The filter is uppercased first, so the key and its text are matched without regard to
      // case.
      string filter = SWTOOLS.swtools.GetEintrag(Filter.ToUpper(), 0, "FILTER=", ";|/|", false);

      // A semicolon left in the extracted entry clears the whole shared list, including IDs from
      // an earlier call.
      if (filter.Contains(";"))
      {
        dsIDs.Clear();
        return null;
      }
      // Every comma-separated part must be a whole number from 0 to 255, else
      // InvalidDsFilterException is returned; an empty entry splits into one empty part, which
      // fails this parse.
      string[] names = filter.Split(new char[] { ',' });
      foreach (string name in names)
      {
        byte ba;
        if (byte.TryParse(name, out ba) == false)
          return new InvalidDsFilterException(@"Ungültiger DS-Filter!");
        if (IDExists(ba, dsIDs) == false)
          dsIDs.Add(ba);

      }
      return null;
    }

    /// <summary>
    /// Builds one DS filter from two: IDs from the first string come first, then new IDs from the
    /// second, and INCLUDEVIRTUALDS is kept if either string has it.
    /// </summary>
    static Exception Combine_DSFilters(string DSFilter_Param, string DSFilter_Config, out string DSFilter_Combined)
    {
      /*
       * INCLUDEVIRTUALDS wird immer übernommen
       */
      DSFilter_Combined = @"DS-FILTER=";

      // The check is case sensitive; the caller passes uppercased strings.
      bool include_virt = DSFilter_Param.Contains("INCLUDEVIRTUALDS") || DSFilter_Config.Contains("INCLUDEVIRTUALDS");
      List<byte> filterIds = new List<byte>();

      // An invalid first filter stops the merge before the second is read, and the out string
      // stays at its initial value.
      Exception ex = GetDSIdsFromfilter(DSFilter_Param, ref filterIds);
      if (ex != null)
        return ex;

      ex = GetDSIdsFromfilter(DSFilter_Config, ref filterIds);
      if (ex != null)
        return ex;

      DSFilter_Combined = @"DS-FILTER=";
      foreach(byte b in filterIds)
      {
        DSFilter_Combined += b.ToString() + ",";
      }
      // If both entries give 3,5 and 5,7, the result is DS-FILTER=3,5,7; with no IDs it is just
      // DS-FILTER=.
      DSFilter_Combined = DSFilter_Combined.TrimEnd(new char[] { ',', ' ' });

      if (include_virt)
        DSFilter_Combined += ";INCLUDEVIRTUALDS";

      return null;
    }
    #endregion

    #region Handling of CommandLine-Params
    /// <summary>
    /// Applies /CULTURE: and /DS-FILTER options to the configuration and rejects any other
    /// non-empty option; close is always returned as false.
    /// </summary>
    private static Exception CheckCommandLineParams(DatapreparerConfig Config, string[] args, out bool close)
    {
      close = false;
      Exception ex = null;

      // The arguments are joined and split again at '/', so an option may be spread over several
      // arguments.
      string CLString = string.Join(" ", args);
      SWTOOLS.swtools.MoveEintrag(ref CLString, "/");
      string[] CLParams = CLString.Split(new char[] { '/' });
      foreach (string Param in CLParams)
      {
        // Options are uppercased, so a culture given as de-de is stored as DE-DE.
        string Str = Param.Trim().ToUpper();
        if (Str.StartsWith(@"CULTURE:"))
        {
          Config.Culture = SWTOOLS.swtools.GetEintrag(Str, 0, ":", "/|,| ", false);
        }
        else if ((Str.StartsWith("DS-FILTER")) || (Str.StartsWith("DS_FILTER")))
        {
          // Both filters are brought to one form, with underscores turned into dashes and spaces
          // removed, before they are merged.
          string CfgFilter = Config.DS_Filter.ToUpper().Replace("_", "-").Replace(" ", "");
          string CmdFilter = Str.ToUpper().Replace("_", "-").Replace(" ", "");
          string StrCombined;
          // The configuration filter goes in as the first argument, so its IDs come first in the
          // merged filter.
          ex = Combine_DSFilters(CfgFilter, CmdFilter, out StrCombined);
          if (ex != null)
            return ex;
          Config.DS_Filter = StrCombined;
        }
        else if (Str.Trim() != string.Empty)
          return new UnknownParameterException(string.Format(@"Unbekannter Parameter '{0}'", Str));
      }
      return ex;
    }
    #endregion

    #region CheckCancel

    //
    //  - Beendet den Datenimport, wenn eine Kommando-Datei gefunden wird oder aber 
    //  wenn eine Taste gedrückt wurde im lokalen PC.
    //
    private static bool CheckCancel(string Message)
    {
      // Any message other than an empty string is echoed to the console first.
      if (Message != string.Empty)
        Console.WriteLine(Message);
      // A pending key is not read from the buffer, so it stays available until something reads it.
      // With redirected input there are no keys (KeyAvailable would throw).
      bool b = !Console.IsInputRedirected && Console.KeyAvailable;
      // The command file is checked only when no key is pending.
      b = b || FCommand.CheckfileCommand(FileCommand.ALARMCOLLECTOR_QUIT);

      if (b)
      {
        Trace.WriteLine(String.Format("{0}: Beenden der Anwendung angefordert!", DateTime.Now));
      }

      return b;
    }
    #endregion

    /// <summary>
    /// Writes the exception between BEGIN and END markers that carry its type name, so it lands in
    /// the log file once init() has run.
    /// </summary>
    static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      Trace.WriteLine(String.Format("===>BEGIN: {0}<===", e.ExceptionObject.GetType().ToString()));
      Trace.WriteLine((Exception)e.ExceptionObject);
      Trace.WriteLine(String.Format("===>END: {0}<===", e.ExceptionObject.GetType().ToString()));
    }

    /// <summary>
    /// Must run before the first trace line that should reach TRACE.LOG; Main calls it after the
    /// configuration has been stored.
    /// </summary>
    static void init()
    {
      // BIN-Verzeichnis der Anwendung ist Data-Verzeichnis
      swtools.DataDirMode = DataDirMode.IsEXE;

      // DataDir has to be set before LogTextWriter is created, because its constructor builds the
      // log path from it.
      swtools.DataDir = swtools.GetDataDir(DataDirMode.IsEXE);

      string FullPath = swtools.DataDir + LogfileName;
      Directory.CreateDirectory(Path.GetDirectoryName(FullPath));

      #region MyTextWriter hinzufügen
      //Schreiben der Debug-Informationen auch ins das Logfile
      LogTextWriter LTW = new LogTextWriter();
      // The listener is named TRACE and wraps the rolling file writer.
      TextWriterTraceListener LogListener = new TextWriterTraceListener(LTW, "TRACE");
      LogListener.TraceOutputOptions |= TraceOptions.DateTime;
      Trace.Listeners.Add(LogListener);
      #endregion

      // Each trace write is flushed at once, so the log stays current if the process ends
      // abruptly.
      Trace.AutoFlush = true;

      Trace.WriteLine(string.Empty); //Leerzeile
      Trace.WriteLine(DateTime.Now.ToString() + string.Format(" *** AlarmCollector V{0} gestartet! ***", swtools.GetMainAssemblyName().Version.ToString()));
      Trace.WriteLine(Environment.CommandLine);
    }

    /// <summary>
    /// Returns true when it skips a write within the throttle window or when the write succeeds,
    /// and false only after every retry has failed.
    /// </summary>
    static bool WriteHeartBeat()                    //Es darf jetzt immer nur alle fünf Sekunden geschrieben werden
    {
      // The unsigned difference wraps to a large value if the clock goes backwards, so the file is
      // then written at once.
      if (swtools.TimeToTime1980(DateTime.UtcNow) - LastHeartBeat < 5)
        return true;
      List<string> sl = new List<string>();
      string path = FTools.GetSystempfad() + @"KONFIGPRGDATA\DATAPREPARER\ALARMCOLLECTOR_LifeCheck.INI";
      // The time is recorded before the write, so after five failed attempts the next try still
      // waits out the window.
      LastHeartBeat = swtools.TimeToTime1980(DateTime.UtcNow);
      swtools.INI_Write_UInt32(ref sl, "LIFECHECK", "LASTHEARTBEAT", LastHeartBeat);
      // Up to five attempts, 200 ms apart, so one write can add about a second of delay.
      int RetryCount = 5; bool RetVal = false;
        // bei manchen quellen ziehen sich multithreads und speichern somit in den gleichen zeitraum sodass write fehler kommen. 
      for (int i = 0; i < RetryCount; i++)
      {
        try
        {
          File.WriteAllLines(path, sl);
          if (DebugSwitch.TraceError) Trace.WriteLine(string.Format(@"{0}: Heartbeat geschrieben! ({1} UTC-Zeit)", DateTime.Now, swtools.Time1980ToTime(LastHeartBeat)));
          RetVal = true;
          break;
        }
        catch 
        {
          Thread.Sleep(200);
          continue;
        }
      }
      // Callers in the shown code do not check this result.
      return RetVal;


    }

  }
}
