/*
 * Window that, on construction, builds a WCF FileTransferClient to the address returned by
 * mediacentercaller.GetServiceURI and opens it.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace JaldaVo
{
    /// <summary>
    /// Window1.xaml の相互作用ロジック
    /// </summary>
    public partial class Window1 : Window
    {
        public System.Drawing.Bitmap theImage { set {} }

        public Window1()
        {
            InitializeComponent();
            System.ServiceModel.EndpointAddress tcpAddress = new System.ServiceModel.EndpointAddress(mediacentercaller.GetServiceURI());
            // With BasicHttpsBinding, the service URI must use the https scheme.
            JaldaVo.EmailTransfer.FileTransferClient ftClient_Tcp2 = new JaldaVo.EmailTransfer.FileTransferClient(new System.ServiceModel.BasicHttpsBinding(), tcpAddress);
            ftClient_Tcp2.Open();
        }
    }
}
