/*
 * Exception that HDB_Reader returns when SYSTEM.DTD is missing next to SYSTEM.XML.
 */
using System;

namespace HDBreader
{
    public class NoSYSTEM_DTD_File_Found : ApplicationException
    {
        public NoSYSTEM_DTD_File_Found(string message)
            : base(message)
        {
        }
    }
}
