// Stands in for ADODB's Recordset, Fields and Field: the rows of a query read through OleDb into
// memory (a static cursor); AddNew on a recordset opened on a table inserts the row at once.
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using System.Reflection;

namespace ADODB
{
    public class Recordset
    {
        private List<object[]> _rows = new List<object[]>();
        private int _position;
        private string _table;

        public CursorTypeEnum CursorType { get; set; }
        public LockTypeEnum LockType { get; set; }
        public object ActiveConnection { get; set; }
        public Fields Fields { get; private set; }
        public int State { get; private set; }

        public Recordset()
        {
            Fields = new Fields(this, new string[0]);
        }

        public bool EOF { get { return _position >= _rows.Count; } }
        public bool BOF { get { return _rows.Count == 0; } }
        public int RecordCount { get { return _rows.Count; } }

        /// <summary>Source is SQL or, as a single word, the name of a table to read and add rows to.</summary>
        public void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options)
        {
            if (!(ActiveConnection is Missing))
                this.ActiveConnection = ActiveConnection;
            string source = Source.ToString().Trim();
            _table = source.Any(char.IsWhiteSpace) ? null : source;
            object recordsAffected;
            using (var command = new OleDbCommand(_table == null ? source : "SELECT * FROM " + _table, ((Connection)this.ActiveConnection).OleDb))
                Load(command, out recordsAffected);
        }

        public void Close()
        {
            _rows = new List<object[]>();
            _position = 0;
            State = (int)ObjectStateEnum.adStateClosed;
        }

        public void MoveFirst()
        {
            if (_rows.Count == 0)
                throw new InvalidOperationException("Either BOF or EOF is True, or the current record has been deleted.");
            _position = 0;
        }

        public void MoveNext()
        {
            if (EOF)
                throw new InvalidOperationException("Either BOF or EOF is True, or the current record has been deleted.");
            _position++;
        }

        /// <summary>Inserts one row into the table the recordset was opened on.</summary>
        public void AddNew(object FieldList, object Values)
        {
            var names = ((object[])FieldList).Select(n => n.ToString().StartsWith("[") ? n.ToString() : "[" + n + "]");
            var values = (object[])Values;
            string sql = "INSERT INTO " + _table + " (" + string.Join(",", names) + ") VALUES (" + string.Join(",", values.Select(v => "?")) + ")";
            using (var command = new OleDbCommand(sql, ((Connection)ActiveConnection).OleDb))
            {
                foreach (object value in values)
                    command.Parameters.AddWithValue("?", value);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>The rows from the current one on (at most Rows of them, all for -1) as [field, row].</summary>
        public object GetRows(int Rows, object Start, object Fields)
        {
            int count = Rows < 0 ? _rows.Count - _position : Math.Min(Rows, _rows.Count - _position);
            var result = new object[this.Fields.Count, count];
            for (int row = 0; row < count; row++, _position++)
                for (int field = 0; field < this.Fields.Count; field++)
                    result[field, row] = _rows[_position][field];
            return result;
        }

        internal object Value(int field)
        {
            if (EOF)
                throw new InvalidOperationException("Either BOF or EOF is True, or the current record has been deleted.");
            return _rows[_position][field];
        }

        internal static Recordset Run(OleDbCommand command, out object recordsAffected)
        {
            var recordset = new Recordset();
            recordset.Load(command, out recordsAffected);
            return recordset;
        }

        private void Load(OleDbCommand command, out object recordsAffected)
        {
            Close();
            using (OleDbDataReader reader = command.ExecuteReader())
            {
                var names = new string[reader.FieldCount];
                for (int i = 0; i < names.Length; i++)
                    names[i] = reader.GetName(i);
                Fields = new Fields(this, names);
                while (reader.Read())
                {
                    var row = new object[names.Length];
                    reader.GetValues(row);
                    _rows.Add(row);
                }
                reader.Close();
                recordsAffected = reader.RecordsAffected;
                State = (int)ObjectStateEnum.adStateOpen;
            }
        }
    }

    public class RecordsetClass : Recordset
    {
    }

    public class Fields
    {
        private readonly Recordset _recordset;
        private readonly string[] _names;

        internal Fields(Recordset recordset, string[] names)
        {
            _recordset = recordset;
            _names = names;
        }

        public int Count { get { return _names.Length; } }

        /// <summary>A field by position or by name (case-insensitive).</summary>
        public Field this[object Index]
        {
            get
            {
                int index = Index is string
                    ? Array.FindIndex(_names, n => string.Equals(n, (string)Index, StringComparison.OrdinalIgnoreCase))
                    : Convert.ToInt32(Index);
                if (index < 0 || index >= _names.Length)
                    throw new IndexOutOfRangeException("Item cannot be found in the collection corresponding to the requested name or ordinal.");
                return new Field(_recordset, index);
            }
        }
    }

    public class Field
    {
        private readonly Recordset _recordset;
        private readonly int _index;

        internal Field(Recordset recordset, int index)
        {
            _recordset = recordset;
            _index = index;
        }

        public object Value { get { return _recordset.Value(_index); } }
    }
}
