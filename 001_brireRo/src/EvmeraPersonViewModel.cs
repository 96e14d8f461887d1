using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace brireRo
{
    /// <summary>
    /// Quick-scan tree node. Every property reads and writes through to the wrapped EvmeraPerson.
    /// A check is carried down to the children and up to the parents, and the checked files are
    /// kept in the saving selection that Recover hands to the engine.
    /// </summary>
    public class EvmeraPersonViewModel : INotifyPropertyChanged
    {
        public EvmeraPerson _person;
        public EvmeraPersonViewModel _parent;
        public ObservableCollection<EvmeraPersonViewModel> _children;

        // Set while a check runs through the tree, so the list rows it updates do not start a
        // second pass through QuickScanCheckBox.
        private static bool bCheckUpdating = false;
        // Nodes of the folder shown in the list whose check changed in the current pass.
        private static List<EvmeraPersonViewModel> ShownChanged = new List<EvmeraPersonViewModel>();

        public EvmeraPersonViewModel(EvmeraPerson person)
            : this(person, null)
        {
        }

        private EvmeraPersonViewModel(EvmeraPerson person, EvmeraPersonViewModel parent)
        {
            _person = person;
            _parent = parent;
            // Trees read back from the engine carry no path: it is the folder that holds the node,
            // in the form the live scan gives it. A reopened session has no drive name, so the
            // root is the scanned path, as Locate takes it.
            if (_person.path == null && parent != null)
                _person.path = parent._parent != null ? parent.path + parent.Name + "\\"
                    : (string.IsNullOrEmpty(EvmeraGlobal.PathDriveName) ? Scan.GetScannedPath() : EvmeraGlobal.PathDriveName) + "\\";
            _children = new ObservableCollection<EvmeraPersonViewModel>(
                (from child in _person.Children
                 select new EvmeraPersonViewModel(child, this)).ToList<EvmeraPersonViewModel>());
        }

        public EvmeraPersonViewModel Parent
        {
            get { return _parent; }
        }

        public ObservableCollection<EvmeraPersonViewModel> Children
        {
            get { return _children; }
        }

        #region Check state

        public bool? IsChecked
        {
            get { return _person.IsChecked; }
            set
            {
                if (bCheckUpdating || value == _person.IsChecked)
                    return;

                bCheckUpdating = true;
                try
                {
                    SetIsChecked(value, true, true);
                    SelectionUpdated();
                    ShownRowsUpdate();
                    OtherRowsUpdate();
                }
                finally
                {
                    ShownChanged.Clear();
                    bCheckUpdating = false;
                }
            }
        }

        /// <summary>
        /// A definite value goes down to every child; each parent then takes true or false when
        /// all its children agree, and null otherwise.
        /// </summary>
        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (value == _person.IsChecked)
                return;

            _person.IsChecked = value;
            SavingSelection(_person.CurrentAddress, _person.ullSize, value);

            if (updateChildren && value.HasValue)
            {
                foreach (EvmeraPersonViewModel child in _children)
                    child.SetIsChecked(value, true, false);
            }

            if (updateParent && _parent != null)
                _parent.VerifyCheckState();

            if (_parent != null && _parent._children == EvmeraGlobal.TreePagexaml.q_ChildrenDeep)
                ShownChanged.Add(this);

            NotifyPropertyChanged("IsChecked");
        }

        private void VerifyCheckState()
        {
            SetIsChecked(CommonState(_children.Select(c => c.IsChecked)), false, true);
        }

        /// <summary>
        /// The state a parent takes from its children, in every tree: their common state when all
        /// agree, null for a mix or for no children.
        /// </summary>
        internal static bool? CommonState(IEnumerable<bool?> states)
        {
            bool? state = null;
            bool first = true;
            foreach (bool? current in states)
            {
                if (first)
                {
                    state = current;
                    first = false;
                }
                else if (state != current)
                {
                    return null;
                }
            }
            return state;
        }

        /// <summary>
        /// The hash set keeps an address from being listed or counted twice, for example when a
        /// rebuilt tree is checked again from the stored selection.
        /// </summary>
        internal static void SavingSelection(IntPtr CurrentAddress, ulong ullSize, bool? value)
        {
            if (value == true)
            {
                if (EvmeraGlobal.SavingNodesHashSet.Add(CurrentAddress))
                {
                    EvmeraGlobal.SavingNodesList.Add(CurrentAddress);
                    Scan.SelectedFilesSize += ullSize;
                }
            }
            else if (EvmeraGlobal.SavingNodesHashSet.Remove(CurrentAddress))
                Scan.SelectedFilesSize -= ullSize;
        }

        /// <summary>
        /// Brings the list, the counts and the page after a change of the selection set. The list
        /// keeps the set's addresses once each, in the order they were checked; entries whose
        /// address left the set (unchecked, or the set was cleared for a new scan) are dropped.
        /// </summary>
        internal static void SelectionUpdated()
        {
            if (EvmeraGlobal.SavingNodesList.Count != EvmeraGlobal.SavingNodesHashSet.Count)
            {
                HashSet<IntPtr> listed = new HashSet<IntPtr>();
                EvmeraGlobal.SavingNodesList.RemoveAll(x => !EvmeraGlobal.SavingNodesHashSet.Contains(x) || !listed.Add(x));
            }

            // Every listed node is one file handed to the core, so both counts are the same.
            Scan.SelectedFileCount = (ulong)EvmeraGlobal.SavingNodesList.Count;
            Scan.SelectedFileCounttoCore = Scan.SelectedFileCount;
            if (Scan.SelectedFileCount == 0)
                Scan.SelectedFilesSize = 0;

            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    EvmeraGlobal.TreePagexaml.SelectedFilesize();
                    // While a scan still runs the button stays as the scan left it; the scan's
                    // end sets it from the count.
                    if (EvmeraGlobal.bAbortScan || EvmeraGlobal.bDeepCompleted || EvmeraGlobal.b_LoadingSession || EvmeraGlobal.LoadRecoverySession)
                        EvmeraGlobal.TreePagexaml.RecoverSaveOriginal.IsEnabled = (Scan.SelectedFileCount != 0);
                }));
                EvmeraGlobal.TreePagexaml.DriveCheckBoxSecond();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// After the shown rows: the drive list's rows, copies of the trees' top folders, take
        /// their folder's check (their setter then finds the tree in step), and the shown list's
        /// header box and an open preview window follow.
        /// </summary>
        internal static void OtherRowsUpdate()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    TreePagexaml page = EvmeraGlobal.TreePagexaml;
                    foreach (DriveSelectionViewModel row in page._driveSelectionViewModel.ChildrenList.ToList())
                    {
                        DriveSelectionNodes copy = row._DriveSelectionNodes;
                        if (copy.Identity == 1 && page._familyTree != null)
                        {
                            foreach (EvmeraPersonViewModel node in page._familyTree._quickscan[0]._children)
                                if (node.dwSelfNum == copy.dwSelfNum && node.CurrentAddress == copy.CurrentAddress && row.IsChecked != node.IsChecked)
                                    row.IsChecked = node.IsChecked;
                        }
                        else if (copy.Identity == 2 && page._familyTreeDeepSCan != null)
                        {
                            foreach (DeepScanViewModel node in page._familyTreeDeepSCan._quickscan[0]._ChildrenDeep)
                                if (node.dwSelfNum == copy.dwSelfNum && node.CurrentAddress == copy.CurrentAddress && row.IsChecked != node.IsChecked)
                                    row.IsChecked = node.IsChecked;
                        }
                    }
                    page.UpdateCheckListValue();
                }));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rows of the file list are copies of the tree nodes, so rows of the shown folder whose
        /// node changed are set to the node's value. Their setter finds this tree busy and returns.
        /// </summary>
        private static void ShownRowsUpdate()
        {
            if (ShownChanged.Count == 0 || EvmeraGlobal.TreePagexaml._familyTreeList == null)
                return;
            try
            {
                Dictionary<IntPtr, EvmeraPersonViewModel> changed = new Dictionary<IntPtr, EvmeraPersonViewModel>();
                foreach (EvmeraPersonViewModel node in ShownChanged)
                    changed[node.CurrentAddress] = node;

                foreach (ViewModel row in EvmeraGlobal.TreePagexaml._familyTreeList.ChildrenList.ToList())
                {
                    EvmeraPersonViewModel node;
                    if (changed.TryGetValue(row.CurrentAddress, out node) && row._person.dwSelfNum == node.dwSelfNum && row.IsChecked != node.IsChecked)
                        row.IsChecked = node.IsChecked;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Selection

        public bool IsSelected
        {
            get { return _person.IsSelected; }
            set
            {
                if (value != _person.IsSelected)
                {
                    _person.IsSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
                // Each selection of a folder, repeated ones too, lists its entries again.
                if (value && _person.bStatus != 0 && _person.bStatus != 1)
                    ShowFolder();
            }
        }

        /// <summary>
        /// Shows the entries of this folder in the quick-scan list (as copies, like nodeaddingqs)
        /// and its place in the path bar.
        /// </summary>
        private void ShowFolder()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    EvmeraGlobal.TreePagexaml.Quickrefer(_person, _parent, _children);

                    EvmeraGlobal.qs_nodeDetails.Clear();
                    foreach (EvmeraPersonViewModel child in _children.ToList())
                    {
                        EvmeraPerson row = new EvmeraPerson
                        {
                            Name = child.Name,
                            ullSize = child.ullSize,
                            IsChecked = child.IsChecked,
                            dwSelfNum = child.dwSelfNum,
                            dwParentNum = child.dwParentNum,
                            CurrentAddress = child.CurrentAddress,
                            pParent = child.pParent,
                            bStatus = child.bStatus,
                            wAT = child.wAT,
                            SystemIcon = child.SystemIcon,
                            ModifiedDate = child.ModifiedDate,
                            ActualDate = child.ActualDate,
                            path = child.path,
                            identity = 1
                        };
                        EvmeraGlobal.qs_nodeDetails.Add(row);
                    }

                    EvmeraGlobal.DriveView = false;
                    EvmeraGlobal.DeepScanView = false;
                    EvmeraGlobal.QuickScanView = true;
                    EvmeraGlobal.TreePagexaml.ListViewQuickScanShow();
                    EvmeraGlobal.TreePagexaml.UpdateCheckListValue(IsChecked);

                    // The path bar runs from the first level below the root down to this folder.
                    List<EvmeraPathPerson> pathList = new List<EvmeraPathPerson>();
                    for (EvmeraPersonViewModel node = this; node != null && node._parent != null; node = node._parent)
                    {
                        EvmeraPathPerson pathPerson = new EvmeraPathPerson();
                        pathPerson.Name = node.Name;
                        pathPerson.ScanName = "QuickScan";
                        pathPerson.dwSelfNum = node.dwSelfNum;
                        pathPerson.CurrentAddress = node.CurrentAddress;
                        pathPerson.path = node.path;
                        pathPerson.IsVisibility = Visibility.Visible;
                        pathList.Insert(0, pathPerson);
                    }
                    EvmeraGlobal.TreePagexaml.UpdateTopPath(pathList);
                    if (EvmeraGlobal.TreePagexaml.SearchView.Visibility != Visibility.Visible)
                        EvmeraGlobal.TreePagexaml.ListviewPath.Visibility = Visibility.Visible;
                }));
            }
            catch (Exception)
            {
            }
        }

        public bool IsExpanded
        {
            get { return _person.IsExpanded; }
            set
            {
                if (value != _person.IsExpanded)
                {
                    _person.IsExpanded = value;
                    NotifyPropertyChanged("IsExpanded");
                }
                // Expanding a node opens its parents, so the tree item that shows it exists and
                // takes the selection.
                if (value && _parent != null)
                    _parent.IsExpanded = true;
            }
        }

        #endregion

        #region Node values

        public string Name
        {
            get { return _person.Name; }
        }

        public uint dwSelfNum
        {
            get { return _person.dwSelfNum; }
            set { _person.dwSelfNum = value; }
        }

        public uint dwParentNum
        {
            get { return _person.dwParentNum; }
        }

        public IntPtr CurrentAddress
        {
            get { return _person.CurrentAddress; }
        }

        public IntPtr pParent
        {
            get { return _person.pParent; }
        }

        public Visibility IsVisibility
        {
            get { return _person.IsVisibility; }
            set
            {
                if (value != _person.IsVisibility)
                {
                    _person.IsVisibility = value;
                    NotifyPropertyChanged("IsVisibility");
                }
            }
        }

        public string path
        {
            get { return _person.path; }
            set { _person.path = value; }
        }

        public ImageSource SystemIcon
        {
            get { return _person.SystemIcon; }
        }

        public ulong ullSize
        {
            get { return _person.ullSize; }
        }

        public ushort wAT
        {
            get { return _person.wAT; }
        }

        public byte bStatus
        {
            get { return _person.bStatus; }
        }

        public string ModifiedDate
        {
            get { return _person.ModifiedDate; }
        }

        public DateTime ActualDate
        {
            get { return _person.ActualDate; }
        }

        public int Count
        {
            get { return _person.Count; }
            set { _person.Count = value; }
        }

        public FontWeight Fontweight
        {
            get { return _person.Fontweight; }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
