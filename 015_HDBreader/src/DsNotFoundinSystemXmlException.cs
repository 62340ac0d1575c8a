/*
 * Exception that HDB_Reader returns when no E_DS entry in SYSTEM.XML matches the requested DS id.
 */
using System;

namespace HDBreader
{
    public class DsNotFoundinSystemXmlException : ApplicationException
    {
        public DsNotFoundinSystemXmlException(string message)
            : base(message)
        {
        }
    }
}
