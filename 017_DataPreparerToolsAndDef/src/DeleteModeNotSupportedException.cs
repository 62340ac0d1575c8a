/*
 * Adds nothing to ApplicationException except a distinct type for catching. The three constructors
 * pass message and inner exception, when given, to the base.
 */
using System;

namespace DataPreparerToolsAndDef
{
    public class DeleteModeNotSupportedException : ApplicationException
    {


        public DeleteModeNotSupportedException()
            : base()
        {
        }

        public DeleteModeNotSupportedException(string message)
            : base(message)
        {
        }
        public DeleteModeNotSupportedException(string message
            , Exception inner)
            : base(message, inner)
        {
        }

    }
}
