namespace Data_Preparation
{
    /// <summary>
    /// The preparation procedure of a data point, stored as a number in
    /// PREP_DP_DESCRIPTION.PROCESSING and PROCESSING_PREP and given in DP_Exceptions.csv.
    /// 0 means none (DP_Exceptions: no exception); a procedure without time check is its
    /// procedure plus 100, as 105 (values without time slope) for control infos.
    /// </summary>
    public enum Aggregation : short
    {
        INTEGRALS_ONLY = 1,
        MAGNITUDES_STD_DEV = 2,
        MAGNITUDES_ONLY = 3,
        MAGNITUDES_ENERGIES = 4,
        MAGNITUDES_NO_AGGREGATION = 5,
        MAGNITUDES_NO_AGGREGATION1 = 6,
        MAGNITUDES_STD_DEV_NEW = 7,
        MAGNITUDES_NO_AGGREGATION2 = 8,
        MAGNITUDES_ADD_ON = 9,
        SUN_2_VALUES = 10,
        MAGNITUDES_STD_DEV_NO_TIMECHECK = 102,
        MAGNITUDES_ONLY_NO_TIMECHECK = 103,
        MAGNITUDES_NO_AGGREGATION_NO_TIMECHECK = 105,
        MAGNITUDES_STD_DEV_NEW_NO_TIMECHECK = 107,
    }
}
