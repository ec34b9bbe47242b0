using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TranslationByMarkupExtension;

namespace JaldaVo
{
    /// <summary>
    /// One dropped file that cannot go to the media center as it is: unreadable, or the same
    /// content as another dropped file. Allow lets the user send a duplicate anyway.
    /// </summary>
    public class MCFileError
    {
        public string FileName { get; set; }
        public string Problem { get; set; }
        public bool IsDuplicate { get; set; }
        public bool Allow { get; set; }
    }

    /// <summary>
    /// Lists the files of the media-center drops that failed or are duplicated; a duplicate the
    /// user ticks is transferred anyway.
    /// </summary>
    public class Form_MCErrors : Window
    {
        public static ObservableCollection<MCFileError> Errors { get; } = new ObservableCollection<MCFileError>();

        public Form_MCErrors()
        {
            Width = 520;
            Height = 360;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Title = TranslationManager.Instance.Translate("MC.FilesIntegrityTitle").ToString();

            var check = new FrameworkElementFactory(typeof(CheckBox));
            check.SetBinding(CheckBox.IsCheckedProperty, new Binding("Allow"));
            check.SetBinding(UIElement.IsEnabledProperty, new Binding("IsDuplicate"));
            var list = new ListView { ItemsSource = Errors };
            list.View = new GridView
            {
                Columns =
                {
                    new GridViewColumn { Header = "Send", CellTemplate = new DataTemplate { VisualTree = check } },
                    new GridViewColumn { Header = "File", DisplayMemberBinding = new Binding("FileName"), Width = 300 },
                    new GridViewColumn { Header = "Problem", DisplayMemberBinding = new Binding("Problem"), Width = 140 }
                }
            };
            var ok = new Button { Content = "OK", IsDefault = true, Padding = new Thickness(16, 2, 16, 2), Margin = new Thickness(6), HorizontalAlignment = HorizontalAlignment.Right };
            ok.Click += (s, e) => Close();
            var panel = new DockPanel();
            DockPanel.SetDock(ok, Dock.Bottom);
            panel.Children.Add(ok);
            panel.Children.Add(list);
            Content = panel;
        }

        public void SimpleRefresh(object item)
        {
            CollectionViewSource.GetDefaultView(Errors).Refresh();
            Activate();
        }
    }
}
