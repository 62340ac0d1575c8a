using System;
using System.Collections.Generic;
using SWTOOLS;
using OBRINO_Konfiguration;

namespace Data_Collector
{
    /// <summary>
    /// Latest values of all datapoints of one dataview on one device, plus the last time a client
    /// read any of them.
    /// </summary>
    public class DataView_DataPoints
    {
        /// <summary>
        /// Id des korrespondierenden Geräts.
        /// </summary>
        public byte DeviceId { get; set; }

        /// <summary>
        /// Objekt mit den Datenpunkten.
        /// </summary>
        public DataView DataView { get; set; }

        /// <summary>
        /// Letzter Zeitpunkt, wann die Properties tatsächlich abgefragt wurden.
        /// </summary>
        private DateTime LastAccess;

        /// <summary>
        /// True, wenn LastAccess zu lange her ist.
        /// </summary>
        internal bool Expired
        {
            get
            {
                // A view expires when no client has read a calculated value for more than 10
                // seconds; the collector then stops reading it.
                return (DateTime.Now > LastAccess.AddSeconds(10));
            }
        }

        /// <summary>
        /// Setzt die LastAccess-Eigenschaft auf "Jetzt"!
        /// </summary>
        internal void ResetExpirationDate()
        {
            // Called from every ValueCalc read, so querying any single value keeps the whole view
            // alive.
            LastAccess = DateTime.Now;
            LogText.Write_Line(Loglevel.Debug_Raw, string.Format("Expirationdate von {0} wurde zurückgesetzt!", this), TimeMode.Time_Date_ms);
        }

        /// <summary>
        /// Enthält die eigentlichen Datenpunktefelder.
        /// </summary>
        public SortedList<Datapoint, DatapointValue> DpValues { get; set; }

        /// <summary>
        /// Normaler Konstruktor.
        /// </summary>
        /// <param name="DeviceId">Die Gerätenr.</param>
        /// <param name="DataView">Die Datenview.</param>
        public DataView_DataPoints(byte DeviceId, DataView DataView)
        {
            this.DeviceId = DeviceId;
            this.DataView = DataView;
            // Starting at now gives a new view 10 seconds before it can expire without any client
            // read.
            LastAccess = DateTime.Now;
            DpValues = new SortedList<Datapoint, DatapointValue>();
        }

        /// <summary>
        /// Liefert ein String-Repräsentation des Objekts.
        /// </summary>
        /// <returns>String-Repräsentation des Objekts.</returns>
        public override string ToString()
        {
            return string.Format("GR{0:D2}/{1}", DeviceId, DataView.ID);
        }
    }
}
