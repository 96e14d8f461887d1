/*
 * Keeps the page's quick-scan, deep-scan, search and path lists in step with shared state held in
 * EvmeraGlobal. The two reset methods rebuild a view model from the global node list through db,
 * then either sort it by the active column or bind it on the dispatcher to the large view or the
 * matching list view, and in detail-with-preview mode select the first visible row. PreviewUpdate
 * fills the preview window from whichever list its launch flags point at and selects the row at a
 * given address. The category checkbox handlers mirror each choice into advancefiltertab, call its
 * filterboolvalueUpdate, and then re-run the quick or deep selection update for the folder now
 * shown. Most public and handler methods wrap their body in a catch that discards the exception,
 * so a failure leaves the work part-done with no report.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Threading;
using System.Linq;
using System.Collections.ObjectModel;


namespace brireRo
{
    public partial class TreePagexaml : Page
    {
        #region Custom Function

        /// <summary>
        /// Looks for the first child whose dwSelfNum and Name both equal those of person, and stops
        /// there whether or not that child is selected. Only a selected match sets the shared
        /// GotNode flag. GotNode is never cleared here, so once set it stays set across calls until
        /// other code clears it.
        /// </summary>
        public void DeepScanListviewUpdationCheck(ObservableCollection<DeepScanViewModel> _ChildrenDeepT, DeepScanNodes person)
        {
            try
            {
                foreach (DeepScanViewModel NewNode in _ChildrenDeepT)
                {
                    if (NewNode.dwSelfNum == person.dwSelfNum && NewNode.Name == person.Name)
                    {
                        if (NewNode.IsSelected)
                        {
                            NewNode.IsSelected = true;
                            GotNode = true;
                        }

                        break;
                    }
                    // This check runs after a non-matching child. If GotNode was already true on
                    // entry, the loop stops after the first child without looking further.
                    if (GotNode)
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same search as DeepScanListviewUpdationCheck, over quick-scan view models. The first
        /// child matching person's dwSelfNum and Name ends the loop, and GotNode is set only if
        /// that child is selected.
        /// </summary>
        public void QuickListviewUpdationCheck(ObservableCollection<EvmeraPersonViewModel> _ChildrenDeepT, EvmeraPerson person)
        {
            try
            {
                foreach (EvmeraPersonViewModel NewNode in _ChildrenDeepT)
                {
                    if (NewNode.dwSelfNum == person.dwSelfNum && NewNode.Name == person.Name)
                    {
                        if (NewNode.IsSelected)
                        {
                            NewNode.IsSelected = true;
                            GotNode = true;
                        }

                        break;
                    }
                    if (GotNode)
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Selects the first child whose Name is exactly "Deleted Files", using case-sensitive
        /// equality. Any later child of that name is left alone, and an empty collection changes
        /// nothing.
        /// </summary>
        public void ForFilterSelection(ObservableCollection<EvmeraPersonViewModel> _ChildrenDeepT)
        {
            try
            {
                foreach (EvmeraPersonViewModel NewNode in _ChildrenDeepT)
                {
                    if (NewNode.Name == "Deleted Files")
                    {
                        NewNode.IsSelected = true;
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds the quick-scan file list from EvmeraGlobal.GnodeDetails. The order matters: a
        /// default selection is made first so the preview has a node, then _familyTreeList is
        /// replaced, then it is sorted or bound, and only then is the first visible row chosen for
        /// the preview pane.
        /// </summary>
        public void resetQUickSCan()
        {
            try
            {

                // The default selection is only made when the preview is shown. An empty
                // GnodeDetails skips it, since there would be no node 0 to select.
                if (EvmeraGlobal.GnodeDetails.Count != 0 && EvmeraGlobal.PreviewView)
                {

                    // After the loop, i is the index of the first selected node, or Count when
                    // none is selected. Example: with three nodes and none selected, i ends at 3,
                    // so node 0 is selected and previewed.
                    int i = 0;
                    for (i = 0; i < EvmeraGlobal.GnodeDetails.Count; i++)
                    {
                        if (EvmeraGlobal.GnodeDetails[i].IsSelected)
                        {
                            break;
                        }
                    }
                    if (i == EvmeraGlobal.GnodeDetails.Count)
                    {
                        EvmeraGlobal.GnodeDetails[0].IsSelected = true;
                        PreviewUpdateQuick(EvmeraGlobal.GnodeDetails[0]);

                    }
                }

                // A new view model is built on each call, so any earlier _familyTreeList and its
                // row selection are dropped. The sorts and bindings below all act on this new
                // object.
                EvmeraPerson RightTreeNodeDetail = db.RightTree(EvmeraGlobal.GnodeDetails);
                this._familyTreeList = new ViewModel(RightTreeNodeDetail);

                // The sort helpers bind ListViewQuick themselves, so sorting is only done while
                // the large view is hidden. With the large view shown, the list is bound unsorted
                // in the else branch.
                if (listViewSortCol == HeaderDateGridviewQS && QuickScanLargeView.Visibility != Visibility.Visible)
                {
                    SortDateQuickNodes(_familyTreeList);
                }
                else if (listViewSortCol == HeaderSizeDataGridView && QuickScanLargeView.Visibility != Visibility.Visible)
                {
                    SortSizeQuickNodes(_familyTreeList);
                }
                else
                {

                    // Invoke runs the binding synchronously on the UI thread, so the DataContext
                    // is set before the preview step below walks _familyTreeList.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (QuickScanLargeView.Visibility == Visibility.Visible)
                        {
                            QuickScanLargeView.DataContext = this._familyTreeList;
                        }
                        else
                            this.ListViewQuick.DataContext = this._familyTreeList;
                    });
                }
                // The preview pane is hidden first and shown again only if a row with IsVisibility
                // Visible exists. That row becomes selected; rows before it lose any selection,
                // while rows after it are left as they were. Example: rows [collapsed and
                // selected, visible] end as [unselected, selected], with the pane shown.
                if (EvmeraGlobal.DetailView && EvmeraGlobal.PreviewView)
                {
                    PreviewPane.Visibility = System.Windows.Visibility.Collapsed;
                    foreach (ViewModel v in _familyTreeList.ChildrenList)
                    {
                        if (v.IsVisibility == System.Windows.Visibility.Visible)
                        {
                            v.IsSelected = true;

                            PreviewPane.Visibility = System.Windows.Visibility.Visible;
                            break;
                        }
                        if (v.IsSelected)
                            v.IsSelected = false;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reorders _familyTreeList by ullSize in the direction of listViewSortAdorner and binds it
        /// to ListViewQuick. It does nothing unless the size header is the active sort column.
        /// </summary>
        private void SortSizeQuickNodes(ViewModel node)
        {
            if (listViewSortCol == HeaderSizeDataGridView)
            {
                // Children are copied out before the list is cleared. This is needed because the
                // sorted result is written back into _familyTreeList, which is the same node the
                // caller passes in.
                ObservableCollection<ViewModel> Nodes = new ObservableCollection<ViewModel>();
                for (int i = 0; i < node.ChildrenList.Count; i++)
                {
                    Nodes.Add(node.ChildrenList[i]);
                }

                ObservableCollection<ViewModel> tempcollection = null;

                if (listViewSortAdorner.Direction == ListSortDirection.Ascending)
                {

                    // LINQ OrderBy is a stable sort, so files of equal ullSize keep their earlier
                    // relative order.
                    tempcollection = new ObservableCollection<ViewModel>(Nodes.OrderBy(V => V._person.ullSize));
                }
                else
                {
                    tempcollection = new ObservableCollection<ViewModel>(Nodes.OrderByDescending(V => V._person.ullSize));
                }
                // The sorted collection is fully built before Clear runs. The existing
                // ChildrenList instance is refilled rather than replaced, so anything bound to it
                // receives the ObservableCollection reset and add notifications.
                _familyTreeList.ChildrenList.Clear();
                for (int i = 0; i < tempcollection.Count; i++)
                {
                    _familyTreeList.ChildrenList.Add(tempcollection[i]);
                }

                ListViewQuick.DataContext = _familyTreeList;
            }
        }

        /// <summary>
        /// Same steps as SortSizeQuickNodes, keyed on ModifiedDate parsed as a date. It runs only
        /// when the quick-scan date header is the active sort column.
        /// </summary>
        private void SortDateQuickNodes(ViewModel node)
        {
            if (listViewSortCol == HeaderDateGridviewQS)
            {
                ObservableCollection<ViewModel> Nodes = new ObservableCollection<ViewModel>();
                for (int i = 0; i < node.ChildrenList.Count; i++)
                {
                    Nodes.Add(node.ChildrenList[i]);
                }

                ObservableCollection<ViewModel> tempcollection = null;

                // ModifiedDate strings are parsed with the fixed en-IN culture rules rather than
                // the current user's culture, so the resulting order does not depend on the
                // machine's regional settings.
                CultureInfo Cultures = new CultureInfo("en-IN");
                if (listViewSortAdorner.Direction == ListSortDirection.Ascending)
                {
                    // A string that cannot be parsed makes Convert.ToDateTime throw while
                    // tempcollection is being built, which is before ChildrenList is cleared, so
                    // the list keeps its old contents. A null string converts to DateTime.MinValue
                    // and sorts first in ascending order.
                    tempcollection = new ObservableCollection<ViewModel>(Nodes.OrderBy(V => Convert.ToDateTime(V._person.ModifiedDate, Cultures)));
                }
                else
                {
                    tempcollection = new ObservableCollection<ViewModel>(Nodes.OrderByDescending(V => Convert.ToDateTime(V._person.ModifiedDate, Cultures)));

                }
                _familyTreeList.ChildrenList.Clear();
                for (int i = 0; i < tempcollection.Count; i++)
                {
                    _familyTreeList.ChildrenList.Add(tempcollection[i]);
                }

                ListViewQuick.DataContext = _familyTreeList;
            }
        }

        /// <summary>
        /// Refreshes pathViewModel's entries from the list that EvmeraDatabase.TopPath builds out
        /// of CurrentItemPathList. With TopPathValue false the entries are replaced; with it true
        /// they are kept, and only their visibility changes.
        /// </summary>
        public void UpdateTopPath(List<EvmeraPathPerson> CurrentItemPathList)
        {
            try
            {
                EvmeraPathPerson RightPathNodeDetail = EvmeraDatabase.TopPath(CurrentItemPathList);
                PathViewModel Model = new PathViewModel(RightPathNodeDetail);
                int EntryCount = Model.ChildrenList.Count();
                int ModelChildrenCounts = Model.ChildrenList.Count();
                if (!EvmeraGlobal.TopPathValue)
                {
                    pathViewModel.ChildrenList.Clear();
                    for (int i = 0; i < EntryCount; i++)
                    {
                        pathViewModel._childrenList.Add(Model.ChildrenList[i]);
                    }
                }
                else
                {
                    // Each existing entry is compared by Name against every entry of Model. A
                    // match sets it Visible and stops the inner loop; otherwise the last mismatch
                    // leaves it Collapsed. Example: entries [A, B] against Model [B] end as A
                    // collapsed and B visible. If Model is empty, the inner loop never runs and
                    // every entry keeps its current visibility.
                    EntryCount = pathViewModel._childrenList.Count();
                    ModelChildrenCounts = Model.ChildrenList.Count();
                    for (int i = 0; i < EntryCount; i++)
                    {
                        for (int j = 0; j < ModelChildrenCounts; j++)
                        {
                            if (Model._childrenList[j].Name == pathViewModel.ChildrenList[i].Name)
                            {
                                pathViewModel._childrenList[i].IsVisibility = Visibility.Visible;
                                break;
                            }
                            else
                            {
                                pathViewModel._childrenList[i].IsVisibility = Visibility.Collapsed;
                            }
                        }
                    }

                }
                // Clearing the flag means the next call replaces the list unless something sets
                // TopPathValue again first. If an exception is thrown above, this line is skipped
                // and the flag stays as it was.
                EvmeraGlobal.TopPathValue = false;
            }

            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Starts a BackgroundWorker whose DoWork runs update() on a thread-pool thread, so call()
        /// returns at once. No completion or progress handler is attached here.
        /// </summary>
        public void call()
        {
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
            worker.DoWork += qs_LoadThumbnailsThread_DoWork;
            worker.RunWorkerAsync();
        }

        void qs_LoadThumbnailsThread_DoWork(object sender, DoWorkEventArgs e)
        {
            update();
        }

        public void update()
        {

        }

        /// <summary>
        /// Adds one shared ViewModel named "AddFolder" to ThumbnailsNode.ChildrenList 1051 times,
        /// since i runs from 0 to 1050 inclusive. Every added row is therefore the same instance.
        /// </summary>
        public void ForTesting(ViewModel ThumbnailsNode)
        {
            EvmeraPerson RightTBImageNodeDetail = new EvmeraPerson();
            RightTBImageNodeDetail.Name = "AddFolder";

            ViewModel vm = new ViewModel(RightTBImageNodeDetail);
            for (int i = 0; i <= 1050; i++)
            {
                // The sleep blocks the calling thread for 10 ms per item, about 10.5 s in total.
                // Each Add is queued with BeginInvoke, so the collection is only changed on the UI
                // thread. If this method itself runs on the UI thread, the queued adds can only
                // run after the whole loop ends.
                Thread.Sleep(10);
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    ThumbnailsNode.ChildrenList.Add(vm);

                }));
            }
        }

        /// <summary>
        /// Fills the preview window and selects the row whose CurrentAddress equals CurAdd.
        /// DS_PreviewLaunched is tested before QS_PreviewLaunched, so the deep-scan list wins when
        /// both are set; with neither set, the global search results are used. The whole body runs
        /// synchronously on the UI thread through Dispatcher.Invoke, because it touches controls of
        /// Preview_Window.
        /// </summary>
        public void PreviewUpdate(IntPtr CurAdd)
        {
            try
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (EvmeraGlobal.DS_PreviewLaunched)
                        {
                            // previewableCount is the number of previewable items, meaning those
                            // whose Size is neither "0.00 bytes" nor empty, and it is shown as the
                            // count in the preview window.
                            int previewableCount = 0; int j = 0;
                            foreach (ViewModelDeep i in this._dsfamilyTreeList.ChildrenList)
                            {
                                if (i.Size != "0.00 bytes" && i.Size != "")
                                {
                                    previewableCount++;
                                }
                            }
                            // The count label is set before the list box is bound, and it counts
                            // only previewable rows, even though the list box is bound to the
                            // whole deep-scan list.
                            EvmeraGlobal.Preview_Window.CountSelecteditem.Content = previewableCount.ToString();

                            EvmeraGlobal.Preview_Window.ImageListbox.DataContext = this._dsfamilyTreeList;

                            // j counts every row, previewable or not, and stops at the first
                            // previewable row whose address is CurAdd, so it is an index into the
                            // full ChildrenList. Example: three rows, the first with Size "0.00
                            // bytes", and CurAdd on the third row give j = 2, while the count
                            // shown is also 2.
                            foreach (ViewModelDeep i in this._dsfamilyTreeList.ChildrenList)
                            {
                                if (i.Size != "0.00 bytes" && i.Size != "")
                                {
                                    if (CurAdd == i.CurrentAddress)
                                    {
                                        break;
                                    }
                                }
                                j++;
                            }
                            // SelectedItem and SelectedValue are both set to the same row. The
                            // list box then takes focus and scrolls that row into view.
                            EvmeraGlobal.Preview_Window.ImageListbox.SelectedItem = this._dsfamilyTreeList.ChildrenList[j];
                            EvmeraGlobal.Preview_Window.ImageListbox.SelectedValue = this._dsfamilyTreeList.ChildrenList[j];
                            EvmeraGlobal.Preview_Window.ImageListbox.Focus();
                            EvmeraGlobal.Preview_Window.ImageListbox.ScrollIntoView(EvmeraGlobal.Preview_Window.ImageListbox.SelectedValue);
                        }
                        else if (EvmeraGlobal.QS_PreviewLaunched)
                        {

                            // Same steps as the deep-scan branch, over _familyTreeList.
                            int previewableCount = 0; int j = 0;
                            foreach (ViewModel i in this._familyTreeList.ChildrenList)
                            {
                                if (i.Size != "0.00 bytes" && i.Size != "")
                                {
                                    previewableCount++;
                                }
                            }
                            EvmeraGlobal.Preview_Window.CountSelecteditem.Content = previewableCount.ToString();

                            EvmeraGlobal.Preview_Window.ImageListbox.DataContext = this._familyTreeList;

                            foreach (ViewModel i in this._familyTreeList.ChildrenList)
                            {
                                if (i.Size != "0.00 bytes" && i.Size != "")
                                {
                                    if (CurAdd == i.CurrentAddress)
                                    {
                                        break;
                                    }
                                }
                                j++;
                            }
                            EvmeraGlobal.Preview_Window.ImageListbox.SelectedItem = this._familyTreeList.ChildrenList[j];
                            EvmeraGlobal.Preview_Window.ImageListbox.SelectedValue = this._familyTreeList.ChildrenList[j];

                            EvmeraGlobal.Preview_Window.ImageListbox.Focus();
                            EvmeraGlobal.Preview_Window.ImageListbox.ScrollIntoView(EvmeraGlobal.Preview_Window.ImageListbox.SelectedValue);
                        }
                        else
                        {
                            int previewableCount = 0; int j = 0;
                            foreach (SearchViewModel i in EvmeraGlobal._SearchViewModel.ChildrenList)
                            {

                                if (i.Size != "0.00 bytes" && i.Size != "")
                                {
                                    previewableCount++;
                                }
                            }
                            EvmeraGlobal.Preview_Window.CountSelecteditem.Content = previewableCount.ToString();

                            // Only previewable search results are copied into temp_model, so the
                            // list box shows fewer rows than the search list whenever some have a
                            // zero or empty Size. The global search view model itself is not
                            // altered.
                            SearchViewModel temp_model = new SearchViewModel(new EvmeraSearchNodes());
                            foreach (SearchViewModel sv in EvmeraGlobal._SearchViewModel.ChildrenList)
                            {

                                if (sv.Size != "0.00 bytes" && sv.Size != "")
                                {
                                    temp_model.ChildrenList.Add(sv);
                                }
                            }

                            EvmeraGlobal.Preview_Window.ImageListbox.DataContext = temp_model;
                            // j is counted over the unfiltered search list, so it indexes
                            // EvmeraGlobal._SearchViewModel.ChildrenList, not temp_model.
                            foreach (SearchViewModel i in EvmeraGlobal._SearchViewModel.ChildrenList)
                            {
                                if (i.Size != "0.00 bytes" && i.Size != "")
                                {
                                    if (CurAdd == i.CurrentAddress)
                                    {
                                        break;
                                    }
                                }
                                j++;
                            }
                            // A row found by the loop is previewable, so that same instance was
                            // also added to temp_model, and the list box can select it.
                            EvmeraGlobal.Preview_Window.ImageListbox.SelectedItem = EvmeraGlobal._SearchViewModel.ChildrenList[j];
                            EvmeraGlobal.Preview_Window.ImageListbox.SelectedValue = EvmeraGlobal._SearchViewModel.ChildrenList[j];

                            EvmeraGlobal.Preview_Window.ImageListbox.Focus();
                            EvmeraGlobal.Preview_Window.ImageListbox.ScrollIntoView(EvmeraGlobal.Preview_Window.ImageListbox.SelectedValue);


                        }
                    });
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Deep-scan counterpart of resetQUickSCan. It follows the same steps in the same order
        /// over EvmeraGlobal.ds_GnodeDetails, db.RightTreeDeep, _dsfamilyTreeList and ListViewDeep,
        /// and uses PreviewUpdateDeep for the default selection.
        /// </summary>
        public void resetDeepScan()
        {
            try
            {
               
                if (EvmeraGlobal.ds_GnodeDetails.Count != 0 && EvmeraGlobal.PreviewView)
                {

                    int i = 0;
                    for (i = 0; i < EvmeraGlobal.ds_GnodeDetails.Count; i++)
                    {
                        if (EvmeraGlobal.ds_GnodeDetails[i].IsSelected)
                        {
                            break;
                        }
                    }
                    if (i == EvmeraGlobal.ds_GnodeDetails.Count)
                    {
                        EvmeraGlobal.ds_GnodeDetails[0].IsSelected = true;
                        PreviewUpdateDeep(EvmeraGlobal.ds_GnodeDetails[0]);

                    }
                }
                DeepScanNodes RightTreeNodeDetail = db.RightTreeDeep(EvmeraGlobal.ds_GnodeDetails);
                this._dsfamilyTreeList = new ViewModelDeep(RightTreeNodeDetail);

                // QuickScanLargeView also serves as the large view for deep-scan results. Its
                // visibility decides here, too, whether the list is sorted into ListViewDeep or
                // bound unsorted.
                if (listViewSortCol == HeaderDateGridviewDS && QuickScanLargeView.Visibility != Visibility.Visible)
                {
                    SortDateDeepNodes(_dsfamilyTreeList);
                }
                else if (listViewSortCol == HeaderSizeGridViewDS && QuickScanLargeView.Visibility != Visibility.Visible)
                {
                    SortSizeDeepNodes(_dsfamilyTreeList);
                }
                else
                {

                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (QuickScanLargeView.Visibility == Visibility.Visible)
                        {
                            QuickScanLargeView.DataContext = this._dsfamilyTreeList;
                        }
                        else
                        {
                            this.ListViewDeep.DataContext = this._dsfamilyTreeList;
                        }

                    });
                }
                // Same preview-pane step as in resetQUickSCan: the first row with IsVisibility
                // Visible is selected and shows the pane, and selected rows before it are cleared.
                if (EvmeraGlobal.DetailView && EvmeraGlobal.PreviewView)
                {
                    PreviewPane.Visibility = System.Windows.Visibility.Collapsed;
                    foreach (ViewModelDeep v in _dsfamilyTreeList.ChildrenList)
                    {
                        if (v.IsVisibility == System.Windows.Visibility.Visible)
                        {
                            v.IsSelected = true;

                            PreviewPane.Visibility = System.Windows.Visibility.Visible;
                            break;
                        }
                        if (v.IsSelected)
                            v.IsSelected = false;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reorders _dsfamilyTreeList by ullSize and binds it to ListViewDeep, but only when the
        /// deep-scan size header is the active sort column. The copy, the stable sort and the
        /// in-place refill work as in SortSizeQuickNodes.
        /// </summary>
        private void SortSizeDeepNodes(ViewModelDeep node)
        {
            if (listViewSortCol == HeaderSizeGridViewDS)
            {
                ObservableCollection<ViewModelDeep> Nodes = new ObservableCollection<ViewModelDeep>();
                for (int i = 0; i < node.ChildrenList.Count; i++)
                {
                    Nodes.Add(node.ChildrenList[i]);
                }

                ObservableCollection<ViewModelDeep> tempcollection = null;
                if (listViewSortAdorner.Direction == ListSortDirection.Ascending)
                {

                    tempcollection = new ObservableCollection<ViewModelDeep>(Nodes.OrderBy(V => V._DeepScanNodes.ullSize));
                }
                else
                {
                    tempcollection = new ObservableCollection<ViewModelDeep>(Nodes.OrderByDescending(V => V._DeepScanNodes.ullSize));
                }
                _dsfamilyTreeList.ChildrenList.Clear();
                for (int i = 0; i < tempcollection.Count; i++)
                {
                    _dsfamilyTreeList.ChildrenList.Add(tempcollection[i]);
                }

                ListViewDeep.DataContext = _dsfamilyTreeList;
            }
        }

        /// <summary>
        /// Deep-scan date sort, parsing ModifiedDate under en-IN rules as SortDateQuickNodes does.
        /// A parse failure throws before ChildrenList is cleared, so the list keeps its old order.
        /// </summary>
        private void SortDateDeepNodes(ViewModelDeep node)
        {
            if (listViewSortCol == HeaderDateGridviewDS)
            {
                ObservableCollection<ViewModelDeep> Nodes = new ObservableCollection<ViewModelDeep>();
                for (int i = 0; i < node.ChildrenList.Count; i++)
                {
                    Nodes.Add(node.ChildrenList[i]);
                }

                ObservableCollection<ViewModelDeep> tempcollection = null;
                CultureInfo Cultures = new CultureInfo("en-IN");
                if (listViewSortAdorner.Direction == ListSortDirection.Ascending)
                {
                    tempcollection = new ObservableCollection<ViewModelDeep>(Nodes.OrderBy(V => Convert.ToDateTime(V._DeepScanNodes.ModifiedDate, Cultures)));
                }
                else
                {
                    tempcollection = new ObservableCollection<ViewModelDeep>(Nodes.OrderByDescending(V => Convert.ToDateTime(V._DeepScanNodes.ModifiedDate, Cultures)));

                }
                _dsfamilyTreeList.ChildrenList.Clear();
                for (int i = 0; i < tempcollection.Count; i++)
                {
                    _dsfamilyTreeList.ChildrenList.Add(tempcollection[i]);
                }

                ListViewDeep.DataContext = _dsfamilyTreeList;
            }
        }

        #endregion

        #region Filters

        /// <summary>
        /// Handles the Audio box in both states by reading IsChecked rather than the event.
        /// Checking it clears AllFiles and sets the matching flag and checkbox on advancefiltertab.
        /// Unchecking clears them and, when no category box is left checked, checks AllFiles again.
        /// Either way, filterboolvalueUpdate runs before the shown folder is refreshed.
        /// </summary>
        private void Audio_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Audio.IsChecked == true)
                {

                    AllFiles.IsChecked = false;
                    EvmeraGlobal.advancefiltertab.b_Audio_checked = true;
                    EvmeraGlobal.advancefiltertab.Audio.IsChecked = true;
                    EvmeraGlobal.advancefiltertab.filterboolvalueUpdate();

                    // The quick-scan folder takes priority: the deep-scan refresh runs only when
                    // q_DeepScanNodes is null. After updateIsselectedDeep, the deep node is marked
                    // selected once more.
                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (this.DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, this.DeepScanNodes);


                        this.DeepScanNodes.IsSelected = true;
                    }

                }
                else
                {
                    // AllFiles is turned back on only when all six category boxes, this one
                    // included, are unchecked.
                    if (Audio.IsChecked == false && Video.IsChecked == false && Documents.IsChecked == false &&
                        Email.IsChecked == false && Images.IsChecked == false && Other.IsChecked == false)
                    {
                        AllFiles.IsChecked = true;
                    }
                    EvmeraGlobal.advancefiltertab.b_Audio_checked = false;
                    EvmeraGlobal.advancefiltertab.Audio.IsChecked = false;
                    EvmeraGlobal.advancefiltertab.filterboolvalueUpdate();

                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (this.DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, this.DeepScanNodes);


                        this.DeepScanNodes.IsSelected = true;
                    }
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same as Audio_Checked, for the Video box and its advancefiltertab flag and checkbox.
        /// </summary>
        private void Video_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Video.IsChecked == true)
                {
                    AllFiles.IsChecked = false;
                    EvmeraGlobal.advancefiltertab.b_Video_checked = true;
                    EvmeraGlobal.advancefiltertab.Video.IsChecked = true;
                    EvmeraGlobal.advancefiltertab.filterboolvalueUpdate();

                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (this.DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, this.DeepScanNodes);


                        this.DeepScanNodes.IsSelected = true;
                    }
                }
                else
                {
                    if (Audio.IsChecked == false && Video.IsChecked == false && Documents.IsChecked == false &&
                        Email.IsChecked == false && Images.IsChecked == false && Other.IsChecked == false)
                    {
                        AllFiles.IsChecked = true;
                    }
                    EvmeraGlobal.advancefiltertab.b_Video_checked = false;
                    EvmeraGlobal.advancefiltertab.Video.IsChecked = false;
                    EvmeraGlobal.advancefiltertab.filterboolvalueUpdate();

                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (this.DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, this.DeepScanNodes);


                        this.DeepScanNodes.IsSelected = true;
                    }
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same pattern for Documents, except that only b_Document_checked is set on
        /// advancefiltertab. No checkbox there is mirrored in either state.
        /// </summary>
        private void Documents_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Documents.IsChecked == true)
                {
                    AllFiles.IsChecked = false;
                    EvmeraGlobal.advancefiltertab.b_Document_checked = true;
                    EvmeraGlobal.advancefiltertab.filterboolvalueUpdate();

                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (this.DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, this.DeepScanNodes);


                        this.DeepScanNodes.IsSelected = true;
                    }
                }
                else
                {
                    if (Audio.IsChecked == false && Video.IsChecked == false && Documents.IsChecked == false &&
                        Email.IsChecked == false && Images.IsChecked == false && Other.IsChecked == false)
                    {
                        AllFiles.IsChecked = true;
                    }
                    EvmeraGlobal.advancefiltertab.b_Document_checked = false;
                    EvmeraGlobal.advancefiltertab.filterboolvalueUpdate();

                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (this.DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, this.DeepScanNodes);

                        this.DeepScanNodes.IsSelected = true;
                    }
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same as Audio_Checked, for the Email box and its advancefiltertab flag and checkbox.
        /// </summary>
        private void Email_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Email.IsChecked == true)
                {
                    AllFiles.IsChecked = false;
                    EvmeraGlobal.advancefiltertab.b_Email_checked = true;
                    EvmeraGlobal.advancefiltertab.Email.IsChecked = true;
                    EvmeraGlobal.advancefiltertab.filterboolvalueUpdate();

                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (this.DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, this.DeepScanNodes);


                        this.DeepScanNodes.IsSelected = true;
                    }

                }
                else
                {
                    if (Audio.IsChecked == false && Video.IsChecked == false && Documents.IsChecked == false &&
                        Email.IsChecked == false && Images.IsChecked == false && Other.IsChecked == false)
                    {
                        AllFiles.IsChecked = true;
                    }
                    EvmeraGlobal.advancefiltertab.b_Email_checked = false;
                    EvmeraGlobal.advancefiltertab.Email.IsChecked = false;
                    EvmeraGlobal.advancefiltertab.filterboolvalueUpdate();

                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (this.DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, this.DeepScanNodes);


                        this.DeepScanNodes.IsSelected = true;
                    }
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same as Audio_Checked, for the Images box and its advancefiltertab flag and checkbox.
        /// </summary>
        private void Images_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Images.IsChecked == true)
                {
                    AllFiles.IsChecked = false;
                    EvmeraGlobal.advancefiltertab.b_Images_checked = true;
                    EvmeraGlobal.advancefiltertab.Images.IsChecked = true;
                    EvmeraGlobal.advancefiltertab.filterboolvalueUpdate();

                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (this.DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, this.DeepScanNodes);


                        this.DeepScanNodes.IsSelected = true;
                    }
                }
                else
                {
                    if (Audio.IsChecked == false && Video.IsChecked == false && Documents.IsChecked == false &&
                        Email.IsChecked == false && Images.IsChecked == false && Other.IsChecked == false)
                    {
                        AllFiles.IsChecked = true;
                    }
                    EvmeraGlobal.advancefiltertab.b_Images_checked = false;
                    EvmeraGlobal.advancefiltertab.Images.IsChecked = false;
                    EvmeraGlobal.advancefiltertab.filterboolvalueUpdate();

                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (this.DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, this.DeepScanNodes);


                        this.DeepScanNodes.IsSelected = true;
                    }
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same pattern, for other types.
        /// </summary>
        private void Other_Checked(object sender, RoutedEventArgs e)
        {

            try
            {
                // This page's box is named Other, but it maps to the b_Others_checked flag and the
                // Others checkbox on advancefiltertab.
                if (Other.IsChecked == true)
                {
                    AllFiles.IsChecked = false;
                    EvmeraGlobal.advancefiltertab.b_Others_checked = true;
                    EvmeraGlobal.advancefiltertab.Others.IsChecked = true;
                    EvmeraGlobal.advancefiltertab.filterboolvalueUpdate();

                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (this.DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, this.DeepScanNodes);

                        this.DeepScanNodes.IsSelected = true;
                    }
                }
                else
                {
                    if (Audio.IsChecked == false && Video.IsChecked == false && Documents.IsChecked == false &&
                        Email.IsChecked == false && Images.IsChecked == false && Other.IsChecked == false)
                    {
                        AllFiles.IsChecked = true;
                    }
                    EvmeraGlobal.advancefiltertab.b_Others_checked = false;
                    EvmeraGlobal.advancefiltertab.Others.IsChecked = false;
                    EvmeraGlobal.advancefiltertab.filterboolvalueUpdate();

                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (this.DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, this.DeepScanNodes);


                        this.DeepScanNodes.IsSelected = true;
                    }
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Checking AllFiles clears all six category boxes here and nine boxes on advancefiltertab,
        /// including Word, Excel, Ppt and PDF, which have no box on this page. Unchecking only
        /// re-runs filterboolvalueUpdate. Both states then refresh the shown folder.
        /// </summary>
        private void AllFiles_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (AllFiles.IsChecked == true)
                {
                    Audio.IsChecked = false; Video.IsChecked = false; Documents.IsChecked = false;
                    Email.IsChecked = false; Images.IsChecked = false; Other.IsChecked = false;
                    EvmeraGlobal.advancefiltertab.Word.IsChecked = false;
                    EvmeraGlobal.advancefiltertab.Audio.IsChecked = false;
                    EvmeraGlobal.advancefiltertab.Video.IsChecked = false;
                    EvmeraGlobal.advancefiltertab.Excel.IsChecked = false;
                    EvmeraGlobal.advancefiltertab.Ppt.IsChecked = false;
                    EvmeraGlobal.advancefiltertab.PDF.IsChecked = false;
                    EvmeraGlobal.advancefiltertab.Images.IsChecked = false;
                    EvmeraGlobal.advancefiltertab.Email.IsChecked = false;
                    EvmeraGlobal.advancefiltertab.Others.IsChecked = false;
                    EvmeraGlobal.advancefiltertab.filterboolvalueUpdate();

                    // The shown quick or deep folder is listed again, as when unchecking.
                    if (q_ChildrenDeep != null || this.DeepScanNodes != null)
                    {
                        if (q_DeepScanNodes != null)
                            updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                        else if (this.DeepScanNodes != null)
                        {
                            updateIsselectedDeep(parent.ChildrenDeep, this.DeepScanNodes);


                            this.DeepScanNodes.IsSelected = true;
                        }
                    }
                }
                else
                {

                    EvmeraGlobal.advancefiltertab.filterboolvalueUpdate();

                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (this.DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, this.DeepScanNodes);


                        this.DeepScanNodes.IsSelected = true;
                    }
                }


            }
            catch (Exception)
            {

            }

        }
        private void Filter_UnChecked(object sender, RoutedEventArgs e)
        {

        }

        #endregion
        
    }
}
