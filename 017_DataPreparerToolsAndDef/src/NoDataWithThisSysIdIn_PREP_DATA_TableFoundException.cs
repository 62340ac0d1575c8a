/*
 * Gives this error its own ApplicationException subtype so it can be caught separately. The
 * standard three constructors pass the message and inner exception through.
 */
using System;

namespace DataPreparerToolsAndDef
{
    public class NoDataWithThisSysIdIn_PREP_DATA_TableFoundException : ApplicationException
    {
        public NoDataWithThisSysIdIn_PREP_DATA_TableFoundException()
            : base()
        {
        }
        public NoDataWithThisSysIdIn_PREP_DATA_TableFoundException(string message)
            : base(message)
        {

        }
        public NoDataWithThisSysIdIn_PREP_DATA_TableFoundException(string message
            , Exception inner)
            : base(message, inner)
        {
        }

    }
}
