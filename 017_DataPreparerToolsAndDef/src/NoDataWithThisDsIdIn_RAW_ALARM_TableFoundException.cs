/*
 * A catchable type of its own with no added fields or logic. The three constructors forward
 * nothing, a message, or a message plus inner cause to ApplicationException.
 */
using System;

namespace DataPreparerToolsAndDef
{
    public class NoDataWithThisDsIdIn_RAW_ALARM_TableFoundException : ApplicationException
    {
        public NoDataWithThisDsIdIn_RAW_ALARM_TableFoundException()
            : base()
        {
        }
        public NoDataWithThisDsIdIn_RAW_ALARM_TableFoundException(string message)
            : base(message)
        {

        }
        public NoDataWithThisDsIdIn_RAW_ALARM_TableFoundException(string message
            , Exception inner)
            : base(message, inner)
        {
        }

    }
}
