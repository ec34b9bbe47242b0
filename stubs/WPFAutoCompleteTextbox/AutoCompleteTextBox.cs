// Stands in for WPFAutoCompleteTextbox's AutoCompleteTextBox: a TextBox that, as the text changes,
// asks FillAutoCompleteList for suggestions (added with AddItem) and lists them in a popup below;
// picking one puts it in the text.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace WPFAutoCompleteTextbox
{
    public class AutoCompleteTextBox : TextBox
    {
        private readonly ListBox _list = new ListBox();
        private readonly Popup _popup = new Popup();
        private bool _bSetting;

        public event EventHandler FillAutoCompleteList;

        public AutoCompleteTextBox()
        {
            _list.DisplayMemberPath = "DisplayName";
            _list.MouseUp += (s, e) => TakeSelected();
            _list.KeyDown += (s, e) => { if (e.Key == Key.Enter) TakeSelected(); };
            _popup.Child = _list;
            _popup.PlacementTarget = this;
            _popup.Placement = PlacementMode.Bottom;
            _popup.StaysOpen = false;
        }

        public void AddItem(AutoCompleteEntry entry)
        {
            _list.Items.Add(entry);
            _popup.MinWidth = ActualWidth;
            _popup.IsOpen = true;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (_bSetting)
                return;
            _list.Items.Clear();
            _popup.IsOpen = false;
            if (FillAutoCompleteList != null && !string.IsNullOrEmpty(Text))
                FillAutoCompleteList(this, new FillAutoComleteEvent(Text));
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Down && _popup.IsOpen && _list.Items.Count > 0)
            {
                _list.SelectedIndex = 0;
                ((UIElement)_list.ItemContainerGenerator.ContainerFromIndex(0))?.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
                _popup.IsOpen = false;
            base.OnPreviewKeyDown(e);
        }

        private void TakeSelected()
        {
            AutoCompleteEntry entry = _list.SelectedItem as AutoCompleteEntry;
            _popup.IsOpen = false;
            if (entry == null)
                return;
            _bSetting = true;
            Text = entry.DisplayName;
            _bSetting = false;
            CaretIndex = Text.Length;
            Focus();
        }
    }
}
