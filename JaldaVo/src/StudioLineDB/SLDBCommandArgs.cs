namespace StudioLineDB
{
    public enum SLRoutedDBEventCommands
    {
        None,
        Add,
        Remove,
        DBTryImpersonate,
        DBTryRevert
    }

    /// <summary>
    /// A database command for the handler: the command and its object, as SLCommandArgs carries
    /// them for the view.
    /// </summary>
    public class SLDBCommandArgs
    {
        public SLRoutedDBEventCommands m_eEventCmd { get; set; }
        public object m_EventObject { get; set; }

        public SLDBCommandArgs(SLRoutedDBEventCommands cmd, object slobject)
        {
            m_eEventCmd = cmd;
            m_EventObject = slobject;
        }
    }
}
