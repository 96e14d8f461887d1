using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;

namespace brireRo
{
    /// <summary>
    /// One row of the drive-selection list: the top folders of the quick scan and of the deep
    /// scan side by side.
    /// </summary>
    public class DriveSelectionViewModel : INotifyPropertyChanged
    {
        public DriveSelectionNodes _DriveSelectionNodes;
        public ObservableCollection<DriveSelectionViewModel> _ChildrenList;

        public ObservableCollection<DriveSelectionViewModel> ChildrenList
        {
            get { return _ChildrenList; }
        }

        public string Name
        {
            get
            {
                return _DriveSelectionNodes.Name;
            }
        }

        public ImageSource ListIconTemp
        {
            get
            {
                return _DriveSelectionNodes.SystemIcon;
            }
        }

        public string ModifiedDate
        {
            get
            {
                return _DriveSelectionNodes.ModifiedDate;
            }
        }

        /// <summary>
        /// Folder entries (status 2 or 3) show an empty cell, as in the other lists.
        /// </summary>
        public string Size
        {
            get { return ViewModel.SizeText(_DriveSelectionNodes.bStatus, _DriveSelectionNodes.ullSize); }
        }

        public string Type
        {
            get { return ViewModel.TypeText(_DriveSelectionNodes.bStatus, _DriveSelectionNodes.Name); }
        }

        /// <summary>
        /// The row is a copy, so its check is pushed to the matching top folder of the tree it
        /// came from.
        /// </summary>
        public bool? IsChecked
        {
            get { return _DriveSelectionNodes.IsChecked; }
            set
            {
                if (value != _DriveSelectionNodes.IsChecked)
                {
                    _DriveSelectionNodes.IsChecked = value;
                    NotifyPropertyChanged("IsChecked");

                    EvmeraGlobal.TreePagexaml.GotNode = false;
                    if (_DriveSelectionNodes.Identity == 1 && EvmeraGlobal.TreePagexaml._familyTree != null)
                        EvmeraGlobal.TreePagexaml.QuickScanCheckBox(EvmeraGlobal.TreePagexaml._familyTree._quickscan[0]._children, QuickNode());
                    else if (_DriveSelectionNodes.Identity == 2 && EvmeraGlobal.TreePagexaml._familyTreeDeepSCan != null)
                        EvmeraGlobal.TreePagexaml.DeepScanCheckBox(EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0]._ChildrenDeep, _DriveSelectionNodes);
                }
            }
        }

        /// <summary>
        /// In preview view the selected folder is shown in the preview pane, whose Open button
        /// then browses into it in its own tree.
        /// </summary>
        public bool IsSelected
        {
            get { return _DriveSelectionNodes.IsSelected; }
            set
            {
                if (value != _DriveSelectionNodes.IsSelected)
                {
                    _DriveSelectionNodes.IsSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
                if (_DriveSelectionNodes.IsSelected == true && EvmeraGlobal.PreviewView == true)
                {
                    if (_DriveSelectionNodes.Identity == 1)
                    {
                        EvmeraGlobal.TreePagexaml.PreviewUpdateQuick(QuickNode());
                    }
                    else
                    {
                        // The quick-scan node is cleared so the Open button uses this deep-scan
                        // one.
                        EvmeraGlobal.TreePagexaml._previewPerson = null;
                        EvmeraGlobal.TreePagexaml.PreviewUpdateDeep(_DriveSelectionNodes);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the entry as a row of its own tree's list does, the way the preview pane's Open
        /// button does.
        /// </summary>
        public void DoubleClickMethod()
        {
            if (_DriveSelectionNodes.Identity == 1)
                new ViewModel(QuickNode()).DoubleClickMethod();
            else
                new ViewModelDeep(_DriveSelectionNodes).DoubleClickMethod();
        }

        /// <summary>
        /// The quick-scan form of this entry, carrying what the tree search and the preview pane
        /// read.
        /// </summary>
        private EvmeraPerson QuickNode()
        {
            return new EvmeraPerson { Name = _DriveSelectionNodes.Name, dwSelfNum = _DriveSelectionNodes.dwSelfNum, CurrentAddress = _DriveSelectionNodes.CurrentAddress, IsChecked = _DriveSelectionNodes.IsChecked, bStatus = _DriveSelectionNodes.bStatus, ullSize = _DriveSelectionNodes.ullSize, ModifiedDate = _DriveSelectionNodes.ModifiedDate, path = _DriveSelectionNodes.path };
        }

        public DriveSelectionViewModel(DriveSelectionNodes DriveSelectionNodes)
        {
            _DriveSelectionNodes = DriveSelectionNodes;
            _ChildrenList = new ObservableCollection<DriveSelectionViewModel>(
                                (from DriveSelectionNodes child in _DriveSelectionNodes.ChildrenDeep
                                 select new DriveSelectionViewModel(child))
            .ToList());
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
