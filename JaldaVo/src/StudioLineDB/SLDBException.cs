using System;

namespace StudioLineDB
{
    /// <summary>
    /// The last database error of a StudioLineSQLDB: the HResult of the caught exception and the
    /// server's error number (SqlException.Number, 0 for other errors).
    /// </summary>
    public class SLDBException : Exception
    {
        private int m_nErrNumber;

        public SLDBException(string message, Exception inner, int nErrNumber) : base(message, inner)
        {
            m_nErrNumber = nErrNumber;
            HResult = (inner != null) ? inner.HResult : 0;
        }

        public void ResetHResult()
        {
            HResult = 0;
            m_nErrNumber = 0;
        }

        public int GetHResult()
        {
            return HResult;
        }

        public int GetErrNumber()
        {
            return m_nErrNumber;
        }
    }

    /// <summary>
    /// Set by the host: runs the database commands (impersonate, revert) StudioLineSQLDB sends.
    /// </summary>
    public delegate void SLDBActionHandler(SLDBCommandArgs args);

    /// <summary>
    /// The SQL Server and database the last connection check or lookup used.
    /// </summary>
    public static class StudioLineDBConn
    {
        public static string Server = "";
        public static string DataBase = "";
    }
}
