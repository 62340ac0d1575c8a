namespace DataPreparerEdit
{
    using System;

    /// <summary>
    /// Thrown for a script line that is no valid correction, or when the script has no system path.
    /// </summary>
    public class DataCorrectionEntryException : ApplicationException
    {
        public DataCorrectionEntryException(string message)
            : base(message)
        {
        }
    }
}
