/*
 * Holds a device configuration tree: an OBRINO_Config lists DataViews, each DataView lists
 * register ranges given by start address and register count, and each range lists Datapoints with
 * an offset, a data type, a display type and Mul/Add factors. Load and Save pass the work to
 * Configuration in SWTOOLS and hand back any exception as a return value. A numeric lookup builds
 * an ID string and then runs the string lookup.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using SWTOOLS;


namespace OBRINO_Konfiguration
{
    public class OBRINO_Config
    {
        public OBRINO_Config()
        {
        }

        public List<DataView> DataViews { get; set; }

        /// <summary>
        /// The number is zero-padded to two digits, so 5 becomes "DV05" and 123 becomes "DV123".
        /// </summary>
        public DataView GetDataView(int ID)
        {
            // DataView Ids sind für alle OBRINO's bis 99 reserviert
            string ID_String = string.Format("DV{0:D2}", ID);
            return GetDataView(ID_String);
        }

        public DataView GetDataView(string ID)
        {
            // Both IDs are upper-cased and trimmed before comparing, so " dv05 " matches "DV05".
            // The first match in list order is returned, and null is returned when nothing
            // matches.
            foreach (DataView dataView in DataViews)
                if (dataView.ID.ToUpper().Trim() == ID.ToUpper().Trim())
                    return dataView;
            return null;
        }

        /// <summary>
        /// Errors are returned rather than thrown. On failure OBRINO is set to null and the exception
        /// is returned; on success the result is null.
        /// </summary>
        public static Exception Load(string Filename, out OBRINO_Config OBRINO)
        {
            object outObj;
            // outObj is only read when no exception comes back.
            Exception Ex = Configuration.LoadFromFile(Filename, typeof(OBRINO_Config), out outObj);

            if (Ex == null)
            {
                OBRINO = (OBRINO_Config)outObj;
                return null;
            }
            else
            {
                OBRINO = null;
                return Ex;
            }
        }

        public static Exception Save(string Filename, OBRINO_Config OBRINO)
        {
            return Configuration.SaveToFile(Filename, OBRINO);
        }
    }

    /// <summary>
    /// DataView fields are marked with XmlAttribute, and its range list is a plain list property.
    /// </summary>
    public class DataView : IComparable
    {
        /// <summary>
        /// Eindeutige ID für einen Datensatz eines OBRINO's unábhängig vom Gerätetyp
        /// </summary>
        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        public List<RegisterRangeDescription> RegisterRangeDescriptions { get; set; }

        /// <summary>
        /// The constructor creates an empty range list, so a new DataView never starts with a null
        /// list.
        /// </summary>
        public DataView()
        {
            RegisterRangeDescriptions = new List<RegisterRangeDescription>();
        }
        /// <summary>
        /// Sorting uses string comparison of IDs, not numeric order, so "DV10" sorts before "DV9".
        /// The two-digit padding from GetDataView(int) keeps "DV05" before "DV10".
        /// </summary>
        public int CompareTo(Object obj)
        {
            DataView anotherDataView = (DataView)obj;
            return this.ID.CompareTo(anotherDataView.ID);
        }
    }

    public class RegisterRangeDescription : IComparable
    {
        /// <summary>
        /// Eindeutige ID für einen Datensatz eines OBRINO's unábhängig vom Gerätetyp
        /// </summary>
        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute]
        public int StartAddr { get; set; }

        [XmlAttribute]
        public int RegisterCount { get; set; }

        /// <summary>
        /// enthält alle Datenpunkte in diesem Item
        /// </summary>
        public List<Datapoint> Datapoints { get; set; }

        /// <summary>
        /// The constructor creates an empty datapoint list for the same reason.
        /// </summary>
        public RegisterRangeDescription()
        {
            Datapoints = new List<Datapoint>();
        }

        public int CompareTo(Object obj)
        {
            RegisterRangeDescription anotherDataView = (RegisterRangeDescription)obj;
            return this.ID.CompareTo(anotherDataView.ID);
        }
    }

    public class Datapoint : IComparable
    {
        /// <summary>
        /// Eindeutige ID für einen Datenpunkt eines OBRINO's unábhängig vom Gerätetyp
        /// </summary>
        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute]
        public int Offset { get; set; }

        [XmlAttribute]
        public DataType DataType { get; set; }

        [XmlAttribute]
        public DatavisualisationType DatavisualisationType { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Unit { get; set; }

        [XmlAttribute]
        public float Mul { get; set; }

        [XmlAttribute]
        public float Add { get; set; }


        /// <summary>
        /// Mul starts at 1 and Add at 0 instead of the float default of 0 for both.
        /// </summary>
        public Datapoint()
        {
            Add = 0.0f;
            Mul = 1.0f;
        }

        public int CompareTo(Object obj)
        {
            Datapoint anotherDataView = (Datapoint)obj;
            return this.ID.CompareTo(anotherDataView.ID);
        }
    }

    /// <summary>
    /// Members have implicit values in declaration order. Uint32_Bit00..Uint32_Bit31 are 0..31,
    /// Uint16_Bit00..Uint16_Bit15 are 32..47, and Int16 is 48, so adding or reordering members
    /// changes the numbers of all later members.
    /// </summary>
    public enum DataType
    {
        Uint32_Bit00, Uint32_Bit01, Uint32_Bit02, Uint32_Bit03, Uint32_Bit04, Uint32_Bit05, Uint32_Bit06, Uint32_Bit07, Uint32_Bit08, Uint32_Bit09, Uint32_Bit10,
        Uint32_Bit11, Uint32_Bit12, Uint32_Bit13, Uint32_Bit14, Uint32_Bit15, Uint32_Bit16, Uint32_Bit17, Uint32_Bit18, Uint32_Bit19, Uint32_Bit20, Uint32_Bit21,
        Uint32_Bit22, Uint32_Bit23, Uint32_Bit24, Uint32_Bit25, Uint32_Bit26, Uint32_Bit27, Uint32_Bit28, Uint32_Bit29, Uint32_Bit30, Uint32_Bit31,
        Uint16_Bit00, Uint16_Bit01, Uint16_Bit02, Uint16_Bit03, Uint16_Bit04, Uint16_Bit05, Uint16_Bit06, Uint16_Bit07,
        Uint16_Bit08, Uint16_Bit09, Uint16_Bit10, Uint16_Bit11, Uint16_Bit12, Uint16_Bit13, Uint16_Bit14, Uint16_Bit15,
        Int16, Uint16, Int32, Uint32,
        Single, Double,
        Reserved,
    }

    public enum DatavisualisationType
    {
        Float_nk0, Float_nk1, Float_nk2, Float_nk3,
        Cosphi, State_OnOff, State_OBRINO, State_FixStage,
        State_Connectiontype, State_Alarm, Temperatur,
        State_IO
    }

    /// <summary>
    /// Failures are negative, Undefined is 0 and Valid is 1, so a check of value &lt; 0 picks out
    /// every error state.
    /// </summary>
    public enum ReadStatus { ServerError = -3, ReadError = -2, Timeout = -1, Undefined = 0, Valid = 1 }
}
