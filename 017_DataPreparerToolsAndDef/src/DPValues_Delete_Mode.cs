namespace DataPreparerToolsAndDef
{
    /// <summary>
    /// Festlegung wann Meswerte gelöscht werden
    /// </summary>
    public enum DPValues_Delete_Mode
    {
        Delete_Never,
        DeleteWhen_DSisDeleted,
        DeleteWhen_DSorGRisDeleted,
        /// <summary>
        /// This value is set explicitly to 4. The values before it are 0, 1 and 2.
        /// </summary>
        DeleteWhen_DSorGRorDPisDeleted = 4,
    }
}
