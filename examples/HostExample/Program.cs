using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

// Does the host's part: a window whose handle goes to WPFPageHost.Create, then the settings the
// host hands over through Module1. What reaches PerformAction is printed when the window closes.
internal static class Program
{
    [STAThread]
    private static void Main(string[] args)
    {
        string dataPath = args.Length > 0 ? args[0] : Environment.CurrentDirectory;
        Form form = new Form { Text = "HostExample", Width = 1280, Height = 800 };
        form.Load += (sender, e) => Start(form, dataPath);
        form.FormClosed += (sender, e) =>
        {
            foreach (KeyValuePair<string, string> action in Module1.PerformedActions)
                Console.WriteLine($"PerformAction: {action.Key} ({action.Value})");
        };
        Application.Run(form);
    }

    private static unsafe void Start(Form form, string dataPath)
    {
        WPFPageHost.Create((HWND__*)form.Handle, form.ClientSize.Width, form.ClientSize.Height);
        IntPtr path = Marshal.StringToHGlobalAnsi(dataPath);
        IntPtr dbFile = Marshal.StringToHGlobalAnsi(System.IO.Path.Combine(dataPath, "HostExample.mdb"));
        IntPtr dbName = Marshal.StringToHGlobalAnsi("");
        IntPtr product = Marshal.StringToHGlobalAnsi("HostExample");
        IntPtr version = Marshal.StringToHGlobalAnsi("1.0");
        Module1.SetDataPath((sbyte*)path);
        Module1.SetConnectionString((sbyte*)dbFile, (sbyte*)dbName);
        Module1.SetProductInfo((sbyte*)product, (sbyte*)version);
        foreach (IntPtr p in new[] { path, dbFile, dbName, product, version })
            Marshal.FreeHGlobal(p);
    }
}
