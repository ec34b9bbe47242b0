using System;
using System.Data;
using System.Data.OleDb;

namespace JaldaVo
{
    /// <summary>
    /// The typed DataSet of the image database. Its callers only create it; the queries they need
    /// go through the table adapters below.
    /// </summary>
    public class StudioLine : DataSet
    {
        public StudioLine()
        {
            DataSetName = "StudioLine";
        }
    }
}

namespace JaldaVo.StudioLineTableAdapters
{
    /// <summary>
    /// Queries on the Variables table (VarID, Name).
    /// </summary>
    public class VariablesTableAdapter
    {
        public OleDbConnection Connection { get; set; }

        /// <summary>
        /// The VarID of the variable named "Rating", or null when there is none.
        /// </summary>
        public object GetRatingID()
        {
            using (OleDbCommand cmd = new OleDbCommand("SELECT VarID FROM Variables WHERE Name = ?", Connection))
            {
                cmd.Parameters.AddWithValue("Name", "Rating");
                bool close = Connection.State != ConnectionState.Open;
                if (close) Connection.Open();
                try
                {
                    object id = cmd.ExecuteScalar();
                    return id == DBNull.Value ? null : id;
                }
                finally
                {
                    if (close) Connection.Close();
                }
            }
        }
    }

    /// <summary>
    /// Adapter of the ImgVars table (ImageID, VarID, Cont). Indexer holds one but reads the table
    /// through its own queries.
    /// </summary>
    public class ImgVarsTableAdapter
    {
    }
}
