/*
 * Carries one validation round for entered text: the text, a pass flag and a failure message. The
 * constructor starts both strings empty instead of null, and bOk starts false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Data.SqlClient;
using System.Windows.Media.Effects;
using System.Security.Cryptography;
using System.IO.Compression;

namespace JaldaVo
{
    public class EnterTextValidationCallbackParms
    {
        public bool bOk;
        public string sEnteredText;
        public string sMessageValidationFailed;

        public EnterTextValidationCallbackParms()
        {
            sEnteredText = "";
            sMessageValidationFailed = "";
        }
    }
}
