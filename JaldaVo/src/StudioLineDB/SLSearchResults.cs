/*
 * Keeps a per-instance result table of image IDs with an auto-numbered HitScore, plus a one-column
 * temp table of image IDs, over an ADODB connection that opens on first use. The constructor picks
 * the table names and decides whether the SQL Server path applies. Filling always goes through
 * CreateSearchResultsTable, which drops and recreates the table. SQL Server filling first tries
 * SqlBulkCopy on a separate connection and falls back to row-by-row ADODB inserts. Close drops
 * both tables and releases the connection. Failures are mostly swallowed, with the message kept
 * for GetLastError.
 */
using ADODB;
using System;
using System.Data;
using System.Data.SqlClient;

namespace StudioLineDB
{
    public class SLSearchResults
    {
        /// <summary>
        /// Shared by every method; null means not open. Most methods call OpenConnection when it is
        /// null, and the non-SQL-Server copy methods set it back to null after filling.
        /// </summary>
        private Connection _conn;

        private string _sConnectionString;

        /// <summary>
        /// Set only in the constructor. It chooses the SQL dialect, the bulk-copy path and the
        /// table naming.
        /// </summary>
        private bool _bIsSQLServer;

        private string _sSearchResultTable = "Search";

        private string _sSearchResultTempTable = "SearchTmp";

        /// <summary>
        /// Used only by GetSearchTableQueryName on the non-SQL-Server path, to qualify the table
        /// with a database file.
        /// </summary>
        private string _sSearchResultDBFilePath = "";

        /// <summary>
        /// Holds the message of the last recorded exception. After construction, a successful call
        /// never clears it.
        /// </summary>
        private string _sLastError = "";

        public SLSearchResults(string sConnectionString, string sSearchResultDBFilePath)
        {
            try
            {
                _sConnectionString = sConnectionString;

                _sSearchResultDBFilePath = sSearchResultDBFilePath;

                _sLastError = "";

                _sSearchResultTable = "Search";
                _sSearchResultTempTable = "SearchTmp";
                _bIsSQLServer = false;
                // This is a case-sensitive substring test that includes the semicolon.
                // "provider=sqloledb;", or the provider written last without a trailing ';', stays
                // on the non-SQL-Server path.
                if (_sConnectionString.IndexOf("Provider=SQLOLEDB;") > -1)
                {
                    string sGUID = System.Guid.NewGuid().ToString();
                    sGUID = sGUID.Replace("-", "");
                    // A GUID with hyphens removed has 32 hex characters. The result table takes
                    // the first 16 and the temp table all 32. The "##" prefix makes them global
                    // temporary tables, which the separate SqlConnection used for bulk copy can
                    // also see.
                    _sSearchResultTable = "##Search" + sGUID.Substring(0, 16);
                    _sSearchResultTempTable = "##SearchTmp" + sGUID;
                    _bIsSQLServer = true;
                }
            }
            catch (Exception ex)
            {
                _sLastError = ex.Message;
            }
        }
        //=============================== Connect ============================
        ~SLSearchResults()
        {
            // This only releases the connection. The tables are not dropped here, unlike in Close.
            CloseConnection();
        }

        //===================================
        public bool IsSQLServer()
        {
            return _bIsSQLServer;
        }
        //===================================
        public string GetLastError()
        {
            return _sLastError;
        }
        //===================================
        private bool OpenConnection()
        {
            bool bRet = false;
            try
            {
                _conn = new ADODB.Connection();
                _conn.Open(_sConnectionString, "", "", -1);
                bRet = true;
            }
            catch (Exception ex)
            {
                _sLastError = ex.Message;
                bRet = false;
                _conn = null;
            }
            return bRet;
        }

        //====================================
        public void Close()
        {
            // Each drop opens the connection if needed and ignores its own failure, so Close works
            // even if a table was never created.
            DeleteSearchResults(true);
            DeleteSearchResults(false);
            CloseConnection();
        }

        //====================================
        public void CloseConnection()
        {
            try
            {
                if (_conn != null)
                {
                    _conn.Close();
                }
            }
            catch (Exception)
            {
            }
            // The field is cleared even when Close threw, so the next call opens a fresh
            // connection.
            _conn = null;
        }

        #region "Create Search Results tables"
        //===================================
        public void DeleteSearchResults(bool bTempTable)
        {
            // It opens only when no connection exists. If opening fails, it returns silently and
            // the reason stays in _sLastError.
            if (_conn == null && !OpenConnection())
            {
                return;
            }
            try
            {
                object oTemp;
                // Errors are ignored so that dropping a table that does not exist is harmless.
                // That lets CreateSearchResultsTable call this unconditionally.
                _conn.Execute(string.Format("DROP TABLE {0} ",
                    bTempTable ? _sSearchResultTempTable : _sSearchResultTable), out oTemp, -1);
            }
            catch (Exception)
            {
            }
        }
        //====================================
        public bool CreateSearchResultsTable(bool bTempTable)
        {
            if (_conn == null && !OpenConnection())
            {
                return false;
            }
            // Dropping first means a repeated call starts from an empty table instead of failing
            // because the table already exists.
            DeleteSearchResults(bTempTable);
            bool bRet = false;
            try
            {
                string sCreateSQL = "";
                // The temp table holds only ImageID. The result table adds HitScore, numbered from
                // 1 in insertion order: the first ID inserted gets 1, the second 2.
                if (bTempTable)
                {
                    sCreateSQL = string.Format("CREATE TABLE {0} (ImageID INT)", _sSearchResultTempTable);
                }
                else if (_bIsSQLServer)
                {
                    sCreateSQL = string.Format("CREATE TABLE {0} ([$ID$] INT, HitScore INT IDENTITY(1,1)) ", _sSearchResultTable);
                }
                else
                {
                    // This is the same seed-1, step-1 counter, written in the non-SQL-Server
                    // dialect.
                    sCreateSQL = string.Format("CREATE TABLE {0} ([$ID$] INT, HitScore AUTOINCREMENT(1,1)) ", _sSearchResultTable);
                }
                object oTemp;
                _conn.Execute(sCreateSQL, out oTemp, -1);
                bRet = true;
            }
            catch (Exception ex)
            {
                _sLastError = ex.Message;
                bRet = false;
            }
            return bRet;
        }

        //============================
        public bool CopyToSearchResults(string sImageList, char[] sep, bool bTempTable)
        {
            bool bRet = false;

            if (!CreateSearchResultsTable(bTempTable))
            {
                return false;
            }

            // On SQL Server a successful bulk copy returns true at once. An exception is only
            // traced, and control falls through to the ADODB block below, which fills the same
            // table again.
            if (_bIsSQLServer)
            {
                string sSqlConn = StudioLineSQLDB.GetSQLConnectionString(StudioLineDBConn.Server, StudioLineDBConn.DataBase, "", "");

                try
                {
                    using (SqlConnection destinationConnection = new SqlConnection(sSqlConn))
                    {
                        destinationConnection.Open();

                        SqlBulkCopy bulkCopy = new SqlBulkCopy(destinationConnection);
                        // Without column mappings, the single DataTable column is matched by
                        // position to the table's first column.
                        bulkCopy.DestinationTableName = bTempTable ? _sSearchResultTempTable : _sSearchResultTable;

                        System.Data.DataTable table = new System.Data.DataTable();
                        table.Columns.Add("ImageID");

                        // Empty entries are dropped, so "12,,34" split on ',' yields 12 and 34. A
                        // non-numeric entry makes Convert.ToInt32 throw before anything is
                        // written, which sends the whole list to the fallback.
                        string[] sIDs = sImageList.Split(sep, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string ID in sIDs)
                        {
                            table.Rows.Add(Convert.ToInt32(ID));
                        }
                        bulkCopy.WriteToServer(table);

                        destinationConnection.Close();
                    }

                    return true;
                }
                catch (System.Exception)
                {
                    JaldaVo.TraceLog.Log("Error: Can't write into Searchresults table");
                }
            }

            {
                Recordset rset = null;
                try
                {
                    rset = new ADODB.Recordset();
                    rset.CursorType = CursorTypeEnum.adOpenKeyset;
                    rset.ActiveConnection = _conn;
                    rset.LockType = LockTypeEnum.adLockOptimistic;
                    // The cursor and lock arguments are left unspecified, so the keyset cursor and
                    // optimistic lock set above apply to this table-name recordset.
                    rset.Open((object)(bTempTable ? _sSearchResultTempTable : _sSearchResultTable), Type.Missing, CursorTypeEnum.adOpenUnspecified, LockTypeEnum.adLockUnspecified, -1);

                    object aField = null;
                    if (bTempTable)
                    {
                        aField = new object[1] { "ImageID" };
                    }
                    else
                    {
                        aField = new object[1] { "[$ID$]" };
                    }

                    // Empty and non-numeric entries are skipped by TryParse rather than rejected:
                    // "12,x,,34" adds 12 and 34.
                    string[] sIDs = sImageList.Split(sep);
                    foreach (string ID in sIDs)
                    {
                        int nID = -1;
                        if (int.TryParse(ID, out nID))
                        {
                            rset.AddNew(aField, new object[1] { nID });
                        }
                    }
                    rset.Close();
                    // SQL Server keeps the connection open because "##" tables disappear once the
                    // session that created them ends. On the other path the connection is
                    // released, and later calls reopen it.
                    if (!_bIsSQLServer)
                    {
                        CloseConnection();
                    }
                    bRet = true;
                }
                catch (Exception ex)
                {
                    bRet = false;
                    _sLastError = ex.Message;
                    // Only the recordset is closed on failure. Rows already added are left in
                    // place, and the connection stays as it was.
                    if (rset != null)
                    {
                        try
                        {
                            rset.Close();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            return bRet;
        }

        //============================
        public bool CopyToSearchResultsSQL(string sSQLCmd, int nColImageID)
        {
            bool bRet = false;
            // This always targets the result table, discarding any earlier hits before the query
            // runs.
            if (!CreateSearchResultsTable(false))
            {
                return false;
            }
            if (_conn == null)
            {
                OpenConnection();
            }
            if (_conn == null)
            {
                return false;
            }
            if (_bIsSQLServer)
            {
                try
                {
                    string sSqlConn = StudioLineSQLDB.GetSQLConnectionString(StudioLineDBConn.Server, StudioLineDBConn.DataBase, "", "");

                    using (SqlConnection destinationConnection = new SqlConnection(sSqlConn))
                    {
                        destinationConnection.Open();

                        SqlBulkCopy bulkCopy = new SqlBulkCopy(destinationConnection);
                        bulkCopy.DestinationTableName = _sSearchResultTable;

                        System.Data.DataTable table = new System.Data.DataTable();
                        table.Columns.Add("ImageID");

                        Recordset rset = null;
                        object aField = null;
                        // The caller's query runs on the ADODB connection, and nColImageID indexes
                        // its Fields collection for each row's ID.
                        rset = _conn.Execute(sSQLCmd, out aField, -1);
                        if (!rset.EOF)
                        {
                            rset.MoveFirst();
                        }
                        while (!rset.EOF)
                        {
                            // A NULL or non-numeric ID makes Convert.ToInt32 throw. The same
                            // conversion in the fallback below then fails too, and false is
                            // returned.
                            int nID = Convert.ToInt32(rset.Fields[nColImageID].Value);
                            table.Rows.Add(nID);
                            rset.MoveNext();
                        }
                        rset.Close();
                        bulkCopy.WriteToServer(table);

                        destinationConnection.Close();
                    }

                    return true;
                }
                catch (System.Exception)
                {
                    JaldaVo.TraceLog.Log("Error: Can't write into Searchresults table");
                }
            }

            Recordset rs = null;
            try
            {
                rs = new ADODB.Recordset();
                rs.CursorType = ADODB.CursorTypeEnum.adOpenKeyset;
                rs.ActiveConnection = _conn;
                rs.LockType = ADODB.LockTypeEnum.adLockOptimistic;
                rs.Open((object)_sSearchResultTable, System.Type.Missing,
                    ADODB.CursorTypeEnum.adOpenUnspecified, ADODB.LockTypeEnum.adLockUnspecified, -1);

                object aField = null;

                aField = new object[1] { "[$ID$]" };

                Recordset rs1 = null;
                object a0 = null;
                // The query is executed again here, so on the fallback path it runs twice when the
                // bulk copy fails.
                rs1 = _conn.Execute(sSQLCmd, out a0, -1);
                if (!rs1.EOF)
                {
                    rs1.MoveFirst();
                }
                while (!rs1.EOF)
                {
                    int nID = Convert.ToInt32(rs1.Fields[nColImageID].Value);
                    rs.AddNew(aField, new object[1] { nID });

                    rs1.MoveNext();
                }
                rs.Close();
                rs1.Close();
                // This applies the same rule as in CopyToSearchResults: only the non-SQL-Server
                // path releases the connection after filling.
                if (!_bIsSQLServer)
                {
                    CloseConnection();
                }
                bRet = true;
            }
            catch (Exception ex)
            {
                bRet = false;
                _sLastError = ex.Message;
                if (rs != null)
                {
                    try
                    {
                        rs.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return bRet;
        }

        //============================
        public bool ExecuteSearchQuery(string sCmd)
        {
            bool bRet = true;
            // Both guards are case-sensitive substring tests. The command must name this
            // instance's result table and contain "SELECT " or "INSERT INTO " with the trailing
            // space.
            if (sCmd.IndexOf(_sSearchResultTable) < 0)
            {
                bRet = false;
            }
            if (sCmd.IndexOf("SELECT ") < 0 &&
                sCmd.IndexOf("INSERT INTO ") < 0)
            {
                bRet = false;
            }
            // If the connection cannot be opened, this is treated like a rejected command: the
            // else branch tries to recreate the table and nothing is executed.
            if (_conn == null && !OpenConnection())
            {
                bRet = false;
            }
            if (bRet)
            {
                try
                {
                    object oTemp;
                    _conn.Execute(sCmd, out oTemp, -1);

                    bRet = true;
                }
                catch (Exception ex)
                {
                    bRet = false;
                    if (sCmd.IndexOf(_sSearchResultTable) > -1)
                    {
                        // A failed statement leaves the result table recreated empty, and the
                        // error message is stored.
                        CreateSearchResultsTable(false);
                    }
                    _sLastError = ex.Message;
                }
            }
            else
            {
                // A rejected command also empties the result table, discarding earlier results.
                CreateSearchResultsTable(false);
            }
            return bRet;
        }

        //============================
        public bool AddHitScore()
        {
            if (_conn == null && !OpenConnection())
            {
                return false;
            }
            bool bRet = false;
            string sCreateSQL = "";
            try
            {
                // This adds an auto-numbered HitScore column to the result table. A table built by
                // CreateSearchResultsTable already has one, so on such a table the ALTER fails and
                // false is returned with the error stored.
                if (_bIsSQLServer)
                {
                    sCreateSQL = string.Format("ALTER TABLE {0} ADD HitScore INT IDENTITY(1,1) ", _sSearchResultTable);
                }
                else
                {
                    sCreateSQL = string.Format("ALTER TABLE {0} ADD COLUMN HitScore COUNTER(1,1) ", _sSearchResultTable);
                }
                object oTemp;
                _conn.Execute(sCreateSQL, out oTemp, -1);

                bRet = true;
            }
            catch (Exception ex)
            {
                _sLastError = ex.Message;
                bRet = false;
            }
            return bRet;
        }

        //============================
        public string GetSearchTableQueryName(bool bTempTable)
        {
            string sTableName = "";
            // On SQL Server the bare "##" name is returned. Otherwise the name is qualified with
            // the database file, e.g. a path "db.mdb" and the temp table give
            // "[db.mdb].SearchTmp".
            if (_bIsSQLServer)
            {
                sTableName = string.Format("{0}",
                    bTempTable ? _sSearchResultTempTable : _sSearchResultTable);
            }
            else
            {
                sTableName = string.Format("[{0}].{1}",
                    _sSearchResultDBFilePath,
                    bTempTable ? _sSearchResultTempTable : _sSearchResultTable);
            }
            return sTableName;
        }

        #endregion
    }
}
