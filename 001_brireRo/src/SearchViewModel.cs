using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace brireRo
{
    /// <summary>
    /// One row of the search results list, over an EvmeraSearchNodes copy of a scanned node.
    /// </summary>
    public class SearchViewModel : INotifyPropertyChanged
    {
        public EvmeraSearchNodes _SearchNodes;
        public ObservableCollection<SearchViewModel> _ChildrenList;

        public ObservableCollection<SearchViewModel> ChildrenList
        {
            get { return _ChildrenList; }
        }

        public IntPtr CurrentAddress
        {
            get
            {
                return _SearchNodes.CurrentAddress;
            }
        }

        /// <summary>
        /// The row holds a copy, so its check is pushed back to the scanned node it came from:
        /// identity 1 to the quick-scan tree, identity 2 to the deep-scan tree.
        /// </summary>
        public bool? IsChecked
        {
            get { return _SearchNodes.IsChecked; }
            set
            {
                if (value != _SearchNodes.IsChecked)
                {
                    _SearchNodes.IsChecked = value;
                    NotifyPropertyChanged("IsChecked");

                    EvmeraGlobal.TreePagexaml.searchNodeFound = false;
                    if (_SearchNodes.identity == 1 && EvmeraGlobal.TreePagexaml._familyTree != null)
                        EvmeraGlobal.TreePagexaml.CheckBoxForQuickscan(EvmeraGlobal.TreePagexaml._familyTree._quickscan[0]._children, _SearchNodes);
                    else if (_SearchNodes.identity == 2 && EvmeraGlobal.TreePagexaml._familyTreeDeepSCan != null)
                        EvmeraGlobal.TreePagexaml.CheckBoxForDeepscan(EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0]._ChildrenDeep, _SearchNodes);
                }
            }
        }

        public string Name
        {
            get
            {
                return _SearchNodes.Name;
            }
        }

        public string Path
        {
            get
            {
                return _SearchNodes.path;
            }
        }

        /// <summary>
        /// Folder entries (status 2 or 3) show an empty cell; files show their size, "0.00 bytes"
        /// when empty.
        /// </summary>
        public string Size
        {
            get { return ViewModel.SizeText(_SearchNodes.bStatus, _SearchNodes.ullSize); }
        }

        public string ModifiedDate
        {
            get
            {
                return _SearchNodes.ModifiedDate;
            }
        }

        public string Type
        {
            get { return ViewModel.TypeText(_SearchNodes.bStatus, _SearchNodes.Name); }
        }

        public SearchViewModel(EvmeraSearchNodes SearchNodes)
        {
            _SearchNodes = SearchNodes;
            _ChildrenList = new ObservableCollection<SearchViewModel>(
                                (from child in _SearchNodes._ChildrenDeep
                                 select new SearchViewModel(child))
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
