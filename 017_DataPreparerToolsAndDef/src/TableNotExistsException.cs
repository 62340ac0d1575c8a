/*
 * An ApplicationException subtype with no own state. The three constructors forward nothing, a
 * message, or a message with an inner exception to the base.
 */
using System;

namespace DataPreparerToolsAndDef
{
    public class TableNotExistsException : ApplicationException
    {

        public TableNotExistsException()
            : base()
        {
        }

        public TableNotExistsException(string message)
            : base(message)
        {
        }
        public TableNotExistsException(string message
            , Exception inner)
            : base(message, inner)
        {
        }
    }
}
