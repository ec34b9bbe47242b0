/*
 * Provides small WPF helpers: a dark, bordered, read-only text box, an ICommand that passes each
 * Execute call to a supplied delegate, a view model with one command that shows a message box, and
 * a cloneable settings object with defaults. The command model creates its SimpleDelegateCommand
 * on first access and reuses it afterwards. The classes share no state.
 */
using System;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Threading;
using System.Diagnostics.Eventing.Reader;
using Xceed.Wpf.Toolkit;
using Newtonsoft.Json;
using System.IO.Compression;
using Brushes = System.Windows.Media.Brushes;
using System.Drawing.Imaging;
using System.Drawing;

namespace JaldaVo
{
    #region Public classes

    //Custom control for showing data the user can copy
    class CopyBox : Border
    {
        TextBox txt_value;

        public CopyBox()
        {
            // The dark grey (RGB 51,51,51) border sits behind a transparent text box with white
            // text, so the border colour shows through.
            this.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(51, 51, 51));
            this.CornerRadius = new CornerRadius(3);
            this.BorderBrush = Brushes.Black;
            this.BorderThickness = new Thickness(1);

            txt_value = new TextBox();
            txt_value.Background = Brushes.Transparent;
            txt_value.BorderBrush = Brushes.Transparent;
            txt_value.Margin = new Thickness(3, 1, 3, 1);
            txt_value.HorizontalAlignment = HorizontalAlignment.Stretch;
            txt_value.VerticalAlignment = VerticalAlignment.Center;
            txt_value.Foreground = Brushes.White;
            // Read-only still lets the user select and copy the text but blocks edits.
            txt_value.IsReadOnly = true;

            this.Child = txt_value;
        }

        /// <summary>
        /// Set-only, so the shown value cannot be read back through this property.
        /// </summary>
        public string Text
        {
            set
            {
                txt_value.Text = value;
            }
        }
    }

    public class SimpleDelegateCommand : ICommand
    {
        Action<object> _executeDelegate;
        public SimpleDelegateCommand(Action<object> executeDelegate)
        {
            _executeDelegate = executeDelegate;
        }
        public void Execute(object parameter)
        {
            // A null delegate passed to the constructor is not rejected and fails here when the
            // command executes.
            _executeDelegate(parameter);
        }

        public bool CanExecute(object parameter)
        {
            // Always true, so bound controls are never disabled, and CanExecuteChanged is never
            // raised.
            return true;
        }

        public event EventHandler CanExecuteChanged;
    };

    class CommandsModel : INotifyPropertyChanged
    {
        ICommand _BindKeyCommand;
        public ICommand BindKeyCommand
        {
            get
            {
                // The ?? builds the command only on the first get and returns the same instance
                // afterwards; with the parameter "F5", the message reads "Command invoked : F5".
                _BindKeyCommand = _BindKeyCommand ?? new SimpleDelegateCommand(x =>
                {
                    System.Windows.MessageBox.Show(string.Format("Command invoked : {0}", x));
                });
                return _BindKeyCommand;
            }
        }

        public virtual void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
            {
                var e = new PropertyChangedEventArgs(propName);
                this.PropertyChanged(this, e);
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }

    public class IASettingsData : INotifyPropertyChanged, ICloneable
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Defaults are a thumbnail size of 600, both deltas at 60 and m_nInitFromDir at -1. The
        /// other members keep their type defaults.
        /// </summary>
        public IASettingsData() { m_nInitFromDir = -1; this.ThumbSize = 600; this.DeltaX = this.DeltaY = 60; }
        public Int32 ThumbSize { get; set; }
        public Int32 DeltaX { get; set; }
        public Int32 DeltaY { get; set; }
        public Boolean ShowDescritorsName { get; set; }
        public System.Windows.Media.Color InitCol { get; set; }
        public System.Windows.Media.Color ColourSet { get; set; }
        public System.Windows.Media.Color ColourFontSet { get; set; }
        public string DirName { get; set; }
        public string fontName { get; set; }
        public int fontSize { get; set; }
        public int m_nInitFromDir;

        public object Clone()
        {
            // This is a shallow copy, so the clone also gets the current PropertyChanged
            // subscribers.
            return this.MemberwiseClone();
        }
        protected void OnPropertyChanged(string strPropName)
        {
            // Copying the handler to a local means an unsubscribe between the null check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler dataPropertyChanged = this.PropertyChanged;
            if (dataPropertyChanged != null)
            {
                dataPropertyChanged(this, new PropertyChangedEventArgs(strPropName));
            }
        }
    }
    #endregion
}
