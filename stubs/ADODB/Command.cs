// Stands in for ADODB's Command and Parameter: an OleDbCommand with positional (?) parameters.
using System.Collections.Generic;
using System.Data.OleDb;

namespace ADODB
{
    public class Command
    {
        public Connection ActiveConnection { get; set; }
        public string CommandText { get; set; }
        public CommandTypeEnum CommandType { get; set; }
        public Parameters Parameters { get; } = new Parameters();

        public Parameter CreateParameter(string Name, DataTypeEnum Type, ParameterDirectionEnum Direction, int Size, object Value)
        {
            return new Parameter { Name = Name, Type = Type, Size = Size, Value = Value };
        }

        public Recordset Execute(out object RecordsAffected, ref object Parameters, int Options = -1)
        {
            using (var command = new OleDbCommand(CommandText, ActiveConnection.OleDb))
            {
                foreach (Parameter parameter in this.Parameters)
                {
                    var type = parameter.Type == DataTypeEnum.adLongVarWChar ? OleDbType.LongVarWChar : OleDbType.VarWChar;
                    command.Parameters.Add(parameter.Name, type, parameter.Size).Value = parameter.Value;
                }
                return Recordset.Run(command, out RecordsAffected);
            }
        }
    }

    public class CommandClass : Command
    {
    }

    public class Parameter
    {
        public string Name { get; set; }
        public DataTypeEnum Type { get; set; }
        public int Size { get; set; }
        public object Value { get; set; }
    }

    public class Parameters : List<Parameter>
    {
        public void Append(object Object)
        {
            Add((Parameter)Object);
        }
    }
}
