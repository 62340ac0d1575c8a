/*
 * Exists only as a distinct, catchable type. Its three constructors pass an optional message and
 * inner exception straight to ApplicationException.
 */
using System;

namespace DataPreparerToolsAndDef
{
    public class UnknownParameterException : ApplicationException
    {
        public UnknownParameterException()
            : base()
        {
        }
        public UnknownParameterException(string message)
            : base(message)
        {

        }
        public UnknownParameterException(string message
            , Exception inner)
            : base(message, inner)
        {
        }

    }
}
