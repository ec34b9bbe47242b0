/*
 * Builds a fixed-size dialog in code. It has an info line with the image count, a name box that is
 * prefilled and selected on load, a copy check box shown only when there is a selection, and OK
 * and Cancel buttons. OK closes with true only when the name has text other than blanks, and
 * Cancel closes with false through IsCancel. After ShowDialog, the caller reads KeywordName and
 * CreateCopy.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TranslationByMarkupExtension;

namespace JaldaVo
{
    /// <summary>
    /// Asks for the new name of a keyword (or marker). With a selection of images the user can
    /// choose to give the new name to a copy instead (CreateCopy). OK with an empty name is not
    /// taken.
    /// </summary>
    public class RenameKeywordDlg : Window
    {
        private readonly TextBox _name = new TextBox { Margin = new Thickness(0, 4, 0, 8) };
        private readonly CheckBox _copy = new CheckBox { Margin = new Thickness(0, 0, 0, 8) };

        public RenameKeywordDlg(string sKeyword, bool bIsMarker, long lAppliedImages, bool bHasSelection)
        {
            Title = TranslationManager.Instance.Translate("RenameKeywordTitle").ToString();
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            StackPanel panel = new StackPanel { Margin = new Thickness(10), MinWidth = 300 };
            panel.Children.Add(new TextBlock
            {
                Text = string.Format(TranslationManager.Instance.Translate(bIsMarker ? "RenameMarkerInfo" : "RenameKeywordInfo").ToString(), lAppliedImages),
                TextWrapping = TextWrapping.Wrap,
                MaxWidth = 400
            });
            panel.Children.Add(new TextBlock { Text = TranslationManager.Instance.Translate(bIsMarker ? "RenameMarkerName" : "RenameKeywordName").ToString(), Margin = new Thickness(0, 8, 0, 0) });
            _name.Text = sKeyword;
            panel.Children.Add(_name);
            _copy.Content = TranslationManager.Instance.Translate("RenameKeywordCreatCopy").ToString();
            // A hidden box stays unchecked, so CreateCopy is false when there is no selection.
            _copy.Visibility = bHasSelection ? Visibility.Visible : Visibility.Collapsed;
            panel.Children.Add(_copy);

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            Button ok = new Button { Content = TranslationManager.Instance.Translate("OK"), IsDefault = true, MinWidth = 70, Margin = new Thickness(0, 0, 6, 0) };
            Button cancel = new Button { Content = TranslationManager.Instance.Translate("Cancel"), IsCancel = true, MinWidth = 70 };
            // With a blank name the click does nothing and the dialog stays open. Setting
            // DialogResult closes a window that was opened with ShowDialog.
            ok.Click += (s, e) =>
            {
                if (!string.IsNullOrWhiteSpace(_name.Text))
                    DialogResult = true;
            };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            panel.Children.Add(buttons);
            Content = panel;
            // Focus is set on Loaded because the box cannot take focus before the window is shown.
            Loaded += (s, e) => { _name.Focus(); _name.SelectAll(); };
        }

        public string KeywordName
        {
            // The value is trimmed, so "  Sky " gives "Sky".
            get { return _name.Text.Trim(); }
        }

        public bool CreateCopy
        {
            // IsChecked is a bool?, and null counts as unchecked.
            get { return _copy.IsChecked == true; }
        }
    }
}
