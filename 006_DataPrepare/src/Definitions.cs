/*
 * Declares the HDB load-mode and value-prepare-mode enums and the error-callback delegate used
 * during data preparation.
 */
using System;

public enum HDBLoadMode
{
    CheckOnlyWithLastDateGreater1980 = 0,
    CheckAll = 1,
}

namespace DataPrepare
{
    public delegate bool OnErrorHandler(Exception Ex, string Message);

    public enum ValuePrepareMode
    {
        LetValueUnchanged = 0,
        InterpolateValue = 1,
    }
}
