/*
 * An exception type of its own, holding only what ApplicationException holds. The three
 * constructors cover no arguments, a message, and a message with an inner exception.
 */
using System;

namespace DataPreparerToolsAndDef
{
    public class DbVersionReadException : ApplicationException
    {


        public DbVersionReadException()
            : base()
        {
        }

        public DbVersionReadException(string message)
            : base(message)
        {
        }
        public DbVersionReadException(string message
            , Exception inner)
            : base(message, inner)
        {
        }

    }
}
