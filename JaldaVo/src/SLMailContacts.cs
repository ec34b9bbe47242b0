using System;
using System.Collections.Generic;

namespace JaldaVo
{
    /// <summary>
    /// Reads the recipients typed into the To box of the mail dialogs.
    /// </summary>
    public static class SLMailContacts
    {
        private static char[] _acSeparators = new char[] { ';', ',' };
        private static char[] _acInvalidChars = " \t\r\n<>()[]\",;:".ToCharArray();

        /// <summary>
        /// Splits the text at ';' and ',' into address and name. An entry is a plain address or
        /// "Name &lt;address&gt;"; a plain address gets an empty name. An entry that is not an
        /// address is left out, so callers can compare the count with the number of '@'.
        /// </summary>
        public static Dictionary<string, string> ParseMailAdresses(string sMailAdresses)
        {
            Dictionary<string, string> collContacts = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(sMailAdresses))
            {
                return collContacts;
            }

            foreach (string sEntry in sMailAdresses.Split(_acSeparators))
            {
                string sName = "";
                string sAdress = sEntry.Trim();
                int nOpen = sAdress.LastIndexOf('<');
                if (nOpen > -1 && sAdress.EndsWith(">"))
                {
                    sName = sAdress.Substring(0, nOpen).Trim().Trim('"').Trim();
                    sAdress = sAdress.Substring(nOpen + 1, sAdress.Length - nOpen - 2).Trim();
                }

                // exactly one '@' with text on both sides and no blank or bracket
                int nAt = sAdress.IndexOf('@');
                if (nAt > 0 && nAt < sAdress.Length - 1 && nAt == sAdress.LastIndexOf('@') && sAdress.IndexOfAny(_acInvalidChars) < 0)
                {
                    collContacts[sAdress] = sName;
                }
            }
            return collContacts;
        }
    }
}
