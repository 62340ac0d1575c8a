/*
 * Holds the database connection and import settings as XML attributes, with defaults filled in by
 * the constructor, and saves them to or loads them from one fixed XML file. StoreConfig writes a
 * copy whose password has been hex-encoded with CodeDecode and the class key. LoadConfig reverses
 * that encoding after reading, or falls back to a default instance if loading fails. The RAW
 * database name is not kept on its own but is derived from the PREP name on every read.
 */
using DataPreparerToolsAndDef;
using DB_Password;
using TalriTra;
using GeräteKonfiguration;
using SWTOOLS;
using System;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;

namespace DataPreparer_Config
{
    [Serializable]
    public class DatapreparerConfig : CopyableObject
    {
        [XmlAttribute]
        public string DB_Hostname { get; set; }

        /// <summary>
        /// Backing field for DB_DatabaseName_PREP; ToString prints this field directly.
        /// </summary>
        string DB_DatabaseName;

        [XmlAttribute]
        public string DB_DatabaseName_PREP
        {
            get { return DB_DatabaseName; }
            set { DB_DatabaseName = value; }
        }

        private string dB_DatabaseName_RAW;

        [XmlAttribute]
        public string DB_DatabaseName_RAW
        {
            get
            {
                // The getter recomputes the value from the PREP name on each read, so a value
                // given to the setter is replaced at the next read. For example, "X_PREP_EMIS.FDB"
                // yields "X_RAW_EMIS.FDB". If the PREP name is null, Replace throws.
                dB_DatabaseName_RAW = DB_DatabaseName_PREP.Replace("PREP_EMIS", "RAW_EMIS");
                return dB_DatabaseName_RAW;
            }
            set
            {
                dB_DatabaseName_RAW = value;
            }
        }

        [XmlAttribute]
        public DB_Type DB_Type { get; set; }

        [XmlAttribute]
        public string DB_UserName { get; set; }

        [XmlAttribute]
        public string DB_Password { get; set; }

        [XmlAttribute]
        public string DS_Filter { get; set; }

        [XmlAttribute]
        public Boolean OnlyChannels { get; set; }

        [XmlAttribute]
        public Boolean ReadNamesAndUnits { get; set; }

        [XmlAttribute]
        public DateTime MinImportDate { get; set; }

        [XmlAttribute]
        public int DaysToReadFromHDBperDeviceBeforeImport { get; set; }

        [XmlAttribute]
        public bool InterpolateValuesWhenMovingOnGrid { get; set; }

        [XmlAttribute]
        public bool UseOnlyDSinFilter { get; set; }

        [XmlAttribute]
        public DPValues_Delete_Mode Delete_Mode { get; set; }

        [XmlAttribute]
        public String Culture { get; set; }

        public DatapreparerConfig()
        {
            DB_Type = DB_Type.FIREBIRD;
            DB_Hostname = "localhost";
            // DB_Type must be assigned before this call, because the default database path depends
            // on it.
            DB_DatabaseName_PREP = DataPreparerTools.GetDataBasePath(DB_Type, DB_PREPRAW.PREP);
            DB_UserName = "garneno";
            // The password helper gets the same key that StoreConfig and LoadConfig pass to
            // CodeDecode.
            DB_password dbpw = new DB_password(key);
            DB_Password = dbpw.Get_Firebird_PW_For_User_GARNENO();
            DS_Filter = "DS_FILTER=; INCLUDEVIRTUALDS";
            OnlyChannels = false;
            ReadNamesAndUnits = false;
            MinImportDate = new DateTime(2000, 1, 1);
            Delete_Mode = DPValues_Delete_Mode.DeleteWhen_DSorGRorDPisDeleted;
            // The culture name is stored as text, such as "de-DE".
            CultureInfo ci = CultureInfo.InstalledUICulture;
            Culture = ci.ToString();
            InterpolateValuesWhenMovingOnGrid = false;
            DaysToReadFromHDBperDeviceBeforeImport = 90;
            UseOnlyDSinFilter = false;
        }
        /// <summary>
        /// Shared by the constructor, StoreConfig and LoadConfig. A file encoded with one key value
        /// is not decoded correctly with another.
        /// </summary>
        const string key = "  <ENCRYPTION_KEY_PLACEHOLDER>";

        public override string ToString()
        {
            // The password is always shown masked. MinImportDate is formatted in the current
            // thread culture, not the stored Culture.
            return     "  DPType                                = " + DB_Type.ToString()
               + "  \n  DB_Hostname                           = " + DB_Hostname
               + "  \n  DB_DatabaseName                       = " + DB_DatabaseName
               + "  \n  DB_UserName                           = " + DB_UserName
               + "  \n  DB_Password                           = " + "********"
               + "  \n  DS-Filter                             = " + DS_Filter
               + "  \n  Only Channels                         = " + OnlyChannels.ToString()
               + "  \n  Read names and units                  = " + ReadNamesAndUnits.ToString()
               + "  \n  Min. import date                      = " + MinImportDate.ToString()
               + "  \n  DaysToReadFromHDBperDeviceBeforImport = " + DaysToReadFromHDBperDeviceBeforeImport.ToString()
               + "  \n  Delete mode                           = " + Delete_Mode.ToString()
               + "  \n  Culture                               = " + Culture
               + "  \n  InterpolateValuesWhenMovingOnGrid     = " + InterpolateValuesWhenMovingOnGrid.ToString()
               + "  \n  UseOnlyDSInFilter                     = " + UseOnlyDSinFilter.ToString();
        }

        public static Exception StoreConfig(DatapreparerConfig DC)
        {
            // The encoded password goes into a copy, so the caller's object keeps its plain
            // password after saving.
            DatapreparerConfig DCClone = new DatapreparerConfig();
            DCClone.CopyFrom(DC);
            string filename = GetConfigFilename();
            String dir = Path.GetDirectoryName(filename);
            // Creates the target folder before the first save so that writing the file can
            // succeed.
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            CodeDecode codeDecode = new CodeDecode(key);
            DCClone.DB_Password = codeDecode.CodeToHexStr(DC.DB_Password);
            object DCObj = DCClone;
            // Returns the result of SaveToFile unchanged, so the caller decides how to react to
            // it.
            return Konfiguration.SaveToFile(filename, DCObj);
        }

        public static Exception LoadConfig(out DatapreparerConfig DC)
        {
            string filename = GetConfigFilename();
            object DCObj;
            Exception exc = Konfiguration.LoadFromFile(filename, typeof(DatapreparerConfig), out DCObj);
            // The password is decoded only when loading succeeded; the loaded object holds the hex
            // form until then.
            if (exc == null)
            {
                DC = (DatapreparerConfig)DCObj;
                CodeDecode codeDecode = new CodeDecode(key);
                DC.DB_Password = codeDecode.DecodeFromHexStr(DC.DB_Password);
            }
            else
            {
                // On failure the out parameter still gets a default instance, and the exception is
                // returned as well.
                DC = new DatapreparerConfig();
            }
            return exc;
        }

        private static string GetConfigFilename()
        {
            // The fixed relative path is appended directly to the result of GetSystempfad with no
            // separator in between.
            return FTools.GetSystempfad() + "KONFIGPRGDATA\\DATAPREPARER\\DATAPREPARER.XML";
        }
    }
}
