/*
 * Exposes a sync operation's current progress, maximum and status text as properties that raise
 * PropertyChanged on every assignment, even when the new value equals the old one.
 */
using System.ComponentModel;

namespace JaldaVo
{
    // Sync Item (MediaCenter)
    public class SyncProg : INotifyPropertyChanged
    {
        private double syncProgress;
        private double syncProgressMax;
        private string syncProgressTxt;
        public double SyncProgress
        {
            get
            {
                return syncProgress;
            }
            set
            {
                syncProgress = value;
                OnPropertyChanged("SyncProgress");
            }
        }
        public double SyncProgressMax
        {
            get
            {
                return syncProgressMax;
            }
            set
            {
                syncProgressMax = value;
                OnPropertyChanged("SyncProgressMax");
            }
        }
        public string SyncProgressTxt
        {
            get
            {
                return syncProgressTxt;
            }
            set
            {
                syncProgressTxt = value;
                OnPropertyChanged("SyncProgressTxt");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string info)
        {
            // Copying the handler to a local first means a subscriber removed on another thread
            // between the null check and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
