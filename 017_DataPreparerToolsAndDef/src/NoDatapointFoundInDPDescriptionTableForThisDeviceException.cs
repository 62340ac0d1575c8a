/*
 * Distinct ApplicationException with no added members, so a catch block can target this case by
 * type. Its three constructors hand over an optional message and inner exception.
 */
using System;

namespace DataPreparerToolsAndDef
{
    public class NoDatapointFoundInDPDescriptionTableForThisDeviceException : ApplicationException
    {
        public NoDatapointFoundInDPDescriptionTableForThisDeviceException()
            : base()
        {
        }
        public NoDatapointFoundInDPDescriptionTableForThisDeviceException(string message)
            : base(message)
        {

        }
        public NoDatapointFoundInDPDescriptionTableForThisDeviceException(string message
            , Exception inner)
            : base(message, inner)
        {
        }

    }
}
