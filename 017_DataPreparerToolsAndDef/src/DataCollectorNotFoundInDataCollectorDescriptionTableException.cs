/*
 * Its own ApplicationException subtype, adding no fields or logic. The three constructors forward
 * nothing, a message, or a message together with an inner cause.
 */
using System;

namespace DataPreparerToolsAndDef
{
    public class DataCollectorNotFoundInDataCollectorDescriptionTableException : ApplicationException
    {
        public DataCollectorNotFoundInDataCollectorDescriptionTableException()
            : base()
        {
        }
        public DataCollectorNotFoundInDataCollectorDescriptionTableException(string message)
            : base(message)
        {

        }
        public DataCollectorNotFoundInDataCollectorDescriptionTableException(string message
            , Exception inner)
            : base(message, inner)
        {
        }

    }
}
