/*
 * Localizes a string by passing the localizer itself as the payload of a GetLocalized command to a
 * shared SLAction. The result is whatever m_strOut holds after DoAction returns, and it stays
 * empty if the action never sets it.
 */
using System.Windows;
using System.Windows.Controls;


namespace JaldaVo
{
    public class SLLocalizer
    {
        public string m_strIn { get; set; }     // In EN
        public string m_strOut { get; set; }    // Out localized

        /// <summary>
        /// Created lazily on the first DoLocalize call and then reused by every instance.
        /// </summary>
        private static SLAction _actH;
        public string DoLocalize(string strIn)
        {
              m_strIn = strIn;
            m_strOut = "";
            if (_actH == null)
            {
                _actH = new SLAction();
            }
            SLCommandArgs arg = new SLCommandArgs(SLRoutedEventCommands.GetLocalized, this, null);
            _actH.DoAction(arg);
            return m_strOut;
        }

        /// <summary>
        /// Uses a fresh instance on each call, so the input and output of one call never mix with
        /// another's.
        /// </summary>
        public static string GetLocalized(string strIn)
        {
            SLLocalizer loc = new SLLocalizer();
            loc.DoLocalize(strIn);
            return loc.m_strOut;
        }
    }
}
