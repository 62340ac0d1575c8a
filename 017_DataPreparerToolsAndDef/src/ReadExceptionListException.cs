/*
 * DP_ProcessingExceptions seeds its not-read state with one of these and creates them for
 * malformed CSV lines. The type adds nothing to ApplicationException.
 */
using System;

namespace DataPreparerToolsAndDef
{
    public class ReadExceptionListException : ApplicationException
    {
        public ReadExceptionListException()
            : base()
        {
        }
        public ReadExceptionListException(string message)
            : base(message)
        {

        }
        public ReadExceptionListException(string message
            , Exception inner)
            : base(message, inner)
        {
        }

    }
}
