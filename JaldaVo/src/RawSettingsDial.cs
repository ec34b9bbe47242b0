// Stands in for RawSettingsCtrl's RawSettingsDial, the outside RAW settings control MainView holds
// (rawDlg).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using JaldaVo;
using TranslationByMarkupExtension;

namespace RawSettingsCtrl
{
    /// <summary>
    /// The RAW development panel. The settings of an image travel as "key=value" pairs separated by
    /// ';' (Brightness, Gamma, Slope, WhiteBalance and whatever else the host adds, which is kept).
    /// A new ImageID asks the host for its settings ("GetRawSettings"), SetRawSettings shows them,
    /// OK sends them back ("SetRawSettings", "ImageID;settings") and Close raises CloseRawPressed.
    /// </summary>
    public class RawSettingsDial : UserControl
    {
        /// <summary>
        /// One row is built for each of these keys, in this order. Any other key is only carried
        /// along.
        /// </summary>
        private static readonly string[] Keys = { "Brightness", "Gamma", "Slope", "WhiteBalance" };

        public event EventHandler CloseRawPressed;
        /// <summary>
        /// Sends GetRawSettings and SetRawSettings to the host.
        /// </summary>
        public SLAction actH;

        /// <summary>
        /// Holds -1 until an image is set. The ImageID setter ignores a value equal to this one.
        /// </summary>
        private int _imageID = -1;
        /// <summary>
        /// Holds every pair last received, in order, including pairs that have no row.
        /// </summary>
        private List<KeyValuePair<string, string>> _settings = new List<KeyValuePair<string, string>>();
        private readonly TextBlock _title = new TextBlock { Margin = new Thickness(5), Foreground = Brushes.White };
        private readonly Dictionary<string, TextBlock> _labels = new Dictionary<string, TextBlock>();
        private readonly Dictionary<string, TextBox> _values = new Dictionary<string, TextBox>();
        private readonly Button _ok = new Button { Margin = new Thickness(2), MinWidth = 60 };
        private readonly Button _close = new Button { Margin = new Thickness(2), MinWidth = 60 };
        private string _fileName = "";

        public RawSettingsDial()
        {
            actH = new SLAction(this);
            StackPanel panel = new StackPanel { Background = Brushes.Black };
            panel.Children.Add(_title);
            foreach (string key in Keys)
            {
                DockPanel row = new DockPanel { Margin = new Thickness(5, 2, 5, 2) };
                TextBlock label = new TextBlock { Width = 120, Foreground = Brushes.White };
                TextBox value = new TextBox { Width = 80, HorizontalAlignment = HorizontalAlignment.Left };
                row.Children.Add(label);
                row.Children.Add(value);
                panel.Children.Add(row);
                _labels[key] = label;
                _values[key] = value;
            }
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(5) };
            buttons.Children.Add(_ok);
            buttons.Children.Add(_close);
            panel.Children.Add(buttons);
            Content = new ScrollViewer { Content = panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };

            // For example, image 12 with only Gamma 2.2 sends "12;Gamma=2.2". Pairs without a row
            // come before the shown values.
            _ok.Click += (s, e) => actH.Perform("SetRawSettings", _imageID + ";" + CollectSettings());
            _close.Click += (s, e) => CloseRawPressed?.Invoke(this, EventArgs.Empty);
            // Fills the texts before any image is loaded.
            SetCulture(null);
        }

        public int ImageID
        {
            get { return _imageID; }
            set
            {
                // Setting the same id again does not ask the host a second time.
                if (value == _imageID) return;
                _imageID = value;
                // Clears the boxes and the file name first, so the previous image's values are not
                // shown while the host answers. This call also sets _imageID to the same value.
                SetRawSettings(value, "", "");
                actH.Perform("GetRawSettings", value.ToString());
            }
        }

        public void SetRawSettings(int ImageID, string FileName, string settings)
        {
            _imageID = ImageID;
            _fileName = FileName ?? "";
            // Each pair is split at its first '=' only. For example, "Gamma=2.2; Tone=a=b;Slope"
            // gives Gamma "2.2", Tone "a=b" and Slope "". Repeated keys are all kept.
            _settings = (settings ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split(new[] { '=' }, 2))
                .Select(p => new KeyValuePair<string, string>(p[0].Trim(), p.Length > 1 ? p[1].Trim() : ""))
                .ToList();
            foreach (string key in Keys)
                _values[key].Text = _settings.Where(p => p.Key == key).Select(p => p.Value).FirstOrDefault() ?? "";
            // Runs again so that the title shows the new file name.
            SetCulture(null);
        }

        public void SetCulture(string culture)
        {
            _title.Text = TranslationManager.Instance.Translate("Raw.Title") + "  " + System.IO.Path.GetFileName(_fileName);
            foreach (string key in Keys)
                _labels[key].Text = TranslationManager.Instance.Translate("Raw." + key).ToString();
            _ok.Content = TranslationManager.Instance.Translate("OK");
            _close.Content = TranslationManager.Instance.Translate("Common.Close");
        }

        /// <summary>
        /// The shown values replace their keys; other pairs the host sent go back unchanged.
        /// </summary>
        private string CollectSettings()
        {
            // Pairs without a row keep their order and come first. After them comes each box that
            // is not blank, so clearing a box drops its key. For example, received
            // "Tone=1;Gamma=2" with the Gamma box set to "2.2" and the other boxes empty gives
            // "Tone=1;Gamma=2.2".
            List<KeyValuePair<string, string>> result = _settings.Where(p => !Keys.Contains(p.Key)).ToList();
            foreach (string key in Keys)
                if (_values[key].Text.Trim().Length > 0)
                    result.Add(new KeyValuePair<string, string>(key, _values[key].Text.Trim()));
            return string.Join(";", result.Select(p => p.Key + "=" + p.Value));
        }
    }
}
