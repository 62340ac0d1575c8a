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
        String=0,Double_Analog=1,Double_Binär,Double_Cos_Phi,Double_ProzSchalt,Double_Zähler,Undefined=99
    }
    #endregion

}
