using System;
using SWTOOLS;

namespace Data_Collector
{
    /// <summary>
    /// Enthält die Id einer Datenview plus den zugehörigen (der Id entsprechenden) Klartextnamen aus
    /// der OBRINO.XML-Datei.
    /// </summary>
    public class DataViewInfo
    {
        /// <summary>
        /// Der Klartext Name der Datenview (zur besseren Identifizierung der Id).
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Die Id der Datenview (Zahl).
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Normaler Konstruktor.
        /// </summary>
        /// <param name="Name">Der Klartextname der Datenview.</param>
        /// <param name="ID">Die Id der Datenview (Zahlenwert).</param>
        public DataViewInfo(string Name, int ID)
        {            
            // No range check on ID is done here.
            this.Name = Name;
            this.ID = ID;
        }

        /// <summary>
        /// Konstruktor, der eine Dataview-Id mit pre- und postfix verarbeiten kann (z.B. :DV03:).
        /// Pre- und Postfix werden dabei komplett entfernt und fehlerhafte Eingaben führen zur
        /// DataviewId mit ID=0.
        /// 
        /// </summary>
        /// <param name="Name">Der Klartextname der Datenview.</param>
        /// <param name="ID">Die Id der Datenview.</param>
        public DataViewInfo(string Name, string ID)
        {
            // Strings such as ":DV03:" give 3; anything that does not parse gives ID 0, so 0 means
            // "invalid" and should not be used as a real dataview number.
            this.Name = Name;

            int DV;
            if (int.TryParse(ID.GetEintrag(0, "DV", "", true), out DV))
                this.ID = DV;
            else
                this.ID = 0;
        }


        /// <summary>
        /// Liefert eine String-Repräsentation der Dataview.
        /// </summary>
        /// <returns>String-Repräsentation der Dataview.</returns>
        public override string ToString()
        {
            // Two-digit padding, so 3 is shown as "DV03".
            return string.Format("DV{0:D2}: {1}", ID, Name);
        }
    }
}
