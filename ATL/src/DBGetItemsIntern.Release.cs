using System;
using System.Data.OleDb;

internal partial class DBGetItemsIntern
{
    /// <summary>
    /// Releases the OleDb objects: an open transaction is committed when it was marked for commit
    /// and rolled back otherwise, then the connection is closed.
    /// </summary>
    private void ReleaseDbObjects()
    {
        if (_trans != null)
        {
            if (_bCommitTrans)
                _trans.Commit();
            else
                _trans.Rollback();
            _trans.Dispose();
            _trans = null;
        }
        if (_conn != null)
        {
            _conn.Close();
            _conn.Dispose();
            _conn = null;
        }
        ItemTable.Dispose();
    }
}
