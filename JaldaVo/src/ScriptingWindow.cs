using System;
using System.Windows;
using System.Windows.Controls;

namespace JaldaVo
{
    /// <summary>
    /// A console for sending actions to the host by hand (Ctrl+Alt+click on the recycle bin).
    /// Each line of the script is "Action" or "Action,Parameter"; Run performs the lines in order
    /// through actH and lists what each returned.
    /// </summary>
    public class ScriptingWindow : Window
    {
        public SLAction actH;

        private readonly TextBox _script = new TextBox { AcceptsReturn = true, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Height = 200 };
        private readonly TextBox _output = new TextBox { IsReadOnly = true, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };

        public ScriptingWindow()
        {
            Title = "Scripting";
            Width = 500;
            Height = 450;
            Button run = new Button { Content = "Run", Margin = new Thickness(0, 4, 0, 4) };
            run.Click += (s, e) => Run();
            DockPanel panel = new DockPanel { Margin = new Thickness(6) };
            DockPanel.SetDock(_script, Dock.Top);
            DockPanel.SetDock(run, Dock.Top);
            panel.Children.Add(_script);
            panel.Children.Add(run);
            panel.Children.Add(_output);
            Content = panel;
        }

        private void Run()
        {
            foreach (string line in _script.Text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = line.Split(new[] { ',' }, 2);
                object ret = actH.Perform(parts[0].Trim(), parts.Length > 1 ? parts[1] : null);
                _output.AppendText(line + " -> " + ret + Environment.NewLine);
            }
        }
    }
}
