// Stands in for Microsoft.Office.Interop.Access.Dao: the Access database engine is not on this
// machine, so these only let the calling code run; nothing is read or written.
namespace Microsoft.Office.Interop.Access.Dao
{
    public class DBEngine
    {
        public Database OpenDatabase(string Name)
        {
            return new Database();
        }
    }

    public class Database
    {
        public Recordset OpenRecordset(string Name)
        {
            return new Recordset();
        }

        public void Close()
        {
        }
    }

    public class Recordset
    {
        public Fields Fields { get; } = new Fields();

        public void AddNew()
        {
        }

        public void Update(int UpdateType, bool Force)
        {
        }

        public void Close()
        {
        }
    }

    public class Fields
    {
        public Field this[object Item]
        {
            get { return new Field(); }
        }
    }

    public class Field
    {
        public object Value { get; set; }
    }
}
