/*
 * This is a separate exception type, so a catch block can single out this failure. It carries only
 * what ApplicationException holds, set through the usual three constructors.
 */
using System;

namespace DataPreparerToolsAndDef
{
    public class AlarmNotFoundInDBException : ApplicationException
    {


        public AlarmNotFoundInDBException()
            : base()
        {
        }

        public AlarmNotFoundInDBException(string message)
            : base(message)
        {
        }
        public AlarmNotFoundInDBException(string message
            , Exception inner)
            : base(message, inner)
        {
        }

    }
}
