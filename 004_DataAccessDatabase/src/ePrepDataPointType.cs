using DataPreparerToolsAndDef;

namespace DataAccess_Database
{
    /// <summary>
    /// Data point types as stored in PREP_DP_DESCRIPTION.DP_TYPE (a SMALLINT, compared with
    /// DP_Description.DpType).
    /// </summary>
    public static class ePrepDataPointType
    {
        public const short dptCounter = (short)DataBaseDPType.Double_Zähler;
    }
}
