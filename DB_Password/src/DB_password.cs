using System;
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Services;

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

        /// <summary>
        /// Changes the password of the Firebird user User on the server of this machine (the
        /// services API, signed in as that user with the old password). A wrong old password
        /// throws the server's FbException.
        /// </summary>
        public static void ChangePassword(string User, string OldPassword, string NewPassword)
        {
            string cs = new FbConnectionStringBuilder { DataSource = "localhost", UserID = User, Password = OldPassword }.ToString();
            new FbSecurity(cs).ModifyUser(new FbUserData { UserName = User, UserPassword = NewPassword });
        }
    }
}
