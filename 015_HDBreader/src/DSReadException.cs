/*
 * Exception that HDB_Reader returns when the DS id of an E_DS entry in SYSTEM.XML cannot be
 * parsed.
 */
using System;

namespace HDBreader
{
    public class DSReadException : ApplicationException
    {
        public DSReadException(string message)
            : base(message)
        {
        }
    }
}
