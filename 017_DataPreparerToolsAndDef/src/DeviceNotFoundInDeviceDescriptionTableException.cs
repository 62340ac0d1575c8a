/*
 * Defines a separately catchable ApplicationException with no extra state. The three constructors
 * forward an optional message and an optional inner exception unchanged to the base class.
 */
using System;

namespace DataPreparerToolsAndDef
{
    public class DeviceNotFoundInDeviceDescriptionTableException : ApplicationException
    {
        public DeviceNotFoundInDeviceDescriptionTableException()
            : base()
        {
        }
        public DeviceNotFoundInDeviceDescriptionTableException(string message)
            : base(message)
        {

        }
        public DeviceNotFoundInDeviceDescriptionTableException(string message
            , Exception inner)
            : base(message, inner)
        {
        }

    }
}
