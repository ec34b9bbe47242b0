/*
 * Forwards a message box request to the SLAction handler instead of showing one here, turning null
 * text into "" first.
 */
using System.Windows;

namespace JaldaVo
{
    public class SLMessageBox
    {
        public static MessageBoxResult SendSLMessageBox(string sLocMessage, string sLocTitle,
                                                        MessageBoxButton bButtons, MessageBoxImage image)
        {
            if (sLocMessage == null)
                sLocMessage = "";
            if (sLocTitle == null)
                sLocTitle = "";
            int nButtons = (int)bButtons;
            double nIcon = (int)(image);
            
            SLAction actH = new SLAction();
            // The message goes in as sParam, the title as the object, the buttons as nParam and
            // the icon as dParam; the handler's m_nParam becomes the result.
            return (MessageBoxResult)actH.GetIntParam(SLRoutedEventCommands.SendSLMessageBox,
                false, nButtons, nIcon, sLocMessage, sLocTitle);
        }
    }
}
