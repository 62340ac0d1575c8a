/*
 * An ApplicationException subtype that only provides a distinct type for catching. Its three
 * constructors pass an optional message and inner exception to the base unchanged.
 */
using System;

namespace DataPreparerToolsAndDef
{
    public class NoDataWithThisDsIdIn_PREP_ALARM_TableFoundException : ApplicationException
    {
        public NoDataWithThisDsIdIn_PREP_ALARM_TableFoundException()
            : base()
        {
        }
        public NoDataWithThisDsIdIn_PREP_ALARM_TableFoundException(string message)
            : base(message)
        {

        }
        public NoDataWithThisDsIdIn_PREP_ALARM_TableFoundException(string message
            , Exception inner)
            : base(message, inner)
        {
        }

    }
}
