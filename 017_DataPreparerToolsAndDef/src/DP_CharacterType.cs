namespace DataPreparerToolsAndDef
{
    /// <summary>
    /// Kind of a data point as its PROCESSING_PREP (DP_Description.Processing_Prep, a
    /// Data_Preparation.Aggregation number) gives it: STORAGE the states stored without
    /// aggregation (MAGNITUDES_NO_AGGREGATION), COUNTER and HEX the two kinds of meter readings
    /// (MAGNITUDES_ENERGIES, INTEGRALS_ONLY).
    /// </summary>
    public enum DP_CharacterType { STORAGE = 5, COUNTER = 4, HEX = 1 }
}
