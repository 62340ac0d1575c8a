/*
 * Wraps one OPC DA client session per configured server: it starts the toolbox, connects to the
 * server URL from the configuration, and groups the configured data points by time event so each
 * group can be read asynchronously on its own interval. Init_and_Connect must run before DeInit or
 * any group read, because it creates the session, the shared execution options and the group list.
 * Groups call Start_Read when IsTimeToStartRead is true. The session's ReadCompleted handler uses
 * the execution context (the group ID) to find the group and stop its read-timeout timer. All
 * connect, disconnect and read calls across every session instance are serialized through the
 * static SyncStatic lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Calrito.OPCToolbox;
using Calrito.OPCToolbox.Client;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Security.Cryptography;
using ConfigFile;
using TalriTra;
using SWTOOLS;
using ResultCode = Calrito.OPCToolbox.ResultCode;

namespace SyneTec
{
    /// <summary>
    /// Owns the toolbox application reference, the DA session and the execution options object,
    /// which is handed to every Group it creates, so all groups share one ExecutionOptions
    /// instance.
    /// </summary>
    class Calrito_OPC_DaSession
    {

        Calrito.OPCToolbox.Client.Application opcApplication;
        Calrito.OPCToolbox.Client.DaSession daSession;
        Calrito.OPCToolbox.Client.ExecutionOptions exOp;
        /// <summary>
        /// Returns the toolbox result code of the activation for the DA client feature; it touches
        /// only the application singleton, so it can be called before any session exists.
        /// </summary>
        public static int Activate_OPC_Licence()
        { return Calrito.OPCToolbox.Client.Application.Instance.Activate(Calrito.OPCToolbox.EnumFeature.DA_CLIENT, "XXXX-XXXX-XXXX-XXXX-XXXX"); }

        /// <summary>
        /// Static lock shared by all sessions and groups, so connect, disconnect and read calls on
        /// the toolbox never overlap, even between different servers.
        /// </summary>
        public static object SyncStatic = new object();
        ushort opcServerId;

        ConfigFile.OPCCLIENT_SETTINGS config;
        public List<Group> Groups;

        /// <summary>
        /// aktueller State der Verbindung
        /// </summary>
        public Calrito.OPCToolbox.Client.EnumObjectState AktObjectState;

        /// <summary>
        /// Re-raised unchanged from the session's own ReadCompleted before the matching group's
        /// timeout timer is stopped.
        /// </summary>
        public event Calrito.OPCToolbox.Client.SessionReadEventHandler ReadCompleted;

        /// <summary>
        /// creates the DaSession Object
        /// </summary>
        /// <param name="OpcServerId">Id of the Opcserver to connect to</param>
        /// <param name="Config">settings with all TimeEvents and DPs to read</param>
        public Calrito_OPC_DaSession(
            ushort OpcServerId,
            ConfigFile.OPCCLIENT_SETTINGS Config)
        {
            this.opcServerId = OpcServerId;

            this.config = Config;
        }

        /// <summary>
        /// Initialize and establish connection to the formerly given OPC server
        /// </summary>
        /// <returns>OK if connection to Opcserver could be established; otherweise error</returns>
        public OPCErrors Init_and_Connect()
        {

            // Order matters: tracing and Initialize run before the session is created, and the
            // server lookup fails early with errServerIdNotFound before any session object exists.
            this.opcApplication = Calrito.OPCToolbox.Client.Application.Instance;
            
            this.Groups = new List<Group>();

            this.opcApplication.EnableTracing(Calrito.OPCToolbox.EnumTraceGroup.BOA_USEFUL, Calrito.OPCToolbox.EnumTraceGroup.BOA_USEFUL, Calrito.OPCToolbox.EnumTraceGroup.D_USEFUL, Calrito.OPCToolbox.EnumTraceGroup.D_USEFUL, SWTOOLS.swtools.GetCommonDocumentsDirForThisApplication() + "Trace.txt", 1000000, 0);

            ResultCode.SUCCEEDED(this.opcApplication.Initialize());

            ConfigFile.OPCSERVER opcServer = ConfigFile.OPCSERVER.Find(this.opcServerId);
            if (opcServer == null)
            {
                return OPCErrors.errServerIdNotFound;
            }

            this.daSession = new Calrito.OPCToolbox.Client.DaSession(opcServer.URL);
            if (!this.daSession.Valid)
            {
                return OPCErrors.errDataSessionNotValid;
            }

            // Asynchronous execution makes Connect and Read return at once; results arrive later
            // through the StateChangeCompleted and ReadCompleted handlers wired below.
            this.exOp = new Calrito.OPCToolbox.Client.ExecutionOptions();
            this.exOp.ExecutionType = Calrito.OPCToolbox.Client.EnumExecutionType.ASYNCHRONOUS;

            // Handlers are attached before Connect so the CONNECTED state change cannot be missed.
            this.daSession.ReadCompleted += new Calrito.OPCToolbox.Client.SessionReadEventHandler(this.daSession_ReadCompleted);
            this.daSession.StateChangeCompleted += new Calrito.OPCToolbox.Client.StateChangeEventHandler(this.daSession_StateChangeCompleted);

            
            lock (Calrito_OPC_DaSession.SyncStatic)
            {
                if (ResultCode.SUCCEEDED(
                    this.daSession.Connect(true, false, this.exOp) //create Group on ConnectDA - try and error - no other idea
                    ))
                {
                    // Groups are built right after Connect is issued, while the connection may
                    // still be pending, and are assigned even if the wait below times out.
                    this.Groups = Init_OPC_DP_Groups(this.daSession, this.exOp);

                    //auf Connect warten
                    Stopwatch stopWatch = Stopwatch.StartNew();
                    bool TimeOut = false;
                    // Polls every 100 ms until the state handler reports CONNECTED, giving up
                    // after 10 seconds; for example, if CONNECTED arrives after 2.3 s the loop
                    // ends at about the 2.4 s check and returns OK.
                    do
                    {
                        Thread.Sleep(100);
                        TimeOut = (stopWatch.ElapsedMilliseconds > 10000);
                    }
                    while (this.AktObjectState != EnumObjectState.CONNECTED && !TimeOut);

                    if (!TimeOut)
                    {
                        return OPCErrors.OK;
                    }
                    else
                    { return OPCErrors.errConnectFailed; }
                }
                else
                { return OPCErrors.errConnectFailed; }
            }
        }

        /// <summary>
        /// Tears down in reverse order: disconnect if needed, remove the session, detach handlers,
        /// then terminate the toolbox. Init_and_Connect must have succeeded at least as far as
        /// creating the session.
        /// </summary>
        public OPCErrors DeInit()
        {
            lock (Calrito_OPC_DaSession.SyncStatic)
            {

                if (this.daSession.CurrentState != EnumObjectState.DISCONNECTED)
                {
                    // diconnect from server 
                    this.daSession.Disconnect(new ExecutionOptions());

                    // Polls every 200 ms until the session reports DISCONNECTED.
                    do { Thread.Sleep(200); } while (this.daSession.CurrentState != EnumObjectState.DISCONNECTED);
                }

                //remove and destroy the session object
                int Result;
                Result = this.opcApplication.RemoveDaSession(this.daSession);
                // Removing with a new delegate works because delegates compare equal by target and
                // method.
                this.daSession.ReadCompleted -= new SessionReadEventHandler(this.daSession_ReadCompleted);
                this.daSession.StateChangeCompleted -= new StateChangeEventHandler(this.daSession_StateChangeCompleted);

                // terminate the Opc Toolbox
                if (ResultCode.SUCCEEDED(Result))
                {
                    // Terminate is only attempted when the session removal succeeded, so a failed
                    // removal is reported as errTerminationFailed.
                    Result = this.opcApplication.Terminate();
                }

                if (ResultCode.SUCCEEDED(Result))
                {
                    return OPCErrors.OK;
                }
                else
                { return OPCErrors.errTerminationFailed; }
            }
        }

        /// <summary>
        /// creates the OPC TimeEvent groups and its DP list
        /// </summary>
        /// <param name="daSession">the DaSession Object</param>
        /// <param name="ExOp">Opcexecution object</param>
        /// <returns>List of created Groups</returns>
        private List<Group> Init_OPC_DP_Groups(Calrito.OPCToolbox.Client.DaSession daSession, Calrito.OPCToolbox.Client.ExecutionOptions ExOp)
        {
            this.exOp = ExOp;

            List<Group> Gs = new List<Group>();

            // Each time event becomes one group. The cast throws InvalidCastException if a time
            // event is not a TIMEEVENT_INTERVAL.
            foreach (TIMEEVENT TE in config.TimeEvents)
            {
                TIMEEVENT_INTERVAL Mz = (TIMEEVENT_INTERVAL) TE;
                // The group ID encodes the server in the hundreds, e.g. server 3 with time event 5
                // gives 305. The ushort cast wraps if the sum passes 65535.
                Group DaGrp = new Group((ushort)(Mz.ID + this.opcServerId * 100), Mz, daSession, ExOp);
                Gs.Add(DaGrp);
            }

            foreach (Group DaGrp in Gs)
            {
                // Recovers the time event ID from the encoded group ID (305 % 100 = 5); this only
                // holds while time event IDs are below 100.
                int TeId = DaGrp.ID % 100;

                foreach (DATAPOINT DP in config.DataPoints)
                {
                    if (DP.TimeEvent_Id == TeId && DP.OpcServer_Id == this.opcServerId)
                    { DaGrp.DPs.Add(DP); }
                }
            }

            //hier null dps listen löschen
            foreach (Group DaGrp in Gs)
            {
                // Only groups that got data points build their item arrays and first read time;
                // the empty ones are removed in a second pass because a list cannot be changed
                // while it is enumerated.
                if (DaGrp.DPs.Count > 0)
                { DaGrp.Prepare(); }
            }
            List<Group> Delete = new List<Group>();
            foreach (Group Gr in Gs)
            {
                if (Gr.DPs.Count == 0)
                {
                    Delete.Add(Gr);
                }
            }
            foreach (Group Gr in Delete)
            {
                Gs.Remove(Gr);
            }

            return Gs;
        }

        /// <summary>
        /// Eventhandler when sogmething is read from the OPC Server
        /// </summary>
        /// <param name="aDaSession"></param>
        /// <param name="executionContext"></param>
        /// <param name="itemIDs"></param>
        /// <param name="itemPaths"></param>
        /// <param name="values"></param>
        /// <param name="results"></param>
        /// <param name="result"></param>
        void daSession_ReadCompleted(DaSession aDaSession, uint executionContext, string[] itemIDs, string[] itemPaths, ValueQT[] values, int[] results, int result)
        {
            //raise event
            if (ReadCompleted != null)
            {
                ReadCompleted(aDaSession, executionContext, itemIDs, itemPaths, values, results, result);
            }

            //suche die Gruppe die gerade ausgelesen wurde (durch ExecutionContext) und stoppe den Timeouttimer
            Group G = Group.Find(executionContext, this.Groups);
            if (G != null)
            {
                G.StopReadTimeoutTimer();
                LogText.Write_Line(Loglevel.Info, String.Format("ReadTimeout-Timer für Gruppe {0} gestoppt!", G.ID));
            }
            else
            {
                LogText.Write_Line(Loglevel.Info, String.Format("FEHLER! Gruppe {0} nicht in Groups gefunden!", executionContext));
            }

        }

        /// <summary>
        /// Eventhandler when the DataSession changes its Status
        /// </summary>
        /// <param name="obj">DataSession Object</param>
        /// <param name="state">Objectstate of the Datasession</param>
        private void daSession_StateChangeCompleted(ObjectSpaceElement obj, EnumObjectState state)
        {
            this.AktObjectState = state;
        }
    }


    /// <summary>
    /// One time event's worth of data points on one server, with its own read schedule and a
    /// one-shot timer that raises Read_Timeout when a started read gets no completion.
    /// </summary>
    public class Group
    {
        private System.Threading.Timer ReadTimeoutTimer;
        /// <summary>
        /// Cleared when a read starts and set when its completion arrives; ReadTimeout checks it so
        /// a completion that races with the timer suppresses the timeout event.
        /// </summary>
        internal bool ReadCompleted = false;

        //for faster acces we only have to store the dataPoints that belong to the group
        public List<DATAPOINT> DPs;

        public event ReadTimeoutHandler Read_Timeout;
        public ushort ID { get; set; }
        public DateTime NextTimeStampRead { get; set; }
        private Calrito.OPCToolbox.Client.DaSession daSession;
        private Calrito.OPCToolbox.Client.ExecutionOptions exOp;
        private ConfigFile.TIMEEVENT_INTERVAL timeEvent;

        private string[] itemIds;
        private string[] itemPaths;

        public Group(ushort ID, ConfigFile.TIMEEVENT_INTERVAL timeEvent, Calrito.OPCToolbox.Client.DaSession daSession, Calrito.OPCToolbox.Client.ExecutionOptions exOp)
        {
            this.NextTimeStampRead = DateTime.MinValue;
            this.ID = ID;
            this.timeEvent = timeEvent;
            this.daSession = daSession;
            this.exOp = exOp;
            this.DPs = new List<DATAPOINT>();
            // Due time and period of -1 create the timer disabled; it is only armed by
            // StartReadTimeoutTimer.
            ReadTimeoutTimer = new System.Threading.Timer(ReadTimeout, exOp, -1, -1);
        }

        /// <summary>
        /// Runs on a thread-pool thread when the 2 s timer fires, so Read_Timeout subscribers are
        /// called off the caller's thread.
        /// </summary>
        private void ReadTimeout(object StateInfo)
        {
            if (ReadCompleted)
            { return; }

            if (Read_Timeout != null)
            { Read_Timeout(this); }
        }

        /// <summary>
        /// Must run before Start_Read, which passes these arrays to the session. Both arrays get
        /// the OpcItem of each data point, in list order.
        /// </summary>
        public void Prepare()
        {
            this.itemIds = new string[this.DPs.Count];
            this.itemPaths = new string[this.DPs.Count];

            int j = 0;
            foreach (DATAPOINT DP in DPs)
            {
                itemIds[j] = DP.OpcItem; 
                itemPaths[j] = DP.OpcItem;
                j++;
            }

            // Interval is taken as seconds: 10,000,000 ticks of 100 ns make one second, so an
            // interval of 60 becomes a 60 s TimeSpan.
            this.NextTimeStampRead = TalriTra.FTools.GetTimeStampNextIntervall(swtools.Time1980ToTime(this.timeEvent.Start), new TimeSpan((long)this.timeEvent.Interval * 10000000));
        }

        /// <summary>
        /// Linear search by ID, returning the first match or null; the uint argument is compared
        /// with the ushort ID after widening.
        /// </summary>
        public static Group Find(uint ID, List<Group> Gs)
        {
            foreach (Group G in Gs)
            {
                if (G.ID == ID)
                {
                    return G;
                }
            }

            return null;
        }
        private void SetNextIntervallStart()
        {
            this.NextTimeStampRead = TalriTra.FTools.GetTimeStampNextIntervall(swtools.Time1980ToTime(this.timeEvent.Start), new TimeSpan((long)this.timeEvent.Interval * 10000000));
        }
        public bool IsTimeToStartRead()
        {
            // Before Prepare the next read time is DateTime.MinValue, so this returns true
            // immediately.
            return DateTime.UtcNow > this.NextTimeStampRead;
        }

        public OPCErrors Start_Read()
        {
            // The next due time is advanced before the read, so it moves on even when the read
            // fails.
            SetNextIntervallStart();
            //bei einem Read mit execCons kann pro Group nur 1 Read gestartet werden!
            this.exOp.ExecutionContext = (uint)this.ID;

            lock (Calrito_OPC_DaSession.SyncStatic)
            {
                Calrito.OPCToolbox.ValueQT[] values;
                int[] results;
                // Item count 0 as the first argument; in asynchronous mode the returned values are
                // not used here and data arrives through ReadCompleted.
                if (ResultCode.SUCCEEDED(daSession.Read(0, itemIds, itemPaths, out values, out results, exOp)))
                {
                    // The timer is only armed when the read was accepted, so a rejected read never
                    // raises Read_Timeout.
                    StartReadTimeoutTimer();
                    return OPCErrors.OK;
                }
                else
                { return OPCErrors.errReadFailed; }
            }
        }

        public void StopReadTimeoutTimer()
        {
            ReadTimeoutTimer.Change(-1, -1);
            ReadCompleted = true;
        }
        public void StartReadTimeoutTimer()
        {
            // One-shot: due in 2000 ms with no period, so at most one timeout event per started
            // read.
            ReadTimeoutTimer.Change(2000, -1); //Intervall muss größer sein als StopZeiten des Elsters!
            ReadCompleted = false;
        }
    }
    /// <summary>
    /// Result codes for the OPC client and related operations. OK is 0 and failures are negative.
    /// </summary>
    public enum OPCErrors
    {
        OK = 0,

        /// <summary>
        /// Given as a 32-bit HRESULT pattern; unchecked lets the hex literal, which is above
        /// int.MaxValue, convert to a negative int.
        /// </summary>
        errDataSessionNotValid = unchecked((int)0x80004005),
        errServerIdNotFound = -100,
        errConnectFailed = -110,
        errTerminationFailed = -120,
        errReadFailed = -130,

        errTimeoutWhenStoppingThread = -129,
        errConfigLoadFailed = -128,
        errOpcServerThreadStartFailed = -127,
        errDatapointNotFound = -126,


        errWritingDataEntryToFile = -125,
        errRenameDataFileFailed = -124,

        errCreateCSVFileFailed = -123,
        errCsvNoDevicesFound = -122,
        errReadFromServerHistoryFileFailed = -121,
        errReadFromServerHistoryFilePartialyFailed = -120,
        errCreateCSVDatapointNotFound = -119,
        errDeleteDataFileFailed = -118,
        errLoadDatenloaderResultFileFailed = -117,
        errDatasetWithThisTimeStampExists = -116,
        errDatenloaderTimeout = -115,
        errNoLicense = -114,
        errDatenloaderExportFailed = -113,
        errNoValidDataFound = -112,
        errNoDataToExportForOneOrMoreDSFound = -111

    }

    /// <summary>
    /// Receives the group whose started read got no completion within the timeout.
    /// </summary>
    public delegate void ReadTimeoutHandler(Group G);

}
