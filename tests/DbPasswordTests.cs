using System;
using DB_Password;
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Services;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The password change that 010's ChangePasswordWin calls, on the local Firebird server, for a
    /// user the test makes as GARNENO (admin role in the security database).
    /// </summary>
    public class DbPasswordTests
    {
        [Fact]
        public void ChangePassword_NeedsTheOldPassword_AndTheNewOneSignsIn()
        {
            var admin = new FbSecurity(new FbConnectionStringBuilder { DataSource = "localhost", UserID = "GARNENO",
                Password = new DB_password("").Get_Firebird_PW_For_User_GARNENO(), Role = "RDB$ADMIN" }.ToString());
            admin.AddUser(new FbUserData { UserName = "GARNENO_PWTEST", UserPassword = "alt1" });
            try
            {
                Assert.Throws<FbException>(() => DB_password.ChangePassword("GARNENO_PWTEST", "falsch", "neu2"));
                DB_password.ChangePassword("GARNENO_PWTEST", "alt1", "neu2");
                Assert.Throws<FbException>(() => DB_password.ChangePassword("GARNENO_PWTEST", "alt1", "neu3"));
                DB_password.ChangePassword("GARNENO_PWTEST", "neu2", "neu2");
            }
            finally
            {
                admin.DeleteUser(new FbUserData { UserName = "GARNENO_PWTEST" });
            }
        }
    }
}
