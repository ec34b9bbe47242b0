/*
 * Holds an OLE DB connection, a transaction, a commit flag and a public result table, and releases
 * its database objects through the dispose pattern.
 */
using System;
using System.Data.OleDb;

internal partial class DBGetItemsIntern : IDisposable
{
    private OleDbConnection _conn = null;

    private OleDbTransaction _trans = null;

    private bool _bCommitTrans = false;

    public System.Data.DataTable ItemTable = new System.Data.DataTable();

    public void failed()
    {
    }

    public DBGetItemsIntern()
    {
    }

    /// <summary>
    /// Database objects are released only when disposing is true, as it is when called from
    /// Dispose(); with false, nothing happens.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            ReleaseDbObjects();
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
