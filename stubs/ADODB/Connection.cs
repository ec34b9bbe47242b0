// Stands in for ADODB's Connection: an OleDbConnection opened with the same connection string.
using System.Data.OleDb;

namespace ADODB
{
    public class Connection
    {
        internal OleDbConnection OleDb;

        public int State { get { return OleDb != null && OleDb.State == System.Data.ConnectionState.Open ? (int)ObjectStateEnum.adStateOpen : (int)ObjectStateEnum.adStateClosed; } }

        public void Open(string ConnectionString = "", string UserID = "", string Password = "", int Options = -1)
        {
            OleDb = new OleDbConnection(ConnectionString);
            OleDb.Open();
        }

        /// <summary>Runs the SQL; a query's rows come back in the recordset.</summary>
        public Recordset Execute(string CommandText, out object RecordsAffected, int Options = -1)
        {
            using (var command = new OleDbCommand(CommandText, OleDb))
                return Recordset.Run(command, out RecordsAffected);
        }

        public void Close()
        {
            if (OleDb != null)
                OleDb.Dispose();
            OleDb = null;
        }
    }

    public class ConnectionClass : Connection
    {
    }
}
