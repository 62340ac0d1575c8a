/*
 * Exception that Read_Entries returns, not throws, when OnReadHDBProgress returns false. Its three
 * constructors only pass their arguments on to ApplicationException.
 */
using System;

namespace HDBreader
{
    public class HdbReaderCanceledByUserException : ApplicationException
    {
        public HdbReaderCanceledByUserException() : base()
        {
        }

        public HdbReaderCanceledByUserException(string message) : base(message)
        {
        }

        public HdbReaderCanceledByUserException(string message, System.Exception inner)
            : base(message, inner)
        {
        }
    }
}
