// Stands in for ADOX's Catalog, Table and Columns: Create makes the database file through the
// system's ADOX.Catalog (the Jet/ACE providers have no other way to create one), then the
// tables are made with CREATE TABLE over an ADODB (OleDb) connection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ADOX
{
    public enum DataTypeEnum
    {
        adInteger = 3,
        adDouble = 5,
        adLongVarWChar = 203
    }

    public class Catalog
    {
        public Catalog()
        {
            Tables = new Tables(this);
        }

        /// <summary>The ADODB.Connection to the database that Create made.</summary>
        public object ActiveConnection { get; set; }
        public Tables Tables { get; private set; }

        public object Create(string ConnectString)
        {
            object catalog = Activator.CreateInstance(Type.GetTypeFromProgID("ADOX.Catalog", true));
            object connection = catalog.GetType().InvokeMember("Create", BindingFlags.InvokeMethod, null, catalog, new object[] { ConnectString });
            connection.GetType().InvokeMember("Close", BindingFlags.InvokeMethod, null, connection, null);
            var adodb = new ADODB.Connection();
            adodb.Open(ConnectString);
            ActiveConnection = adodb;
            return adodb;
        }
    }

    public class CatalogClass : Catalog
    {
    }

    public class Tables
    {
        private readonly Catalog _catalog;

        internal Tables(Catalog catalog)
        {
            _catalog = catalog;
        }

        public void Append(object Item)
        {
            var table = (Table)Item;
            string columns = string.Join(", ", table.Columns.Select(c => "[" + c.Key + "] " + SqlType(c.Value)));
            object recordsAffected;
            ((ADODB.Connection)_catalog.ActiveConnection).Execute("CREATE TABLE [" + table.Name + "] (" + columns + ")", out recordsAffected);
        }

        private static string SqlType(DataTypeEnum type)
        {
            return type == DataTypeEnum.adInteger ? "INTEGER" : type == DataTypeEnum.adDouble ? "DOUBLE" : "MEMO";
        }
    }

    public class Table
    {
        public string Name { get; set; }
        public Columns Columns { get; } = new Columns();
    }

    public class TableClass : Table
    {
    }

    public class Columns : List<KeyValuePair<string, DataTypeEnum>>
    {
        public void Append(object Item, DataTypeEnum Type)
        {
            Add(new KeyValuePair<string, DataTypeEnum>((string)Item, Type));
        }
    }
}
