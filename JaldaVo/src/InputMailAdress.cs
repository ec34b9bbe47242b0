using System;

namespace JaldaVo
{
    /// <summary>
    /// One entry of InputMailAdressList: the text of one address in the To box, with the
    /// separators that follow it, and where it starts.
    /// </summary>
    internal class InputMailAdress
    {
        private static char[] _acSeparators = new char[] { ';', ' ', ',', '\r', '\n', };

        // the entry as typed, trailing separators included
        public string _sMailAdress = "";
        // start of the entry in the text box
        public int _nFromPos = 0;
        // length without the trailing separators
        public int _nLen = 0;
        // the entry holds one address, plain or as "Name <address>"
        public bool _bIsValid = false;

        public InputMailAdress(int nFromPos, string sMailAdress)
        {
            _nFromPos = nFromPos;
            _sMailAdress = sMailAdress;
            _nLen = sMailAdress.TrimEnd(_acSeparators).Length;
            _bIsValid = (SLMailContacts.ParseMailAdresses(sMailAdress.Substring(0, _nLen)).Count == 1);
        }
    }
}
