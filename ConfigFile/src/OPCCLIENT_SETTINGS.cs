using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using SWTOOLS;

namespace ConfigFile
{
    /// <summary>
    /// Konfiguration des OPC-Clients: Zeitereignisse, OPC-Server und Datenpunkte.
    /// Wird vom Konfigurator bearbeitet und von der Laufzeit des OPC-Clients gelesen.
    /// </summary>
    [Serializable]
    public class OPCCLIENT_SETTINGS
    {
        [XmlAttribute]
        public int Config_Version { get; set; }
        [XmlAttribute]
        public uint Config_Date { get; set; }

        [XmlElement("BASIC_SETTINGS")]
        public BASIC_SETTINGS BasicSettings;
        [XmlArray("TIMEEVENT_SETTINGS")]
        [XmlArrayItem("TIMEEVENT")]
        public List<TIMEEVENT> TimeEvents;
        // Observable: the configurator's lists (028) show the servers and data points added and removed
        [XmlArray("OPCSERVER_SETTINGS")]
        [XmlArrayItem("OPCSERVER")]
        public ObservableCollection<OPCSERVER> OpcServers;
        [XmlArray("DATAPOINT_SETTINGS")]
        [XmlArrayItem("DATAPOINT")]
        public ObservableCollection<DATAPOINT> DataPoints;

        /// <summary>
        /// Leere Konfiguration (auch für die XML-Deserialisierung)
        /// </summary>
        public OPCCLIENT_SETTINGS()
        {
            BasicSettings = new BASIC_SETTINGS();
            TimeEvents = new List<TIMEEVENT>();
            OpcServers = new ObservableCollection<OPCSERVER>();
            DataPoints = new ObservableCollection<DATAPOINT>();
        }

        /// <summary>
        /// Neue Konfiguration mit den Standard-Zeitereignissen; sie wird als aktuelle Konfiguration
        /// (OPCCLIENTSETTINGS_MEMBER.OpcClientSettings) gesetzt, in der die Find-Methoden suchen.
        /// </summary>
        public static OPCCLIENT_SETTINGS Create_OpcClientSettings()
        {
            OPCCLIENT_SETTINGS settings = new OPCCLIENT_SETTINGS();
            // Alle Intervalle beginnen um Mitternacht (1044576000 Sek. seit 1980)
            uint[] intervals = { 1, 5, 10, 30, 60, 300, 900, 3600, 86400 };
            for (int i = 0; i < intervals.Length; i++)
            {
                settings.TimeEvents.Add(new TIMEEVENT_INTERVAL { ID = (ushort)(i + 1), Start = 1044576000, Interval = intervals[i] });
            }
            settings.BasicSettings.CSV_Import_TimeEvent_ID = 8;
            OPCCLIENTSETTINGS_MEMBER.OpcClientSettings = settings;
            return settings;
        }

        /// <summary>
        /// größtes Leseintervall (Sek.) der Zeitereignisse, die von Datenpunkten benutzt werden; 0 ohne Datenpunkte
        /// </summary>
        public int GetMaxUsedInterval()
        {
            uint max = 0;
            foreach (DATAPOINT dp in DataPoints)
            {
                TIMEEVENT_INTERVAL te = TimeEvents.Find(x => x.ID == dp.TimeEvent_Id) as TIMEEVENT_INTERVAL;
                if (te != null && te.Interval > max)
                    max = te.Interval;
            }
            return (int)max;
        }

        /// <summary>
        /// Intervall (Sek.) des CSV-Imports; ohne gültiges Zeitereignis das Standard-Intervall von 3600 Sek.
        /// </summary>
        public int GetIntervallCsvImport()
        {
            TIMEEVENT_INTERVAL te = TimeEvents.Find(x => x.ID == BasicSettings.CSV_Import_TimeEvent_ID) as TIMEEVENT_INTERVAL;
            if (te == null)
                return 3600;
            return (int)te.Interval;
        }
    }

    /// <summary>
    /// Basis der Konfigurationselemente; OpcClientSettings ist die aktuelle Konfiguration,
    /// in der die statischen Find-Methoden suchen.
    /// </summary>
    [Serializable]
    public class OPCCLIENTSETTINGS_MEMBER : CopyableObject
    {
        public static OPCCLIENT_SETTINGS OpcClientSettings;
    }

    [Serializable]
    public class BASIC_SETTINGS : OPCCLIENTSETTINGS_MEMBER
    {
        /// <summary>
        /// Zeitereignis, zu dem die CSV-Datei erstellt und importiert wird
        /// </summary>
        [XmlAttribute]
        public ushort CSV_Import_TimeEvent_ID { get; set; }
    }

    [Serializable]
    [XmlInclude(typeof(TIMEEVENT_INTERVAL))]
    public abstract class TIMEEVENT : OPCCLIENTSETTINGS_MEMBER
    {
        [XmlAttribute]
        public ushort ID { get; set; }

        public static TIMEEVENT Find(ushort ID)
        {
            return OpcClientSettings.TimeEvents.Find(x => x.ID == ID);
        }
    }

    [Serializable]
    public class TIMEEVENT_INTERVAL : TIMEEVENT
    {
        /// <summary>
        /// Beginn des Intervall-Rasters in Sekunden seit 1980
        /// </summary>
        [XmlAttribute]
        public uint Start { get; set; }
        /// <summary>
        /// Intervall in Sekunden
        /// </summary>
        [XmlAttribute]
        public uint Interval { get; set; }

        public override string ToString()
        {
            return string.Format("{0} Sek.", Interval);
        }
    }

    [Serializable]
    public class OPCSERVER : OPCCLIENTSETTINGS_MEMBER
    {
        [XmlAttribute]
        public ushort ID { get; set; }
        [XmlAttribute]
        public string URL { get; set; }

        public OPCSERVER()
        {
            URL = string.Empty;
        }

        /// <summary>
        /// neuer Server mit der nächsten freien ID der aktuellen Konfiguration
        /// </summary>
        public OPCSERVER(string URL)
        {
            this.URL = URL;
            ID = 1;
            if (OpcClientSettings != null && OpcClientSettings.OpcServers.Count > 0)
                ID = (ushort)(OpcClientSettings.OpcServers.Max(x => x.ID) + 1);
        }

        public static OPCSERVER Find(ushort ID)
        {
            return OpcClientSettings.OpcServers.FirstOrDefault(x => x.ID == ID);
        }

        public static OPCSERVER Find(string URL)
        {
            return OpcClientSettings.OpcServers.FirstOrDefault(x => x.URL == URL);
        }

        public override string ToString()
        {
            return URL;
        }
    }

    [Serializable]
    public class DATAPOINT : OPCCLIENTSETTINGS_MEMBER, INotifyPropertyChanged
    {
        [XmlAttribute]
        public ushort ID { get; set; }
        [XmlAttribute]
        public string OpcItem { get; set; }
        private ushort timeEvent_Id;
        [XmlAttribute]
        public ushort TimeEvent_Id { get => timeEvent_Id; set { if (timeEvent_Id != value) { timeEvent_Id = value; OnPropertyChanged(nameof(TimeEvent_Id)); } } }
        [XmlAttribute]
        public ushort OpcServer_Id { get; set; }
        /// <summary>
        /// Datensammler, in den die Werte importiert werden
        /// </summary>
        [XmlAttribute]
        public ushort DS_Id { get; set; }
        /// <summary>
        /// Gerät am Datensammler
        /// </summary>
        [XmlAttribute]
        public ushort GR_Id { get; set; }
        private string unit;
        [XmlAttribute]
        public string Unit { get => unit; set { if (unit != value) { unit = value; OnPropertyChanged(nameof(Unit)); } } }
        /// <summary>
        /// Zeitpunkt (UTC) des letzten gespeicherten Werts, nur zur Laufzeit
        /// </summary>
        [XmlIgnore]
        public DateTime LastTimeRead { get; set; }

        /// <summary>
        /// neuer Datenpunkt mit der nächsten freien ID der aktuellen Konfiguration
        /// </summary>
        public DATAPOINT()
        {
            OpcItem = string.Empty;
            Unit = string.Empty;
            LastTimeRead = DateTime.MinValue;
            ID = 1;
            if (OpcClientSettings != null && OpcClientSettings.DataPoints.Count > 0)
                ID = (ushort)(OpcClientSettings.DataPoints.Max(x => x.ID) + 1);
        }

        // the configurator (028) binds its unit box and interval combo to a DATAPOINT
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public static DATAPOINT Find(ushort ID)
        {
            return OpcClientSettings.DataPoints.FirstOrDefault(x => x.ID == ID);
        }

        public static DATAPOINT Find(string OpcItem, ushort TimeEvent_Id)
        {
            return FindAll(OpcItem, TimeEvent_Id).FirstOrDefault();
        }

        public static List<DATAPOINT> FindAll(string OpcItem, ushort TimeEvent_Id)
        {
            return OpcClientSettings.DataPoints.Where(x => x.OpcItem == OpcItem && x.TimeEvent_Id == TimeEvent_Id).ToList();
        }
    }
}
