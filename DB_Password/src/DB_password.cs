using System;

namespace DB_Password
{
    /// <summary>
    /// The Firebird password of the user GARNENO. It is Firebird's own client setting, the
    /// environment variable ISC_PASSWORD; the key is kept as given and nothing is derived from it.
    /// </summary>
    public class DB_password
    {
        private readonly string key;

        public DB_password(string key)
        {
            this.key = key;
        }

        public string Get_Firebird_PW_For_User_GARNENO()
        {
            return Environment.GetEnvironmentVariable("ISC_PASSWORD") ?? string.Empty;
        }
    }
}
