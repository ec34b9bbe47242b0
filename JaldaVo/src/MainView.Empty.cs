using System.Xml.Serialization;
using System.Windows;
using RawSettingsCtrl;


namespace JaldaVo
{
    public partial class MainView
    {
    }
}
