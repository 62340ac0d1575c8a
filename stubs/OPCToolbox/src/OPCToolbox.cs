// Stand-in for the commercial OPC Classic DA client toolkit "Calrito.OPCToolbox" (a .NET wrapper over a
// native Windows DLL, COM/DCOM). It holds only the members the OPC client engine (024_SyneTec) and the
// configurator (028_SyneTec: browsing, AddressSpace.cs) call.
// Its sessions do not talk COM: they read item values from a simulated OPC DA server described in a
// text file, named by the environment variable OPCTOOLBOX_SIMULATION:
//
//   [<server URL>]
//   <item id> = <value> [<step per read>] [<quality: GOOD|UNCERTAIN|BAD>]
//
// The n-th read (from 0) of an item in a session gives value + n * step, stamped with the UTC time of
// the read. A server URL the file does not name cannot be connected; an item it does not name is read
// with quality BAD_CONFIG_ERROR and the result OPC_E_UNKNOWNITEMID.
// The licence activation refuses every key: Activate returns E_FAIL, and the toolkit keeps working.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Calrito.OPCToolbox
{
    public enum EnumFeature
    {
        DA_CLIENT
    }

    [Flags]
    public enum EnumTraceGroup : uint
    {
        BOA_USEFUL = 0x0000000F,
        D_USEFUL = 0x000000F0
    }

    public enum EnumQuality : ushort
    {
        BAD = 0x00,
        BAD_CONFIG_ERROR = 0x04,
        UNCERTAIN = 0x40,
        GOOD = 0xC0
    }

    public static class ResultCode
    {
        public const int S_OK = 0;
        public const int E_FAIL = unchecked((int)0x80004005);
        public const int OPC_E_UNKNOWNITEMID = unchecked((int)0xC0040007);

        public static bool SUCCEEDED(int result)
        {
            return result >= 0;
        }
    }

    /// <summary>
    /// value, quality and time stamp (UTC) of an item
    /// </summary>
    public class ValueQT
    {
        public object Data { get; private set; }
        public EnumQuality Quality { get; private set; }
        public DateTime TimeStamp { get; private set; }

        public ValueQT(object data, EnumQuality quality, DateTime timeStamp)
        {
            Data = data;
            Quality = quality;
            TimeStamp = timeStamp;
        }
    }
}

namespace Calrito.OPCToolbox.Client
{
    using Calrito.OPCToolbox;

    public enum EnumObjectState
    {
        DISCONNECTED,
        CONNECTED
    }

    public enum EnumExecutionType
    {
        SYNCHRONOUS,
        ASYNCHRONOUS
    }

    public class ExecutionOptions
    {
        public EnumExecutionType ExecutionType { get; set; }
        public uint ExecutionContext { get; set; }
    }

    public delegate void SessionReadEventHandler(DaSession aDaSession, uint executionContext, string[] itemIDs, string[] itemPaths, ValueQT[] values, int[] results, int result);
    public delegate void StateChangeEventHandler(ObjectSpaceElement obj, EnumObjectState state);

    public class ObjectSpaceElement
    {
        public EnumObjectState CurrentState { get; private set; }
        public event StateChangeEventHandler StateChangeCompleted;

        protected void ChangeState(EnumObjectState state, ExecutionOptions options)
        {
            CurrentState = state;
            if (options != null && options.ExecutionType == EnumExecutionType.ASYNCHRONOUS)
                System.Threading.ThreadPool.QueueUserWorkItem(o => StateChangeCompleted?.Invoke(this, state));
            else
                StateChangeCompleted?.Invoke(this, state);
        }
    }

    /// <summary>
    /// session with one (simulated) OPC DA server
    /// </summary>
    public class DaSession : ObjectSpaceElement
    {
        class SimItem
        {
            public string Value;
            public double Step;
            public EnumQuality Quality = EnumQuality.GOOD;
            public long Reads;
        }

        private readonly string url;
        private Dictionary<string, SimItem> items;

        public event SessionReadEventHandler ReadCompleted;

        public DaSession(string url)
        {
            this.url = url ?? string.Empty;
        }

        public bool Valid
        {
            get { return url != string.Empty; }
        }

        public string Url
        {
            get { return url; }
        }

        public int Connect(bool deep, bool active, ExecutionOptions executionOptions)
        {
            items = LoadServer(url);
            if (items == null)
            {
                Application.Instance.Trace("Connect " + url + ": server not found");
                return ResultCode.E_FAIL;
            }
            Application.Instance.Trace("Connect " + url);
            ChangeState(EnumObjectState.CONNECTED, executionOptions);
            return ResultCode.S_OK;
        }

        public int Disconnect(ExecutionOptions executionOptions)
        {
            Application.Instance.Trace("Disconnect " + url);
            ChangeState(EnumObjectState.DISCONNECTED, executionOptions);
            return ResultCode.S_OK;
        }

        /// <summary>
        /// Reads the items; asynchronously the values come through ReadCompleted with the options'
        /// ExecutionContext, synchronously through values and results.
        /// </summary>
        public int Read(uint maxAge, string[] itemIds, string[] itemPaths, out ValueQT[] values, out int[] results, ExecutionOptions executionOptions)
        {
            values = null;
            results = null;
            if (CurrentState != EnumObjectState.CONNECTED)
                return ResultCode.E_FAIL;

            ValueQT[] vals = new ValueQT[itemIds.Length];
            int[] res = new int[itemIds.Length];
            DateTime now = DateTime.UtcNow;
            lock (items)
            {
                for (int i = 0; i < itemIds.Length; i++)
                {
                    SimItem item;
                    if (items.TryGetValue(itemIds[i], out item))
                    {
                        double d;
                        object data = item.Value;
                        if (double.TryParse(item.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                            data = d + item.Reads * item.Step;
                        item.Reads++;
                        vals[i] = new ValueQT(data, item.Quality, now);
                        res[i] = ResultCode.S_OK;
                    }
                    else
                    {
                        vals[i] = new ValueQT(null, EnumQuality.BAD_CONFIG_ERROR, now);
                        res[i] = ResultCode.OPC_E_UNKNOWNITEMID;
                        Application.Instance.Trace("Read " + url + ": unknown item " + itemIds[i]);
                    }
                }
            }

            if (executionOptions != null && executionOptions.ExecutionType == EnumExecutionType.ASYNCHRONOUS)
            {
                uint context = executionOptions.ExecutionContext;
                System.Threading.ThreadPool.QueueUserWorkItem(o =>
                    ReadCompleted?.Invoke(this, context, itemIds, itemPaths, vals, res, ResultCode.S_OK));
            }
            else
            {
                values = vals;
                results = res;
            }
            return ResultCode.S_OK;
        }

        /// <summary>
        /// The branches or leaves (ElementTypeFilter) right below the element itemId ("" is the root) of the
        /// address space that the item ids of the server's section make: each '.' of an id opens a branch.
        /// </summary>
        public int Browse(string itemId, string itemPath, DaAddressSpaceElementBrowseOptions browseOptions, out DaAddressSpaceElement[] elements, ExecutionOptions executionOptions)
        {
            elements = null;
            if (CurrentState != EnumObjectState.CONNECTED)
                return ResultCode.E_FAIL;

            string prefix = string.IsNullOrEmpty(itemId) ? string.Empty : itemId + ".";
            List<DaAddressSpaceElement> found = new List<DaAddressSpaceElement>();
            HashSet<string> seen = new HashSet<string>();
            lock (items)
            {
                foreach (string id in items.Keys)
                {
                    if (id.Length <= prefix.Length || !id.StartsWith(prefix, StringComparison.Ordinal))
                        continue;
                    int dot = id.IndexOf('.', prefix.Length);
                    EnumAddressSpaceElementType type = dot < 0 ? EnumAddressSpaceElementType.LEAF : EnumAddressSpaceElementType.BRANCH;
                    string childId = dot < 0 ? id : id.Substring(0, dot);
                    if (type == browseOptions.ElementTypeFilter && seen.Add(childId))
                        found.Add(new DaAddressSpaceElement(type, childId.Substring(prefix.Length), childId, string.Empty, 0, this));
                }
            }
            elements = found.ToArray();
            return ResultCode.S_OK;
        }

        /// <summary>
        /// the properties of an item: its value (2) and quality (3); a branch has none
        /// </summary>
        internal int GetDaProperties(string itemId, out DaProperty[] properties)
        {
            properties = null;
            if (CurrentState != EnumObjectState.CONNECTED)
                return ResultCode.E_FAIL;
            lock (items)
                properties = items.ContainsKey(itemId ?? string.Empty)
                    ? new[] { new DaProperty(2, "Item Value", string.Empty), new DaProperty(3, "Item Quality", string.Empty) }
                    : new DaProperty[0];
            return ResultCode.S_OK;
        }

        /// <summary>
        /// the items of the server's section in the simulation file, or null if the file does not name it
        /// </summary>
        private static Dictionary<string, SimItem> LoadServer(string url)
        {
            string file = Environment.GetEnvironmentVariable("OPCTOOLBOX_SIMULATION");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return null;

            Dictionary<string, SimItem> found = null;
            bool inSection = false;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line == string.Empty || line.StartsWith(";") || line.StartsWith("#"))
                    continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = line.Substring(1, line.Length - 2).Trim() == url;
                    if (inSection && found == null)
                        found = new Dictionary<string, SimItem>();
                    continue;
                }
                int eq = line.IndexOf('=');
                if (!inSection || eq < 0)
                    continue;
                string[] parts = line.Substring(eq + 1).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                SimItem item = new SimItem { Value = parts.Length > 0 ? parts[0] : string.Empty };
                // "<value> BAD": a quality without a step stands at the step's place
                int q = parts.Length > 1 && !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out item.Step) ? 1 : 2;
                if (parts.Length > q)
                    item.Quality = (EnumQuality)Enum.Parse(typeof(EnumQuality), parts[q], true);
                found[line.Substring(0, eq).Trim()] = item;
            }
            return found;
        }
    }

    /// <summary>
    /// the toolkit's application object (licence, tracing, sessions)
    /// </summary>
    public class Application
    {
        private static readonly Application instance = new Application();
        private readonly object traceSync = new object();
        private string traceFile;
        private uint traceFileMaxSize;

        public static Application Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The licence check of this stand-in refuses every key.
        /// </summary>
        public int Activate(EnumFeature feature, string licenseKey)
        {
            Trace(string.Format("Activate {0}: licence refused", feature));
            return ResultCode.E_FAIL;
        }

        public int EnableTracing(EnumTraceGroup errorLevelMask, EnumTraceGroup warningLevelMask, EnumTraceGroup infoLevelMask,
            EnumTraceGroup debugLevelMask, string fileName, uint fileMaxSize, uint maximumBackups)
        {
            traceFile = fileName;
            traceFileMaxSize = fileMaxSize;
            return ResultCode.S_OK;
        }

        public int Initialize()
        {
            return ResultCode.S_OK;
        }

        public int RemoveDaSession(DaSession session)
        {
            return session == null ? ResultCode.E_FAIL : ResultCode.S_OK;
        }

        public int Terminate()
        {
            return ResultCode.S_OK;
        }

        /// <summary>
        /// appends a line to the trace file, started anew when it grows beyond its maximum size
        /// </summary>
        internal void Trace(string text)
        {
            string file = traceFile;
            if (string.IsNullOrEmpty(file))
                return;
            try
            {
                lock (traceSync)
                {
                    if (File.Exists(file) && new FileInfo(file).Length > traceFileMaxSize)
                        File.Delete(file);
                    File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + text + Environment.NewLine);
                }
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }
    }
}
