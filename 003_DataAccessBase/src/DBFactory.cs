/*
 * Maps the DB_Type given at construction to Firebird or Microsoft SQL Server provider classes
 * behind the ADO.NET interfaces. It creates commands, connections and typed parameters, and checks
 * whether tables, views and columns exist. It also builds connection strings, opens and creates
 * databases, and classifies primary-key errors. Open_DB relies on a connection string already set
 * on the connection, such as one from SetConnectionString. Open_DB and CreateDatabase report
 * failures by returning an Exception rather than throwing. Objects passed in must belong to the
 * chosen provider, because each branch casts them to FbConnection, SqlConnection and so on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.IO;
using TalriTra;
using FirebirdSql.Data.FirebirdClient;
using System.Diagnostics;
using System.Data.Common;
using SWTOOLS;
using DataPreparerToolsAndDef;




namespace DataAccess_Base
{
  public class DBFactory
  {
    /// <summary>
    /// Every method switches on this value at call time, so changing it redirects all later calls
    /// to the other provider.
    /// </summary>
    public DataPreparerToolsAndDef.DB_Type DB_Type { get; set; }

    public DBFactory(DB_Type DB_Type)
    {
      this.DB_Type = DB_Type;
    }

    /// <summary>
    /// A connection or transaction of the other provider fails the cast with InvalidCastException;
    /// a null transaction passes the cast.
    /// </summary>
    public IDbCommand Create_DbCommand(string cmdText, IDbConnection connection, IDbTransaction transaction)
    {
      switch (this.DB_Type)
      {
        case DB_Type.FIREBIRD:  return new FbCommand(cmdText, (FbConnection)connection, (FbTransaction)transaction);
        case DB_Type.MSSQL:     return new SqlCommand(cmdText, (SqlConnection)connection, (SqlTransaction)transaction);
        default:                throw new DatabaseNotSupportedException(String.Format(Properties.Resources.DBnotSupported, this.DB_Type));
      }
    }

    public IDbCommand Create_DbCommand(string cmdText, IDbConnection connection)
    {
      switch (this.DB_Type)
      {
        case DB_Type.FIREBIRD:  return new FbCommand(cmdText, (FbConnection)connection);
        case DB_Type.MSSQL:     return new SqlCommand(cmdText, (SqlConnection)connection);
        default:                throw new DatabaseNotSupportedException(String.Format(Properties.Resources.DBnotSupported, this.DB_Type));
      }
    }

    public IDbConnection Create_DbConnection()
    {
      switch (this.DB_Type)
      {
        case DB_Type.FIREBIRD:   return new FbConnection();
        case DB_Type.MSSQL:      return new SqlConnection();
        default:                 throw new DatabaseNotSupportedException(String.Format(Properties.Resources.DBnotSupported, this.DB_Type));
      }
    }


    /// <summary>
    /// No type is given here, so the provider infers the parameter type from value.
    /// </summary>
    public DbParameter Create_DbParameter(string parameterName, Object value)
    {
      switch (this.DB_Type)
      {
        case DB_Type.FIREBIRD:   return new FbParameter(parameterName, value);
        case DB_Type.MSSQL:      return new SqlParameter(parameterName, value);
        default:                 throw new DatabaseNotSupportedException(String.Format(Properties.Resources.DBnotSupported, this.DB_Type));
      }
    }

    /// <summary>
    /// For Firebird the SqlDbType goes through Get_DbType, so only Char, DateTime, Float, Int and
    /// SmallInt work there; MSSQL accepts any SqlDbType.
    /// </summary>
    public DbParameter Create_DbParameter(string parameterName, SqlDbType dbType)
    {
      switch (this.DB_Type)
      {
        case DB_Type.FIREBIRD:   return new FbParameter(parameterName, (FbDbType)Get_DbType(dbType));
        case DB_Type.MSSQL:      return new SqlParameter(parameterName, dbType);
        default:                 throw new DatabaseNotSupportedException(String.Format(Properties.Resources.DBnotSupported, this.DB_Type));
      }
    }

    /// <summary>
    /// Builds the typed parameter as the two-argument overload does, then assigns value. The
    /// default branch throws first, so dbParam is never null at the assignment.
    /// </summary>
    public DbParameter Create_DbParameter(string parameterName, SqlDbType dbType, Object value)
    {
      DbParameter dbParam=null;
      switch (this.DB_Type)
      {
        case DB_Type.FIREBIRD: dbParam = new FbParameter(parameterName, (FbDbType)Get_DbType(dbType));
          break;
        case DB_Type.MSSQL: dbParam = new SqlParameter(parameterName, dbType);
          break;
        default: throw new DatabaseNotSupportedException(String.Format(Properties.Resources.DBnotSupported, this.DB_Type));
      }

      dbParam.Value = value;
      return dbParam;
    }


    /// <summary>
    /// Returns an int so one method can serve both enums, and the Firebird caller casts it back to
    /// FbDbType. Any SqlDbType outside the five listed throws DataTypeNotSupportedException.
    /// </summary>
    private int Get_DbType(SqlDbType dbType)
    {
      switch (this.DB_Type)
      {
        case DB_Type.FIREBIRD:
          {
            switch (dbType)
            {
              case SqlDbType.Char:     return (int)FbDbType.Char;
              case SqlDbType.DateTime: return (int)FbDbType.TimeStamp;
              case SqlDbType.Float:    return (int)FbDbType.Double;
              case SqlDbType.Int:      return (int)FbDbType.Integer;
              case SqlDbType.SmallInt: return (int)FbDbType.SmallInt;
              default:                 throw new DataTypeNotSupportedException(String.Format(Properties.Resources.DataTypeNotSupported, dbType, this.DB_Type));
            }
          }
        case DB_Type.MSSQL:      return (int)dbType; //die MSSQL Enums passen wegen der numerischen Zuordnung zufällig :)
        default:                 throw new DatabaseNotSupportedException(String.Format(Properties.Resources.DBnotSupported, this.DB_Type));
      }
    }

    /// <summary>
    /// For MSSQL the enum name is upper-cased, so NVarChar gives NVARCHAR and Float gives FLOAT.
    /// Firebird uses its own spellings, so Float gives DOUBLE PRECISION, and only five types are
    /// accepted.
    /// </summary>
    public string Get_DBTypeName(SqlDbType db_DataType)
    {
      switch (this.DB_Type)
      {
        case DB_Type.FIREBIRD:
          switch (db_DataType)
          {
            case SqlDbType.Char: return "CHAR";
            case SqlDbType.DateTime: return "TIMESTAMP";
            case SqlDbType.Float: return "DOUBLE PRECISION";
            case SqlDbType.Int: return "INTEGER";
            case SqlDbType.SmallInt: return "SMALLINT";
            default: throw new DataTypeNotSupportedException(String.Format(Properties.Resources.DataTypeNotSupported, db_DataType, this.DB_Type));
          }
        case DB_Type.MSSQL:
          return db_DataType.ToString().ToUpper();
        default: throw new DatabaseNotSupportedException(String.Format(Properties.Resources.DBnotSupported, this.DB_Type)); ;
      }
    }



    /// <summary>
    /// dbTA is passed on only for MSSQL; the Firebird check reads schema metadata through the
    /// connection alone.
    /// </summary>
    public bool ColumnExists(IDbConnection dbCON, IDbTransaction dbTA, string TableName, string ColumnName)
    {
      switch (this.DB_Type)
      {
        case DB_Type.FIREBIRD:  return ColumnExists_Firebird((FbConnection)dbCON, TableName, ColumnName);
        case DB_Type.MSSQL:     return ColumnExists_MSSQL((SqlConnection)dbCON, (SqlTransaction)dbTA, TableName, ColumnName);
        default:                throw new DatabaseNotSupportedException(String.Format(Properties.Resources.DBnotSupported, this.DB_Type));
      }
    }


    private bool ColumnExists_Firebird(FbConnection dbCON, string TableName, string ColumnName)
    {
      // The first two restriction slots stay null, so only table and column name filter the
      // COLUMNS collection; any matching row counts as existing.
      DataTable schemaTable = dbCON.GetSchema("COLUMNS", new string[4] { null, null, TableName, ColumnName });

      if (schemaTable.Rows.Count > 0)
        return true;
      else
        return false;
    }



    private bool ColumnExists_MSSQL(SqlConnection dbCON, SqlTransaction dbTA, string TableName, string ColumnName)
    {
      try
      {
        using (SqlCommand cmd = new SqlCommand(@"SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @TABLENAME AND COLUMN_NAME = @COLUMNNAME" , dbCON, dbTA))
        {
          cmd.Parameters.Add("@TABLENAME", SqlDbType.NVarChar, 128).Value = TableName;
          cmd.Parameters.Add("@COLUMNNAME", SqlDbType.NVarChar, 128).Value = ColumnName;
          // ExecuteScalar returns null when no row matches, so any non-null result means the
          // column was found.
          object result=cmd.ExecuteScalar();
          return result != null;
        }
      }
      catch
      {
        // Every error is reported as false rather than thrown, so a failed query looks the same as
        // a missing column.
        return false;
      }
   }




    public bool TableExists(IDbConnection dbCon, IDbTransaction dbTA, string TableName)
    {
      switch (this.DB_Type)
      {
        case DB_Type.FIREBIRD:  return TableExists_Firebird((FbConnection)dbCon, TableName);
        case DB_Type.MSSQL:     return TableExists_MSSQL((SqlConnection)dbCon, (SqlTransaction)dbTA, TableName);
        default:                throw new DatabaseNotSupportedException(String.Format(Properties.Resources.DBnotSupported, this.DB_Type));
      }
    }


    private bool TableExists_Firebird(FbConnection fCON, string TableName)
    {
      DataTable schemaTable = fCON.GetSchema("TABLES", new string[3] { null, null, TableName });

      if (schemaTable.Rows.Count > 0)
        return true;
      else
        return false;
    }



    private bool TableExists_MSSQL(SqlConnection msCON, SqlTransaction dbTA, string TableName)
    {
      try
      {
        // The CASE query always yields one int, 1 or 0. A null TableName is sent as DBNull, which
        // matches no row and gives 0.
        SqlCommand cmd = new SqlCommand("select case when exists((select * from information_schema.tables where table_name = @TABLENAME)) then 1 else 0 end", msCON, dbTA);
        cmd.Parameters.Add("@TABLENAME", SqlDbType.NVarChar, 128).Value = (object)TableName ?? DBNull.Value;
        return (int)cmd.ExecuteScalar() == 1;
      }
      catch
      {
        // As with columns, any error turns into false.
        return false;
      }
    }




    public bool ViewExists(IDbConnection dbCon, IDbTransaction dbTA, string TableName)
    {
      switch (this.DB_Type)
      {
        case DB_Type.FIREBIRD:  return ViewExists_Firebird((FbConnection)dbCon, TableName);
        case DB_Type.MSSQL:     return ViewExists_MSSQL((SqlConnection)dbCon,(SqlTransaction)dbTA, TableName);
        default:                throw new DatabaseNotSupportedException(String.Format(Properties.Resources.DBnotSupported, this.DB_Type));
      }
    }


    private bool ViewExists_Firebird(FbConnection fCON, string ViewName)
    {
      DataTable schemaTable = fCON.GetSchema("VIEWS", new string[3] { null, null, ViewName });

      if (schemaTable.Rows.Count > 0)
        return true;
      else
        return false;
    }



    private bool ViewExists_MSSQL(SqlConnection dbCON, SqlTransaction dbTA, string ViewName)
    {
      try
      {
        // information_schema.tables lists views as well as base tables, so a base table with this
        // name also returns true.
        SqlCommand cmd = new SqlCommand("select case when exists((select * from information_schema.tables where table_name = @VIEWNAME)) then 1 else 0 end", dbCON, dbTA);
        cmd.Parameters.Add("@VIEWNAME", SqlDbType.NVarChar, 128).Value = (object)ViewName ?? DBNull.Value;
        return (int)cmd.ExecuteScalar() == 1;
      }
      catch
      {
        return false;
      }
    }


    public string SetConnectionString(string HostName, string DatabaseName, string User, string Password)
    {
      switch (this.DB_Type)
      {
        case DB_Type.FIREBIRD:    return SetConnectionString_Firebird(HostName, DatabaseName, User, Password);
        case DB_Type.MSSQL:       return SetConnectionString_MSSQL(HostName, DatabaseName, User, Password);
        default:                  throw new DatabaseNotSupportedException(String.Format(Properties.Resources.DBnotSupported, this.DB_Type));
      }
    }


    private string SetConnectionString_Firebird(string HostName, string DatabaseName, string User, string Password)
    {
      //Voraussetzung: FirebirdSql.Data.FirebirdClient als DLL eingebunden
      FbConnectionStringBuilder cs;

      cs = new FbConnectionStringBuilder();
      cs.DataSource = HostName;
      cs.Database = DatabaseName;
      cs.UserID = User;
      cs.Password = Password;
      // The port is fixed at 3050 whatever HostName contains.
      cs.Port = 3050;

      return cs.ToString();
    }


    private string SetConnectionString_MSSQL(string HostName, string DatabaseName, string User, string Password)
    {
      SqlConnectionStringBuilder cs;

      cs = new SqlConnectionStringBuilder();
      cs.DataSource = HostName;
      cs.InitialCatalog = DatabaseName;
      // An empty User selects Windows authentication and removes the User ID and Password keys, so
      // Password is ignored in that case.
      cs.IntegratedSecurity = (User == string.Empty);

      if (User == string.Empty) //"User" == "Login" !
      {
        cs.Remove("User ID");
        cs.Remove("Password");
      }
      else
      {
        cs.UserID = User;
        cs.Password = Password;
      }
      return cs.ToString();
    }




    /// <summary>
    /// A null return does not by itself mean the connection is open: null with DBExists false means
    /// the database was not found and no error is reported.
    /// </summary>
    public Exception Open_DB(IDbConnection fCON, out bool DBExists)
    {
      switch (this.DB_Type)
      {
        case DB_Type.FIREBIRD: return OpenDB_Firebird((FbConnection)fCON, out DBExists);
        case DB_Type.MSSQL:    return OpenDB_MSSQL((SqlConnection)fCON, out DBExists);
        default:  throw new DatabaseNotSupportedException(String.Format(Properties.Resources.DBnotSupported, this.DB_Type));
      }
    }


    private Exception OpenDB_Firebird(FbConnection fCON, out bool DBExists)
    {
      DBExists = false;

      try
      {
        //ConnectionString wird vorab über setter gesetzt werden
        fCON.Open();
        // DBExists becomes true only after Open succeeds. Exceptions that are not DbException are
        // not caught here and propagate to the caller.
        DBExists = true;
        return null;
      }
      catch (DbException e)
      {
        if (e.ErrorCode == -2147467259)    // Error Code -2147467259 = Unable to complete network request to host.  -->  Host existiert nicht
          return e;

        if (e.ErrorCode == -2146893785)    // Error Code -2146893785 = Der Benutzername oder das Kennwort ist falsch. (Login failed!)
          return e;

        if (e.ErrorCode == 335544344)      // Error Code = 335544344 = Das System kann die angegebene Datei nicht finden.
          return null; //DBExists = false, aber kein exception.

        return e;
      }
    }


    /// <summary>
    /// Connects to master rather than the target, so the check works even when the target database
    /// does not exist. The name is reduced to its file name without extension, so
    /// "C:\data\plant.mdf" is looked up as "plant". Errors come back as the return value with
    /// DBExists false.
    /// </summary>
    public Exception TestIfMSSQLDatabaseExists(string server, string database, string user, string password, out bool DBExists)
    {
      database = Path.GetFileNameWithoutExtension(database);

      string connstring;
      // If either user or password is empty, integrated security is used and both values are
      // ignored.
      if ((user == string.Empty) || (password == string.Empty))
        connstring = "Data Source="+server+";Initial Catalog=master;Integrated Security=True;";
      else
        connstring = "Data Source="+server+";Initial Catalog=master;Integrated Security=False;User ID="+user+";Password="+password;

      string select = "select * from master.dbo.sysdatabases where name=@DBNAME";

      SqlConnection SQLcon = new SqlConnection(connstring);
      SqlCommand test = new SqlCommand(select, SQLcon);
      test.Parameters.Add("@DBNAME", SqlDbType.NVarChar, 128).Value = (object)database ?? DBNull.Value;
      try
      {
        SQLcon.Open();
        SqlDataReader sqlReader = test.ExecuteReader();

        // HasRows is true as soon as sysdatabases holds a row with that name.
        DBExists = sqlReader.HasRows;
        SQLcon.Close();
        return null;
      }
      catch (Exception ex)
      {
        DBExists = false;
        SQLcon.Close();
        return ex;
      }
    }






    /// <summary>
    /// Tests server and database first, so a missing database yields DBExists false and a null
    /// return, like Firebird's not-found case, instead of an open error.
    /// </summary>
    private Exception OpenDB_MSSQL(SqlConnection fCON, out bool DBExists)
    {
      //Server testen ...
      string server = swtools.GetEintrag(fCON.ConnectionString, 0, "Data Source=", ";");
      // On a connection that is not open, Database returns the Initial Catalog from its connection
      // string.
      string database = fCON.Database;
      string user = string.Empty;
      string password = string.Empty;
      // User and password are read only when the string contains Integrated Security=False;
      // otherwise both stay empty and the existence test uses integrated security.
      if (swtools.GetEintrag(fCON.ConnectionString, 0, "Integrated Security=", ";") == "False")
      {
        user = swtools.GetEintrag(fCON.ConnectionString, 0, "User ID=", ";");
        password = swtools.GetEintrag(fCON.ConnectionString, 0, "Password=", ";");
      }

      Exception ex = TestIfMSSQLDatabaseExists(server, database, user, password, out DBExists);
      if (ex != null) return ex;
      if (!DBExists) return null;

      //Datenbankserver existiert, Datenbank existiert: jetzt verbinden, dabei ggf. Dateiendung entfernen

      string cs = fCON.ConnectionString;
      try
      {
        string con_work=fCON.ConnectionString;
        string old_catalog = swtools.GetEintrag(con_work, 1, "Initial Catalog=", ";", false);
        string new_catalog = Path.GetFileNameWithoutExtension(old_catalog);
        // The extension is removed by plain text replacement across the whole string, so "Initial
        // Catalog=plant.mdf" becomes "Initial Catalog=plant". The altered string stays on fCON
        // after a successful open.
        fCON.ConnectionString=con_work.Replace(old_catalog,new_catalog);
        fCON.Open();

        DBExists = true;
        return null;
      }
      catch (SqlException ex1) // Error: 4060 - Cannot open database ...
      {
        System.Diagnostics.Trace.WriteLine(string.Format("Beim Öffnen der MSSQL-Datenbank ist der Fehler {0} aufgetreten:\n{1}", ex1.Number, ex1.Message));
        // Only SqlException restores the connection string; any other exception propagates with
        // the altered string still set.
        fCON.ConnectionString = cs;
        return ex1;
      }
    }


    /// <summary>
    /// Errors are caught and returned here, including the DatabaseNotSupportedException thrown by
    /// the default branch, which other methods throw to the caller.
    /// </summary>
    public Exception CreateDatabase(string ConnectionString)
    {
      try
      {
        switch (this.DB_Type)
        {
          case DB_Type.FIREBIRD:
            FbConnection.CreateDatabase(ConnectionString);
            break;
          case DB_Type.MSSQL:
            // The Initial Catalog is treated as the data file path, and its name without extension
            // becomes the database name. The server connection uses SSPI and no catalog, ignoring
            // any user in ConnectionString.
            SqlConnectionStringBuilder sqb = new SqlConnectionStringBuilder(ConnectionString);
            string  filename = sqb.InitialCatalog;
            string dbname = Path.GetFileNameWithoutExtension(filename);
            string con = "Data Source=" + sqb.DataSource + "; Integrated Security=SSPI;";
            SqlConnection SQLcon = new SqlConnection(con);
            SQLcon.Open();
            CreateDataBase_MSSQL(SQLcon, dbname, filename);
            SQLcon.Close();
            break;
          default: throw new DatabaseNotSupportedException(String.Format(Properties.Resources.DBnotSupported, this.DB_Type));
        }
        return null;
      }
      catch (Exception ex)
      {
        return ex;
      }
    }


    private void CreateDataBase_MSSQL(SqlConnection CON, string DBname, string DBFilename)
    {
      // The name is bracket-quoted with ] doubled, and literals are single-quoted with ' doubled,
      // so a]b becomes [a]]b]. The logical file is named after the database plus _dat; it starts
      // at 100 MB, grows by 100 MB and is capped at 1000 GB.
      string cmd = "CREATE DATABASE [" + DBname.Replace("]", "]]") + "] ON PRIMARY " +
	      "(NAME = '" + DBname.Replace("'", "''") + "_dat', " +
	      "FILENAME = '" + DBFilename.Replace("'", "''") + "', " +
	      "SIZE = 100MB, MAXSIZE = 1000GB, FILEGROWTH = 100MB ) ;";

      SqlCommand new_cmd = new SqlCommand(cmd, CON);
      new_cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Compares the error against one fixed code per database type. For MSSQL a SqlException is
    /// judged by Number and any other DbException by ErrorCode. An unknown DB_Type returns false
    /// instead of throwing.
    /// </summary>
    public bool IsPrimaryKeyViolation(DbException Ex)
    {
      switch (this.DB_Type)
      {
        case DB_Type.FIREBIRD:
          return (Ex.ErrorCode == 335544665);
        case DB_Type.MSSQL:
          if (Ex is System.Data.SqlClient.SqlException)
            return (((SqlException)Ex).Number == 2627);
          else
            return (Ex.ErrorCode == -2146232060);
      }
      return false;
    }



  }
}
