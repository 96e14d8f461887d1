/*
 * Wraps each DeepScanNodes node in a view model, and the private constructor builds the whole
 * child tree recursively. Values are read from and written to the wrapped node, so the node holds
 * all state. Setting IsChecked starts one guarded pass: SetIsChecked pushes the value down to the
 * children and recomputes the parents upward, and reports each changed node to the saving
 * selection. It then refreshes the selection, the copied rows of the shown folder and the other
 * rows. A static flag and a static list are shared by every instance for that pass. Selecting a
 * folder node fills the deep-scan list and the path bar.
 */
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
    /// Deep-scan tree node, the twin of EvmeraPersonViewModel over DeepScanNodes. A check is
    /// carried down to the children and up to the parents, and the checked files are kept in the
    /// same saving selection.
    /// </summary>
    public class DeepScanViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing node; every property below reads or writes it, so any other view model over the
        /// same node sees the same values.
        /// </summary>
        public DeepScanNodes _DeepScanNodes;
        /// <summary>
        /// Null only for the root that the public constructor creates; each child receives the node
        /// that built it.
        /// </summary>
        public DeepScanViewModel _parent;
        public ObservableCollection<DeepScanViewModel> _ChildrenDeep;

        // Set while a check runs through the tree, so the list rows it updates do not start a
        // second pass through DeepScanCheckBox.
        private static bool bCheckUpdating = false;
        // Nodes of the folder shown in the list whose check changed in the current pass.
        private static List<DeepScanViewModel> ShownChanged = new List<DeepScanViewModel>();

        /// <summary>
        /// Builds a root, and the whole subtree under it is created right away through the private
        /// constructor.
        /// </summary>
        public DeepScanViewModel(DeepScanNodes DeepScanNodes)
            : this(DeepScanNodes, null)
        {
        }

        /// <summary>
        /// The parent is passed in so the path can be derived and so checks can later climb the
        /// tree.
        /// </summary>
        private DeepScanViewModel(DeepScanNodes DeepScanNodes, DeepScanViewModel parent)
        {
            _DeepScanNodes = DeepScanNodes;
            _parent = parent;
            // Trees read back from the engine carry no path: it is the folder that holds the node,
            // in the form the live scan gives it. A reopened session has no drive name, so the
            // root is the scanned path, as Locate takes it.
            if (_DeepScanNodes.path == null && parent != null)
                _DeepScanNodes.path = parent._parent != null ? parent.path + parent.Name + "\\"
                    : (string.IsNullOrEmpty(EvmeraGlobal.PathDriveName) ? Scan.GetScannedPath() : EvmeraGlobal.PathDriveName) + "\\";
            // Children are created only after this node's path is set, because each child's
            // derived path reads parent.path. For example, with PathDriveName "D:" a first-level
            // folder "Photos" gets "D:\", and its child gets "D:\" + "Photos" + "\" =
            // "D:\Photos\".
            _ChildrenDeep = new ObservableCollection<DeepScanViewModel>(
                (from child in _DeepScanNodes.ChildrenDeep
                 select new DeepScanViewModel(child, this)).ToList());
        }

        public DeepScanViewModel Parent
        {
            get { return _parent; }
        }

        public ObservableCollection<DeepScanViewModel> ChildrenDeep
        {
            get { return _ChildrenDeep; }
        }

        #region Check state

        /// <summary>
        /// bool? allows a null value, which SetIsChecked never pushes down to the children.
        /// </summary>
        public bool? IsChecked
        {
            get { return _DeepScanNodes.IsChecked; }
            set
            {
                // Writes made during a running pass are ignored, and so are writes of the current
                // value, null included.
                if (bCheckUpdating || value == _DeepScanNodes.IsChecked)
                    return;

                bCheckUpdating = true;
                try
                {
                    // Only the node where the pass starts updates in both directions.
                    SetIsChecked(value, true, true);
                    // Runs after the whole recursive update, so the selection sees every node that
                    // changed, and ShownRowsUpdate reads the ShownChanged list that this recursion
                    // filled.
                    EvmeraPersonViewModel.SelectionUpdated();
                    ShownRowsUpdate();
                    EvmeraPersonViewModel.OtherRowsUpdate();
                }
                finally
                {
                    // Inside finally so that an exception cannot leave the flag set, which would
                    // block every later check, or leave stale nodes for the next pass.
                    ShownChanged.Clear();
                    bCheckUpdating = false;
                }
            }
        }

        /// <summary>
        /// Returns at once for a node that already holds the value, which ends the recursion in
        /// both directions.
        /// </summary>
        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (value == _DeepScanNodes.IsChecked)
                return;

            _DeepScanNodes.IsChecked = value;
            // Called for each node that changes, folders included, with the node's address and
            // size.
            EvmeraPersonViewModel.SavingSelection(_DeepScanNodes.CurrentAddress, _DeepScanNodes.ullSize, value);

            if (updateChildren && value.HasValue)
            {
                // Children are given updateParent false: this node is their parent and is already
                // being set, so climbing back up from them would only repeat work.
                foreach (DeepScanViewModel child in _ChildrenDeep)
                    child.SetIsChecked(value, true, false);
            }

            // VerifyCheckState itself passes updateParent true, so the recomputation keeps
            // climbing until it reaches a parent whose value does not change or reaches the root.
            if (updateParent && _parent != null)
                _parent.VerifyCheckState();

            // This is a reference comparison: the node counts as shown only if its parent's child
            // collection is the same instance that the tree page is showing.
            if (_parent != null && _parent._ChildrenDeep == EvmeraGlobal.TreePagexaml._ChildrenDeep)
                ShownChanged.Add(this);

            NotifyPropertyChanged("IsChecked");
        }

        private void VerifyCheckState()
        {
            // Takes whatever CommonState returns for the children's values, with updateChildren
            // false so that the result is not pushed back down onto the children.
            SetIsChecked(EvmeraPersonViewModel.CommonState(_ChildrenDeep.Select(c => c.IsChecked)), false, true);
        }

        /// <summary>
        /// Rows of the deep-scan list are copies of the tree nodes (see nodeadding), so rows of
        /// the shown folder whose node changed are set to the node's value.
        /// </summary>
        private static void ShownRowsUpdate()
        {
            // Nothing needs doing when no node of the shown folder changed or when there is no
            // list.
            if (ShownChanged.Count == 0 || EvmeraGlobal.TreePagexaml._dsfamilyTreeList == null)
                return;
            try
            {
                // Keyed by address; if two changed nodes share an address, the later one wins.
                Dictionary<IntPtr, DeepScanViewModel> changed = new Dictionary<IntPtr, DeepScanViewModel>();
                foreach (DeepScanViewModel node in ShownChanged)
                    changed[node.CurrentAddress] = node;

                // Iterates over a copy of the rows, so setting row values does not enumerate the
                // live collection.
                foreach (ViewModelDeep row in EvmeraGlobal.TreePagexaml._dsfamilyTreeList.ChildrenList.ToList())
                {
                    DeepScanViewModel node;
                    // A row must match on both address and dwSelfNum, and it is written only when
                    // its value differs.
                    if (changed.TryGetValue(row.CurrentAddress, out node) && row._DeepScanNodes.dwSelfNum == node.dwSelfNum && row.IsChecked != node.IsChecked)
                        row.IsChecked = node.IsChecked;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Selection

        /// <summary>
        /// Reads and writes the node's own selection flag.
        /// </summary>
        public bool IsSelected
        {
            get { return _DeepScanNodes.IsSelected; }
            set
            {
                if (value != _DeepScanNodes.IsSelected)
                {
                    _DeepScanNodes.IsSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
                // Each selection of a folder, repeated ones too, lists its entries again.
                if (value && _DeepScanNodes.bStatus != 0 && _DeepScanNodes.bStatus != 1)
                    ShowFolder();
            }
        }

        /// <summary>
        /// Shows the entries of this folder in the deep-scan list (as copies, like nodeadding)
        /// and its place in the path bar.
        /// </summary>
        private void ShowFolder()
        {
            try
            {
                // Invoke blocks the calling thread until the UI thread has run the whole update.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Deeprefer runs before the list is cleared and refilled with this folder's
                    // entries.
                    EvmeraGlobal.TreePagexaml.Deeprefer(_DeepScanNodes, _parent, _ChildrenDeep);

                    EvmeraGlobal.ds_nodeDetails.Clear();
                    foreach (DeepScanViewModel child in _ChildrenDeep.ToList())
                    {
                        // Each entry is a copy with Identity 2, so it holds its own IsChecked, and
                        // ShownRowsUpdate has to bring it back in line after a check.
                        DeepScanNodes row = new DeepScanNodes
                        {
                            Name = child.Name,
                            CurrentAddress = child.CurrentAddress,
                            ullSize = child.ullSize,
                            dwSelfNum = child.dwSelfNum,
                            dwParentNum = child.dwParentNum,
                            IsChecked = child.IsChecked,
                            pParent = child.pParent,
                            pPartInfo = child.pPartInfo,
                            bStatus = child.bStatus,
                            wAT = child.wAT,
                            IsThisRAWFolderFile = child.IsThisRAWFolderFile,
                            SystemIcon = child.SystemIcon,
                            ModifiedDate = child.ModifiedDate,
                            ActualDate = child.ActualDate,
                            path = child.path,
                            Identity = 2
                        };
                        EvmeraGlobal.ds_nodeDetails.Add(row);
                    }

                    // Only the deep-scan view flag is left true before the list is shown.
                    EvmeraGlobal.DriveView = false;
                    EvmeraGlobal.QuickScanView = false;
                    EvmeraGlobal.DeepScanView = true;
                    EvmeraGlobal.TreePagexaml.ListViewDeepScanShow();
                    // The list's check box starts from this folder's value.
                    EvmeraGlobal.TreePagexaml.UpdateCheckListValue(IsChecked);

                    // The path bar runs from the first level below the root down to this folder.
                    List<EvmeraPathPerson> pathList = new List<EvmeraPathPerson>();
                    // The loop stops at the root, whose _parent is null, so the root never
                    // appears. Inserting at 0 gives root-side order: selecting C under A\B visits
                    // C, B, A and yields A, B, C.
                    for (DeepScanViewModel node = this; node != null && node._parent != null; node = node._parent)
                    {
                        EvmeraPathPerson pathPerson = new EvmeraPathPerson();
                        pathPerson.Name = node.Name;
                        pathPerson.ScanName = "DeepScan";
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

        /// <summary>
        /// Reads and writes the node's expanded flag.
        /// </summary>
        public bool IsExpanded
        {
            get { return _DeepScanNodes.IsExpanded; }
            set
            {
                if (value != _DeepScanNodes.IsExpanded)
                {
                    // Expanding runs through the same setter on each parent, so it climbs to the
                    // root.
                    _DeepScanNodes.IsExpanded = value;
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
            get { return _DeepScanNodes.Name; }
        }

        public uint dwSelfNum
        {
            get { return _DeepScanNodes.dwSelfNum; }
        }

        public uint dwParentNum
        {
            get { return _DeepScanNodes.dwParentNum; }
        }

        public IntPtr CurrentAddress
        {
            get { return _DeepScanNodes.CurrentAddress; }
        }

        public IntPtr pParent
        {
            get { return _DeepScanNodes.pParent; }
        }

        public IntPtr pPartInfo
        {
            get { return _DeepScanNodes.pPartInfo; }
        }

        /// <summary>
        /// Changes are raised only when the value actually differs.
        /// </summary>
        public Visibility IsVisibility
        {
            get { return _DeepScanNodes.IsVisibility; }
            set
            {
                if (value != _DeepScanNodes.IsVisibility)
                {
                    _DeepScanNodes.IsVisibility = value;
                    NotifyPropertyChanged("IsVisibility");
                }
            }
        }

        /// <summary>
        /// Writes without raising PropertyChanged.
        /// </summary>
        public string path
        {
            get { return _DeepScanNodes.path; }
            set { _DeepScanNodes.path = value; }
        }

        public ImageSource SystemIcon
        {
            get { return _DeepScanNodes.SystemIcon; }
        }

        public ulong ullSize
        {
            get { return _DeepScanNodes.ullSize; }
        }

        public ushort wAT
        {
            get { return _DeepScanNodes.wAT; }
        }

        public byte bStatus
        {
            get { return _DeepScanNodes.bStatus; }
        }

        public string ModifiedDate
        {
            get { return _DeepScanNodes.ModifiedDate; }
        }

        public DateTime ActualDate
        {
            get { return _DeepScanNodes.ActualDate; }
        }

        /// <summary>
        /// Writes without raising PropertyChanged.
        /// </summary>
        public int Count
        {
            get { return _DeepScanNodes.Count; }
            set { _DeepScanNodes.Count = value; }
        }

        public byte IsThisRAWFolderFile
        {
            get { return _DeepScanNodes.IsThisRAWFolderFile; }
        }

        /// <summary>
        /// Changes are raised only when the value actually differs.
        /// </summary>
        public FontWeight Fontweight
        {
            get { return _DeepScanNodes.Fontweight; }
            set
            {
                if (value != _DeepScanNodes.Fontweight)
                {
                    _DeepScanNodes.Fontweight = value;
                    NotifyPropertyChanged("Fontweight");
                }
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
