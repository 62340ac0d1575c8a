/*
 * GetDataBasePath throws this with a resource text when the DB_Type is neither FIREBIRD nor MSSQL.
 * Otherwise it is a bare ApplicationException subtype.
 */
using System;

namespace DataPreparerToolsAndDef
{
    public class DatabaseNotSupportedException : ApplicationException
    {

        public DatabaseNotSupportedException()
            : base()
        {
        }

        public DatabaseNotSupportedException(string message)
            : base(message)
        {
        }
        public DatabaseNotSupportedException(string message
            , Exception inner)
            : base(message, inner)
        {
        }
    }
}
