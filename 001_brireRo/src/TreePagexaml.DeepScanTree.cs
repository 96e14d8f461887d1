/*
 * Builds and maintains the deep-scan tree of this WPF page from native node structures.
 * NodetoPerson cleans a node's name and turns it into a DeepScanNodes data node and a
 * DeepScanViewModel. It then sends the pair to FirstNodeAdding for top-level entries, or to
 * ParentAdding for everything else. ParentAdding tries a direct match, then the folder cached in
 * EvmeraGlobal.TempLastInsterted, then the recursive SearchParentAndAdd. Each insertion raises
 * Count up the Parent chain and, when the receiving folder is selected, mirrors the node into the
 * deep list through nodeadding; collection changes run through the UI dispatcher. The remaining
 * methods rebuild the tree for a lost partition, restore checkboxes by address, and refill the
 * drive-selection list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace brireRo
{
    /// <summary>
    /// Interaction logic for TreePagexaml.xaml
    /// </summary>
    public partial class TreePagexaml : Page
    {
        /// <summary>
        /// CurrentAddress is the node's native address; later steps use it as the node's identity
        /// for duplicate checks and checkbox restoring. Any exception is swallowed after calling
        /// Scan.GotNode(true), so the caller is signalled even on failure.
        /// </summary>
        public unsafe void NodetoPerson(EvmeraNODE _DynamicNode, string _dynamicnodeName, IntPtr CurrentAddress)
        {
            try
            {
                // Each control character and each literal backslash sequence becomes a single "0".
                // The CRLF pair is replaced before lone CR and LF, so "a\r\nb" becomes "a0b"
                // rather than "a00b".
                if (_dynamicnodeName.Contains("\r\n"))
                {
                    _dynamicnodeName = _dynamicnodeName.Replace("\r\n", "0");
                }
                if (_dynamicnodeName.Contains("\\u"))
                {
                    _dynamicnodeName = _dynamicnodeName.Replace("\\u", "0");
                }
                if (_dynamicnodeName.Contains("\\t"))
                {
                    _dynamicnodeName = _dynamicnodeName.Replace("\\t", "0");
                }
                if (_dynamicnodeName.Contains("\\n"))
                {
                    _dynamicnodeName = _dynamicnodeName.Replace("\\n", "0");
                }
                if (_dynamicnodeName.Contains("\\r"))
                {
                    _dynamicnodeName = _dynamicnodeName.Replace("\\r", "0");
                }
                if (_dynamicnodeName.Contains("\t"))
                {
                    _dynamicnodeName = _dynamicnodeName.Replace("\t", "0");
                }
                if (_dynamicnodeName.Contains("\n"))
                {
                    _dynamicnodeName = _dynamicnodeName.Replace("\n", "0");
                }
                if (_dynamicnodeName.Contains("\r"))
                {
                    _dynamicnodeName = _dynamicnodeName.Replace("\r", "0");
                }

                // Identity 2 is the value the other deep-scan copies (nodeadding,
                // DriveDeepscanNodeAdding) also use, while the quick-scan copy in nodeaddingqs
                // uses 1.
                DeepScanNodes person = new DeepScanNodes { Name = _dynamicnodeName, ullSize = _DynamicNode.ullSize, IsChecked = false, dwSelfNum = _DynamicNode.dwSelfNum, dwParentNum = _DynamicNode.dwParentNum, pParent = (IntPtr)_DynamicNode.pParent, Identity = 2, CurrentAddress = CurrentAddress };
                // Native status 7 maps to 3, statuses 4 and 5 map to 0, and any other value is
                // kept. Later checks treat 0/1 as counted files and 2/3 as folders that make their
                // parent visible.
                if (_DynamicNode.bStatus == 7) person.bStatus = 3;
                else if (_DynamicNode.bStatus == 5 || _DynamicNode.bStatus == 4) person.bStatus = 0;
                else person.bStatus = _DynamicNode.bStatus;

                if (person.CurrentAddress == IntPtr.Zero) person.CurrentAddress = CurrentAddress;
                // Starts hidden; ParentAdding and SearchParentAndAdd later set a parent Visible
                // when it receives a status 2 or 3 child.
                person.IsVisibility = Visibility.Hidden;
                person.pPartInfo = _DynamicNode.pPartInfo;

                // A shell icon is looked up only for status 0/1 entries with a non-zero size and a
                // real name, not one of the three placeholder names. For example, a zero-size
                // status 0 entry gets the common folder image instead.
                if ((person.bStatus == 0 || person.bStatus == 1) && (person.Name != "No-DeepScan-DATA" && person.Name != "No-QuickScan-DATA" && person.Name != "EVMERA-WAIT") && person.ullSize != 0)
                {
                    person.SystemIcon = IconManager.GetLargeIcon(_dynamicnodeName, false, false);
                }
                else
                {
                    // A name containing "Lost Partition" gets the lost-partition image; every
                    // other non-file entry gets the folder image.
                    if (person.Name.Contains("Lost Partition"))
                        person.SystemIcon = EvmeraGlobal.CommonLostParitionImage;
                    else
                        person.SystemIcon = EvmeraGlobal.CommonFolderImage;
                }
                // Zero-size entries with status 2/3 take their date from wCT, and all others take
                // it from wAT. Whenever that word is 0, the shown modified date falls back to today
                // in dd-MM-yyyy.
                if (person.ullSize == 0 && (person.bStatus == 2 || person.bStatus == 3))
                {
                    if (_DynamicNode.wCT == 0)
                    {
                        person.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");

                    }
                    else
                        person.ModifiedDate = EvmeraDatabase.setdatetime(_DynamicNode.wCT);
                    // Unlike ModifiedDate, ActualDate is always computed from the word, even when
                    // it is 0.
                    person.ActualDate = EvmeraDatabase.setActualdatetime(_DynamicNode.wCT);

                }
                else
                {
                    if (_DynamicNode.wAT == 0)
                    {
                        person.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");

                    }
                    else
                        person.ModifiedDate = EvmeraDatabase.setdatetime(_DynamicNode.wAT);

                    person.ActualDate = EvmeraDatabase.setActualdatetime(_DynamicNode.wAT);
                }
                // This flag decides routing below: 1 goes under the root's first child, 2 under
                // its second, and anything else under the child with the same pPartInfo.
                person.IsThisRAWFolderFile = _DynamicNode.bIsThisRAWFolderFile;

                // Entries named with a placeholder end here: no view model is built and
                // Scan.GotNode is not called for them.
                if (person != null && _dynamicnodeName != "No-QuickScan-DATA" && _dynamicnodeName != "No-DeepScan-DATA")
                {
                    // Status 3 entries have their size cleared before the view model copies it, so
                    // they show a size of 0.
                    if (person.bStatus == 7 || person.bStatus == 3) person.ullSize = 0;
                    DeepScanViewModel temp2 = new DeepScanViewModel(person);
                    // NTP_ParentName and NTP_ParentNode are shared globals, reset here and filled
                    // from the parent structure only when pParent is non-null.
                    EvmeraGlobal.NTP_ParentName = "";
                    if (person.pParent != IntPtr.Zero)
                    {
                        EvmeraGlobal.NTP_ParentNode = (EvmeraNODE)Marshal.PtrToStructure(person.pParent, typeof(EvmeraNODE));
                        EvmeraGlobal.NTP_ParentName = Marshal.PtrToStringAuto(EvmeraGlobal.NTP_ParentNode.pwcName);
                    }
                    // An entry is top-level when it has no parent name, its parent is ".", or its
                    // parent is "Deep Scan" and matches the remembered nDSselfnum (or none is
                    // remembered yet). Example: with nDSselfnum 0, a "Lost and Found Files" entry
                    // with dwParentNum 12 sets nDSselfnum to 12. After that, "Deep Scan" parents
                    // whose number is not 12 go to ParentAdding instead.
                    if (EvmeraGlobal.NTP_ParentName == "" || EvmeraGlobal.NTP_ParentName == "." || (EvmeraGlobal.NTP_ParentName == "Deep Scan" && (EvmeraGlobal.nDSselfnum == person.dwParentNum || EvmeraGlobal.nDSselfnum == 0)))
                    {
                        if (person.Name.Contains("Lost and Found Files") && EvmeraGlobal.nDSselfnum == 0)
                        {
                            EvmeraGlobal.nDSselfnum = person.dwParentNum;
                        }

                        // The entry is appended directly under the single root, _quickscan[0].
                        FirstNodeAdding(EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0]._ChildrenDeep, temp2, EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0], person);

                    }
                    else
                    {
                        if (temp2.IsThisRAWFolderFile == 1)
                        {
                            ParentAdding(EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0].ChildrenDeep[0], temp2, person);
                        }
                        else if (temp2.IsThisRAWFolderFile == 2)
                        {
                            ParentAdding(EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0].ChildrenDeep[1], temp2, person);
                        }
                        else
                        {
                            // Indices 0 and 1 hold the two raw-flag groups, so the partition
                            // search starts at 2. The first child with an equal pPartInfo receives
                            // the node; if none matches, the node is not placed in the tree.
                            for (int i = 2; i < EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0].ChildrenDeep.Count; i++)
                            {
                                if (EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0].ChildrenDeep[i].pPartInfo == temp2.pPartInfo)
                                {
                                    ParentAdding(EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0].ChildrenDeep[i], temp2, person);
                                    break;
                                }
                            }
                        }
                    }

                    // Clears the shared parent structure so the next call does not see this node's
                    // parent.
                    EvmeraGlobal.NTP_ParentNode = new EvmeraNODE();
                    // Also called inside ParentAdding and SearchParentAndAdd on their success
                    // paths, so it can run more than once for one node.
                    Scan.GotNode(true);
                }
            }
            catch (Exception )
            {
                Scan.GotNode(true);
            }
        }
        /// <summary>
        /// Post-order recursion: each child's Count is first raised by its own subtree, then the
        /// parent adds its children's totals. Counts are added to, not reset, so each call
        /// increases them again. Example: A(0) over B(1) over leaf C(2) gives B 3, then A 3.
        /// </summary>
        public void UpdateChildrenCountforRawandTags(DeepScanViewModel Parent)
        {
            int count = Parent._ChildrenDeep.Count;
            int sum = 0;
            for (int i = 0; i < count; i++)
            {
                UpdateChildrenCountforRawandTags(Parent._ChildrenDeep[i]);
                sum += Parent._ChildrenDeep[i].Count;
            }
            Parent.Count += sum;
        }
        /// <summary>
        /// Walks from Parent up through each Parent link to the root and adds 1 to every ancestor,
        /// but only for status 0/1 children. Example: a file added three folders deep raises three
        /// Counts, while a status 2 folder raises none.
        /// </summary>
        public void UpdateChildrenCount(DeepScanViewModel Parent, DeepScanViewModel Children)
        {
            for (; Parent != null; Parent = Parent.Parent)
            {
                if (Children.bStatus == 0 || Children.bStatus == 1)
                {
                    Parent.Count += 1;
                }
            }
        }
        /// <summary>
        /// Runs on the UI thread because it changes bound collections. The root's underlying name
        /// is always forced to "Deep Scan", overwriting the view's name copied into it just before.
        /// </summary>
        public void FirstNodeAdding(ObservableCollection<DeepScanViewModel> Temp, DeepScanViewModel Temp2, DeepScanViewModel Parent, DeepScanNodes person)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(delegate ()
                {
                    // Links the view model to the root so later path and count walks end there.
                    Temp2._parent = Parent;
                    Temp2._parent._DeepScanNodes.Name = Temp2._parent.Name;
                    Temp2._parent._DeepScanNodes.Name = "Deep Scan";
                    // Top-level entries get just the drive name and a backslash as their path;
                    // deeper entries append their parent's name to it.
                    Temp2.path = EvmeraGlobal.PathDriveName + "\\";
                    Temp2.Fontweight = System.Windows.FontWeights.Bold;
                    // The view tree and the root's data node are both appended, keeping the two
                    // trees in step.
                    EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0].ChildrenDeep.Add(Temp2);
                    EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0]._DeepScanNodes.ChildrenDeep.Add(person);
                    // Incremented for every top-level entry, whatever its name.
                    LostPartitioncount++;
                    // The drive-selection list is updated at once only while it is visible;
                    // DriveSelectionview refills it otherwise.
                    if (ListViewDriveSelection.Visibility == Visibility.Visible)
                    {
                        DriveDeepscanNodeAdding(Temp2);
                    }
                }
                   );

            }
            catch (Exception e)
            {
                // Errors here are shown to the user instead of being swallowed like in the other
                // methods.
                MessageBox.Show(e.Message);
            }

        }
        /// <summary>
        /// Parent is one of the root's group children. Without a native parent pointer the node is
        /// dropped. The parent structure is read again from native memory and compared by
        /// dwSelfNum. Exceptions are swallowed.
        /// </summary>
        private void ParentAdding(DeepScanViewModel Parent, DeepScanViewModel Temp2, DeepScanNodes person)
        {
            if (Temp2.pParent == IntPtr.Zero) return;
            try
            {
                EvmeraNODE temp = (EvmeraNODE)Marshal.PtrToStructure(Temp2.pParent, typeof(EvmeraNODE));


                if (Parent.dwSelfNum == temp.dwSelfNum)
                {
                    Temp2._parent = Parent;
                    // Only one level deep here: drive name, then the group's name.
                    Temp2.path = EvmeraGlobal.PathDriveName + "\\" + Parent.Name + "\\";

                    Application.Current.Dispatcher.Invoke(delegate ()
                    {
                        Parent.ChildrenDeep.Add(Temp2);
                        Parent._DeepScanNodes._ChildrenDeep.Add(person);
                    }
                   );
                    // Counts are raised after the UI-thread add returns, then copied into the data
                    // node so both trees report the same Count.
                    UpdateChildrenCount(Parent, Temp2);
                    Parent._DeepScanNodes.Count = Parent.Count;
                    // A status 2 or 3 child makes its parent's expander visible.
                    if (Temp2.bStatus == 2 || Temp2.bStatus == 3) Parent.IsVisibility = Visibility.Visible;
                    if (Parent.Count > 0)
                    {

                        // Mirrors into the deep list only when this folder is the one currently
                        // selected and is the child's direct parent.
                        if (Parent.IsSelected && Parent.dwSelfNum == Temp2.dwParentNum)
                        {
                            nodeadding(Temp2, Parent.dwSelfNum);
                        }
                    }
                }
                else
                {
                    if (Parent._ChildrenDeep != null)
                    {
                        if (EvmeraGlobal.TempLastInsterted != null)
                        {
                            // The folder that last received a node in SearchParentAndAdd is tried
                            // before a full tree walk. It is used only if its dwSelfNum equals the
                            // child's dwParentNum and it is not a file (status other than 0/1).
                            if (EvmeraGlobal.TempLastInsterted.dwSelfNum == Temp2.dwParentNum && EvmeraGlobal.TempLastInsterted.bStatus != 0 && EvmeraGlobal.TempLastInsterted.bStatus != 1)
                            {
                                Application.Current.Dispatcher.Invoke(delegate ()
                                {
                                    Temp2._parent = EvmeraGlobal.TempLastInsterted;
                                    // The cached folder's own path plus its name gives the child's
                                    // path, e.g. "D:\A\" and "B" give "D:\A\B\".
                                    Temp2.path = EvmeraGlobal.TempLastInsterted.path + EvmeraGlobal.TempLastInsterted.Name + "\\";
                                    EvmeraGlobal.TempLastInsterted.ChildrenDeep.Add(Temp2);
                                    EvmeraGlobal.TempLastInsterted._DeepScanNodes._ChildrenDeep.Add(person);
                                    if (Temp2.bStatus == 2 || Temp2.bStatus == 3) EvmeraGlobal.TempLastInsterted.IsVisibility = Visibility.Visible;
                                    // Records the cached folder's own parent number, not the
                                    // child's.
                                    EvmeraGlobal.nLastInstertedFolder = EvmeraGlobal.TempLastInsterted.dwParentNum;
                                }
                                );
                                // File totals are raised only here and in SearchParentAndAdd, for
                                // status 0/1 entries with a size and a real name.
                                if ((Temp2.bStatus == 0 || Temp2.bStatus == 1) && (Temp2.Name != "No-DeepScan-DATA" && Temp2.Name != "No-QuickScan-DATA" && Temp2.Name != "EVMERA-WAIT") && Temp2.ullSize != 0)
                                {
                                    Scan.DeepScanFilecount++;
                                    Scan.DeepScanFileSize += Temp2.ullSize;
                                }

                                UpdateChildrenCount(EvmeraGlobal.TempLastInsterted, Temp2);
                                EvmeraGlobal.TempLastInsterted._DeepScanNodes.Count = EvmeraGlobal.TempLastInsterted.Count;
                                if (EvmeraGlobal.TempLastInsterted.Count > 0)
                                {
                                    if (EvmeraGlobal.TempLastInsterted.IsSelected && EvmeraGlobal.TempLastInsterted.dwSelfNum == Temp2.dwParentNum)
                                    {
                                        nodeadding(Temp2, EvmeraGlobal.TempLastInsterted.dwSelfNum);
                                    }
                                }
                                Scan.GotNode(true);
                            }
                            else
                            {
                                // Without a matching cached folder, the whole subtree under this
                                // group is searched recursively.
                                SearchParentAndAdd(Parent._ChildrenDeep, Temp2, person);
                            }
                        }
                        else
                        {
                            SearchParentAndAdd(Parent._ChildrenDeep, Temp2, person);
                        }
                    }
                }

            }
            catch (Exception )
            {
            }
        }
        private void UpdateCountUptoRoot(DeepScanViewModel CurrentNode)
        {
            for (; CurrentNode != null; CurrentNode = CurrentNode.Parent)
            {

            }
        }
        /// <summary>
        /// Depth-first search for the item whose dwSelfNum equals the native parent's dwSelfNum.
        /// The collection is locked and walked over a ToList snapshot, so adds made through the
        /// dispatcher do not disturb the enumeration. Callers must ensure Temp2.pParent is
        /// non-zero, as ParentAdding does.
        /// </summary>
        private void SearchParentAndAdd(ObservableCollection<DeepScanViewModel> Temp, DeepScanViewModel Temp2, DeepScanNodes person)
        {
            try
            {
                lock (Temp)
                {

                    foreach (var items in Temp.ToList())
                    {
                        {
                            // The parent structure is read again for every item visited.
                            EvmeraNODE temp = (EvmeraNODE)Marshal.PtrToStructure(Temp2.pParent, typeof(EvmeraNODE));
                            int count = 0;


                            if (items.dwSelfNum == temp.dwSelfNum)
                            {
                                var isNew = true;


                                // A child already holding the same CurrentAddress is treated as a
                                // duplicate. Only the matched folder's direct children are
                                // checked.
                                foreach (var child in items.ChildrenDeep.ToList())
                                {

                                    if (Temp2.CurrentAddress == child.CurrentAddress)
                                    {
                                        isNew = false;
                                        break;
                                    }

                                }
                                if (isNew)
                                {
                                    Application.Current.Dispatcher.Invoke(delegate ()
                                    {
                                        Temp2._parent = items;
                                        Temp2.path = items.path + items.Name + "\\";
                                        items.ChildrenDeep.Add(Temp2);
                                        items._DeepScanNodes._ChildrenDeep.Add(person);
                                        if (Temp2.bStatus == 2 || Temp2.bStatus == 3) items.IsVisibility = Visibility.Visible;
                                        // Caches the receiving folder so ParentAdding can try it
                                        // first for the next node.
                                        EvmeraGlobal.TempLastInsterted = items;

                                        if ((Temp2.bStatus == 0 || Temp2.bStatus == 1) && (Temp2.Name != "No-DeepScan-DATA" && Temp2.Name != "No-QuickScan-DATA" && Temp2.Name != "EVMERA-WAIT") && Temp2.ullSize != 0)
                                        {
                                            Scan.DeepScanFilecount++;
                                            Scan.DeepScanFileSize += Temp2.ullSize;
                                        }

                                    }
                                    );

                                    // Raises Count on the folder and every ancestor, then copies
                                    // the folder's total into its data node.
                                    UpdateChildrenCount(items, Temp2);
                                    items._DeepScanNodes.Count = items.Count;
                                    count = items.Count;

                                    if (count > 0)
                                    {
                                        // Mirrors into the deep list only when this folder is
                                        // currently selected and is the child's direct parent.
                                        if (items.IsSelected && items.dwSelfNum == Temp2.dwParentNum)
                                        {

                                            nodeadding(Temp2, items.dwSelfNum);
                                        }
                                    }

                                }

                                // Runs on every match, including when the child was a duplicate
                                // and nothing was added.
                                Scan.GotNode(true);
                                // Ends only the current level's loop; recursive callers higher up
                                // go on scanning their remaining siblings.
                                break;
                            }
                        }

                        // drill down to the next level
                        if (items._ChildrenDeep != null) SearchParentAndAdd(items._ChildrenDeep, Temp2, person);

                    }
                }
            }
            catch (Exception )
            {
            }

        }
        /// <summary>
        /// Resets the shared deep-scan file totals before a tree is rebuilt.
        /// </summary>
        public void ResetDeepFileCountadndSize()
        {
            Scan.DeepScanFilecount = 0;
            Scan.DeepScanFileSize = 0;
        }

        /// <summary>
        /// The file totals are reset first. The whole lost-partition tree is built from db before
        /// db.Deinitialize runs. The model is then replaced, retained checkboxes are restored on
        /// it, and it is bound on the UI thread.
        /// </summary>
        public void DeepScanLostPartitionStatic(EvmeraNODE LostPartion)
        {

            ResetDeepFileCountadndSize();
            DeepScanNodes LostPartitionTreeNode = db.GetDeepScanTree(LostPartion, null);
            db.Deinitialize();
            EvmeraGlobal.TreePagexaml._familyTreeDeepSCan = new DeepScanFamilyModel(LostPartitionTreeNode);
            RetainCheckboxforDeepScan(_familyTreeDeepSCan);



            Application.Current.Dispatcher.Invoke(delegate ()
            {
                // The binding and the GotLostPartitionStatictree flag change together on the UI
                // thread, after the new model is ready.
                TreeViewD.Secondtree.DataContext = EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan;
                EvmeraGlobal.GotLostPartitionStatictree = false;
            }
             );

        }

        /// <summary>
        /// ToList copies the retained addresses, so matches can be removed from the copy without
        /// changing the source collection.
        /// </summary>
        public void RetainCheckboxforDeepScan(DeepScanFamilyModel LostPrtitionRoot)
        {

            EvmeraGlobal.DeepScanCheckBoxRetainList = EvmeraGlobal.DeepScanCheckBoxRetain.ToList();
            // Only the first root's children and their descendants are visited.
            RetainCheckTrue(LostPrtitionRoot.QuickScan[0].ChildrenDeep);



        }
        /// <summary>
        /// Recursive walk: each node whose CurrentAddress is in the list is checked, and that
        /// address is removed. So if two nodes share an address, only the first one reached is
        /// checked.
        /// </summary>
        public void RetainCheckTrue(ObservableCollection<DeepScanViewModel> LostPrtitionTree)
        {
            lock (LostPrtitionTree)
            {

                foreach (var items in LostPrtitionTree.ToList())
                {

                    if (EvmeraGlobal.DeepScanCheckBoxRetainList.Contains(items.CurrentAddress))
                    {
                        items.IsChecked = true;
                        EvmeraGlobal.DeepScanCheckBoxRetainList.Remove(items.CurrentAddress);

                    }


                    if (items._ChildrenDeep != null) RetainCheckTrue(items._ChildrenDeep);
                }
            }

        }
        /// <summary>
        /// Quick-scan counterpart of nodeadding: copies the view model into an EvmeraPerson with
        /// identity 1 and appends a new ViewModel to _familyTreeList on the UI thread. Errors are
        /// swallowed.
        /// </summary>
        public void nodeaddingqs(EvmeraPersonViewModel temp, uint ParentNum)
        {
            try
            {
                EvmeraPerson person = new EvmeraPerson { Name = temp.Name, ullSize = temp.ullSize, dwSelfNum = temp.dwSelfNum, dwParentNum = temp.dwParentNum, IsChecked = temp.IsChecked, SystemIcon = temp.SystemIcon, ModifiedDate = temp.ModifiedDate, ActualDate = temp.ActualDate, identity = 1, path = temp.path, CurrentAddress = temp.CurrentAddress, bStatus = temp.bStatus };
                var viewModel = new ViewModel(person);
                Application.Current.Dispatcher.Invoke(delegate ()
                {
                    _familyTreeList.ChildrenList.Add(viewModel);
                }
                );
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Copies a deep-scan view model into a new DeepScanNodes and ViewModelDeep and appends
        /// both to _dsfamilyTreeList. The view list and its data node are appended together on the
        /// UI thread.
        /// </summary>
        public void nodeadding(DeepScanViewModel temp, uint ParentNum)
        {
            try
            {
                DeepScanNodes person = new DeepScanNodes { Name = temp.Name, CurrentAddress=temp.CurrentAddress, ullSize = temp.ullSize, dwSelfNum = temp.dwSelfNum, dwParentNum = temp.dwParentNum, IsChecked = temp.IsChecked, SystemIcon = temp.SystemIcon, ModifiedDate = temp.ModifiedDate, ActualDate = temp.ActualDate, Identity = 2, path = temp.path, bStatus = temp.bStatus };

                if (person.CurrentAddress == IntPtr.Zero) person.CurrentAddress = temp.CurrentAddress;
                var viewModel = new ViewModelDeep(person);
                Application.Current.Dispatcher.Invoke(delegate ()
                {
                    _dsfamilyTreeList.ChildrenList.Add(viewModel);
                    _dsfamilyTreeList._DeepScanNodes._ChildrenDeep.Add(person);


                }
                );
                person = null;
                viewModel = null;
                // A full garbage collection is forced after every node added this way.
                GC.Collect();
            }
            catch (Exception )
            {
            }
        }
        /// <summary>
        /// Count is read once before the loop. Only the given level is added; the method does not
        /// recurse into children.
        /// </summary>
        public void DriveListDeepscanNodes(ObservableCollection<DeepScanViewModel> DeepScanNodes)
        {

            try
            {
                int count = DeepScanNodes.Count();
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {

                        DriveDeepscanNodeAdding(DeepScanNodes[i]);

                    }
                }
            }
            catch (Exception )
            {
            }
        }
        public void DriveDeepscanNodeAdding(DeepScanViewModel temp)
        {
            try
            {
                // Copies the deep-scan view model's display fields into a drive-selection node
                // with Identity 2.
                DriveSelectionNodes person = new DriveSelectionNodes { Name = temp.Name, ullSize = temp.ullSize, dwSelfNum = temp.dwSelfNum, IsChecked = temp.IsChecked, SystemIcon = temp.SystemIcon, Identity = 2, path = temp.path, ModifiedDate = temp.ModifiedDate, ActualDate = temp.ActualDate, bStatus = temp.bStatus, CurrentAddress = temp.CurrentAddress };
                var viewModel = new DriveSelectionViewModel(person);
                Application.Current.Dispatcher.Invoke(delegate ()
                {
                    _driveSelectionViewModel.ChildrenList.Add(viewModel);
                    // The large view's DataContext is assigned again on every add.
                    QuickScanLargeView.DataContext = _driveSelectionViewModel;
                }
                );
            }
            catch (Exception )
            {
            }
        }
        /// <summary>
        /// Runs on the UI thread. It picks one of three layouts (large view, preview with list, or
        /// list only), re-runs any active selection, then clears and refills the drive-selection
        /// list from the top levels of both trees.
        /// </summary>
        public void DriveSelectionview()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(delegate ()
                {
                    if (EvmeraGlobal.LargeView)
                    {
                        QuickScanLargeView.Visibility = Visibility.Visible;
                        PreviewPane.Visibility = Visibility.Hidden;
                        ListViewQuick.Visibility = Visibility.Hidden;
                        ListViewDeep.Visibility = Visibility.Hidden;
                        ListViewDriveSelection.Visibility = Visibility.Hidden;
                    }
                    else if (EvmeraGlobal.PreviewView)
                    {
                        QuickScanLargeView.Visibility = Visibility.Hidden;
                        PreviewPane.Visibility = Visibility.Visible;


                        ListViewQuick.Visibility = Visibility.Hidden;
                        ListViewDriveSelection.Visibility = Visibility.Visible;
                        ListViewDeep.Visibility = Visibility.Hidden;
                    }
                    else
                    {

                        ListViewQuick.Visibility = Visibility.Hidden;
                        QuickScanLargeView.Visibility = Visibility.Hidden;
                        PreviewPane.Visibility = Visibility.Hidden;
                        ListViewDeep.Visibility = Visibility.Hidden;
                        ListViewDriveSelection.Visibility = Visibility.Visible;
                    }
                    // When DeepScanNodes is set and selected, its selection handler is run again
                    // over the deep tree's top level.
                    if (DeepScanNodes != null)
                    {
                        if (DeepScanNodes.IsSelected)
                        {
                            DeepScanNodeSlectionChange(EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0]._ChildrenDeep);
                        }
                    }
                    // The same is done for the quick-scan tree through q_DeepScanNodes.
                    if (q_DeepScanNodes != null)
                    {
                        if (q_DeepScanNodes.IsSelected)
                        {
                            QuickScanNodeSlectionChange(_familyTree._quickscan[0]._children);
                        }
                    }
                    if (_driveSelectionViewModel != null)
                    {

                        int count = _driveSelectionViewModel.ChildrenList.Count();
                        if (count > 0)
                        {
                            // The list is cleared before refilling so entries are not duplicated
                            // on repeated calls.
                            _driveSelectionViewModel.ChildrenList.Clear();
                        }
                    }
                    // Quick-scan top-level entries are added before deep-scan ones, and each tree
                    // is used only when its model exists.
                    if (_familyTree != null) DriveListQuickScanNodes(_familyTree._quickscan[0].Children);
                    if (_familyTreeDeepSCan != null) DriveListDeepscanNodes(_familyTreeDeepSCan._quickscan[0]._ChildrenDeep);
                }
                    );
            }
            catch (Exception )
            {
            }

        }
    }
}
