/*
 * Builds the quick scan result tree for a WPF page and keeps it growing as native scan nodes
 * arrive. setQuickscanStaticTree reads a root tree and a deleted-items tree from db and appends
 * the deleted children under the root's first child. It wraps the result in _familyTree, then on
 * the UI thread binds it and sets every progress display to 20%. NodetoPersonQuickScan turns each
 * native node into a view model and sends it to branch Children[0] or Children[1] of
 * _familyTree._quickscan[0], so _familyTree must be built first. ParentAddingQuickScan and
 * SearchParentAndAddQuickScan find the parent by the dwSelfNum read through the node's native
 * parent pointer and attach the child on the dispatcher.
 */
namespace brireRo {
    public partial class TreePagexaml : System.Windows.Controls.Page, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        /// <summary>
        /// Any exception thrown anywhere in the body is swallowed by the outer catch, so a failure
        /// part way leaves later steps undone, including the UI binding and MinimizeFootprint.
        /// </summary>
        public void setQuickscanStaticTree() {
            try {
                // The drive label is only set when a recovery session is being loaded; otherwise
                // the label keeps whatever text it already had.
                if (EvmeraGlobal.LoadRecoverySession) {
                    string ScannedDriveName = "";
                    // A non-empty saved recovery path wins over the path the scanner reports.
                    if (EvmeraGlobal.loadRecoveryPathchk != "")
                        ScannedDriveName = EvmeraGlobal.loadRecoveryPathchk;
                    else
                        ScannedDriveName = Scan.GetScannedPath();
                    // Only the first two characters are kept, for example "C:\Users" becomes "C:".
                    // A recycle bin path keeps its folder name, which is labelled below.
                    if (ScannedDriveName.EndsWith("$Recycle.Bin"))
                        ScannedDriveName = "$Recycle.Bin";
                    else if (ScannedDriveName.Length > 2)
                        ScannedDriveName = ScannedDriveName.Substring(0, 2);
                    // Label text is written through the dispatcher because this method can run off
                    // the UI thread.
                    System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => {
                        if (!EvmeraGlobal.PhysicalDriveScan) {
                            // After the trimming above, only "$Recycle.Bin" is longer than two
                            // characters, so this branch shows "Recycle Bin" and the other wraps a
                            // drive, for example "D:" becomes "Local Disk (D:)".
                            if (ScannedDriveName.Length > 2) {
                                if (ScannedDriveName == "$Recycle.Bin")
                                    ScannedDriveName = "Recycle Bin";
                                TreeViewD.DriveNameText.Text = ScannedDriveName;
                            } else {
                                TreeViewD.DriveNameText.Text = "Local Disk (" + ScannedDriveName + ")";
                            }
                        } else
                            TreeViewD.DriveNameText.Text = "Physical Disk (" + ScannedDriveName + ")";
                    }));
                }
                // tempperson is passed as null so both tree reads start without an existing parent
                // node.
                tempperson = null;
                db.initialize();
                rootPerson = db.GetQuickScan(EvmeraGlobal.Commontree, tempperson);
                // The native quick scan data is released only outside a loaded session.
                if (!EvmeraGlobal.b_LoadingSession)
                    Scan.DinitializeQuickScan();
                db.Deinitialize();
                EvmeraPerson rDeleted = db.GetQuickDeleted(EvmeraGlobal.DeletedTree, tempperson);
                tempperson = null;
                // Each deleted child is appended to the first child of the quick scan root, so
                // that root needs at least one child whenever deleted items exist.
                int delCou = System.Linq.Enumerable.Count(rDeleted.Children);
                if (delCou > 0) {
                    for (int x = 0; x < delCou; x++) {
                        rootPerson.Children[0].Children.Add(rDeleted.Children[x]);
                    }
                }
                db.Deinitialize();
                _familyTree = new EvmeraFamilyTreeViewModel(rootPerson);
                // A full blocking collection, a wait for finalizers and a forced generation 2
                // collection reclaim the temporary trees read above before the view is bound.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect(2, System.GCCollectionMode.Forced);
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => {
                    TreeViewD.FirstTree.DataContext = _familyTree._quickscan;
                    // quickscanGotFullTree marks that the full quick scan tree is now bound to
                    // FirstTree.
                    quickscanGotFullTree = true;
                    EvmeraGlobal.TreePagexaml.ChangeText.Stop();
                    if (EvmeraGlobal.ScanningPageObj != null) {
                        EvmeraGlobal.ScanningPageObj.Scan_in_Progress_Text.Content = "Scanning in progress, please wait...";
                    }
                    ScanNameLabel.Visibility = System.Windows.Visibility.Visible;
                    WaitLabel.Visibility = System.Windows.Visibility.Collapsed;
                    // The five minute progress text timer restarts only for a live scan that is
                    // neither aborted nor finished with deep scan.
                    if (!EvmeraGlobal.b_LoadingSession) {
                        if (!EvmeraGlobal.bAbortScan && !EvmeraGlobal.bDeepCompleted) {
                            EvmeraGlobal.TreePagexaml.ChangeText.Interval = System.TimeSpan.FromMinutes(5);
                            // The handler is removed before it is added, so a later call still
                            // gives one handler per tick.
                            EvmeraGlobal.TreePagexaml.ChangeText.Tick -= new System.EventHandler(EvmeraGlobal.TreePagexaml.ChangeProgressText);
                            EvmeraGlobal.TreePagexaml.ChangeText.Tick += new System.EventHandler(EvmeraGlobal.TreePagexaml.ChangeProgressText);
                            EvmeraGlobal.TreePagexaml.ChangeText.Start();
                        }
                    }
                    if (EvmeraGlobal.ScanningPageObj != null) {
                        EvmeraGlobal.ScanningPageObj.ScanningPageProgress.EndAngle = 72;
                    }
                    // An end angle of 72 degrees is 20% of a full 360 degree circle, matching the
                    // "20%" text and the 0.2 taskbar value.
                    TreePageProgress.EndAngle = 72;
                    percentage.Text = "20%";
                    EvmeraGlobal.mainWindow.TaskBarProgress.ProgressValue = 0.2;
                    percentageTB.Margin = new System.Windows.Thickness(5, 0, 0, 0);
                    percentageTB1.Margin = new System.Windows.Thickness(16, 0, 0, 0);
                    if (EvmeraGlobal.ScanningPageObj != null) {
                        EvmeraGlobal.ScanningPageObj.Scanpercentage.Text = "20";
                        EvmeraGlobal.ScanningPageObj.Scanpercentage.FontWeight = System.Windows.FontWeights.Regular;
                        EvmeraGlobal.ScanningPageObj.Scanpercentage.FontSize = 20;
                        EvmeraGlobal.ScanningPageObj.Scanpercentage.Foreground= (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#c6c6c6");
                        EvmeraGlobal.ScanningPageObj.ScanpercentageTB.Margin = new System.Windows.Thickness(7, 0, 0, 0);
                        EvmeraGlobal.ScanningPageObj.ScanpercentageTB1.Margin = new System.Windows.Thickness(8, 0, 0, 0);
                    }
                }));
                // This runs after the UI work above, because the Dispatcher.Invoke calls return
                // only once that work is done.
                Scan.MinimizeFootprint();
            } catch (System.Exception) {
            }
        }

        /// <summary>
        /// Walks the tree depth first: children with bStatus 2 or 3 are descended into, and any
        /// other child is replaced by null in its slot, so the list Count is unchanged.
        /// </summary>
        public void ClearTreeMemoryPerson(EvmeraPerson root) {
            if (root.Children.Count > 0) {
                for (int c = 0; c < root.Children.Count; c++) {
                    if (root.Children[c].bStatus == 2 || root.Children[c].bStatus == 3) {
                        ClearTreeMemoryPerson(root.Children[c]);
                    } else {
                        root.Children[c] = null;
                    }
                }
            }
            root = null;
        }

        /// <summary>
        /// Converts one native scan node into a tree entry; every failure is swallowed, so a bad
        /// node is simply not added.
        /// </summary>
        public unsafe void NodetoPersonQuickScan(EvmeraNODE _DynamicNode, string _dynamicnodeName, System.IntPtr CurrentAddress) {
            try {
                EvmeraPerson node_p = new EvmeraPerson {
                    Name = _dynamicnodeName,
                    ullSize = _DynamicNode.ullSize,
                    IsChecked = false,
                    dwSelfNum = _DynamicNode.dwSelfNum,
                    dwParentNum = _DynamicNode.dwParentNum,
                    bStatus = _DynamicNode.bStatus,
                    pParent = new System.IntPtr((void*)_DynamicNode.pParent),
                    identity = 1,
                    CurrentAddress = CurrentAddress
                };
                // Zero-size entries with bStatus 2 or 3 take their dates from wCT; all other
                // entries use wAT.
                if (node_p.ullSize == 0 && (node_p.bStatus == 2 || node_p.bStatus == 3)) {
                    // A zero timestamp is shown as today's date in dd-MM-yyyy form instead of
                    // being converted.
                    if (_DynamicNode.wCT == 0) {
                        node_p.ModifiedDate = System.DateTime.Now.ToString("dd-MM-yyyy");
                    } else
                        node_p.ModifiedDate = EvmeraDatabase.setdatetime(_DynamicNode.wCT);
                    node_p.ActualDate = EvmeraDatabase.setActualdatetime(_DynamicNode.wCT);
                } else {
                    if (_DynamicNode.wAT == 0) {
                        node_p.ModifiedDate = System.DateTime.Now.ToString("dd-MM-yyyy");
                    } else
                        node_p.ModifiedDate = EvmeraDatabase.setdatetime(_DynamicNode.wAT);
                    node_p.ActualDate = EvmeraDatabase.setActualdatetime(_DynamicNode.wAT);
                }
                // The two placeholder names mark an empty result and never become tree entries.
                if (node_p != null && _dynamicnodeName != "No-QuickScan-DATA" && _dynamicnodeName != "No-DeepScan-DATA") {
                    // Entries with bStatus 7 or 3 are shown with size 0 whatever the native size
                    // was.
                    if (node_p.bStatus == 7 || node_p.bStatus == 3) {
                        node_p.ullSize = 0;
                    }
                    EvmeraPersonViewModel nodeViewModel = new EvmeraPersonViewModel(node_p);
                    // The "." entry is not added; its dwSelfNum is copied onto both branch roots,
                    // so later nodes whose parent carries that number match a branch root
                    // directly.
                    if (_dynamicnodeName == ".") {
                        _familyTree._quickscan[0].Children[1].dwSelfNum = _DynamicNode.dwSelfNum;
                        _familyTree._quickscan[0].Children[0].dwSelfNum = _DynamicNode.dwSelfNum;
                        Scan.GotNodeQS(true);
                        return;
                    }
                    // bStatus 0 or 2 goes to branch Children[0]; any other value, for example 3,
                    // goes to Children[1].
                    if (_DynamicNode.bStatus != 0 && _DynamicNode.bStatus != 2) {
                        ParentAddingQuickScan(_familyTree._quickscan[0].Children[1], nodeViewModel);
                    } else {
                        ParentAddingQuickScan(_familyTree._quickscan[0].Children[0], nodeViewModel);
                    }
                }
            } catch (System.Exception) {
            }
        }

        /// <summary>
        /// Attaches Temp2 under Parent when Parent is its direct parent; otherwise it searches
        /// Parent's descendants.
        /// </summary>
        private void ParentAddingQuickScan(EvmeraPersonViewModel Parent, EvmeraPersonViewModel Temp2) {
            // A node with no native parent pointer cannot be placed and is dropped.
            if (Temp2.pParent == System.IntPtr.Zero) {
                return;
            }
            try {
                // The parent's record is copied out of unmanaged memory, so pParent must still
                // point at a live EvmeraNODE.
                EvmeraNODE pNode = (EvmeraNODE)System.Runtime.InteropServices.Marshal.PtrToStructure(Temp2.pParent, typeof(EvmeraNODE));

                if (Parent.dwSelfNum == pNode.dwSelfNum) {
                    System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => {
                        Temp2._parent = Parent;
                        // Children of a branch root get a path of the drive name, the root's name
                        // and a trailing backslash.
                        Temp2.path = EvmeraGlobal.PathDriveName + "\\" + Parent.Name + "\\";
                        Parent.Children.Add(Temp2);
                        // The child count is written to both the model and the view model so they
                        // stay equal.
                        int cnt = Parent.Children.Count;
                        Parent._person.Count = cnt;
                        Parent.Count = cnt;
                        if (cnt > 0) {
                            // GlobalFiles is cleared first and may be set again by
                            // addingQuickScanchildren; its final value decides whether Parent
                            // shows as visible or hidden.
                            EvmeraGlobal.GlobalFiles = false;
                            addingQuickScanchildren(Parent, Parent._person._children);
                            if (EvmeraGlobal.GlobalFiles) {
                                Parent.IsVisibility = System.Windows.Visibility.Visible;
                            } else {
                                Parent.IsVisibility = System.Windows.Visibility.Hidden;
                            }
                            // The new node reaches nodeaddingqs only when its direct parent is the
                            // selected node.
                            if (Parent.IsSelected && Parent.dwSelfNum == Temp2.dwParentNum) {
                                nodeaddingqs(Temp2, Parent.dwSelfNum);
                            }
                        }
                        Scan.GotNodeQS(true);
                    }));
                } else
                if (Parent.Children != null)
                    SearchParentAndAddQuickScan(Parent.Children, Temp2);
            } catch (System.Exception) {
            }
        }

        /// <summary>
        /// Searches Temp depth first for Temp2's parent and attaches Temp2 to the first match.
        /// </summary>
        private void SearchParentAndAddQuickScan(System.Collections.ObjectModel.ObservableCollection<EvmeraPersonViewModel> Temp, EvmeraPersonViewModel Temp2) {
            try {
                lock (Temp) {
                    // Iterating a ToList snapshot keeps the loop valid if Temp is changed while it
                    // runs.
                    foreach (EvmeraPersonViewModel items in System.Linq.Enumerable.ToList(Temp)) {
                        EvmeraNODE pNode = (EvmeraNODE)System.Runtime.InteropServices.Marshal.PtrToStructure(Temp2.pParent, typeof(EvmeraNODE));

                        string p_name = System.Runtime.InteropServices.Marshal.PtrToStringAuto(pNode.pwcName);
                        if (items.dwSelfNum == pNode.dwSelfNum) {
                            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => {
                                Temp2._parent = items;
                                // The path grows one level per match, for example items.path
                                // "C:\Users\" and Name "Docs" give "C:\Users\Docs\".
                                Temp2.path = items.path + items.Name + "\\";
                                items.Children.Add(Temp2);
                                int cnt = items.Children.Count;
                                items._person.Count = cnt;
                                items.Count = cnt;
                                if (cnt > 0) {
                                    EvmeraGlobal.GlobalFiles = false;
                                    addingQuickScanchildren(items, items._person._children);
                                    if (EvmeraGlobal.GlobalFiles) {
                                        items.IsVisibility = System.Windows.Visibility.Visible;
                                    } else {
                                        items.IsVisibility = System.Windows.Visibility.Hidden;
                                    }
                                    if (items.IsSelected && items.dwSelfNum == Temp2.dwParentNum) {
                                        nodeaddingqs(Temp2, items.dwSelfNum);
                                    }
                                }
                                Scan.GotNodeQS(true);
                            }));
                            // The break ends only this level; callers higher in the recursion keep
                            // looping over their own remaining siblings.
                            break;
                        }
                        // A parent named "." is checked after the dwSelfNum test, so Temp2 goes
                        // under the first item in Temp whose number does not match, and no path is
                        // set.
                        if (p_name == ".") {
                            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => {
                                Temp2._parent = items;
                                items._children.Add(Temp2);
                                items.IsVisibility = System.Windows.Visibility.Hidden;
                                int cnt = items._children.Count;
                                if (cnt > 0) {
                                    EvmeraGlobal.GlobalFiles = false;
                                    addingQuickScanchildren(items, items._person._children);
                                    if (EvmeraGlobal.GlobalFiles) {
                                        items.IsVisibility = System.Windows.Visibility.Visible;
                                    } else {
                                        items.IsVisibility = System.Windows.Visibility.Hidden;
                                    }
                                    if (items.IsSelected && items.dwSelfNum == Temp2.dwParentNum) {
                                        nodeaddingqs(Temp2, items.dwSelfNum);
                                    }
                                }
                                Scan.GotNode(true);
                            }));
                            break;
                        }
                        // Recursion goes into _children before moving on to the next sibling.
                        if (items._children != null)
                            SearchParentAndAddQuickScan(items._children, Temp2);
                    }
                }
            } catch (System.Exception) {
            }
        }

        /// <summary>
        /// DoWork handler for a BackgroundWorker; callbackQS runs on the worker thread and its
        /// exceptions are swallowed.
        /// </summary>
        private void CallBackgroundQS(object sender, System.ComponentModel.DoWorkEventArgs e) {
            try {
                callbackQS();
            } catch (System.Exception) {
            }
        }

        /// <summary>
        /// Clears IsSelected on the first node at each level whose Name equals
        /// q_DeepScanNodes.Name. Because the break ends only the current level, matching names in
        /// other branches can be cleared too.
        /// </summary>
        public void QuickScanNodeSlectionChange(System.Collections.ObjectModel.ObservableCollection<EvmeraPersonViewModel> Temp) {
            try {
                foreach (EvmeraPersonViewModel items in Temp) {
                    if (items.Name == q_DeepScanNodes.Name) {
                        items.IsSelected = false;
                        break;
                    } else if (items.Children != null) {
                        QuickScanNodeSlectionChange(items.Children);
                    }
                }
            } catch (System.Exception) {
            }
        }

        /// <summary>
        /// LargeView takes precedence over PreviewView; both the preview and the default layout
        /// show ListViewQuick, and only LargeView hides it.
        /// </summary>
        public void ListViewQuickScanShow() {
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => {
                try {
                    if (EvmeraGlobal.LargeView) {
                        QuickScanLargeView.Visibility = System.Windows.Visibility.Visible;
                        PreviewPane.Visibility = System.Windows.Visibility.Collapsed;
                        ListViewQuick.Visibility = System.Windows.Visibility.Collapsed;
                        ListViewDeep.Visibility = System.Windows.Visibility.Collapsed;
                        ListViewDriveSelection.Visibility = System.Windows.Visibility.Collapsed;
                    } else if (EvmeraGlobal.PreviewView) {
                        QuickScanLargeView.Visibility = System.Windows.Visibility.Collapsed;
                        PreviewPane.Visibility = System.Windows.Visibility.Visible;
                        ListViewQuick.Visibility = System.Windows.Visibility.Visible;
                        ListViewDeep.Visibility = System.Windows.Visibility.Collapsed;
                        ListViewDriveSelection.Visibility = System.Windows.Visibility.Collapsed;
                    } else {
                        ListViewQuick.Visibility = System.Windows.Visibility.Visible;
                        QuickScanLargeView.Visibility = System.Windows.Visibility.Collapsed;
                        PreviewPane.Visibility = System.Windows.Visibility.Collapsed;
                        ListViewDeep.Visibility = System.Windows.Visibility.Collapsed;
                        ListViewDriveSelection.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    // The quick scan node details become the shared details before the quick scan
                    // state is reset.
                    EvmeraGlobal.GnodeDetails = EvmeraGlobal.qs_nodeDetails;
                    EvmeraGlobal.TreePagexaml.resetQUickSCan();
                } catch (System.Exception) {
                }
            }));
        }

        /// <summary>
        /// Copies a tree view model into a drive selection entry with Identity 1 and adds it to the
        /// large view list.
        /// </summary>
        public void DriveQuickscanNodeAdding(EvmeraPersonViewModel temp) {
            try {
                DriveSelectionNodes add = new DriveSelectionNodes {
                    Name = temp.Name,
                    ullSize = temp.ullSize,
                    dwSelfNum = temp.dwSelfNum,
                    IsChecked = temp.IsChecked,
                    SystemIcon = temp.SystemIcon,
                    path = temp.path,
                    ModifiedDate = temp.ModifiedDate,
                    bStatus = temp.bStatus,
                    Identity = 1,
                    CurrentAddress = temp.CurrentAddress
                };
                DriveSelectionViewModel drive_view_model = new DriveSelectionViewModel(add);
                // The collection change and the rebinding happen on the UI thread because the list
                // is bound to QuickScanLargeView.
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => {
                    _driveSelectionViewModel.ChildrenList.Add(drive_view_model);
                    QuickScanLargeView.DataContext = _driveSelectionViewModel;
                }));
                // In preview mode, if no entry is selected the loop ends with i equal to Count,
                // for example 3 with three entries; then the first entry is selected, but only
                // when it is named "Deleted Files".
                if (EvmeraGlobal.PreviewView) {
                    int i = 0;
                    for (i = 0; i < _driveSelectionViewModel.ChildrenList.Count; i++) {
                        if (_driveSelectionViewModel.ChildrenList[i].IsSelected) {
                            break;
                        }
                    }
                    if (i == _driveSelectionViewModel.ChildrenList.Count) {
                        if (_driveSelectionViewModel.ChildrenList[0].Name == "Deleted Files") {
                            _driveSelectionViewModel.ChildrenList[0].IsSelected = true;
                        }
                    }
                }
            } catch (System.Exception) {
            }
        }

        /// <summary>
        /// Divides by 1024 while the value is at least 1024; for example 1536 gives dblBytes 1.5
        /// and i 1, so "1.5 KB", and 500 stays "500 Bytes".
        /// </summary>
        private static string FormatBytes(ulong bytes) {
            string[] suffix = { "Bytes", "KB", "MB", "GB", "TB", "PB" };
            int i;
            double dblBytes = bytes;
            for (i = 0; i < suffix.Length && bytes >= 1024; i++, bytes /= 1024) {
                // dblBytes comes from the already truncated integer, so 1,600,000 gives 1562.5
                // after one step and then 1562 / 1024, shown as "1.53 MB".
                dblBytes = bytes / 1024.0;
            }
            return System.String.Format("{0:0.##} {1}", dblBytes, suffix[i]);
        }

        /// <summary>
        /// The deep scan runs only when stop has not been clicked, and its exceptions are
        /// swallowed.
        /// </summary>
        private void DeepScanWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {
            try {
                if (!EvmeraGlobal.StopClick) {
                    DeepScanProcess();
                }
            } catch (System.Exception) {
            }
        }

        private void DeepScanWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e) {
        }

        /// <summary>
        /// Ticks deep scan entries whose CurrentAddress is in TempSavingNodesHashSet and whose
        /// bStatus is 0 or 1, removing each matched address so the walk can stop once the set is
        /// empty. A ticked entry's own children are not visited. Each recursive call is a separate
        /// async call that is not awaited, so subtrees are handled in later dispatcher calls.
        /// </summary>
        public async void SetCheckChecked(DeepScanViewModel droot) {
            await System.Threading.Tasks.Task.Run(() => {
                // The task goes straight back to the UI thread, since the IsChecked changes touch
                // bound view models.
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => {
                    if (EvmeraGlobal.TempSavingNodesHashSet.Count == 0)
                        return;
                    if (droot.ChildrenDeep.Count > 0) {
                        for (int c = 0; c < droot.ChildrenDeep.Count; c++) {
                            if (EvmeraGlobal.TempSavingNodesHashSet.Contains(droot.ChildrenDeep[c].CurrentAddress) && (droot.ChildrenDeep[c].bStatus == 0 || droot.ChildrenDeep[c].bStatus == 1)) {
                                droot.ChildrenDeep[c].IsChecked = true;
                                EvmeraGlobal.TempSavingNodesHashSet.Remove(droot.ChildrenDeep[c].CurrentAddress);
                            } else
                                SetCheckChecked(droot.ChildrenDeep[c]);
                            if (EvmeraGlobal.TempSavingNodesHashSet.Count == 0)
                                return;
                        }
                    }
                }));
            });
        }
    }
}
