using System;

namespace DataPreparerToolsAndDef
{
    #region enum DataBaseDPType
    /// <summary>
    /// Bisher verwendete Datenbanktypen
    /// </summary>
    public enum DataBaseDPType { 
        /// <summary>
        /// Double_Binär and the values after it count up from 1, giving 2 to 5.
        /// </summary>
        String=0,Double_Analog=1,Double_Binär,Double_Cos_Phi,Double_ProzSchalt,Double_Zähler,
        /// <summary>
        /// Kinds of device points that have no type above: control states, times, codes of a reference.
        /// </summary>
        Enumerated=6,Date=7,Coded_Num=8,Undefined=99
    }
    #endregion

}
