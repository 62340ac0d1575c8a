/*
 * A separate catchable exception type with no members of its own. Its three constructors hand an
 * optional message and inner exception to ApplicationException.
 */
using System;

namespace DataPreparerToolsAndDef
{
    public class DataTypeNotSupportedException : ApplicationException
    {

        public DataTypeNotSupportedException()
            : base()
        {
        }

        public DataTypeNotSupportedException(string message)
            : base(message)
        {
        }
        public DataTypeNotSupportedException(string message
            , Exception inner)
            : base(message, inner)
        {
        }
    }
}
