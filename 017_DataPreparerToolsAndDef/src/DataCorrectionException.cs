/*
 * Plain ApplicationException subtype that exists so this error can be caught by type. It offers
 * the standard three constructors with message and inner exception.
 */
using System;

namespace DataPreparerToolsAndDef
{
    public class DataCorrectionException : ApplicationException
    {

        public DataCorrectionException()
            : base()
        {
        }

        public DataCorrectionException(string message)
            : base(message)
        {
        }
        public DataCorrectionException(string message
            , Exception inner)
            : base(message, inner)
        {
        }
    }
}
