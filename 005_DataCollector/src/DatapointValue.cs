using System;
using SWTOOLS;
using OBRINO_Konfiguration;

namespace Data_Collector
{
    /// <summary>
    /// Enthält die wichtigsten Informationen für einen Datenpunkt.
    /// </summary>
    public class DatapointValue : IComparable
    {
        /// <summary>
        /// Eine Referenz auf die DV_DPs (in welche das DatapointValue-Objekt wiederum eingebunden ist)
        /// </summary>
        internal DataView_DataPoints DV_DPs;

        /// <summary>
        /// Der Datenpunkt.
        /// </summary>
        public Datapoint Dp { get; set; }

        /// <summary>
        /// Der gelesene Wert.
        /// </summary>
        internal double Value { get; set; }
        /// <summary>
        /// Der berechnete Wert.
        /// </summary>
        public double ValueCalc
        {
            get
            {
                // Reading the calculated value counts as client access and keeps the view alive;
                // the log output and ToString below use Value directly so they never extend the
                // lifetime.
                DV_DPs.ResetExpirationDate();
                // Linear scaling of the raw value: raw 2305 with Mul 0.1 and Add 0 gives 230.5;
                // NaN stays NaN.
                return Value * Dp.Mul + Dp.Add;
            }
        }

        /// <summary>
        /// Der Status des Wertes.
        /// </summary>
        public ReadStatus Status { get; set; }

        /// <summary>
        /// Der letzte Versuchszeitpunkt.
        /// </summary>
        public DateTime TimestampTryRead { get; set; }

        /// <summary>
        /// Der letzte gütige Zeitpunkt, wann der Wert gelesen wurde.
        /// </summary>
        public DateTime TimestampValidRead { get; set; }

        /// <summary>
        /// Normaler Konstruktor.
        /// </summary>
        /// <param name="DV_DPs">Referenz des Datapoints auf die "DV_DPs"-Struktur</param>
        public DatapointValue(DataView_DataPoints DV_DPs)
        {
            // The back-reference lets a value reading refresh its owning view's expiry.
            this.DV_DPs = DV_DPs;
        }

        /// <summary>
        /// Vergleicht zwei Objekte auf Gleichheit (hinsichtlich des Datapoints).
        /// </summary>
        /// <param name="obj">Der Vergleichsdatapoint.</param>
        public int CompareTo(object obj)
        {
            // Ordering depends only on the datapoint, so two values for the same datapoint compare
            // as equal.
            DatapointValue pv = (DatapointValue)obj;
            return this.Dp.CompareTo(pv.Dp);
        }

        /// <summary>
        /// Liefert eine String-Repräsentation des Datenpunktes.
        /// </summary>
        /// <returns>String-Repräsentation des Datenpunktes.</returns>
        public override string ToString()
        {
            // Only valid readings show the scaled value and the time of the last good read; all
            // other states show status and the time of the last attempt.
            if (Status == ReadStatus.Valid)
                return string.Format("{0,40}: {1,15:F3} {2,-10} {3,-20}", Dp.Name, (Value * Dp.Mul + Dp.Add), Dp.Unit, TimestampValidRead.ToString("HH:mm:ss.f"));
            else
                return string.Format("{0,40}: {1} {2})", Dp.Name, Status, TimestampTryRead.ToString("HH:mm:ss.f"));
        }

    }

}
