/*
 * Holds the bindable state of one media-center item: its identifiers, sizes, timestamps,
 * thumbnail, and the visibility, color and progress strings a view can bind to. Properties routed
 * through SetField raise PropertyChanged only when their value actually changes, while the plain
 * auto-properties never notify. SynchFailedMessage also keeps a failure count, and the constructor
 * puts every new item into its not-yet-synced, button-visible state.
 */
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Windows.Media.Imaging;
using TranslationByMarkupExtension;

namespace JaldaVo
{
    public class MCItem : INotifyPropertyChanged
    {
        public bool Synched { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public string ButtonVisibility { get { return _buttonVisibility; } set { SetField("ButtonVisibility", ref _buttonVisibility, value); } }
        public string UploadingCol { get { return _SyncColor; } set { SetField("UploadingCol", ref _SyncColor, value); } }
        public string ProgressVisibility { get { return _progessVisibility; } set { SetField("ProgressVisibility", ref _progessVisibility, value); } }
        public string ToolTipText { get; set; }
        
        public BitmapSource Img { get { return _Img; } 
            set {
                SetField("Img", ref _Img, value);
            } }

        public string _buttonVisibility;
        public string _progessVisibility;
        public event PropertyChangedEventHandler PropertyChanged;

        private string _synchFailedMessage;
        public string SynchFailedMessage
        {
            get => _synchFailedMessage;
            set
            {
                _synchFailedMessage = value;

                // Assigning null resets the failure count, and every non-null assignment adds one,
                // even if the same message is set twice. Two failures followed by a success give
                // counts of 1, 2 and then 0.
                if (_synchFailedMessage == null)
                {

                    SyncFailedCount = 0;
                }
                else
                {
                    SyncFailedCount++;
                }
            }
        }
        // How often we tried to sync this:
        public int SyncFailedCount { get; set; }

        
        /// <summary>
        /// Starting value of UploadingCol, set here rather than in the constructor like the other
        /// bound strings.
        /// </summary>
        private string _SyncColor = "#FFC67109";
        private BitmapSource _Img;
        private long _progressVal;

        public long ProgressVal
        {
            get
            {
                return _progressVal;
            }
            set
            {

                SetField("ProgressVal", ref _progressVal, value);

            }
        }

        public long MCImageID { get; set; }
        public long MCUserID { get; set; }

        public long MCSizeX { get; set; }
        public long MCSizeY { get; set; }
        public ulong MCFileSize { get; set; }

        public long SLSizeX { get; set; }
        public long SLSizeY { get; set; }
        public long SLFileSize { get; set; }

        public string SLguid { get; set; }
        public long SLimgId { get; set; }

        public string RenderOptions { get; set; } = null;
        public System.DateTime lastSync { get; set; }
        public System.DateTime SLLastModified { get; set; }
        public System.DateTime SLLastFilterUpdate { get; set; }

        public bool IsVideoFile { get; set; }
            
        public MCItem()
        {
            
            ButtonVisibility = "Visible";
            ProgressVisibility = "Collapsed";
            ProgressVal = 0;
            IsVideoFile = false;
            Synched = false;
            SyncFailedCount = 0;
            // The tooltip is translated once here and stored as a plain, non-notifying string.
            ToolTipText = TranslationManager.Instance.Translate("mc.SyncronizeImage").ToString();
            // Goes through the setter with null, which leaves SyncFailedCount at 0.
            SynchFailedMessage = null;
            
        }

        protected void SetField<T>(string propertyName, ref T backingField, T value)
        {
            // object.Equals compares strings and boxed numbers by value, so assigning an equal
            // value raises no event. For example, setting ProgressVal to 0 in the constructor
            // notifies nothing.
            if (object.Equals(backingField, value))
            {
                return;
            }

            backingField = value;
            OnPropertyChanged(propertyName);
        }

        private void OnPropertyChanged(string propertyname)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyname));
        }
    }
}
