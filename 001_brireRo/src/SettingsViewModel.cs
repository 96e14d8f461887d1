using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace brireRo
{
    /// <summary>
    /// One entry of the file-type tree in the Settings dialog: the root, a category, or a file
    /// type. A category's check box is checked, unchecked or mixed (null) from its file types.
    /// </summary>
    public class SettingsViewModel : INotifyPropertyChanged
    {
        private readonly SettingsViewModel _parent;
        public EvmeraSettingsNode _settingsNode;
        public ObservableCollection<SettingsViewModel> _childrenList;

        public ObservableCollection<SettingsViewModel> ChildrenList
        {
            get { return _childrenList; }
        }

        public string FileName
        {
            get { return _settingsNode.FileName; }
        }

        public string FileTitle
        {
            get { return _settingsNode.FileTitle; }
        }

        public string FileExtension
        {
            get { return _settingsNode.FileExtension; }
        }

        public int FileUserType
        {
            get { return _settingsNode.FileUserType; }
        }

        public int Sno
        {
            get { return _settingsNode.Sno; }
        }

        /// <summary>
        /// A check goes down to every file type below and up to the category and root. The dialog
        /// then sets its root box and its Apply button from the tree.
        /// </summary>
        public bool? IsChecked
        {
            get { return _settingsNode.IsChecked; }
            set
            {
                SetIsChecked(value, true, true);
                try
                {
                    if (EvmeraGlobal.settingsWindow != null)
                        EvmeraGlobal.settingsWindow.ParentCheckStart();
                }
                catch (Exception)
                {
                }
            }
        }

        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (value == _settingsNode.IsChecked)
                return;

            _settingsNode.IsChecked = value;

            if (updateChildren && value.HasValue)
            {
                foreach (SettingsViewModel child in _childrenList)
                    child.SetIsChecked(value, true, false);
            }

            if (updateParent && _parent != null)
                _parent.CheckFromChildren();

            NotifyPropertyChanged("IsChecked");
        }

        /// <summary>
        /// All children checked gives true, none gives false, and a mix gives null.
        /// </summary>
        private void CheckFromChildren()
        {
            SetIsChecked(EvmeraPersonViewModel.CommonState(_childrenList.Select(c => c.IsChecked)), false, true);
        }

        public bool IsExpanded
        {
            get { return _settingsNode.IsExpanded; }
            set
            {
                if (value != _settingsNode.IsExpanded)
                {
                    _settingsNode.IsExpanded = value;
                    NotifyPropertyChanged("IsExpanded");
                }
            }
        }

        /// <summary>
        /// The selected entry is the one the dialog's Delete button removes.
        /// </summary>
        public bool IsSelected
        {
            get { return _settingsNode.IsSelected; }
            set
            {
                if (value != _settingsNode.IsSelected)
                {
                    _settingsNode.IsSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
                if (value && EvmeraGlobal.settingsWindow != null)
                    EvmeraGlobal.settingsWindow._selected = this;
            }
        }

        public SettingsViewModel(EvmeraSettingsNode settingsNode)
            : this(settingsNode, null)
        {
        }

        private SettingsViewModel(EvmeraSettingsNode settingsNode, SettingsViewModel parent)
        {
            _settingsNode = settingsNode;
            _parent = parent;
            _childrenList = new ObservableCollection<SettingsViewModel>(
                (from child in _settingsNode.Children
                 select new SettingsViewModel(child, this)).ToList());
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
