using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace JaldaVo
{   //  Data for a treeview in Info Archive with variables. In general the Interface "INotifyPropertyChanged" has
    //  support theTreeViewItem with the checkbox connected to the data.

    public class VariablesTreeViewModel : INotifyPropertyChanged
    {
        public VariablesTreeViewModel()
        {
            this.Children = new List<VariablesTreeViewModel>();
        }

        /// <summary>
        /// Must run after Children is filled. It sets each child's parent link, which upward
        /// check-state updates rely on, and it clears the change flags.
        /// </summary>
        public void Initialize()
        {
            foreach (VariablesTreeViewModel child in this.Children)
            {
                child._parent = this;
                child.Initialize();
            }
            _bIsChanged = false;
        }

        public void ClearChanged()
        {
            foreach (VariablesTreeViewModel child in this.Children)
            {
                child.ClearChanged();
            }
            _bIsChanged = false;
        }

        /// <summary>
        /// True if this node or any descendant changed since the last Initialize or ClearChanged.
        /// </summary>
        public bool IsChanged()
        {
            foreach (VariablesTreeViewModel child in this.Children)
            {
                if(child.IsChanged() == true)
                {
                    return true;
                }
            }
            return _bIsChanged;            
        }

        public List<VariablesTreeViewModel> Children { get; private set; }
        private VariablesTreeViewModel _parent;        

        public bool IsInitiallySelected { get; private set; }

        public string Name { get; set; }
        public string RawName { get; set; }
        public int VarID { get; set; }
        public bool _bIsChanged = false;

        #region IsChecked

        private bool? _isChecked = false;

        /// <summary>
        /// Gets/sets the state of the associated UI toggle (ex. CheckBox).
        /// The return value is calculated based on the check state of all
        /// child items.  Setting this property to true or false
        /// will set all children to the same check state, and setting it 
        /// to any value will cause the parent to verify its check state.
        /// </summary>
        public bool? IsChecked
        {
            get { return _isChecked; }
            set { this.SetIsChecked(value, true, true); }
        }

        /// <summary>
        /// Children are set with updateParent false, so the parent is checked once afterwards
        /// instead of once per child. A null value is not pushed down to the children.
        /// </summary>
        void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (value == _isChecked)
                return;

            _isChecked = value;
            _bIsChanged = true;
            if (updateChildren && _isChecked.HasValue)
                this.Children.ForEach(c => c.SetIsChecked( _isChecked, true, false));

            if (updateParent && _parent != null)
                _parent.VerifyCheckState();

            this.OnPropertyChanged("IsChecked");
        }

        /// <summary>
        /// If all children are equal, the node takes that value; any difference gives null, the
        /// indeterminate state. With no children the state also becomes null.
        /// </summary>
        void VerifyCheckState()
        {
            bool? state = null;
            for (int i = 0; i < this.Children.Count; ++i)
            {
                bool? current = this.Children[i].IsChecked;
                if (i == 0)
                    state = current;
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }
            this.SetIsChecked(state, false, true);
        }

        #endregion // IsChecked

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string prop)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        #endregion // INotifyPropertyChanged Members
    } // end class VariablesTreeViewModel

    public class IAFolderInfoData
    {   // info data
        public int m_nDirID {  get; set; }
        public int m_nImagesInFolder { get; set; }
        public int m_nImagesInFolderWithSub { get; set; }
        public int m_nSubfolders { get; set; }        
        public double m_dImagesSizeMB { get; set; }
        public double m_dImagesSizeWithSubMB { get; set; } // current folder and all in it

        public IAFolderInfoData()
        {
            m_nDirID = -1;
            m_nImagesInFolder = 0;
            m_nImagesInFolderWithSub = 0;
            m_nSubfolders = 0;
            m_dImagesSizeMB = 0.0;
            m_dImagesSizeWithSubMB = 0.0;
        }
    }
}
