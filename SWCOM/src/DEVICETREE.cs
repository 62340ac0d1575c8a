using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using TalriTra;

namespace SWCOM
{
    /// <summary>
    /// Where the device tree is read from.
    /// </summary>
    public enum DeviceTreeSource
    {
        /// <summary>
        /// The device-tree file of this system: DEVICETREE.XML in SYSTEMDIR.
        /// </summary>
        LocalFile,
        None,
        /// <summary>
        /// The tree of the configured system: DEVICETREE.XML in SYSTEMDIR, beside its SYSTEM.DTD.
        /// </summary>
        GarnenoNetSystem,
        /// <summary>
        /// The tree of the OPC system: DEVICETREE.XML in OPC_SYSTEMDIR (FTools.GetOPCSystempfad).
        /// </summary>
        OPC_System,
    }

    /// <summary>
    /// How a data point is processed by its device. The number is stored as PROCESSING of the DP
    /// description; 0 (NON_PROCESSED) is a point that is not recorded.
    /// </summary>
    public enum VerarbeitungsArt
    {
        NON_PROCESSED = 0,
        LEIST_SUM = 1,
        LEIST_CH1 = 2,
        AMP_CH1 = 3,
        ENERGIE = 4,
        STEUERINFO = 5,
        ZAEHLER = 6,
        TIM_TEXT = 7,
        DIGITALINFO = 8,
        REDUNDANT_INDEX = 9,
        KONFIG_INFO = 10,
        STEUERINFO_NIO_RETRIGGERABLE = 11,
        TIM_NUM = 12,
        USER_SPEC = 13,
    }

    /// <summary>
    /// How the value of a data point is shown.
    /// </summary>
    public enum Darstellungsart
    {
        NORMAL = 0,
        MASKED = 1,
        INDEX_UP_NON_SKIPPING = 2,
    }

    /// <summary>
    /// Kind of a data point: a value of its own or a reference to another point.
    /// </summary>
    public enum DataType
    {
        VALUE = 0,
        REFERENCE = 1,
    }

    /// <summary>
    /// The device tree: data collectors (Datensammler) → bus couplers (Buskoppler) → devices
    /// (Gerät) → data points (DP_Base). The file is this model serialized as XML (XmlSerializer).
    /// </summary>
    public class DEVICETREE
    {
        /// <summary>
        /// Type number of a virtual data collector; it is read only with INCLUDEVIRTUALDS in the filter.
        /// </summary>
        public const ushort VirtualDS_TypNr = 10000;

        public List<Datensammler> DSList { get; set; } = new List<Datensammler>();

        public Datensammler getDS(ushort DsId)
        {
            return DSList.FirstOrDefault(DS => DS.ID == DsId);
        }

        /// <summary>
        /// Orders the data collectors, their couplers and their devices by ID.
        /// </summary>
        public void Sort()
        {
            DSList.Sort((A, B) => A.ID.CompareTo(B.ID));
            foreach (Datensammler DS in DSList)
            {
                DS.BKList.Sort((A, B) => A.ID.CompareTo(B.ID));
                foreach (Buskoppler BK in DS.BKList)
                    BK.GRList.Sort((A, B) => A.ID.CompareTo(B.ID));
            }
        }

        /// <summary>
        /// The SysID (DS, bus coupler, device, DP) of a SysId number DS&lt;&lt;24 | GR&lt;&lt;16 | DP;
        /// null when the tree has no such device.
        /// </summary>
        public SysID Get_SWCSysId_From_SysIdNo(uint SysIdNo)
        {
            byte DsId, GrId;
            ushort DpId;
            FTools.GetIDsFromSysID(SysIdNo, out DsId, out GrId, out DpId);
            Datensammler DS = getDS(DsId);
            Gerät GR = DS?.getGR(GrId);
            if (GR == null)
                return null;
            return new SysID(DS.ID, GR.BK.ID, GR.ID, DpId);
        }

        /// <summary>
        /// Reads the tree from File and keeps the data collectors that Filter selects
        /// ("[DS-FILTER=]1,2[;INCLUDEVIRTUALDS]"): without IDs every collector, else those listed;
        /// virtual collectors (TypNr 10000) only with INCLUDEVIRTUALDS. A missing file gives an empty tree.
        /// </summary>
        internal static Exception Load(string File, string Filter, out DEVICETREE DT)
        {
            DT = null;
            List<ushort> IDs;
            bool IncludeVirtualDS;
            Exception Ex = ParseFilter(Filter, out IDs, out IncludeVirtualDS);
            if (Ex != null)
                return Ex;
            if (!System.IO.File.Exists(File))
            {
                DT = new DEVICETREE();
                return new DeviceTreeNotFoundException(String.Format("Der Gerätebaum {0} wurde nicht gefunden!", File));
            }
            try
            {
                using (FileStream FS = System.IO.File.OpenRead(File))
                    DT = (DEVICETREE)new XmlSerializer(typeof(DEVICETREE)).Deserialize(FS);
            }
            catch (Exception e)
            {
                return e;
            }

            DT.DSList.RemoveAll(DS => DS.TypNr == VirtualDS_TypNr ? !IncludeVirtualDS : (IDs.Count > 0 && !IDs.Contains(DS.ID)));
            foreach (Datensammler DS in DT.DSList)
                foreach (Buskoppler BK in DS.BKList)
                {
                    BK.DS = DS;
                    foreach (Gerät GR in BK.GRList)
                        GR.BK = BK;
                }
            return null;
        }

        static Exception ParseFilter(string Filter, out List<ushort> IDs, out bool IncludeVirtualDS)
        {
            IDs = new List<ushort>();
            IncludeVirtualDS = false;
            string F = (Filter ?? String.Empty).ToUpperInvariant().Replace(" ", "");
            int Pos = F.IndexOf("FILTER=");
            if (Pos >= 0)
                F = F.Substring(Pos + "FILTER=".Length);
            foreach (string Entry in F.Split(',', ';'))
            {
                ushort ID;
                if (Entry == "INCLUDEVIRTUALDS")
                    IncludeVirtualDS = true;
                else if (ushort.TryParse(Entry, out ID))
                    IDs.Add(ID);
                else if (Entry != String.Empty)
                    return new FormatException(String.Format("Ungültiger DS-Filter: {0}", Filter));
            }
            return null;
        }
    }

    /// <summary>
    /// A data collector; its jobs go to IPAdr:Port (the 023 transport, PQM_Com).
    /// </summary>
    public class Datensammler
    {
        [XmlAttribute] public ushort ID { get; set; }
        [XmlAttribute] public string Name { get; set; } = String.Empty;
        [XmlAttribute] public ushort TypNr { get; set; }
        [XmlAttribute] public string Description { get; set; } = String.Empty;
        [XmlAttribute] public string IPAdr { get; set; } = String.Empty;
        [XmlAttribute] public int Port { get; set; } = 8000;

        public List<Buskoppler> BKList { get; set; } = new List<Buskoppler>();

        /// <summary>
        /// The control the device manager (019) shows for the collector.
        /// </summary>
        [XmlIgnore] public object ConfigControl { get; set; }

        public Datensammler() { }

        /// <summary>
        /// A collector for DeviceTree (added to its DSList by the caller).
        /// </summary>
        public Datensammler(DEVICETREE DeviceTree, ushort ID, string IPAdr, string Name, string Description)
        {
            this.ID = ID;
            this.IPAdr = IPAdr;
            this.Name = Name;
            this.Description = Description;
        }

        public Gerät getGR(ushort GrId)
        {
            return BKList.SelectMany(BK => BK.GRList).FirstOrDefault(GR => GR.ID == GrId);
        }

        /// <summary>
        /// Device IDs are unique within a data collector; coupler IDs too.
        /// </summary>
        public bool GRidInUse(ushort GrId)
        {
            return getGR(GrId) != null;
        }

        public ushort getNextFreeGRid()
        {
            ushort ID = 1;
            while (GRidInUse(ID))
                ID++;
            return ID;
        }

        public ushort getNextFreeBKid()
        {
            ushort ID = 1;
            while (BKList.Any(BK => BK.ID == ID))
                ID++;
            return ID;
        }
    }

    /// <summary>
    /// How a bus coupler reaches its devices: a PNET RS485 port, a USB-RS485 adapter (isolated or
    /// not), a serial-to-Ethernet server (Moxa) or the Ethernet port of an EMPQ device itself.
    /// The PNET kinds (isPNETBusKoppler) are numbered below 1000, the others from 1000 (019 tells
    /// them apart so).
    /// </summary>
    public enum BuskopplerTyp { RS485_PNET = 0, USB_RS485 = 1, USB_RS485_Non_Isolated = 2, BK_MOXA = 1000, BK_EMPQ800 = 1001 }

    public class Buskoppler
    {
        [XmlAttribute] public ushort ID { get; set; }
        [XmlAttribute] public string Name { get; set; } = String.Empty;
        [XmlAttribute] public BuskopplerTyp Typ { get; set; }
        /// <summary>
        /// The connection string of the coupler (023 ConnectionTools, e.g. "EMIS_TCP:IPAdr=...").
        /// </summary>
        [XmlAttribute] public string VerbindungsStr { get; set; } = String.Empty;
        /// <summary>
        /// The connection string of an EMIS bus coupler (ConnectionTools.Get_*_From_EMIS_BK_ConnectionStr).
        /// </summary>
        [XmlAttribute] public string EMIS_BK_ConnectionStr { get; set; } = String.Empty;
        /// <summary>
        /// The devices are reached through a VPN: their address is the IPAdr of VerbindungsStr.
        /// </summary>
        [XmlAttribute] public bool ConnectedViaVPN { get; set; }

        public List<Gerät> GRList { get; set; } = new List<Gerät>();

        [XmlIgnore] public Datensammler DS { get; set; }

        /// <summary>
        /// The control the device manager (019) shows for the coupler.
        /// </summary>
        [XmlIgnore] public object ConfigControl { get; set; }

        public Buskoppler() { }

        /// <summary>
        /// A coupler of collector DS (added to its BKList by SWCOM_Local.AddBK).
        /// </summary>
        public Buskoppler(Datensammler DS, ushort ID, BuskopplerTyp Typ, string Name)
        {
            this.DS = DS;
            this.ID = ID;
            this.Typ = Typ;
            this.Name = Name;
        }

        /// <summary>
        /// A PNET bus (RS485, also through a USB adapter) takes any number of devices; the other
        /// couplers reach one.
        /// </summary>
        public static bool isPNETBusKoppler(BuskopplerTyp Typ)
        {
            return Typ == BuskopplerTyp.RS485_PNET || Typ == BuskopplerTyp.USB_RS485 || Typ == BuskopplerTyp.USB_RS485_Non_Isolated;
        }

        /// <summary>
        /// The same coupler ID in the same data collector.
        /// </summary>
        public bool isEqual(Buskoppler BK)
        {
            return BK.ID == ID && BK.DS?.ID == DS?.ID;
        }
    }

    [XmlInclude(typeof(Gerät_PNET))]
    public class Gerät
    {
        [XmlAttribute] public ushort ID { get; set; }
        [XmlAttribute] public string Name { get; set; } = String.Empty;
        [XmlAttribute] public ushort TypNr { get; set; }
        [XmlAttribute] public int Version { get; set; }
        [XmlAttribute] public uint SerienNr { get; set; }
        [XmlAttribute] public string Bereich { get; set; } = String.Empty;
        [XmlAttribute] public string Standort { get; set; } = String.Empty;
        [XmlAttribute] public string Description { get; set; } = String.Empty;
        [XmlAttribute] public bool Aktiv { get; set; } = true;
        /// <summary>
        /// Only the data points named in GRspez_DPInfoList (the channels) are taken.
        /// </summary>
        [XmlAttribute] public bool OnlyChannels { get; set; }

        public DPSet DP { get; set; } = new DPSet();

        [XmlIgnore] public SortedList<ushort, GRspez_DPInfo> GRspez_DPInfoList { get; } = new SortedList<ushort, GRspez_DPInfo>();

        [XmlArray("GRspez_DPInfoList")]
        public GRspez_DPInfo[] GRspez_DPInfos
        {
            get { return GRspez_DPInfoList.Values.ToArray(); }
            set { GRspez_DPInfoList.Clear(); foreach (GRspez_DPInfo I in value ?? new GRspez_DPInfo[0]) GRspez_DPInfoList[I.ID] = I; }
        }

        [XmlIgnore] public Buskoppler BK { get; set; }

        /// <summary>
        /// The SCP (SSH) access to the device.
        /// </summary>
        [XmlIgnore] public Scp Scp { get; } = new Scp();

        /// <summary>
        /// The configuration control the device manager (019) shows for the device, made at its
        /// first selection; ServiceModeActive is set before it is shown.
        /// </summary>
        [XmlIgnore] public object ConfigControl { get; set; }
        [XmlIgnore] public bool ServiceModeActive { get; set; }

        /// <summary>
        /// Modbus devices have the type numbers 2500..3499.
        /// </summary>
        public bool IsModbusDevice { get { return TypNr >= 2500 && TypNr < 3500; } }
    }

    /// <summary>
    /// A device on a PNET bus.
    /// </summary>
    public class Gerät_PNET : Gerät
    {
        [XmlAttribute] public byte BusAdr { get; set; }

        public Gerät_PNET() { }

        public Gerät_PNET(Buskoppler BK, ushort ID, ushort TypNr, int Version, uint SerienNr, byte BusAdr)
        {
            this.BK = BK;
            this.ID = ID;
            this.TypNr = TypNr;
            this.Version = Version;
            this.SerienNr = SerienNr;
            this.BusAdr = BusAdr;
        }

        public Gerät_PNET(Buskoppler BK, ushort ID, ushort TypNr, int Version, uint SerienNr, byte BusAdr, string Name, string Description)
            : this(BK, ID, TypNr, Version, SerienNr, BusAdr)
        {
            this.Name = Name;
            this.Description = Description;
        }
    }

    /// <summary>
    /// The data points of a device by their ID.
    /// </summary>
    public class DPSet
    {
        [XmlIgnore] public SortedList<ushort, DP_Base> DPList { get; } = new SortedList<ushort, DP_Base>();

        [XmlElement("DP_Base")]
        public DP_Base[] DPs
        {
            get { return DPList.Values.ToArray(); }
            set { DPList.Clear(); foreach (DP_Base D in value ?? new DP_Base[0]) DPList[D.ID] = D; }
        }
    }

    public class DP_Base
    {
        [XmlAttribute] public ushort ID { get; set; }
        [XmlAttribute] public string Name { get; set; } = String.Empty;
        [XmlAttribute] public VerarbeitungsArt Verarbeitung { get; set; }
        /// <summary>
        /// Processing for the data preparation (PROCESSING_PREP, Data_Preparation.Aggregation).
        /// </summary>
        [XmlAttribute] public short Verarbeitung_Prep { get; set; }
        [XmlAttribute] public Darstellungsart Darstellungsart { get; set; }
        [XmlAttribute] public DataType Type { get; set; }
        /// <summary>
        /// DP of the same device whose text is this point's name (the sign is ignored); 0: none.
        /// </summary>
        [XmlAttribute] public int NameID { get; set; }
        /// <summary>
        /// DP of the same device whose text is this point's unit (the sign is ignored); 0: none.
        /// </summary>
        [XmlAttribute] public int EinheitID { get; set; }
        [XmlAttribute] public string Einheit { get; set; } = String.Empty;
        [XmlAttribute] public byte Aktiv_In_TCF { get; set; }
    }

    /// <summary>
    /// Description of a channel (data point ID) of a device.
    /// </summary>
    public class GRspez_DPInfo
    {
        [XmlAttribute] public ushort ID { get; set; }
        [XmlAttribute] public string Kanalname { get; set; } = String.Empty;
        [XmlAttribute] public string Bereich { get; set; } = String.Empty;
        [XmlAttribute] public string Medium { get; set; } = String.Empty;
        [XmlAttribute] public string Standort { get; set; } = String.Empty;
        [XmlAttribute] public string Bemerkung { get; set; } = String.Empty;
    }

    /// <summary>
    /// Address of a data point in the system: data collector, bus coupler, device, data point.
    /// </summary>
    public class SysID
    {
        public ushort DS { get; }
        public ushort BK { get; }
        public ushort GR { get; }
        public ushort DP { get; }

        /// <summary>
        /// A data point named by its bus coupler: the data collector is the one the coupler belongs to.
        /// </summary>
        public SysID(ushort BK, ushort GR, ushort DP) : this(0, BK, GR, DP) { }

        public SysID(ushort DS, ushort BK, ushort GR, ushort DP)
        {
            this.DS = DS;
            this.BK = BK;
            this.GR = GR;
            this.DP = DP;
        }

        public override string ToString()
        {
            return String.Format("DS{0:00} BK{1:00} GR{2:00} DP{3:0000}", DS, BK, GR, DP);
        }
    }

    public class DeviceTreeNotFoundException : Exception
    {
        public DeviceTreeNotFoundException(string Message) : base(Message) { }
    }

    public class NoSystemPathDefinedException : Exception
    {
        public NoSystemPathDefinedException(string Message) : base(Message) { }
    }

    public class FN_GRAllreadyExistsInDevicetreeException : Exception
    {
        public FN_GRAllreadyExistsInDevicetreeException(string Message) : base(Message) { }
    }
}
