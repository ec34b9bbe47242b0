/*
 * A user control that lists media-center images inside an SLWindow it creates in Show and destroys
 * when the room changes. Loading subscribes it to room-changed events, and unloading unsubscribes
 * and disposes that handler and drops the window. Show expects pos to be set first and hands the
 * window to the list box, whose AllItemsLoadet event resizes the control.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using System.Xml.Linq;
using System.Net.Http;
using System.ServiceModel;


using System.Security.Cryptography;
using System.Windows.Media.TextFormatting;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using TranslationByMarkupExtension;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for MediacentercallerWindow.xaml
    /// </summary>
    public partial class MediaCenterCallerWindow : UserControl
    {
        private SLWindow _wnd;
        public Point pos { get; set; }
        private SLEventHandler _eventHandler;
        
        private void MediaCenterCallerWindow_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        public MediaCenterCallerWindow()
        {
            InitializeComponent();

            Loaded += MediacentercallerWindow_Loaded;
            Unloaded += MediacentercallerWindow_Unloaded;
           
        }

        public async void MediacentercallerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The null check stops repeated Loaded events from subscribing a second handler.
            // Unloaded resets the field to null, so a later load subscribes again.
            if (_eventHandler == null)
            {
                _eventHandler = new SLEventHandler();
                _eventHandler.RequestEvents(SLEventHandler.SLRequestEvents.eRequestEventsRoomChanged);
                _eventHandler.SLEventsHandler += SLEventHandler_HandleEvents;
            }

        }

        public async void MediacentercallerWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_eventHandler != null)
            {
                _eventHandler.SLEventsHandler -= SLEventHandler_HandleEvents;
                _eventHandler.Dispose();
                _eventHandler = null;
            }
            _wnd = null;
        }

        private void MCItemsListBox_AllItemsLoadet(object sender, EventArgs e)
        {
            if (MCItemsListBox.MCItems.Items.Count > 0)
            {

                // Gives each row 25 pixels plus 50 for the rest, capped at 282. Three items give
                // 125, while ten items give 300 and are capped to 282.
                Height = Math.Min(282, MCItemsListBox.MCItems.Items.Count * 25 + 50);
            }
        }

        

        private void btnShowSelectedItem_Click(object sender, RoutedEventArgs e)
        {
            
        }
        
        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            
        }
        
        public void Show(FrameworkElement MainFrame, string strImageName)
        {
           
            _wnd = new SLWindow();
            _wnd.Attatch(this);
            MCItemsListBox.parentWnd = _wnd;

            // Cut file name to 35 characters
            if (strImageName.Length > 35)
                strImageName = strImageName.Substring(0, 35) + "... ";

            // A 40-character name appears as its first 35 characters plus "... " inside the
            // translated mc.Images format. A null name throws at the Length check above.
            string txt = string.Format(TranslationManager.Instance.Translate("mc.Images").ToString(), strImageName);
            _wnd.Caption = txt;
            _wnd.Style = SLWindow.WindowStyle.Normal | SLWindow.WindowStyle.CloseBtn;

            _wnd.Width = 400;
            _wnd.Top = pos.Y;
            _wnd.Left = pos.X;
            _wnd.ShowControl(MainFrame);
        }
        private void SLEventHandler_HandleEvents(object sender, EventArgs e)
        {
            
            
            // Only a room-changed event closes the window. Other events, and senders that are not
            // SLEventsData, are ignored, and nothing happens once Unloaded has cleared _wnd.
            if (sender is SLEventsData && (sender as SLEventsData).eEvent == SLEventsData.SLEvent.eSLEventRoomChanged)
            {
                if (_wnd != null)
                    _wnd.DestroyWnd();
            }
        }
    }
}
