/*
 * An ApplicationException subtype without extra members. Each of its three constructors forwards
 * the given message and inner exception, if any, to the base.
 */
using System;

namespace DataPreparerToolsAndDef
{
    public class IntervalNotSupportedException : ApplicationException
    {

        public IntervalNotSupportedException()
            : base()
        {
        }

        public IntervalNotSupportedException(string message)
            : base(message)
        {
        }
        public IntervalNotSupportedException(string message
            , Exception inner)
            : base(message, inner)
        {
        }
    }
}
