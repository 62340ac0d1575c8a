using System;

namespace Data_Collector
{
    /// <summary>
    /// Verwendet als Key im Dictionary in der Struktur, die genutzt wird, um alle Datenpunktwerte aufzunehmen. Fungiert eigentlich nur
    /// als simple Zusammenbindung vom DeviceID und DataViewID.
    /// </summary>
    public class DataviewID : IComparable
    {
        /// <summary>
        /// Device-Id (Wert: 1-16). 
        /// </summary>
        public byte DeviceId { get; set; }

        /// <summary>
        /// Dataview-Id, z.B. 1. für Dataview 01.
        /// </summary>
        public string DataViewId { get; set; }

        /// <summary>
        /// Normaler Konstruktor
        /// </summary>
        /// <param name="DeviceId">Device-Id (Wert: 1-16).</param>
        /// <param name="DataViewId">Dataview-Id, z.B. 1. für Dataview 01.</param>
        public DataviewID(byte DeviceId, string DataViewId)
        {
            // Both parts form the key; the DataViewId is kept as the raw string from the
            // configuration, not as a number.
            this.DeviceId = DeviceId;
            this.DataViewId = DataViewId;
        }

        /// <summary>
        /// Vergleicht zwei Objekte auf Gleicheit.
        /// </summary>
        /// <param name="obj">Zu vergleichendes DataviewID-Objekt.</param>
        /// <returns>(-1, 0, 1)</returns>
        public int CompareTo(object obj)
        {
            // Throws if compared with anything other than a DataviewID; sorting is by device
            // first, then dataview string.
            DataviewID dvid = (DataviewID)obj;
            int R = this.DeviceId.CompareTo(dvid.DeviceId);
            if (R != 0)
                return R;
            else
                return this.DataViewId.CompareTo(dvid.DataViewId);
        }

        /// <summary>
        /// Erzeugt eine String-Rpräsentation eines DataviewID-Objekts.
        /// </summary>
        /// <returns>String-Rpräsentation eines DataviewID-Objekts.</returns>
        public override string ToString()
        {
            // The D2 format only applies to the number; the string DataViewId is written as it is.
            return string.Format("DataviewID -> Device: {0:D2} / Dataview: {1:D2}", DeviceId, DataViewId);
        }
    }

}
