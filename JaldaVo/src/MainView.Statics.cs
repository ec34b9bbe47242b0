/*
 * Static state shared by every MainView instance, set up once when the type is first initialized
 * rather than per control. It holds a single StartUp object, a slot for one MainView reference,
 * native window handles, a routed command, a product level with version and key strings, three
 * date parts, a connection string, a culture code, a lock object and a timestamp with a flag.
 * Because it is all static, a value written by one instance is seen by every other instance.
 */
using BjSTools.Media.FFmpeg;
using Microsoft.Win32;
using JaldaVo.Win32;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Media;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Serialization;
using static JaldaVo.MainView;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridAutoGeneratingColumnEventArgs = System.Windows.Controls.DataGridAutoGeneratingColumnEventArgs;
using MessageBox = System.Windows.MessageBox;
using Orientation = System.Windows.Controls.Orientation;
using Path = System.IO.Path;
using Screen = System.Windows.Forms.Screen;
using TabControl = System.Windows.Controls.TabControl;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : UserControl
    {
        /// <summary>
        /// Created during type initialization, so all instances share this one StartUp object.
        /// </summary>
        private static StartUp upS = new StartUp();
        /// <summary>
        /// Starts null, so code that reads it before it is assigned has to handle null.
        /// </summary>
        private static MainView _mc = null;
        /// <summary>
        /// A default-constructed IntPtr is the zero handle, the same value as the IntPtr.Zero used
        /// for _StudioLineMainFrame.
        /// </summary>
        private static IntPtr _MainFrameHandle = new IntPtr();
        public static RoutedCommand MyCommand = new RoutedCommand();

        /// <summary>
        /// Unknown comes first, so it has value 0 and is also what default(Product) gives.
        /// </summary>
        public enum Product
        {
            Unknown,
            StudioLinePhotoBasic,
            StudioLinePhotoClassic,
            StudioLinePhotoPro,
            StudioLineWeb
        }

        protected static Product sm_Product     = Product.Unknown;
        protected static string sm_Version      = "0.0.0.0";
        protected static string sm_Keys         = "";

        /// <summary>
        /// All three start at 0, which is outside the range DateTime accepts for a month or a day.
        /// </summary>
        protected static int sm_DemoVear = 0;
        protected static int sm_DemoMonth = 0;
        protected static int sm_DemoDay = 0;


        private static string _ConnectionString = null;
        private static IntPtr _StudioLineMainFrame = IntPtr.Zero;
        private static bool _StudioLineClosing = false; 
        private static string _cultureName = "EN";
        /// <summary>
        /// A static lock target, so a lock on it excludes threads across all instances, not just
        /// within one.
        /// </summary>
        private static object wmLocker = new object();

        /// <summary>
        /// Taken when the type is initialized, not when an instance is created.
        /// </summary>
        private static DateTime _upgradCalled = DateTime.Now;
        private static bool _upgradeOn = false;

        private delegate void SelectVideoFrameReturn(IntPtr Param);
        /// <summary>
        /// A struct with no StructLayout attribute gets sequential layout, so the 8-byte lID comes
        /// before the 8-byte dMilliSecs.
        /// </summary>
        private struct VideoFrameParam
         {
            public System.Int64 lID;
            public double dMilliSecs;
        }

    }
}
