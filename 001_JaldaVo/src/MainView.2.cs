using System.Xml.Serialization;
using System.Windows;
using MLDBAccess;
using RawSettingsCtrl;


namespace JaldaVo
{
    public partial class MainView
    {
    }
}
