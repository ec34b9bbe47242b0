using System.Xml.Serialization;
using System.Windows;


namespace JaldaVo
{
    public partial class MainView
    {
    }
}
