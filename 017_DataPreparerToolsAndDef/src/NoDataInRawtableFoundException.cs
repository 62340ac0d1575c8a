/*
 * Adds no behaviour to ApplicationException and only gives the error its own type. The three
 * constructors take nothing, a message, or a message and inner exception.
 */
using System;

namespace DataPreparerToolsAndDef
{
    public class NoDataInRawtableFoundException : ApplicationException
    {
        public NoDataInRawtableFoundException()
            : base()
        {
        }
        public NoDataInRawtableFoundException(string message)
            : base(message)
        {

        }
        public NoDataInRawtableFoundException(string message
            , Exception inner)
            : base(message, inner)
        {
        }

    }
}
