/*
 * Lets callers catch this condition separately from other ApplicationExceptions. It carries no
 * data beyond the message and inner exception passed through its three constructors.
 */
using System;

namespace DataPreparerToolsAndDef
{
    public class DatapointNotFoundInDPDescriptionTableException : ApplicationException
    {
        public DatapointNotFoundInDPDescriptionTableException()
            : base()
        {
        }
        public DatapointNotFoundInDPDescriptionTableException(string message)
            : base(message)
        {

        }
        public DatapointNotFoundInDPDescriptionTableException(string message
            , Exception inner)
            : base(message, inner)
        {
        }

    }
}
