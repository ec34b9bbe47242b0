/*
 * Wraps SQL Server administration for the application: it builds connection strings, opens and
 * releases connections, and runs commands and readers. On top of those it creates, attaches,
 * detaches, backs up, restores and reindexes databases, and grants or revokes database rights. It
 * also copies Access tables into SQL Server in batches keyed on an id column. Most public
 * operations follow one pattern: GetSQLConnection (wrapped in TryImpersonate/TryRevert), then one
 * or more ExecuteSQLNonQuery or ExecuteSQLReadingQuery calls that append error text to a ref
 * response string and store the failure in _LastDBException, then ReleaseSQLConnection. The static
 * handler and impersonation flag are shared by every instance. Names and paths reach the T-SQL
 * through the escaping helpers at the end.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;

namespace StudioLineDB
{
    /// <summary>
    /// Each instance keeps its own last-error record in _LastDBException. The impersonation handler
    /// and flag are static, so they are shared by every instance and by the static CanSQLConnect.
    /// </summary>
    public class StudioLineSQLDB
    {
        public StudioLineSQLDB()
        {
            
        }
        ~StudioLineSQLDB()
        {
         
        }
        /// <summary>
        /// Returns the HResult of the exception last stored in _LastDBException, so read it right
        /// after the call of interest. GetServerInstances, GetSQLConnection, ExecuteSQLReadingQuery
        /// and ExecuteSQLNonQuery (when its error string starts empty) call ResetHResult on entry,
        /// and they replace the object whenever they catch an exception.
        /// </summary>
        public int GetLastDBError()
        {
            return _LastDBException.GetHResult();
        }
        /// <summary>
        /// Returns the number kept in _LastDBException. For SQL errors caught in this class that is
        /// SqlException.Number; for any other exception type it is 0.
        /// </summary>
        public int GetLastDBErrorNumber()
        {
            return _LastDBException.GetErrNumber();
        }

        /// <summary>
        /// Instance accessor for the static _slactionhandler. Assigning it through any instance
        /// changes the handler that TryImpersonate and TryRevert use for all instances.
        /// </summary>
        public SLDBActionHandler StudioLineActionHandler
        {
            get
            {
                return _slactionhandler;
            }
            set
            {
                _slactionhandler = value;
            }
        }

        /// <summary>
        /// Sends a DBTryImpersonate command to the registered handler, but only when
        /// _sm_bDoImpersonate is true and a handler is set; otherwise it does nothing. The
        /// connection helpers call it before opening a connection and call TryRevert afterwards, so
        /// the two must stay paired.
        /// </summary>
        public static void TryImpersonate()
        {
            if (_sm_bDoImpersonate && (_slactionhandler != null))
            {
                // DynamicInvoke passes the arguments as an object array, so the handler delegate
                // must take exactly one parameter that accepts an SLDBCommandArgs. A mismatch
                // throws out of this method.
                SLDBCommandArgs cmdargs = new SLDBCommandArgs(SLRoutedDBEventCommands.DBTryImpersonate, null);
                _slactionhandler.DynamicInvoke(new object[] { cmdargs });
            }
        }

        /// <summary>
        /// Counterpart of TryImpersonate: it sends DBTryRevert under the same two conditions.
        /// CanSQLConnect and GetSQLConnection call it on both the success path and the failure
        /// path.
        /// </summary>
        public static void TryRevert()
        {
            if (_sm_bDoImpersonate && (_slactionhandler != null))
            {
                SLDBCommandArgs cmdargs = new SLDBCommandArgs(SLRoutedDBEventCommands.DBTryRevert, null);
                _slactionhandler.DynamicInvoke(new object[] { cmdargs });
            }
        }

        /// <summary>
        /// Builds a SqlClient connection string: with no user it uses Windows authentication,
        /// otherwise a SQL login with the given password. For example ("PC1\SQLEXPRESS", "Shop")
        /// gives Data Source=PC1\SQLEXPRESS;Initial Catalog=Shop;Integrated Security=SSPI. Values
        /// are inserted as given. An empty database name leaves Initial Catalog empty, and that is
        /// how the server-level operations here connect.
        /// </summary>
        public static string GetSQLConnectionString(string strServer, string strDBName = "", string User = "", string pw = "")
        {
            string strConn = "";
            if (string.IsNullOrEmpty(User))
            {
                strConn = string.Format("Data Source={0};Initial Catalog={1};Integrated Security=SSPI", strServer, strDBName);
            }
            else
            {
                strConn = string.Format("Data Source={0};Initial Catalog={1};User={2};Password={3}", strServer, strDBName, User, pw);
            }
            return strConn;
        }

        /// <summary>
        /// Checks whether the server accepts a Windows-authenticated connection with no database,
        /// returning true only if Open succeeds. On failure the exception text is appended to
        /// strMessage. strLog is cleared first and then gets a line with the connection string,
        /// unless the text password occurs in it (ignoring case). Being static, this method does
        /// not update _LastDBException.
        /// </summary>
        public static bool CanSQLConnect(string strServer, ref string strMessage, ref string strLog)
        {
            System.Data.SqlClient.SqlConnection connDB = null;
            bool bRes = false;
            string strConn = GetSQLConnectionString(strServer);
            strLog = "";

            try
            {
                // Impersonation is requested before the connection is created and opened.
                // TryRevert runs after disposal on every path.
                TryImpersonate();
                connDB = new System.Data.SqlClient.SqlConnection(strConn);
                connDB.Open();
                bRes = true;
                connDB.Close();
            }
            catch (Exception ex)
            {
                // The message is appended to whatever text strMessage already holds, with no
                // separator.
                strMessage = strMessage + ex.Message;
                if (strConn.ToLower().IndexOf("password") < 0)
                {
                    strLog = string.Format("CanSQLConnect failed: ConnectionString: {0}, Message: {1}", strConn, ex.Message);
                }
            }

            // Disposal sits outside the try, so the connection is released whether Open failed or
            // succeeded. connDB is still null only when the constructor itself threw.
            if (connDB != null)
            {
                connDB.Dispose();
            }

            TryRevert();
            return bRes;
        }

        /// <summary>
        /// Lists the SQL Server instances returned by network enumeration, as ServerName or
        /// ServerName\InstanceName entries, each followed by strSep. When strOnComputer is given,
        /// only rows whose ServerName starts with it (case-insensitive) are kept. Errors are not
        /// thrown: they go into _LastDBException and the text built so far is returned, which is
        /// empty when the enumeration itself fails.
        /// </summary>
        public string GetServerInstances(string strOnComputer, string strSep)
        {
            string strOut = "";
            // An empty separator falls back to CRLF. strSep must not be null, because its Length
            // is read before the try.
            if (strSep.Length < 1)
            {
                strSep = "\r\n";
            }

            try
            {
                _LastDBException.ResetHResult();

                // GetDataSources returns one row per instance found. A default instance has no
                // string InstanceName, so it contributes only the server name.
                System.Data.DataTable sources = System.Data.Sql.SqlDataSourceEnumerator.Instance.GetDataSources();

                foreach (System.Data.DataRow source in sources.Rows)
                {
                    string strRowName = "";
                    foreach (System.Data.DataColumn col in sources.Columns)
                    {
                        // Only string cells are used, so DBNull cells and non-string columns are
                        // skipped.
                        if (source[col].GetType() == typeof(string))
                        {
                            string str = Convert.ToString(source[col]);
                            if (str.Length > 0)
                            {
                                if (col.ColumnName == "ServerName")
                                {
                                    if (!string.IsNullOrEmpty(strOnComputer))
                                    {
                                        // The compare checks the whole filter against as much of
                                        // ServerName as exists. Filter PC1 keeps ServerName PC12
                                        // (len 3, PC1 equals PC1) but drops PC (len 2, PC1 differs
                                        // from PC). The break then ends the column loop with
                                        // strRowName still empty when ServerName is the first
                                        // column read.
                                        int len = Math.Min(strOnComputer.Length, str.Length);
                                        if (String.Compare(strOnComputer, str.Substring(0, len), true) != 0)
                                            break;
                                    }
                                    strRowName += str;
                                }
                                else if (col.ColumnName == "InstanceName" && (strRowName.Length > 0))
                                {
                                    // InstanceName is appended only after a server name has been
                                    // collected, giving for example PC1\SQLEXPRESS.
                                    strRowName += "\\";
                                    strRowName += str;
                                }
                            }
                        }
                    }
                    // Rows that produced no name, including filtered ones, add nothing. Every kept
                    // entry, the last one included, is followed by the separator.
                    if (strRowName.Length > 0)
                    {
                        strOut += strRowName + strSep;
                    }
                }
            }
            catch (System.Data.SqlClient.SqlException sex)
            {
                string sMessage = sex.Message;
                try
                {
                    // Creating the SLDBException is guarded on its own. If that throws, the
                    // previous error object stays in place.
                    _LastDBException = new SLDBException(sex.Message, sex, sex.Number);
                }
                catch
                { }
            }
            catch (Exception ex)
            {
                string sMessage = ex.Message;
                try
                {
                    _LastDBException = new SLDBException(ex.Message, ex, 0);
                }
                catch
                { }
            }

            return strOut;
        }

        /// <summary>
        /// Creates a Windows-authenticated connection to strServer and strDBName (empty for
        /// server-level work) and opens it when bOpen is true. A failed Open disposes the
        /// connection, records the error in _LastDBException and returns null. Only in that case is
        /// the collected error text, starting with a newline, appended to strMessage. With bOpen
        /// false the unopened connection is returned. Callers hand the result to
        /// ReleaseSQLConnection.
        /// </summary>
        public System.Data.SqlClient.SqlConnection GetSQLConnection(string strServer, string strDBName, bool bOpen, ref string strMessage)
        {
            System.Data.SqlClient.SqlConnection connDB = null;
            string strRMessage = "\n";
            _LastDBException.ResetHResult();
            try
            {
                // TryImpersonate is called inside the try and TryRevert only after Open, so
                // creating and opening the connection both happen between the two commands.
                TryImpersonate();
                string strConn = GetSQLConnectionString(strServer, strDBName);
                connDB = new System.Data.SqlClient.SqlConnection(strConn);
            }
            catch (Exception e)
            {
                strRMessage += e.Message;
            }
            // connDB is null here only if building or constructing the connection threw. In that
            // case no Open is tried and null is returned.
            if (bOpen && (connDB != null))
            {
                try
                {
                    connDB.Open();
                }
                catch (System.Data.SqlClient.SqlException sex)
                {
                    strRMessage += sex.Message;
                    connDB.Dispose();
                    connDB = null;
                    try
                    {
                        _LastDBException = new SLDBException(sex.Message, sex, sex.Number);
                    }
                    catch
                    { }
                }
                catch (Exception e1)
                {
                    strRMessage += e1.Message;
                    connDB.Dispose();
                    connDB = null;
                    try
                    {
                        _LastDBException = new SLDBException(e1.Message, e1, 0);
                    }
                    catch
                    { }
                }
            }

            TryRevert();

            // The error text reaches the caller only when no connection is returned.
            if (connDB == null)
            {
                strMessage += strRMessage;
            }
            return connDB;
        }
        /// <summary>
        /// Ends the lifetime of a connection from GetSQLConnection. Null is ignored, an open
        /// connection is closed, and Dispose follows. Exceptions from either step are swallowed, so
        /// cleanup does not change the caller's outcome.
        /// </summary>
        public void ReleaseSQLConnection(System.Data.SqlClient.SqlConnection myConn)
        {
            if (myConn != null)
            {
                if (myConn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        myConn.Close();
                    }
                    catch (Exception e)
                    {
                        string strError = e.Message;
                    }
                }
                try
                {
                    myConn.Dispose();
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Runs a statement that returns no rows and returns whether it succeeded; the connection
        /// must already be open. A failure appends the exception message to strError with no
        /// separator and replaces _LastDBException. If strError already holds text, the previous
        /// error record is kept unless this call fails too, so a chain of calls sharing one
        /// response string keeps the last failure readable.
        /// </summary>
        public bool ExecuteSQLNonQuery(System.Data.SqlClient.SqlConnection myConn, string strSQL, ref string strError, int nCommandTimeout = -1)
        {
            bool bOk = false;
            // A null connection returns false without touching strError or the error record.
            if (myConn == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(strError))
            {
                _LastDBException.ResetHResult();
            }

            System.Data.SqlClient.SqlCommand myCommand = null;
            try
            {
                myCommand = new System.Data.SqlClient.SqlCommand(strSQL, myConn);
                // -1 keeps the command's default timeout. 0 means no limit in SqlClient, which the
                // backup and restore calls use. Positive values are seconds; WriteCheckPoint
                // passes 60.
                if (nCommandTimeout > -1)
                {
                    myCommand.CommandTimeout = nCommandTimeout;
                }
                myCommand.ExecuteNonQuery();
                bOk = true;
                // The command is disposed here on success, and inside each catch on failure.
                myCommand.Dispose();
            }
            catch (System.Data.SqlClient.SqlException sex)
            {
                strError += sex.Message;
                try
                {
                    if (myCommand != null)
                        myCommand.Dispose();
                }
                catch { };

                try
                {
                    _LastDBException = new SLDBException(sex.Message, sex, sex.Number);
                }
                catch
                { }
            }
            catch (Exception ex)
            {
                strError += ex.Message;
                try
                {
                    if (myCommand != null)
                        myCommand.Dispose();
                }
                catch { };

                try
                {
                    _LastDBException = new SLDBException(ex.Message, ex, 0);
                }
                catch
                { }
            }
            return bOk;
        }

        /// <summary>
        /// Runs a query and returns its open SqlDataReader, or null when the connection is null or
        /// an exception occurs; the error is then appended to strError. Unlike ExecuteSQLNonQuery,
        /// the error record is reset on every call. The caller owns the reader and must dispose it.
        /// RebuildIndexForSQLDB opens further connections for its statements while its table reader
        /// is open.
        /// </summary>
        public System.Data.SqlClient.SqlDataReader ExecuteSQLReadingQuery(System.Data.SqlClient.SqlConnection myConn, string strSQL, ref string strError)
        {
            if (myConn == null)
            {
                return null;
            }

            _LastDBException.ResetHResult();

            System.Data.SqlClient.SqlDataReader myReader = null;

            try
            {
                System.Data.SqlClient.SqlCommand myCommand = new System.Data.SqlClient.SqlCommand(strSQL, myConn);
                myCommand.ExecuteNonQuery();
                myReader = myCommand.ExecuteReader();
            }
            catch (System.Data.SqlClient.SqlException sex)
            {
                strError += sex.Message;
                try
                {
                    _LastDBException = new SLDBException(sex.Message, sex, sex.Number);
                }
                catch
                { }
            }
            catch (Exception ex)
            {
                strError += ex.Message;
                try
                {
                    _LastDBException = new SLDBException(ex.Message, ex, 0);
                }
                catch
                { }
            }

            return myReader;
        }

        /// <summary>
        /// Opens a server-level connection and reads SERVERPROPERTY productversion, edition and
        /// engineedition into the ref outputs. Returns true only when a row was read and all three
        /// values had the expected types, since a cast failure is swallowed. A connection error
        /// goes into strResponse and returns false before any output is written. Once a connection
        /// was made, StudioLineDBConn.Server is set to strServer whether or not the read succeeded.
        /// </summary>
        public bool GetSQLServerVersionInfo(string strServer, ref string strSQLProductVersion, ref string strEdition, ref int nEngineEdition, ref string strResponse)
        {
            System.Data.SqlClient.SqlConnection DBConnection = GetSQLConnection(strServer, "", true, ref strResponse);
            if (DBConnection == null)
            {
                return false;
            }
            bool bRes = false;
            string sqlProductVersion = "SELECT SERVERPROPERTY('productversion'), SERVERPROPERTY ('edition'), SERVERPROPERTY ('engineedition');";

            System.Data.SqlClient.SqlDataReader myReader = ExecuteSQLReadingQuery(DBConnection, sqlProductVersion, ref strResponse);
            if (myReader != null)
            {
                try
                {
                    if (myReader.Read())
                    {
                        strSQLProductVersion = myReader.GetString(0);
                        strEdition = myReader.GetString(1);
                        nEngineEdition = myReader.GetInt32(2);
                        bRes = true;
                    }
                }
                catch
                { }
                // The reader is disposed before the connection is released.
                myReader.Dispose();
            }

            ReleaseSQLConnection(DBConnection);
            StudioLineDBConn.Server = strServer;
            return bRes;
        }

        /// <summary>
        /// Creates a new database with its data file at strFile and, when strLogFile is given, an
        /// explicit log file; without it the server chooses the log location. Logical names are the
        /// database name plus _Data and _Log, and both files grow by 10%. Rights for strGrantToUser
        /// are then granted whether or not the create succeeded, but only the create result is
        /// returned.
        /// </summary>
        public bool CreateSQLDB(string strServer, string strDBName, string strFile, string strLogFile, string strGrantToUser, ref string strResponse)
        {
            if (string.IsNullOrEmpty(strDBName))
            {
                return false;
            }
            if (string.IsNullOrEmpty(strFile))
            {
                return false;
            }
            System.Data.SqlClient.SqlConnection DBConnection = GetSQLConnection(strServer, "", true, ref strResponse);
            if (DBConnection == null)
            {
                return false;
            }
            // For strDBName Shop and strFile C:\Data\Shop.mdf this yields CREATE DATABASE [Shop]
            // ON PRIMARY (NAME = [Shop_Data], FILENAME = 'C:\Data\Shop.mdf', FILEGROWTH = 10%).
            string strSQL = string.Format("CREATE DATABASE {0} ON PRIMARY (NAME = {1}, FILENAME = '{2}', FILEGROWTH = 10%)", QuoteSqlName(strDBName), QuoteSqlName(strDBName + "_Data"), EscapeSqlLiteral(strFile));
            if (!string.IsNullOrEmpty(strLogFile))
            {
                strSQL += string.Format(" LOG ON (NAME = {0}, FILENAME = '{1}', FILEGROWTH = 10%)", QuoteSqlName(strDBName + "_Log"), EscapeSqlLiteral(strLogFile));
            }
            bool bRes = ExecuteSQLNonQuery(DBConnection, strSQL, ref strResponse);

            // Grant errors are appended to strResponse but do not affect the returned value.
            GrantDatabaseControl(DBConnection, strDBName, strGrantToUser, ref strResponse);
            ReleaseSQLConnection(DBConnection);
            return bRes;
        }

        /// <summary>
        /// Connects with strDBName as the initial catalog and applies GrantDatabaseControl. Returns
        /// false if the connection fails, otherwise the result of GrantDatabaseControl.
        /// </summary>
        public bool GrantDatabaseControlToUser(string strServer, string strDBName, string strToUser, ref string strResponse)
        {
            System.Data.SqlClient.SqlConnection DBConnection = GetSQLConnection(strServer, strDBName, true, ref strResponse);
            if (DBConnection == null)
            {
                return false;
            }

            bool bRes = GrantDatabaseControl(DBConnection, strDBName, strToUser, ref strResponse);
            ReleaseSQLConnection(DBConnection);
            return bRes;
        }

        /// <summary>
        /// Gives strToUser wide rights on strDBName. Unless the name is PUBLIC (in any case), a
        /// database user without login is created first, and its error is discarded, for instance
        /// when the user already exists. Two GRANT batches follow, both WITH GRANT OPTION, and then
        /// the database is set to MULTI_USER and FULL recovery. Returns true only when the first
        /// grant and both ALTER statements succeed; the second grant only adds text to strResponse.
        /// </summary>
        private bool GrantDatabaseControl(System.Data.SqlClient.SqlConnection myConn, string strDBName, string strToUser, ref string strResponse)
        {
            if (string.Compare(strToUser, "PUBLIC", true) != 0)
            {
                string dummy = "";
                // Here the user name sits inside brackets, so closing brackets are doubled. The
                // GRANT statements below quote it with double quotes instead.
                string strSQL = string.Format("USE {0}; CREATE USER [{1}] WITHOUT LOGIN WITH DEFAULT_SCHEMA=[dbo] ", QuoteSqlName(strDBName), EscapeSqlBracketName(strToUser));

                ExecuteSQLNonQuery(myConn, strSQL, ref dummy, -1);
            }

            // The USE in this batch sets the connection's database context, which stays in effect
            // for the statements that follow. The second grant has no USE of its own.
            string strSQLGrant1 = string.Format("USE {0}; GRANT CONTROL,CHECKPOINT,ALTER,SELECT,INSERT,UPDATE,DELETE,CREATE TABLE,EXECUTE,VIEW DEFINITION,BACKUP DATABASE, BACKUP LOG " +
            				" ON DATABASE::{0} TO \"{1}\" WITH GRANT OPTION", QuoteSqlName(strDBName), EscapeSqlQuotedName(strToUser));
            bool bRes = ExecuteSQLNonQuery(myConn, strSQLGrant1, ref strResponse);

            string strSQLGrant3 = string.Format("GRANT CONNECT REPLICATION,CREATE DEFAULT,CREATE FUNCTION,CREATE PROCEDURE,CREATE RULE,CREATE SCHEMA,CREATE TYPE,CREATE FULLTEXT CATALOG,CREATE VIEW,VIEW DATABASE STATE,VIEW DEFINITION " +
            " ON DATABASE::{0} TO \"{1}\" WITH GRANT OPTION", QuoteSqlName(strDBName), EscapeSqlQuotedName(strToUser));
            ExecuteSQLNonQuery(myConn, strSQLGrant3, ref strResponse);

            // ALTER DATABASE names the database explicitly, so these two statements do not depend
            // on the current context.
            string strSQLALTER = string.Format("ALTER DATABASE {0} SET MULTI_USER", QuoteSqlName(strDBName));
            bool bRes2 = ExecuteSQLNonQuery(myConn, strSQLALTER, ref strResponse);
            strSQLALTER = string.Format("ALTER DATABASE {0} SET RECOVERY FULL", QuoteSqlName(strDBName));
            bool bRes3 = ExecuteSQLNonQuery(myConn, strSQLALTER, ref strResponse);

            return bRes && bRes2 && bRes3;
        }

        /// <summary>
        /// Mirror of GrantDatabaseControlToUser: connects to strDBName and calls
        /// RevokeDatabaseControl. Returns false when no connection can be opened.
        /// </summary>
        public bool RevokeDatabaseControlFromUser(string strServer, string strDBName, string strFromUser, ref string strResponse)
        {
            System.Data.SqlClient.SqlConnection DBConnection = GetSQLConnection(strServer, strDBName, true, ref strResponse);
            if (DBConnection == null)
            {
                return false;
            }

            bool bRes = RevokeDatabaseControl(DBConnection, strDBName, strFromUser, ref strResponse);
            ReleaseSQLConnection(DBConnection);
            return bRes;
        }

        /// <summary>
        /// Revokes two permission groups from strFromUser with CASCADE, so rights the user passed
        /// on through the grant option are removed as well. It neither drops the user nor changes
        /// recovery settings. Returns true only when both REVOKE statements succeed. The second
        /// statement relies on the context set by the USE in the first.
        /// </summary>
        private bool RevokeDatabaseControl(System.Data.SqlClient.SqlConnection myConn, string strDBName, string strFromUser, ref string strResponse)
        {
            string strSQLRevoke1 = string.Format("USE {0}; REVOKE CONTROL,CHECKPOINT,ALTER,SELECT,INSERT,UPDATE,DELETE,CREATE TABLE,EXECUTE,VIEW DEFINITION,BACKUP DATABASE, BACKUP LOG " + 
                " ON DATABASE::{0} FROM \"{1}\" CASCADE ", QuoteSqlName(strDBName), EscapeSqlQuotedName(strFromUser));
            bool bRes = ExecuteSQLNonQuery(myConn, strSQLRevoke1, ref strResponse);

            string strSQLRevoke3 = string.Format("REVOKE CONNECT REPLICATION,CREATE DEFAULT,CREATE FUNCTION,CREATE PROCEDURE,CREATE RULE,CREATE SCHEMA,CREATE TYPE,CREATE FULLTEXT CATALOG,CREATE VIEW,VIEW DATABASE STATE,VIEW DEFINITION,TAKE OWNERSHIP " +
                "  ON DATABASE::{0} FROM \"{1}\" CASCADE ", QuoteSqlName(strDBName), EscapeSqlQuotedName(strFromUser));
            bool bRes2 = ExecuteSQLNonQuery(myConn, strSQLRevoke3, ref strResponse);

            return bRes && bRes2;
        }

        /// <summary>
        /// Finds which attached databases use the file strDBFilePath, by exact match on
        /// sys.master_files.physical_name. The incoming strSQLDBName serves as the connection's
        /// initial catalog. On a match it is replaced by the first name, or with bGetList by all
        /// names joined with CRLF: Shop and Shop2 give Shop, a line break, then Shop2. With no
        /// match it keeps its input and the result is false; query errors are discarded. Once
        /// connected, StudioLineDBConn.Server and DataBase are overwritten even without a match.
        /// </summary>
        public bool GetAttachedSQLDB(string strServer, string strDBFilePath, ref string strSQLDBName, bool bGetList)
        {
            string strResponse = "";
            System.Data.SqlClient.SqlConnection DBConnection = GetSQLConnection(strServer, strSQLDBName, true, ref strResponse);
            if (DBConnection == null)
            {
                return false;
            }
            bool bRes = false;
            string strTmpResponse = "";
            string sqlGetAttachedDB = string.Format("SELECT DB_NAME(database_id), physical_name FROM sys.master_files WHERE physical_name = '{0}' ", EscapeSqlLiteral(strDBFilePath));

            System.Data.SqlClient.SqlDataReader myReader = ExecuteSQLReadingQuery(DBConnection, sqlGetAttachedDB, ref strTmpResponse);
            if (myReader != null)
            {
                while (myReader.Read())
                {
                    string strDBName = myReader.GetString(0);
                    myReader.GetString(1);

                    // bRes doubles as a first-row flag: the first name replaces the input, and
                    // later names are appended after a line break.
                    if (!bRes)
                    {
                        strSQLDBName = strDBName;
                    }
                    else
                    {
                        strSQLDBName = strSQLDBName + "\r\n";
                        strSQLDBName = strSQLDBName + strDBName;
                    }
                    bRes = true;
                    if (!bGetList)
                        break;
                }
                myReader.Dispose();
            }
            ReleaseSQLConnection(DBConnection);
            StudioLineDBConn.Server = strServer;
            StudioLineDBConn.DataBase = strSQLDBName;
            return bRes;
        }
        /// <summary>
        /// Looks up the physical path and logical name of one file of an attached database in
        /// sys.master_files. nType is compared with the type column, where 0 is data (ROWS) and 1
        /// is log; these are the two values RestoreSQLDB passes. Only the first matching row is
        /// used, and the outputs are written only when such a row exists.
        /// </summary>
        public bool GetAttachedSQLDBFilePath(string strServer, string strSQLDBName, ref string strDBFilePath, ref string strLogicalName, int nType)
        {
            string strResponse = "";
            System.Data.SqlClient.SqlConnection DBConnection = GetSQLConnection(strServer, "", true, ref strResponse);
            if (DBConnection == null)
            {
                return false;
            }
            bool bRes = false;
            string strTmpResponse = "";
            string sqlGetAttachedDB = string.Format("SELECT DB_NAME(database_id), physical_name, name FROM sys.master_files WHERE DB_NAME(database_id) = '{0}' AND type = '{1}' ", EscapeSqlLiteral(strSQLDBName), nType);

            System.Data.SqlClient.SqlDataReader myReader = ExecuteSQLReadingQuery(DBConnection, sqlGetAttachedDB, ref strTmpResponse);
            if (myReader != null)
            {
                if (myReader.Read())
                {
                    myReader.GetString(0);
                    strDBFilePath = myReader.GetString(1);
                    strLogicalName = myReader.GetString(2);
                    bRes = true;
                }
                myReader.Dispose();
            }
            ReleaseSQLConnection(DBConnection);
            return bRes;
        }
        /// <summary>
        /// Returns true only if a connection with strDBName as initial catalog opens and an
        /// explicit USE of the same database then succeeds.
        /// </summary>
        public bool CanSQLConnectToDB(string strServer, string strDBName, ref string strResponse)
        {
            System.Data.SqlClient.SqlConnection DBConnection = GetSQLConnection(strServer, strDBName, true, ref strResponse);
            if (DBConnection == null)
            {
                return false;
            }
            string strSQL = string.Format("USE {0};", QuoteSqlName(strDBName));
            bool bRes = ExecuteSQLNonQuery(DBConnection, strSQL, ref strResponse);
            ReleaseSQLConnection(DBConnection);
            return bRes;
        }

        /// <summary>
        /// Detaches a database through sp_detach_db in master. Error text goes to a local string,
        /// so callers learn only the boolean result.
        /// </summary>
        public bool DetachSQLDB(string strServer, string strDBName)
        {
            string strResponse = "";
            System.Data.SqlClient.SqlConnection DBConnection = GetSQLConnection(strServer, "", true, ref strResponse);
            if (DBConnection == null)
            {
                return false;
            }

            string strSQL = string.Format("USE master; EXEC sp_detach_db @dbname = N'{0}'; ", EscapeSqlLiteral(strDBName));
            bool bRes = ExecuteSQLNonQuery(DBConnection, strSQL, ref strResponse);
            ReleaseSQLConnection(DBConnection);
            return bRes;
        }

        /// <summary>
        /// Derives a database name from a file path. It takes the file name without extension,
        /// removes a trailing _log (any case) when the name is longer than four characters, and
        /// adds an underscore and a 14-digit local timestamp in the form yyyyMMddHHmmss.
        /// C:\Data\Shop_Log.ldf gives Shop_ followed by the timestamp, and a name that is exactly
        /// _log is kept. If the path step throws, for example on a null path, only the timestamp is
        /// returned. Two calls in the same second give the same name.
        /// </summary>
        public string GetDefaultDBName(string strDBFilePath)
        {
            string strDBName = strDBFilePath;
            try
            {
                strDBName = System.IO.Path.GetFileNameWithoutExtension(strDBFilePath);
                if (strDBName.Length > 4)
                {
                    if (string.Compare(strDBName.Substring(strDBName.Length - 4), "_log", true) == 0)
                        strDBName = strDBName.Substring(0, strDBName.Length - 4);
                }
                strDBName = strDBName + "_";
            }
            catch
            {
                strDBName = "";
            }
            DateTime now = DateTime.Now;
            string strDate = string.Format("{0:yyyy}{1:MM}{2:dd}{3:HH}{4:mm}{5:ss}", now, now, now, now, now, now);
            strDBName = strDBName + strDate;
            return strDBName;
        }

        /// <summary>
        /// Attaches existing data files, plus an optional log file, as strDBName with CREATE
        /// DATABASE ... FOR ATTACH. GrantDatabaseControl then runs whether or not the attach
        /// worked. Returns the attach result; a connection failure appends a fixed message to
        /// strResponse and returns false. For Shop and C:\Data\Shop.mdf the statement is CREATE
        /// DATABASE [Shop] ON (FILENAME = 'C:\Data\Shop.mdf') for Attach.
        /// </summary>
        public bool AttachSQLDB(string strServer, string strDBName, string strFilePath, string strLogFilePath, string strGrantToUser, ref string strResponse)
        {
            if (string.IsNullOrEmpty(strDBName))
            {
                return false;
            }
            if (string.IsNullOrEmpty(strFilePath))
            {
                return false;
            }
            System.Data.SqlClient.SqlConnection DBConnection = GetSQLConnection(strServer, "", true, ref strResponse);
            if (DBConnection == null)
            {
                strResponse += "AttachSQLDB: Could not get SQL connection";
                return false;
            }
            
            bool bRes = false;
            
            try
            {
                string strSQL = string.Format("CREATE DATABASE {0} ON (FILENAME = '{1}')", QuoteSqlName(strDBName), EscapeSqlLiteral(strFilePath));
                if (!string.IsNullOrEmpty(strLogFilePath))
                {
                    strSQL += string.Format(", (FILENAME = '{0}')", EscapeSqlLiteral(strLogFilePath));
                }

                strSQL += " for Attach ";
                bRes = ExecuteSQLNonQuery(DBConnection, strSQL, ref strResponse);
                if (bRes)
                {
                    strResponse += "AttachSQLDB - Databasefile attached";
                }

                GrantDatabaseControl(DBConnection, strDBName, strGrantToUser, ref strResponse);
            }
            catch (Exception e)
            {
                string strError = e.Message;
                strResponse += e.Message;
            }

            ReleaseSQLConnection(DBConnection);
            return bRes;
        }

        /// <summary>
        /// Deletes a file and reports whether File.Delete threw. File.Delete does not throw for a
        /// missing file, so a nonexistent path also returns true. An empty path or a locked file
        /// returns false.
        /// </summary>
        public bool TryDeleteFile(string strFileName)
        {
            bool bRes = false;
            try
            {
                System.IO.File.Delete(strFileName);
                bRes = true;
            }
            catch (Exception e)
            {
                string strMessage = e.Message;
            }
            return bRes;
        }

        /// <summary>
        /// Moves a file, optionally deleting the destination first, because File.Move fails when
        /// the target exists. Returns true only if the move itself succeeded: a failed pre-delete
        /// is ignored, and a missing source returns false. BackupSQLDB uses it to set files aside
        /// as .bak and to put them back.
        /// </summary>
        public bool TryMoveFile(string strFileName, string strDestFileName, bool bDeleteDest)
        {
            bool bRes = false;
            if (bDeleteDest)
            {
                TryDeleteFile(strDestFileName);
            }
            try
            {
                System.IO.File.Move(strFileName, strDestFileName);
                bRes = true;
            }
            catch (Exception e)
            {
                string strMessage = e.Message;
            }
            return bRes;
        }

        /// <summary>
        /// Forces a CHECKPOINT in strDBName on an open connection, with a 60-second command
        /// timeout. BackupLog calls it before a full log backup.
        /// </summary>
        private bool WriteCheckPoint(string strDBName, System.Data.SqlClient.SqlConnection myConn, ref string strResponse)
        {
            if (myConn == null)
            {
                return false;
            }
            string strSQL = string.Format("USE {0}; CHECKPOINT", QuoteSqlName(strDBName));
            return ExecuteSQLNonQuery(myConn, strSQL, ref strResponse, 60);

        }

        /// <summary>
        /// Backs up the transaction log of strDBName to strBackupLogFile, on its own connection. A
        /// full run writes a checkpoint first, backs the log up normally, then shrinks file id 2 of
        /// the database toward 1 MB. Otherwise the backup is COPY_ONLY, which leaves the log chain
        /// as it is. Returns the result of the BACKUP LOG statement alone. Checkpoint failures add
        /// their text to strResponse, and shrink text is added only when the shrink fails.
        /// </summary>
        public bool BackupLog(string strServer, string strDBName, string strBackupLogFile, bool bFullBackup, ref string strResponse)
        {
            if (string.IsNullOrEmpty(strDBName))
            {
                return false;
            }
            if (string.IsNullOrEmpty(strBackupLogFile))
            {
                return false;
            }
            System.Data.SqlClient.SqlConnection DBConnection = GetSQLConnection(strServer, strDBName, true, ref strResponse);
            if (DBConnection == null)
            {
                strResponse += "BackupSQLDB log: Could not get SQL connection";
                return false;
            }

            // The USE must succeed before anything else. If it fails, the connection is released
            // and false is returned.
            string strSQL2 = string.Format("USE {0};", QuoteSqlName(strDBName));
            if (!ExecuteSQLNonQuery(DBConnection, strSQL2, ref strResponse))
            {
                ReleaseSQLConnection(DBConnection);
                return false;
            }

            if (bFullBackup)
            {
                WriteCheckPoint(strDBName, DBConnection, ref strResponse);
            }

            string strSQL = string.Format("BACKUP LOG {0} TO DISK = '{1}' ", QuoteSqlName(strDBName), EscapeSqlLiteral(strBackupLogFile));
            if (!bFullBackup)
            {
                strSQL += " WITH COPY_ONLY ";
            }

            // Timeout 0 lets the backup run without a command time limit.
            bool bRes = ExecuteSQLNonQuery(DBConnection, strSQL, ref strResponse, 0);
            if (bRes && bFullBackup)
            {
                string dummy = "";

                // DBCC SHRINKFILE (2,1) works on file id 2 of the current database with a 1 MB
                // target. Its error text is collected separately and added only on failure.
                string sqlSPCNF = "DBCC SHRINKFILE (2,1)";
                if (!ExecuteSQLNonQuery(DBConnection, sqlSPCNF, ref dummy))
                {
                    strResponse += dummy;
                }
            }

            ReleaseSQLConnection(DBConnection);
            return bRes;
        }
        /// <summary>
        /// Handler for the InfoMessage event that BackupSQLDB attaches. It reads the first message
        /// of a batch into a local and has no other effect.
        /// </summary>
        void BackupProgress(object sender, System.Data.SqlClient.SqlInfoMessageEventArgs e)
        {
            if (e.Errors.Count > 0)
            {
                string msg = e.Errors[0].Message;
            }
        }
        /// <summary>
        /// Backs up strDBName to strToBackupFile and its log to strBackupLogFile. A full backup
        /// first backs up the log, optionally rebuilds indexes and shrinks under SIMPLE recovery,
        /// and sets existing backup files aside as .bak. It then runs BACKUP DATABASE and either
        /// deletes the .bak copies or, on failure, moves them back. The log backup is then run
        /// again into strBackupLogFile. Returns false if the database backup failed or the final
        /// log backup failed. An empty strToBackupFile skips straight to the log step.
        /// </summary>
        public bool BackupSQLDB(string strServer, string strDBName, string strToBackupFile, string strBackupLogFile, 
            bool bFullBackup, bool bShrinkDB, int nRebuildIndex, ref string strResponse)
        {
            if (string.IsNullOrEmpty(strDBName))
            {
                return false;
            }
            System.Data.SqlClient.SqlConnection DBConnection = GetSQLConnection(strServer, strDBName, true, ref strResponse);
            if (DBConnection == null)
            {
                strResponse += "BackupSQLDB: Could not get SQL connection";
                return false;
            }

            string strSQL2 = string.Format("USE {0};", QuoteSqlName(strDBName));
            if (!ExecuteSQLNonQuery(DBConnection, strSQL2, ref strResponse))
            {
                ReleaseSQLConnection(DBConnection);
                return false;
            }
            // The InfoMessage handler is added to this connection only, which ReleaseSQLConnection
            // disposes at the end.
            DBConnection.InfoMessage += new System.Data.SqlClient.SqlInfoMessageEventHandler(BackupProgress);
            bool bSucceeded = false;
            bool bFailed = false;
            bool bMovedBackup = false;
            bool bMovedLog = false;
            // bDoMoveFiles marks that the .bak set-aside happened, which is done for full backups
            // only. bMovedBackup and bMovedLog record which of the two moves succeeded, so only
            // those files are later deleted or moved back.
            bool bDoMoveFiles = false;
            bool bDoRebuildIndex = false;
            // Both path strings must be non-null, because their Length is read. An empty
            // strToBackupFile skips the database backup.
            if (strToBackupFile.Length > 0)
            {
                if (bFullBackup)
                {
                    // This log backup uses its own connection and its result is not checked. Its
                    // file is moved to .bak a few steps later and deleted after a successful
                    // database backup.
                    BackupLog(strServer, strDBName, strBackupLogFile, bFullBackup, ref strResponse);
                    // An index rebuild level above 0, or a shrink request, switches the database
                    // to SIMPLE recovery for the maintenance and back to FULL afterwards. Errors
                    // of both switches are discarded.
                    if (nRebuildIndex > 0 | bShrinkDB)
                    {
                        string dummy = "";
                        string strRecover = string.Format("ALTER DATABASE {0} SET RECOVERY SIMPLE", QuoteSqlName(strDBName));
                        ExecuteSQLNonQuery(DBConnection, strRecover, ref dummy);
                        
                        if (nRebuildIndex > 0)
                        {
                            // RebuildIndexForSQLDB runs on its own connections. Its result also
                            // gates the optional size check after the backup.
                            bDoRebuildIndex = RebuildIndexForSQLDB(strServer, strDBName, ref strResponse, nRebuildIndex);
                        }

                        if (bShrinkDB)
                        {
                            string dummy1 = "";
                            // SHRINKDATABASE with 2 asks the server to leave 2 percent free space;
                            // the command has no time limit.
                            string strShrinkDB = string.Format("DBCC SHRINKDATABASE ({0}, 2) ", QuoteSqlName(strDBName));
                            ExecuteSQLNonQuery(DBConnection, strShrinkDB, ref dummy1, 0);
                        }
                        strRecover = string.Format("ALTER DATABASE {0} SET RECOVERY FULL", QuoteSqlName(strDBName));
                        ExecuteSQLNonQuery(DBConnection, strRecover, ref dummy);

                    }
                    bDoMoveFiles = true;
                    // Any existing backup file and log file are moved to name.bak, replacing older
                    // .bak files, so that a failed backup can put them back.
                    bMovedBackup = TryMoveFile(strToBackupFile, strToBackupFile + ".bak", true);
                    bMovedLog = TryMoveFile(strBackupLogFile, strBackupLogFile + ".bak", true);
                }
                // For a non-full backup, COPY_ONLY keeps this backup out of the regular backup
                // sequence.
                string strSQL = string.Format("BACKUP DATABASE {0} TO DISK = '{1}' ", QuoteSqlName(strDBName), EscapeSqlLiteral(strToBackupFile));
                if (!bFullBackup)
                {
                    strSQL += " WITH COPY_ONLY ";
                }
                bSucceeded = ExecuteSQLNonQuery(DBConnection, strSQL, ref strResponse, 0);
                bFailed = !bSucceeded;
                if (bSucceeded)
                {
                    strResponse += "BackupSQLDB: Backup ok";

                    if (bDoMoveFiles)
                    {
                        if (bMovedBackup)
                        {
                            TryDeleteFile(strToBackupFile + ".bak");
                        }
                        if (bMovedLog)
                        {
                            TryDeleteFile(strBackupLogFile + ".bak");
                        }
                    }
                    // After a successful backup that included a rebuild and no shrink, the data
                    // file size is compared with the backup size.
                    if (bDoRebuildIndex & bSucceeded & !bShrinkDB)
                    {
                        try
                        {
                            // The data file path is the backup path minus its last seven
                            // characters (the length of .backup), so Shop.mdf.backup maps to
                            // Shop.mdf. The ratio uses integer division: 900 MB over 300 MB is 3,
                            // which triggers a shrink to 25 percent free, while 599 over 300 is 1
                            // and does not. A missing file or a zero-length backup throws and is
                            // caught here.
                            System.IO.FileInfo sqlFileInfoUsedSpace = new FileInfo(strToBackupFile.Substring(0, strToBackupFile.Length - ".backup".Length));
                            System.IO.FileInfo sqlFileInfoFullSpace = new FileInfo(strToBackupFile);
                            if ((sqlFileInfoUsedSpace.Length / sqlFileInfoFullSpace.Length) > 2)
                            {
                                string dummy = "";
                                string strShrinkDB = string.Format("DBCC SHRINKDATABASE ({0}, 25) ", QuoteSqlName(strDBName));
                                ExecuteSQLNonQuery(DBConnection, strShrinkDB, ref dummy, 0);
                            }
                        }
                        catch (Exception e)
                        {
                            string strError = e.Message;
                        }
                    }
                }
                else
                {
                    // On failure, only the files that were actually moved aside are moved back,
                    // over whatever the failed backup left.
                    if (bDoMoveFiles)
                    {
                        if (bMovedBackup)
                            TryMoveFile(strToBackupFile + ".bak", strToBackupFile, true);
                        if (bMovedLog)
                            TryMoveFile(strBackupLogFile + ".bak", strBackupLogFile, true);
                    }
                }
            }
            // The log step runs unless the database backup failed. After a successful full backup
            // the log file is deleted first, because BACKUP LOG TO DISK appends to an existing
            // file by default. The log backup's result becomes the overall result.
            if (strBackupLogFile.Length > 0)
            {
                if (!bFailed)
                {
                    if (bSucceeded & bFullBackup)
                    {
                       TryDeleteFile(strBackupLogFile);
                    }
                    string dummy = "";
                    bool LogBackupRes = BackupLog(strServer, strDBName, strBackupLogFile, bFullBackup, ref dummy);
                    strResponse += dummy;
                    bFailed = !LogBackupRes;
                }
            }
            ReleaseSQLConnection(DBConnection);
            return !bFailed;
        }

        /// <summary>
        /// Rebuilds the indexes of every table in strDBName. With nRebuildIndex above 1, each index
        /// with more than 5 percent fragmentation is handled on its own: REORGANIZE below 30
        /// percent, REBUILD from 30 up. Any value below 2 runs ALTER INDEX ALL ... REBUILD per
        /// table. Three connections are used: one holds the table-list reader, one runs the ALTER
        /// INDEX statements, and a fresh one per table reads fragmentation. Returns false when the
        /// table list can't be read, a whole-table rebuild fails or an exception escapes the loop.
        /// </summary>
        public bool RebuildIndexForSQLDB(string strServer, string strDBName, ref string strResponse, int nRebuildIndex)
        {
            System.Data.SqlClient.SqlConnection DBConnection = GetSQLConnection(strServer, strDBName, true, ref strResponse);
            if (DBConnection == null)
            {
                return false;
            }

            bool bSucceeded = true;
            // Only the table name is read, not its schema. The later statements use the name
            // unqualified.
            string strSQL = string.Format("USE {0}; SELECT name FROM sys.Tables;", QuoteSqlName(strDBName));
            System.Data.SqlClient.SqlDataReader myReader = ExecuteSQLReadingQuery(DBConnection, strSQL, ref strResponse);
            if (myReader != null)
            {
                System.Data.SqlClient.SqlConnection DBConnection1 = GetSQLConnection(strServer, strDBName, true, ref strResponse);
                if (DBConnection1 != null)
                {
                    try
                    {
                        while (myReader.Read())
                        {
                            string strTable = myReader.GetString(0);
                            if (string.IsNullOrEmpty(strTable))
                            {
                                continue;
                            }
                            string strError = "";
                            // Per-index mode. A failure inside it sets nRebuildIndex to 1, and the
                            // parameter keeps that value for the rest of the loop, so all
                            // remaining tables switch to whole-table rebuilds.
                            if (nRebuildIndex > 1)
                            {
                                System.Data.SqlClient.SqlConnection DBConnection2 = GetSQLConnection(strServer, strDBName, true, ref strResponse);
                                try
                                {
                                    if (DBConnection2 != null)
                                    {
                                        // Indexes at or below 5 percent average fragmentation are
                                        // not returned and are left alone.
                                        int nRebuildPercent = 5;
                                        string strSQLSelect = "";
                                        strSQLSelect += string.Format("USE {0}; ", QuoteSqlName(strDBName));
                                        strSQLSelect += "SELECT I.name as 'Index', DDIPS.avg_fragmentation_in_percent as 'Fragmentation' " +
                                             " FROM sys.dm_db_index_physical_stats(DB_ID(), NULL, NULL, NULL, NULL) AS DDIPS";
                                        strSQLSelect +=
                                        " INNER JOIN sys.tables T on T.object_id = DDIPS.object_id INNER JOIN sys.schemas S on T.schema_id = S.schema_id " +
                                        " INNER JOIN sys.indexes I ON I.object_id = DDIPS.object_id AND DDIPS.index_id = I.index_id ";
                                        // Heaps have a null index name and are excluded. The table
                                        // filter matches by name only.
                                        strSQLSelect += " WHERE DDIPS.database_id = DB_ID() and I.name is not null " +
                                        string.Format(" AND T.name = '{0}' ", EscapeSqlLiteral(strTable));

                                        strSQLSelect += string.Format("  AND I.name is not null ");
                                        strSQLSelect += string.Format(" AND DDIPS.avg_fragmentation_in_percent > {0} ", nRebuildPercent);

                                        System.Data.SqlClient.SqlDataReader myReader1 = ExecuteSQLReadingQuery(DBConnection2, strSQLSelect, ref strResponse);
                                        while (myReader1 != null && myReader1.Read())
                                        {
                                            string strIndex = myReader1.GetString(0);
                                            double nFrag = myReader1.GetDouble(1);
                                            if (!string.IsNullOrEmpty(strIndex))
                                            {
                                                string strREBuild = "REBUILD";
                                                // Example: 12.5 percent gives REORGANIZE and 45
                                                // percent gives REBUILD; values of 5 or less never
                                                // reach this point.
                                                if (nFrag < 30)
                                                {
                                                    strREBuild = "REORGANIZE";
                                                }

                                                string strSQLREbuild = string.Format("USE {0}; ALTER INDEX {1} ON {2} {3}; ", QuoteSqlName(strDBName), QuoteSqlName(strIndex), QuoteSqlName(strTable), strREBuild);
                                                // The statement runs on DBConnection1, separate from
                                                // both open readers, with no time limit. Its error
                                                // text stays in strError, which reaches strResponse
                                                // only if the whole-table rebuild below also fails.
                                                if (!ExecuteSQLNonQuery(DBConnection1, strSQLREbuild, ref strError, 0))
                                                {
                                                    nRebuildIndex = 1;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    nRebuildIndex = 1;
                                }
                                ReleaseSQLConnection(DBConnection2);
                            }

                            // Runs when the mode was below 2 from the start, or after a per-index
                            // failure, so a failing table gets a full rebuild right away. Only
                            // this step sets the result to false and adds the collected errors to
                            // strResponse.
                            if (nRebuildIndex < 2)
                            {
                                string strSQLREbuild = string.Format("USE {0}; ALTER INDEX ALL ON {1} REBUILD; ", QuoteSqlName(strDBName), QuoteSqlName(strTable));
                                if (!ExecuteSQLNonQuery(DBConnection1, strSQLREbuild, ref strError, 0))
                                {
                                    bSucceeded = false;
                                    strResponse += strError;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        bSucceeded = false;
                        strResponse += e.Message;
                    }
                    ReleaseSQLConnection(DBConnection1);
                }
            }
            else
            {
                bSucceeded = false;
            }
            ReleaseSQLConnection(DBConnection);
            return bSucceeded;
        }

        /// <summary>
        /// Restores strDBName from a full backup plus optional log backups. When a backup file is
        /// given, it first takes a tail-log backup into the backup path plus .taillog and then
        /// restores WITH NORECOVERY. If that fails, it retries with MOVE to strDBFilePath and
        /// strDBLogFilePath and REPLACE, possibly under a newly generated name. Each backup set in
        /// strFromLogBackupFile is then applied, followed by the tail log. With bWithRecovery the
        /// database is brought online and GrantDatabaseControl runs. Progress and errors are
        /// appended to strResponse.
        /// </summary>
        public bool RestoreSQLDB(string strServer, string strDBName, string strFromBackupFile, string strFromLogBackupFile,
            bool bWithRecovery, string strDBFilePath, string strDBLogFilePath, string strGrantToUser,  ref string strResponse)
        {
            System.Data.SqlClient.SqlConnection DBConnection = GetSQLConnection(strServer, "", true, ref strResponse);
            if (DBConnection == null)
            {
                strResponse += "RestoreSQLDB: Could not get SQL connection";
                return false;
            }
            bool bRes = false;
            string strTmpTrailLog = "";
            // strFromBackupFile and strFromLogBackupFile must be non-null, because their Length is
            // read.
            if (strFromBackupFile.Length > 0)
            {
                strTmpTrailLog = strFromBackupFile + ".taillog";
                // NO_TRUNCATE and CONTINUE_AFTER_ERROR let the tail backup be attempted even when
                // the database is damaged. NORECOVERY leaves the database in the restoring state
                // for the restore that follows. The statement fails when the database does not
                // exist yet; that failure is reported but does not stop the restore.
                string strBackTail = string.Format("BACKUP LOG {0} TO DISK = '{1}' WITH NO_TRUNCATE, NORECOVERY, CONTINUE_AFTER_ERROR; ", QuoteSqlName(strDBName), EscapeSqlLiteral(strTmpTrailLog));
                string strError = "";
                if (!ExecuteSQLNonQuery(DBConnection, strBackTail, ref strError, 0))
                {
                    strResponse += strError + "\r\n";
                    // A severe server error can close the connection. In that case a new one is
                    // opened, this time with strDBName as catalog, and the method gives up if that
                    // fails.
                    if (DBConnection.State != System.Data.ConnectionState.Open)
                    {
                        ReleaseSQLConnection(DBConnection);
                        DBConnection = GetSQLConnection(strServer, strDBName, true, ref strResponse);
                        if (DBConnection == null)
                        {
                            return false;
                        }
                    }
                }
            }

            if (strFromBackupFile.Length > 0)
            {
                string strSQLRES = string.Format("RESTORE DATABASE {0} FROM DISK = '{1}' WITH NORECOVERY ", QuoteSqlName(strDBName), EscapeSqlLiteral(strFromBackupFile));

                string strMoveTemp = "";

                strResponse = strResponse + "\r\n";

                bRes = ExecuteSQLNonQuery(DBConnection, strSQLRES, ref strMoveTemp, 0);
                if (bRes)
                {
                    strResponse += "RestoreSQLDB: Restore ok\r\n";
                }
                else
                {
                    strResponse += strMoveTemp;
                }

                // The retry happens only if the plain restore failed. It reads where the existing
                // database keeps its data (type 0) and log (type 1) files. If either differs from
                // the requested path, strDBName is replaced by GetDefaultDBName(strDBFilePath),
                // and the later log restores and recovery also use that new name.
                if (!bRes)
                {
                    string strPreviousRestoredFile = "";
                    string strPreviousLogicalName = "";
                    string strPreviousPreviousExistingLogFile = "";
                    string strPrevioustLogicalName = "";

                    GetAttachedSQLDBFilePath(strServer, strDBName, ref strPreviousRestoredFile, ref strPreviousLogicalName, 0);
                    GetAttachedSQLDBFilePath(strServer, strDBName, ref strPreviousPreviousExistingLogFile, ref strPrevioustLogicalName, 1);

                    bool bDoNewName = false;
                    if (strPreviousRestoredFile.Length > 0)
                    {
                        if (string.Compare(strPreviousRestoredFile, strDBFilePath) != 0)
                        {
                            bDoNewName = true;
                        }
                    }

                    if (strPreviousPreviousExistingLogFile.Length > 0)
                    {
                        if (string.Compare(strPreviousPreviousExistingLogFile, strDBLogFilePath) != 0)
                        {
                            bDoNewName = true;
                        }
                    }

                    if (bDoNewName)
                    {
                        strDBName = GetDefaultDBName(strDBFilePath);
                    }
                    string strDataLogicalName = "";
                    string strLogLogicalName = "";
                    string dummy = "";

                    // The MOVE clauses need the logical names of the data (D) and log (L) files in
                    // backup set 1. Without both, the retry is skipped and bRes stays false.
                    if (GetInfoFromSQLBackup(strServer, strFromBackupFile, "D", 1, ref dummy, ref strDataLogicalName))
                    {
                        if (GetInfoFromSQLBackup(strServer, strFromBackupFile, "L", 1, ref dummy, ref strLogLogicalName))
                        {
                            // REPLACE lets the restore overwrite an existing database or existing
                            // files. For logical names Shop_Data and Shop_Log the statement reads
                            // RESTORE DATABASE [Shop] FROM DISK = '...' WITH NORECOVERY, MOVE
                            // 'Shop_Data' TO '<data path>', MOVE 'Shop_Log' TO '<log path>',
                            // REPLACE.
                            strSQLRES = string.Format("RESTORE DATABASE {0} FROM DISK = '{1}' WITH NORECOVERY, ", QuoteSqlName(strDBName), EscapeSqlLiteral(strFromBackupFile));
                            strSQLRES += string.Format(" MOVE '{0}' TO '{1}', ", EscapeSqlLiteral(strDataLogicalName), EscapeSqlLiteral(strDBFilePath));
                            strSQLRES += string.Format(" MOVE '{0}' TO '{1}', ", EscapeSqlLiteral(strLogLogicalName), EscapeSqlLiteral(strDBLogFilePath));
                            strSQLRES += " REPLACE ";
                            strResponse = strResponse + "Retry with Replace\r\n";

                            strMoveTemp = "";
                            bRes = ExecuteSQLNonQuery(DBConnection, strSQLRES, ref strMoveTemp, 0);
                            if (!bRes)
                            {
                                strResponse += strMoveTemp;
                            }
                        }
                    }
                }
            }
            else if (bWithRecovery)
            {//Just do the recovery
                // Setting bRes here also lets the log restores below run when a log backup file is
                // given.
                bRes = true;
            }

            if (bRes)
            {
                if (strFromLogBackupFile.Length > 0)
                {
                    // Log backup sets are applied in file order 1 to N, where N is the HEADERONLY
                    // row count. The loop is a do-while, so FILE=1 is tried even when the count is
                    // 0. bRes ends true only when the number of successes equals N.
                    int nNoBackups = GetCountBackupFiles(strServer, strFromLogBackupFile);
                    int i = 0;
                    int nOked = 0;
                    do
                    {
                        i = i + 1;
                        string strSQLLogRES = string.Format("RESTORE LOG {0} FROM DISK = '{1}' WITH FILE={2}, NORECOVERY;", QuoteSqlName(strDBName), EscapeSqlLiteral(strFromLogBackupFile), i);
                        string strTemp = "";
                        if (!ExecuteSQLNonQuery(DBConnection, strSQLLogRES, ref strTemp, 0))
                        {
                            strResponse += "\nRestoreSQLDB: Restore log failed\n ";
                            strResponse += strTemp;
                        }
                        else
                        {
                            nOked = nOked + 1;
                        }
                    }
                    while (i < nNoBackups);
                    bRes = (nOked == nNoBackups);
                }

                // The tail log is applied last, and only if everything before it succeeded and
                // File.Exists finds the file from this process. The server wrote the file through
                // BACKUP LOG, so the check only finds it when this process and the server see the
                // same path. A failure here is reported but does not change bRes.
                if (bRes && (strTmpTrailLog.Length > 0) && (System.IO.File.Exists(strTmpTrailLog)))
                {
                    string strSQLLogRES = string.Format("RESTORE LOG {0} FROM DISK = '{1}' WITH NORECOVERY; ", QuoteSqlName(strDBName), EscapeSqlLiteral(strTmpTrailLog));
                    string strTemp = "";
                    if (!ExecuteSQLNonQuery(DBConnection, strSQLLogRES, ref strTemp, 0))
                    {
                        strResponse += "\nRestoreSQLDB: Restore tail log failed\n ";
                        strResponse += strTemp;
                    }
                }
            }

            // Recovery brings the database online and is followed by the grant. A failed recovery
            // turns the whole result false.
            if (bRes & bWithRecovery)
            {
                string strSQLRecover = string.Format("RESTORE DATABASE {0} WITH RECOVERY", QuoteSqlName(strDBName));
                string dummy = "";

                if (ExecuteSQLNonQuery(DBConnection, strSQLRecover, ref dummy))
                {
                    strResponse += "\nDatabase restored!\n ";
                    GrantDatabaseControl(DBConnection, strDBName, strGrantToUser, ref strResponse);
                }
                else
                {
                    bRes = false;
                    strResponse += "\nRestore failed:\n ";
                    strResponse += dummy;

                }
            }
            // The tail file is deleted only after success. With no backup file the path is empty,
            // and the delete attempt fails quietly.
            if (bRes)
            {
                TryDeleteFile(strTmpTrailLog);
            }

            ReleaseSQLConnection(DBConnection);
            return bRes;
        }

        /// <summary>
        /// Counts the backup sets in a backup file, since RESTORE HEADERONLY returns one row per
        /// set. It returns 0 for an empty path, a failed connection or a failed query, so 0 does
        /// not distinguish those cases from an empty file.
        /// </summary>
        public int GetCountBackupFiles(string strServer, string strBackupFilePath)
        {
            if (string.IsNullOrEmpty(strBackupFilePath))
            {
                return 0;
            }

            string strResponse = "";
            System.Data.SqlClient.SqlConnection DBConnection = GetSQLConnection(strServer, "", true, ref strResponse);
            if (DBConnection == null)
            {
                return 0;
            }
            int nRes = 0;
            string strTmpResponse = "";
            string strSQL = string.Format("RESTORE HEADERONLY FROM DISK = '{0}' ", EscapeSqlLiteral(strBackupFilePath));

            System.Data.SqlClient.SqlDataReader myReader = ExecuteSQLReadingQuery(DBConnection, strSQL, ref strTmpResponse);
            if (myReader != null)
            {
                try
                {
                    while (myReader.Read())
                    {
                        nRes = nRes + 1;
                    }
                }
                catch (Exception e)
                {
                    string strError = e.Message;
                }
                myReader.Dispose();
            }
            ReleaseSQLConnection(DBConnection);
            return nRes;
        }
        /// <summary>
        /// Reads RESTORE FILELISTONLY for backup set nFileID and returns the logical and physical
        /// name of the first file whose Type equals strType, such as D for data or L for log as
        /// RestoreSQLDB passes. Columns are found by name, and only non-null string cells are read.
        /// Returns false when no row matches or anything fails; the outputs are written only on a
        /// match.
        /// </summary>
        public bool GetInfoFromSQLBackup(string strServer, string strBackupFilePath, string strType, int nFileID, 
            ref string strPhysicalName, ref string strLogicalName)
        {
            string strResponse = "";
            System.Data.SqlClient.SqlConnection DBConnection = GetSQLConnection(strServer, "", true, ref strResponse);
            if (DBConnection == null)
            {
                return false;
            }
            bool bRes = false;
            string strTmpResponse = "";
            string strSQL = string.Format("RESTORE FILELISTONLY FROM DISK = '{0}' WITH FILE = {1} ", EscapeSqlLiteral(strBackupFilePath), nFileID);

            System.Data.SqlClient.SqlDataReader myReader = ExecuteSQLReadingQuery(DBConnection, strSQL, ref strTmpResponse);
            if (myReader != null)
            {
                try
                {
                    while (myReader.Read())
                    {
                        string strTmpLogicalName = "";
                        string strTmpPhysicalName = "";
                        string strTmpType = "";
                        for (int i = 0; i < myReader.FieldCount; i++)
                        {
                            string strColName = myReader.GetName(i);
                            string strTmpResult = "";
                            if (myReader.GetFieldType(i) == typeof(string) && !myReader.IsDBNull(i))
                            {
                                strTmpResult = myReader.GetString(i);
                                if (strColName == "LogicalName")
                                {
                                    strTmpLogicalName = strTmpResult;
                                }
                                if (strColName == "PhysicalName")
                                {
                                    strTmpPhysicalName = strTmpResult;
                                }
                                if (strColName == "Type")
                                {
                                    strTmpType = strTmpResult;
                                }
                            }
                        }
                        if (strTmpType == strType)
                        {
                            strLogicalName = strTmpLogicalName;
                            strPhysicalName = strTmpPhysicalName;
                            bRes = true;
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    string strError = e.Message;
                }
                myReader.Dispose();
            }
            ReleaseSQLConnection(DBConnection);
            return bRes;
        }
        /// <summary>
        /// Reads RESTORE HEADERONLY and returns the value of column strColName from the first
        /// backup set where that column is non-null and has a usable type. A string column fills
        /// strOutData, but is skipped when strOutData is null; an Int32 column fills nOutData.
        /// Columns of any other type never match, so the result is false for them.
        /// </summary>
        public bool GetInfoFromSQLBackupHeader(string strServer, string strBackupFilePath, string strColName, ref string strOutData, ref int nOutData)
        {
            string strResponse = "";
            System.Data.SqlClient.SqlConnection DBConnection = GetSQLConnection(strServer, "", true, ref strResponse);
            if (DBConnection == null)
            {
                return false;
            }
            bool bRes = false;
            string strTmpResponse = "";
            string strSQL = string.Format("RESTORE HEADERONLY FROM DISK = '{0}' ", EscapeSqlLiteral(strBackupFilePath));

            System.Data.SqlClient.SqlDataReader myReader = ExecuteSQLReadingQuery(DBConnection, strSQL, ref strTmpResponse);
            if (myReader != null)
            {
                try
                {
                    // The loop stops after the row that produced a value, so later sets are
                    // ignored.
                    while (myReader.Read() && !bRes)
                    {
                        for (int i = 0; i < myReader.FieldCount; i++)
                        {
                            if (myReader.GetName(i) == strColName && !myReader.IsDBNull(i))
                            {
                                if (myReader.GetFieldType(i) == typeof(string) && strOutData != null)
                                {
                                    strOutData = myReader.GetString(i);
                                    bRes = true;
                                }
                                else if (myReader.GetFieldType(i) == typeof(System.Int32))
                                {
                                    nOutData = myReader.GetInt32(i);
                                    bRes = true;
                                }
                            }
                            if (bRes)
                                break;
                        }
                    }
                }
                catch (Exception e)
                {
                    string strError = e.Message;
                }
                myReader.Dispose();
            }
            ReleaseSQLConnection(DBConnection);
            return bRes;
        }


        /// <summary>
        /// Copy access table to sQL server
        /// </summary>
        /// <param name="commandType">Comman type can be textstoredprocedure</param>
        /// <param name="sql">sql statement e.g: select * from test</param>
        /// <param name="destinationTable">Destination table</param>
        /// <param name="srcDB">Your Access connection string</param>
        /// <param name="destDB">Your SQL connection string</param>

        private static int BulkCopyAccessToSQLServer(CommandType commandType, string sql, string destinationTable, string srcDB, string destDB)

        {
            // Result is the number of rows read from Access. It is zero when the bulk write
            // fails, and the write error is shown in a message box.
            int Result = 0;
            using (DataTable destinationData = new DataTable())
            {
                using (System.Data.OleDb.OleDbConnection source = new System.Data.OleDb.OleDbConnection(srcDB))
                {
                    using (System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand(sql, source))
                    {
                        using (System.Data.OleDb.OleDbDataAdapter Adp = new System.Data.OleDb.OleDbDataAdapter(cmd))
                        {
                            cmd.CommandType = commandType;
                            cmd.Connection.Open(); //Open Access connection
                            Adp.SelectCommand.CommandTimeout = 240; //Give some time
                            // Fill loads the whole query result into memory and returns its row
                            // count, which becomes the method's result unless the write fails.
                            Result = Adp.Fill(destinationData); //Fill the data
                            cmd.Dispose();
                            Adp.Dispose();
                            source.Close();
                            source.Dispose();
                        }
                    }
                }
                // An empty window skips the SQL Server side entirely and returns 0.
                if (Result != 0)
                {
                    using (System.Data.SqlClient.SqlConnection destination = new System.Data.SqlClient.SqlConnection(destDB))
                    {
                        destination.Open(); //Open SQL connection
                        // No column mappings are added, so SqlBulkCopy matches source and
                        // destination columns by position. The Access query's column order has to
                        // match the target table, and the target table must already exist.
                        using (System.Data.SqlClient.SqlBulkCopy bulkData = new System.Data.SqlClient.SqlBulkCopy(destination))

                        {
                            try
                            {
                                bulkData.DestinationTableName = destinationTable;
                                // Rows are sent in batches of 1000 with a 240-second time limit.
                                bulkData.BatchSize = 1000;
                                bulkData.BulkCopyTimeout = 240;
                                bulkData.WriteToServer(destinationData);
                                bulkData.NotifyAfter = 1000;
                                bulkData.Close();
                            }
                            catch (Exception ex)
                            {
                                Result = 0;
                                JaldaVo.SLMsgBox.Show(ex.Message);
                            }
                        }
                        destination.Close();
                        destination.Dispose();
                    }
                }
            }
            return Result;
        }
        /// <summary>
        /// Entry point with a single object parameter, the shape thread-start and thread-pool
        /// callbacks use. pData has to be a BulkCopyParams, which only this class can create
        /// because the type is private. Anything else makes p null, and the next line throws. The
        /// copied row count is discarded.
        /// </summary>
        public void DoBulks(object pData)
        {
            BulkCopyParams p = pData as BulkCopyParams;
            BulkCopyAccessToSQLServer(p.commandType, p.sql, p.destinationTable, p.srcDB, p.destDB);
        }
        /// <summary>
        /// Argument bundle for DoBulks. Its first five fields mirror the parameters of
        /// BulkCopyAccessToSQLServer.
        /// </summary>
        private class BulkCopyParams
        {
            public CommandType commandType;
            public string sql;
            public string destinationTable;
            public string srcDB;
            public string destDB;
            public object result;
        };

        /// <summary>
        /// Copies an Access table into the SQL Server table dbo.TableName in ranges of its [$ID$]
        /// column, showing a progress window. It reads the max id, min id and row count through
        /// ADODB, chooses a window size, then calls BulkCopyAccessToSQLServer once per window on
        /// the calling thread. Returns true when the copied rows add up to the Access row count. An
        /// empty table returns true without copying.
        /// </summary>
        public bool ConvertAccesTableToSQL(string TableName, string AccessCon, string SQLServerConn)
        {
            string strComputer = System.Environment.MachineName;
            int result = 0;
            object vRes = 0;

            ADODB.Connection MyConnection = new ADODB.ConnectionClass();
            MyConnection.Open(AccessCon);

            string strSqlMinMax = string.Format("SELECT MAX([$ID$]) as MaxVal, MIN([$ID$]) as MinVal from {0}", TableName);
            ADODB.Recordset myRs = MyConnection.Execute(strSqlMinMax, out vRes);
            long nMinVal = 0;
            long nMaxVal = 0;
            // A null MAX or MIN, as an empty table gives, leaves the value at 0.
            if (myRs.Fields["MaxVal"].Value.GetType() != typeof(System.DBNull))
            {
                nMaxVal = Convert.ToInt64(myRs.Fields["MaxVal"].Value);
            }
            if (myRs.Fields["MinVal"].Value.GetType() != typeof(System.DBNull))
            {
                nMinVal = Convert.ToInt64(myRs.Fields["MinVal"].Value);
            }
            // A positive minimum is lowered to 0, so windows start at id 0; a negative minimum is
            // kept.
            if (nMinVal > 0)
            {
                nMinVal = 0;
            }

            string strSql = string.Format("Select Count(*) as recs from {0} ", TableName);
            myRs = MyConnection.Execute(strSql, out vRes);
            long nRowCount = Convert.ToInt64(myRs.Fields["recs"].Value);
            myRs.Close();
            MyConnection.Close();

            // No rows and a max of 0 means there is nothing to copy, so the progress window is not
            // shown.
            if (nRowCount == 0 && nMaxVal == 0)
            {
                return true;
            }

            // Sizing starts with 100 windows. It halves the count while windows span under 50,000
            // ids and more than 3 remain, doubles it while windows exceed 200,000, and raises any
            // window under 20,000 to 20,000. For ids 0 to 1,000,000: 100 windows of 10,000, then
            // 50 of 20,000, 25 of 40,000 and 12 of 83,333, where halving stops.
            long nStepCount = (nMaxVal - nMinVal) / 100;
            long nStepTotalNo = 100;

            while (nStepCount < 50000 && nStepTotalNo > 3)
            {
                nStepTotalNo /= 2;
                nStepCount = (nMaxVal - nMinVal) / nStepTotalNo;
            }
            while (nStepCount > 200000)
            {
                nStepTotalNo *= 2;
                nStepCount = (nMaxVal - nMinVal) / nStepTotalNo;
            }

            if (nStepCount < 20000)
            {
                nStepCount = 20000;
            }

            // The translation provider is set on every call, before the localized texts SLDB.Info
            // and SLDB.Converting are read.
            TranslationByMarkupExtension.TranslationManager.Instance.TranslationProvider = new TranslationByMarkupExtension.ResxTranslationProvider("JaldaVo.Resources.Resources", Assembly.GetExecutingAssembly());
            // Creating a window ...
            JaldaVo.SimpleProgBar spb = new JaldaVo.SimpleProgBar();
            spb.Show();
            int nBar = IXRINO.IXRINO_WPFProgressBarUpdate.New(spb.Bar, 0, 100, 0);

            spb.InfoTxt = TranslationByMarkupExtension.TranslationManager.Instance.Translate("SLDB.Info").ToString();
            long ncnt = 0;
            // ntotCnt is only the displayed total: nMaxVal / nStepCount with a floor of 1, which
            // is 12 in the example above. ncnt is clamped to it for display.
            long ntotCnt = Math.Max(nMaxVal / nStepCount, 1);
            // Each pass covers ids above i and below i + nStepCount + 1, that is i+1 through
            // i+nStepCount, and i advances by nStepCount, so windows are contiguous and do not
            // overlap. Starting at nMinVal - 1 includes the minimum id. With a step of 83,333 the
            // first window is 0 to 83,332 and the next starts at 83,333.
            for (long i = nMinVal - 1; i < nMaxVal + nStepCount; i += nStepCount)
            {
                string strInfo = "";
                ncnt = Math.Min(ncnt, ntotCnt);
                strInfo = string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("SLDB.Converting").ToString(), ncnt, ntotCnt);
                string strSQLNew = string.Format("SELECT * FROM {0} where [$id$] > {1} AND [$id$] < {2}", TableName, i, i + nStepCount + 1);
                spb.ProgressTxt = strInfo;

                IXRINO.IXRINO_WPFProgressBarUpdate.Update(nBar);
                // Each window opens its own Access and SQL Server connections inside
                // BulkCopyAccessToSQLServer. A failed bulk write adds 0 for that window, so the
                // final count no longer matches.
                result = result + BulkCopyAccessToSQLServer(CommandType.Text, strSQLNew, "dbo." + TableName, AccessCon, SQLServerConn);

                // Percentage of the id range passed so far: i = 416,664 with nMaxVal 1,000,000
                // gives 41.
                IXRINO.IXRINO_WPFProgressBarUpdate.CurValue[nBar] = Convert.ToInt32((i * 100) / nMaxVal);
                IXRINO.IXRINO_WPFProgressBarUpdate.Update(nBar);

                ncnt = ncnt + 1;
            }
            spb.Hide();

            // Success means the summed counts equal the COUNT(*) read before copying. Rows added
            // to or removed from Access in the meantime make it false.
            return (result == nRowCount);
        }

        /// <summary>
        /// Doubles single quotes so a value fits inside a '...' T-SQL literal: it's becomes it''s.
        /// Null passes through, and string.Format then inserts nothing.
        /// </summary>
        private static string EscapeSqlLiteral(string strValue)
        {
            return strValue == null ? null : strValue.Replace("'", "''");
        }

        /// <summary>
        /// Doubles closing brackets for names placed inside [...]: a]b becomes a]]b.
        /// </summary>
        private static string EscapeSqlBracketName(string strValue)
        {
            return strValue == null ? null : strValue.Replace("]", "]]");
        }

        /// <summary>
        /// Doubles double quotes for names placed inside double quotes, as the GRANT and REVOKE
        /// statements use.
        /// </summary>
        private static string EscapeSqlQuotedName(string strValue)
        {
            return strValue == null ? null : strValue.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Wraps a name in brackets after escaping: My]DB becomes [My]]DB], and null gives [].
        /// </summary>
        private static string QuoteSqlName(string strValue)
        {
            return "[" + EscapeSqlBracketName(strValue) + "]";
        }

        /// <summary>
        /// Handler that receives impersonation commands. It is static and public, so one assignment
        /// applies process-wide, to every instance and to the static CanSQLConnect.
        /// </summary>
        public static SLDBActionHandler _slactionhandler = null;
        /// <summary>
        /// Master switch for impersonation. While it is false, TryImpersonate and TryRevert do
        /// nothing even with a handler set.
        /// </summary>
        public static bool _sm_bDoImpersonate = false;

        /// <summary>
        /// Last error recorded by this instance, read by GetLastDBError and GetLastDBErrorNumber.
        /// It starts as an empty exception with number 0 and is replaced, not cleared, on each
        /// caught failure. Static methods do not touch it.
        /// </summary>
        public SLDBException _LastDBException = new SLDBException("", null, 0);
    }
}
