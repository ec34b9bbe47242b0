using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using JaldaVo;

/// <summary>
/// The page the host embeds: its content is the main view (mc) that Module1 drives.
/// </summary>
internal class HostedPage : UserControl
{
    public MainView mc;

    public HostedPage()
    {
        mc = new MainView();
        Content = mc;
    }
}

/// <summary>
/// A grid that hosts a WPF dialog inside a native dialog window; Module1 keeps it in a GCHandle
/// slot and sizes it in device-independent units.
/// </summary>
internal class SLWPFDlgHostGrid : Grid
{
}

/// <summary>
/// The start of the bridge: the host calls Create with its window and size once, and from then on
/// drives hostedPage.mc through Module1.
/// </summary>
internal static class WPFPageHost
{
    internal static HostedPage hostedPage;
    internal static bool s_bHostedPageInitialized;
    internal static bool Initialized;
    private static HwndSource s_Source;
    private static SLAction s_Action;

    /// <summary>
    /// Creates the hosted page in a child window of hWndParent and returns that child window. The
    /// flags turn true once the main view has loaded.
    /// </summary>
    internal static unsafe HWND__* Create(HWND__* hWndParent, int nWidth, int nHeight)
    {
        hostedPage = new HostedPage();
        hostedPage.mc.Loaded += (sender, e) => { s_bHostedPageInitialized = true; Initialized = true; };

        // Perform/PerformW raise the "Importer" event; it bubbles to the page and goes to the host.
        s_Action = new SLAction(hostedPage);
        hostedPage.AddHandler(SLAction.ActionEvent, new RoutedEventHandler(OnAction));
        // DoAction's commands: the privilege and feature queries are mapped here, the rest go to
        // the host.
        s_Action.StudioLineActionHandler = new SLActionHandler(OnCommand);

        HwndSourceParameters parameters = new HwndSourceParameters("WPFPageHost", nWidth, nHeight);
        parameters.ParentWindow = (IntPtr)hWndParent;
        parameters.SetPosition(0, 0);
        parameters.WindowStyle = 0x50000000; // WS_CHILD | WS_VISIBLE
        s_Source = new HwndSource(parameters);
        s_Source.AddHook(Module1.ChildHwndSourceHook);
        s_Source.RootVisual = hostedPage;
        return (HWND__*)s_Source.Handle;
    }

    private static void OnAction(object sender, RoutedEventArgs e)
    {
        Module1.WPFButtonClicked(sender, new MyPageEventArgs(s_Action.Action, s_Action.ActionParam));
    }

    private static unsafe void OnCommand(SLCommandArgs args)
    {
        switch (args.m_eEventCmd)
        {
            case SLRoutedEventCommands.GetUserFlags:
                args.m_EventResult = Module1.MapUserFlagsCommand(null, args);
                break;
            case SLRoutedEventCommands.IsAllowedFeature:
                args.m_EventResult = Module1.MapFeatureCommand(null, args);
                break;
            default:
                Module1.PerformCommand(null, args);
                break;
        }
    }
}
