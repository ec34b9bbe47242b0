// Stands in for the ADODB enums the callers use, with ADO's values.
namespace ADODB
{
    public enum ObjectStateEnum
    {
        adStateClosed = 0,
        adStateOpen = 1
    }

    public enum CursorTypeEnum
    {
        adOpenUnspecified = -1,
        adOpenForwardOnly = 0,
        adOpenKeyset = 1,
        adOpenDynamic = 2,
        adOpenStatic = 3
    }

    public enum LockTypeEnum
    {
        adLockUnspecified = -1,
        adLockReadOnly = 1,
        adLockPessimistic = 2,
        adLockOptimistic = 3
    }

    public enum ExecuteOptionEnum
    {
        adOptionUnspecified = -1
    }

    public enum ConnectOptionEnum
    {
        adConnectUnspecified = -1
    }

    public enum CommandTypeEnum
    {
        adCmdText = 1
    }

    public enum ParameterDirectionEnum
    {
        adParamInput = 1
    }

    public enum DataTypeEnum
    {
        adVarWChar = 202,
        adLongVarWChar = 203
    }
}
