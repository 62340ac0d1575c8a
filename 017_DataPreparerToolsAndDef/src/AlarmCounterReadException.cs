/*
 * An ApplicationException subtype with no state of its own. Its three constructors pass either
 * nothing, a message, or a message and an inner exception to the base.
 */
using System;

namespace DataPreparerToolsAndDef
{
    public class AlarmCounterReadException : ApplicationException
    {


        public AlarmCounterReadException()
            : base()
        {
        }

        public AlarmCounterReadException(string message)
            : base(message)
        {
        }
        public AlarmCounterReadException(string message
            , Exception inner)
            : base(message, inner)
        {
        }

    }
}
