namespace DataPreparerToolsAndDef
{
    /// <summary>
    /// How a list of data points is grouped: by the property of the list entry with the same
    /// name (Field_Medium, Medium_Field, Medium, Field, Device, Unit), or not at all.
    /// </summary>
    public enum DP_Grouping { None, Field_Medium, Medium_Field, Medium, Field, Device, Unit }
}
