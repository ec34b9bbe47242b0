/*
 * Opens a new, empty Outlook mail item for the user through Outlook COM interop and shows any
 * failure in a message box.
 */
using System;
using System.Data.OleDb;
using System.Runtime.InteropServices;
using Microsoft.Office;
using Microsoft.Office.Interop.Outlook;

namespace JaldaVo
{
    class Mailing
    {
        public void CreateUserMail()
        {
            Application outlookApp = new Microsoft.Office.Interop.Outlook.Application();
            MailItem mailItem = null;

            try
            {
                mailItem = outlookApp.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
                mailItem.Save();
                // Passing false shows the item without blocking, so the method returns while the
                // mail window stays open.
                mailItem.Display(false);
            }
            catch (System.Exception err)
            {
                SLMsgBox.Show(err.Message, "");
            }
            finally
            {
                // Null here when CreateItem threw, so only a created item's COM reference is
                // released.
                if (mailItem != null)
                    Marshal.ReleaseComObject(mailItem);
            }
        }
    }
}
