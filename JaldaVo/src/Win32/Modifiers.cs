/*
 * Modifier-key bit values that can be combined with OR, e.g. Alt plus Shift gives 0x0005.
 */
using JaldaVo.Properties;
using JaldaVo.Win32;
using System.Windows.Forms;

namespace JaldaVo.Win32
{
    public enum Modifiers
    {

        MOD_ALT = 0x0001,
        MOD_CONTROL = 0x0002,
        MOD_SHIFT = 0x0004,
        MOD_WIN = 0x0008,

    }
}
