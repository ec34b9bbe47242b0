// Stands in for Microsoft.Office.Interop.Outlook: Outlook is a whole program that is not on this
// machine, so these only let the calling code run; nothing is created, saved or shown.
namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType
    {
        olMailItem = 0
    }

    public enum OlSaveAsType
    {
        olRTF = 1
    }

    public enum OlInspectorClose
    {
        olDiscard = 1
    }

    public class Application
    {
        public NameSpace Session { get; } = new NameSpace();

        public MailItem CreateItem(OlItemType ItemType)
        {
            return new MailItem();
        }

        public void Quit()
        {
        }
    }

    public class NameSpace
    {
        public object OpenSharedItem(string Path)
        {
            return new MailItem();
        }
    }

    public class _MailItem
    {
        public void Save()
        {
        }

        public void Display(object Modal)
        {
        }

        public void SaveAs(string Path, object Type)
        {
        }

        public void Close(OlInspectorClose SaveMode)
        {
        }
    }

    public class MailItem : _MailItem
    {
    }
}
