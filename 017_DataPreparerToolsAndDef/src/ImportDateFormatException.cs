/*
 * Distinct ApplicationException type, catchable on its own. It carries only the message and inner
 * exception supplied through its three constructors.
 */
using System;

namespace DataPreparerToolsAndDef
{
    public class ImportDateFormatException : ApplicationException
    {
        public ImportDateFormatException()
            : base()
        {
        }

        public ImportDateFormatException(string message)
            : base(message)
        {
        }
        public ImportDateFormatException(string message
            , Exception inner)
            : base(message, inner)
        {
        }
    }
}
