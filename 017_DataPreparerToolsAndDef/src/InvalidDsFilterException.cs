/*
 * Separate exception type so handlers can react to this case alone. It has the usual three
 * constructors and no state beyond ApplicationException.
 */
using System;

namespace DataPreparerToolsAndDef
{
    public class InvalidDsFilterException : ApplicationException
    {
        public InvalidDsFilterException()
            : base()
        {
        }
        public InvalidDsFilterException(string message)
            : base(message)
        {

        }
        public InvalidDsFilterException(string message
            , Exception inner)
            : base(message, inner)
        {
        }

    }
}
