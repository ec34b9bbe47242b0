/*
 * Pairs a callback pointer with a selected-variable string so both can be passed as one object.
 */
using System;
using System.Windows.Forms;

namespace JaldaVo
{
    public class SLSelectVariablesCallback
    {
        public IntPtr m_pSelVarCallback;
        public string m_sSelectedVar;

        public SLSelectVariablesCallback(IntPtr pCallback, string sSelectedVar)
        {
            m_pSelVarCallback = pCallback;
            m_sSelectedVar = sSelectedVar;
        }
    }
}
