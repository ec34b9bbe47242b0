using Microsoft.Win32.SafeHandles;
using System.Windows;
using System.Windows.Media.Effects;

namespace JaldaVo.Tools.AlphaFX
{
}
