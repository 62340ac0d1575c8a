/*
 * Supplies a distinct ApplicationException type so catch blocks can tell this failure apart; the
 * three constructors forward to matching base overloads.
 */
using System;

namespace DataPrepare
{
    public class ProcessingTypeNotSupportedException : System.ApplicationException
    {
        public ProcessingTypeNotSupportedException()
            : base()
        { }

        public ProcessingTypeNotSupportedException(string message)
            : base(message)
        { }

        public ProcessingTypeNotSupportedException(string message, Exception inner)
            : base(message, inner)
        { }
    }
}
