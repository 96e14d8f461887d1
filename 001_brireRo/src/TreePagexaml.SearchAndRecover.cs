/*
 * Searches the quick-scan and deep-scan trees by name, keeps check and selection state in step
 * between search rows and tree nodes, and runs the recover flow. Search_Click raises searchstop
 * and queues a worker whose ResetSearch, under searchwalklock, clears old results and walks both
 * trees depth-first, adding each hit to EvmeraGlobal._SearchViewModel on the UI thread. The
 * recursive lookups share the searchNodeFound flag and the flat ones share GotNode.
 * Recover_Button_Click leads to SavingCall, which checks the source drive, target folder and free
 * space before starting the saving threads, or offers purchase and activation when the program is
 * unregistered.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using System.Windows.Interop;
using System.ComponentModel;
using System.Threading;
using System.Drawing;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Windows.Threading;
using System.Transactions;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.Windows.Documents;
using System.Data.SQLite;
using System.Management;
using brireRo.Dialogs;
using System.Windows.Media.Animation;
using RowDefinition = System.Windows.Controls.RowDefinition;
using System.Windows.Resources;
using System.Windows.Automation;
using System.Windows.Media.Effects;
using rikvrcommon;


namespace brireRo
{
    public partial class TreePagexaml : Page
    {
        /// <summary>
        /// Marks as selected the first node in this single level of _ChildrenDeepT whose dwSelfNum
        /// equals person's. Nested levels are not searched, and without a match nothing changes.
        /// </summary>
        public void updateIsselectedDeep(ObservableCollection<DeepScanViewModel> _ChildrenDeepT, DeepScanNodes person)
        {
            try
            {
                bool foundnode = false;

                foreach (DeepScanViewModel p in _ChildrenDeepT)
                {

                    if (p.dwSelfNum == person.dwSelfNum)
                    {
                        p.IsSelected = true;
                        foundnode = true;
                        break;
                    }
                    if (foundnode) break;


                }
            }
            catch (Exception ex)
            {
            }


        }
        /// <summary>
        /// Copies person's IsChecked onto the first node at this level whose dwSelfNum and
        /// CurrentAddress both match; children are not visited. A hit sets the class field GotNode,
        /// which this method never clears.
        /// </summary>
        public void QuickScanCheckBox(ObservableCollection<EvmeraPersonViewModel> _ChildrenDeepT, EvmeraPerson person)
        {
            try
            {
                foreach (EvmeraPersonViewModel p in _ChildrenDeepT)
                {

                    if (p.dwSelfNum == person.dwSelfNum && p.CurrentAddress == person.CurrentAddress)
                    {

                        p.IsChecked = person.IsChecked;
                        GotNode = true;
                        break;
                    }
                    // With GotNode already true on entry, the loop stops after the first element
                    // has been compared, so only that element is tested unless the flag was
                    // cleared beforehand.
                    if (GotNode) break;

                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Deep-scan counterpart of QuickScanCheckBox with the same two-key match on dwSelfNum and
        /// CurrentAddress and the same GotNode behaviour: one level only, first match wins.
        /// </summary>
        public void DeepScanCheckBox(ObservableCollection<DeepScanViewModel> _ChildrenDeepT, DeepScanNodes person)
        {
            try
            {
                foreach (DeepScanViewModel p in _ChildrenDeepT)
                {

                    if (p.dwSelfNum == person.dwSelfNum && p.CurrentAddress == person.CurrentAddress)
                    {
                        p.IsChecked = person.IsChecked;
                        GotNode = true;
                        break;
                    }
                    if (GotNode) break;

                }
            }
            catch (Exception ex)
            {
            }


        }
        /// <summary>
        /// Starts a fresh name search. Any visible results are dropped, searchstop halts a running
        /// tree walk, and a new Search_DoWork worker is queued. Because the worker runs
        /// ResetSearch under searchwalklock, an old walk and a new one never fill the list at the
        /// same time.
        /// </summary>
        private void Search_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                searchtext = "!@#$%%^^";

                // Only when results are already shown is a running walk told to stop. searchstop
                // stays true until the next ResetSearch clears it, so the old walk returns at its
                // next node.
                if (SearchView.Visibility == Visibility.Visible)
                {
                    searchstop = true;
                    // The old model is dropped only when it holds rows; an empty one stays until
                    // it is replaced further down.
                    if (EvmeraGlobal._SearchViewModel != null)
                    {
                        if (EvmeraGlobal._SearchViewModel.ChildrenList.Count() > 0)
                        {
                            EvmeraGlobal._SearchViewModel.ChildrenList.Clear();
                            EvmeraGlobal._SearchViewModel = null;
                        }
                    }
                }
                 searchtext =SearchtextBox.Text.ToString();
                // Empty input and the prompt text itself count as no search. The prompt is put
                // back and no worker starts, and searchstop, if set above, stays true.
                if(SearchtextBox.Text=="" ||SearchtextBox.Text== " Search files or folders")
                {
                    SearchtextBox.Text = " Search files or folders";
                    return;
                }
                // Wildcard input such as "*report*" is cut down to a plain substring. Leading '*'
                // characters are dropped and the text is cut at the next '*', giving "report"; for
                // "rep*" the result is "rep".
                if (searchtext.Contains("*"))
                {
                    searchtext = searchtext.TrimStart('*');
                    // A lone "*" leaves an empty string here, since splitting "" yields one empty
                    // element.
                    searchtext = searchtext.Split(new[] { '*' }).First();
                }
                
                // The tree grid is hidden and the result pane shown before the walk starts, so
                // hits appear in the pane as they are found.
                TreeGrid.Visibility = Visibility.Hidden;
                SearchView.Visibility = Visibility.Visible;

                EvmeraSearchNodes rikvrsearchnodes = new EvmeraSearchNodes();
                // The model is replaced before the worker starts. Results always go into
                // EvmeraGlobal._SearchViewModel as read at add time, so they land in this new
                // model.
                EvmeraGlobal._SearchViewModel = new SearchViewModel(rikvrsearchnodes);

                ListviewPath.Visibility = Visibility.Collapsed;
                SearchReultText.Visibility = Visibility.Visible;

                // Every search loads a fresh SearchPage into the result pane.
                SearchView.Content = new SearchPage();


                if (SearchWrk != null)
                {
                    // CancelAsync only raises a request, and Search_DoWork never checks it.
                    // Stopping the old walk relies on searchstop and searchwalklock instead.
                    SearchWrk.CancelAsync();
                    // A new worker is made each time, so Search_DoWork is the only handler
                    // attached to it; an old worker that is still running finishes its own walk on
                    // its own thread.
                    SearchWrk = new BackgroundWorker();
                    SearchWrk.WorkerReportsProgress = true;
                    SearchWrk.WorkerSupportsCancellation = true;
                    SearchWrk.DoWork += new DoWorkEventHandler(Search_DoWork);
                    SearchWrk.RunWorkerAsync();

                }
                else
                {
                    // First search: the same worker setup, with no earlier worker to cancel.
                    SearchWrk = new BackgroundWorker();
                    SearchWrk.WorkerReportsProgress = true;
                    SearchWrk.WorkerSupportsCancellation = true;
                    SearchWrk.DoWork += new DoWorkEventHandler(Search_DoWork);
                    SearchWrk.RunWorkerAsync();

                }
            }
            catch (Exception ex)
            {
            }



        }

        /// <summary>
        /// Held by the running walk, so a new search waits until the old walk has seen searchstop
        /// and returned.
        /// </summary>
        private readonly object searchwalklock = new object();

        /// <summary>
        /// BackgroundWorker runs this on a thread pool thread, not the UI thread, which is why
        /// ResetSearch and the walkers route every list change through the dispatcher.
        /// </summary>
        private void Search_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                lock (searchwalklock)
                    ResetSearch();
            }
            catch (Exception ex)
            {
            }


        }

        /// <summary>
        /// Focusing the box clears it and sets black text, so text typed earlier is also erased
        /// when focus comes back.
        /// </summary>
        private void SearchtextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                SearchtextBox.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#000000");
                SearchtextBox.Text = "";
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Worker-side body of a search. It waits out SearchStatus, empties the result list and
        /// SearchNodeList, clears searchstop and then walks the quick-scan tree followed by the
        /// deep-scan tree.
        /// </summary>
        public void ResetSearch()
        {
            try
            {
                // SearchStatus is set true by the walkers at each hit and set false at the end of
                // ResetSearch, so this waits while an earlier walk is marked busy, spinning in 10
                // ms steps with no time limit.
                while (EvmeraGlobal.SearchStatus)
                {
                    Thread.Sleep(10);
                }
                // The count is read on the worker thread, but the clear goes through
                // Dispatcher.Invoke, which blocks until the UI thread has run it, so the list is
                // empty before the walk adds anything.
                if (EvmeraGlobal._SearchViewModel.ChildrenList.Count() > 0)
                {
                   
                    // just for UI thread to avoid exceptions
                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        EvmeraGlobal._SearchViewModel.ChildrenList.Clear();
                        
                    }));
                }
                EvmeraGlobal.SearchNodeList.Clear();

                // searchstop is cleared only after the old results are gone; a Search_Click after
                // this point sets it again and stops this walk.
                searchstop = false;
                // The one-second pause comes before any node is visited, so the first hit of a
                // search shows at least this long after the click.
                Thread.Sleep(1000);

                // The quick-scan walk starts from the children of the first root, _quickscan[0],
                // of this page's _familyTree.
                if (_familyTree != null)
                    SearchinquickScan(_familyTree._quickscan[0]._children);


                // The deep-scan tree is read through EvmeraGlobal.TreePagexaml rather than this
                // instance, so it searches whichever page that global points to.
                if (EvmeraGlobal.TreePagexaml._familyTreeDeepSCan != null)
                    SearchinDeepScan(EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0]._ChildrenDeep);

                // Cleared after both walks, so the next ResetSearch does not wait on this one.
                EvmeraGlobal.SearchStatus = false;

                // A walk stopped by a newer search leaves the page to that search.
                if (EvmeraGlobal._SearchViewModel != null && !searchstop)
                {
                    if (EvmeraGlobal._SearchViewModel.ChildrenList.Count > 0)
                    {
                       

                    }
                    else
                    {
                        // With no hits, a fresh SearchPage is shown and reset on the UI thread in place
                        // of the result list.
                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            SearchPage resultsPage = new SearchPage();
                            SearchView.Content = resultsPage;
                            resultsPage.pagereset();

                        }));
                    }
                }
            }
            catch (ThreadAbortException sthEx)
            {
            }
            catch (Exception ex)
            {
            }
           
        }

        /// <summary>
        /// Tells whether a file name passes the first enabled extension filter. The two global
        /// lists are parallel: FilterBoolValue[i] switches FilterLists[i] on.
        /// </summary>
        public bool CheckFilterSearch(String name)
        { 
            try
            {
                
                int count = EvmeraGlobal.FilterLists.Count();
                int boolcount = EvmeraGlobal.FilterBoolValue.Count();

                if (boolcount > 0)
                {

                    // The extension keeps its dot and is lower-cased, e.g. "Photo.JPG" gives
                    // ".jpg"; a pattern matches when it is a substring of that, so "jpg" and ".jp"
                    // both match.
                    string extension = System.IO.Path.GetExtension(name.ToLower());

                    // Only the first enabled filter decides, and its result is returned at once
                    // without looking at later filters. With none enabled, or no bool values at
                    // all, the result is false.
                    for (int i = 0; i < count; i++)
                    {

                        if (EvmeraGlobal.FilterBoolValue[i])
                        {

                            return EvmeraGlobal.FilterLists[i].Any(x => extension.Contains(x));
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a null name or an index past the end of FilterBoolValue,
                // also gives false.
                return false;
            }

            return false;
        }

        /// <summary>
        /// Depth-first, pre-order walk of one quick-scan level and everything below it, adding a
        /// search row for each node whose Name contains searchtext. An exception is caught per
        /// call, so it ends only the level where it happened and the caller goes on with its next
        /// sibling.
        /// </summary>
        public void SearchinquickScan(ObservableCollection<EvmeraPersonViewModel> _ChildrenDeepT)
        {
            try
            {
                foreach (EvmeraPersonViewModel p in _ChildrenDeepT)
                {
                    // searchstop is checked before every node at every depth, so a new search
                    // stops this walk at the next node; each level returns on its own check.
                    if (searchstop) return;

                    // Folders and files are both tested by Name, and a matching node is still
                    // descended into below, so a hit's children can be hits too.
                    if ((p.Name).CaseInsensitiveContains(searchtext, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Each hit costs at least 5 ms here, e.g. 200 hits add at least one second
                        // to the walk.
                        Thread.Sleep(5);
                        // Marks the walk as busy for ResetSearch's wait loop; it is cleared once
                        // both walks are done.
                        EvmeraGlobal.SearchStatus = true;
                        EvmeraSearchNodes Temp = new EvmeraSearchNodes();
                        Temp.Name = p.Name;
                        Temp.wAT = p.wAT;
                        Temp.CurrentAddress = p.CurrentAddress;
                        Temp.ullSize = p.ullSize;
                        Temp.SystemIcon = p.SystemIcon;
                        Temp.path = p.path;
                        Temp.IsChecked = p.IsChecked;
                        Temp.bStatus = p.bStatus;
                        Temp.dwSelfNum = p.dwSelfNum;
                        // identity 1 marks a row copied from the quick-scan tree; the deep-scan
                        // walk uses 2.
                        Temp.identity = 1;
                        Temp.ModifiedDate = p.ModifiedDate;
                        Temp.ActualDate = p.ActualDate;
                        Temp.path = p.path;
                        SearchViewModel sv = new SearchViewModel(Temp);

                        // Invoke blocks this worker thread until the UI thread has added the row,
                        // and the model is read at that moment, so the row lands in whichever
                        // model is current then; if it is null the row is dropped.
                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {

                        if(sv!=null)
                        {
                            if(EvmeraGlobal._SearchViewModel!=null)
                            EvmeraGlobal._SearchViewModel.ChildrenList.Add(sv);
                        }

                        }));

                    }

                    // Children are searched straight after their parent, before the parent's next
                    // sibling.
                    if (p._children != null && p._children.Count != 0)
                        SearchinquickScan(p._children);

                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Same walk over the deep-scan tree through _ChildrenDeep, with rows marked identity 2 and
        /// the same per-call exception handling and searchstop checks.
        /// </summary>
        public void SearchinDeepScan(ObservableCollection<DeepScanViewModel> _ChildrenDeepT)
        {
            try
            {
                foreach (DeepScanViewModel p in _ChildrenDeepT)
                {
                    if (searchstop) return;

                    if ((p.Name).CaseInsensitiveContains(searchtext, StringComparison.CurrentCultureIgnoreCase))
                    {
                        Thread.Sleep(5);
                        // Sets the same shared SearchStatus flag as the quick-scan walk.
                        EvmeraGlobal.SearchStatus = true; EvmeraSearchNodes Temp = new EvmeraSearchNodes();
                        Temp.Name = p.Name;
                        Temp.CurrentAddress = p.CurrentAddress;
                        Temp.wAT = p.wAT;
                        Temp.bStatus = p.bStatus;
                        Temp.ullSize = p.ullSize;
                        Temp.SystemIcon = p.SystemIcon;
                        Temp.IsChecked = p.IsChecked;
                        Temp.path = p.path;
                        Temp.dwSelfNum = p.dwSelfNum;
                        Temp.identity = 2;
                        Temp.ModifiedDate = p.ModifiedDate;
                        Temp.ActualDate = p.ActualDate;

                        Temp.path = p.path;
                        SearchViewModel sv = new SearchViewModel(Temp);

                        // Added through the same blocking Invoke, and ResetSearch runs this walk
                        // only after the quick-scan walk has returned, so within one search the
                        // deep-scan hits follow the quick-scan hits in the list.
                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        { if (sv != null)
                            {
                            if (EvmeraGlobal._SearchViewModel != null)
                                EvmeraGlobal._SearchViewModel.ChildrenList.Add(sv);
                        } }));

                    }
                    // As in the quick-scan walk, children are searched right after their parent.
                    if (p._ChildrenDeep != null && p._ChildrenDeep.Count != 0)
                        SearchinDeepScan(p._ChildrenDeep);



                }
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Finds the quick-scan node whose dwSelfNum matches person anywhere in the tree and shows
        /// its children as the result list. The caller must reset searchNodeFound to false first.
        /// Once it is true, each level's loop stops at its next node.
        /// </summary>
        public void IsDoubleClickFromQuickScanNode(ObservableCollection<EvmeraPersonViewModel> Temp, EvmeraSearchNodes person)
        {
            try
            {

                foreach (EvmeraPersonViewModel rsnode in Temp)
                {

                    // The match test is dwSelfNum alone. The matching node's Children replace the
                    // result list before the flag is set.
                    if (rsnode.dwSelfNum == person.dwSelfNum)
                    {
                        IsDoubleClickAddingForQuickScan(rsnode.Children);
                        searchNodeFound = true;
                        break;
                    }
                    if (searchNodeFound) break;
                    // The subtree is searched after the node's own test and before its next
                    // sibling.
                    if (rsnode._children != null)
                        IsDoubleClickFromQuickScanNode(rsnode._children, person);
                }
            }
            catch (Exception ex)
            {
            }


        }
        /// <summary>
        /// Replaces the result list with one row per child of a double-clicked quick-scan node.
        /// </summary>
        public void IsDoubleClickAddingForQuickScan(ObservableCollection<EvmeraPersonViewModel> ItemChildren)
        {
            try
            {
                // The clear runs at once on the calling thread, while each add is queued with
                // BeginInvoke, so the rows appear only when the UI thread gets to them, in child
                // order.
                EvmeraGlobal._SearchViewModel.ChildrenList.Clear();
                // The count is taken once, e.g. a folder with 3 children queues exactly 3 rows.
                int searchcnt = ItemChildren.Count();
                for (int i = 0; i < searchcnt; i++)
                {
                    EvmeraSearchNodes Temp = new EvmeraSearchNodes();
                    Temp.Name = ItemChildren[i].Name;
                    Temp.ullSize = ItemChildren[i].ullSize;
                    Temp.ModifiedDate = ItemChildren[i].ModifiedDate;
                    Temp.path = ItemChildren[i].path;
                    Temp.CurrentAddress = ItemChildren[i].CurrentAddress;
                    Temp.wAT = ItemChildren[i].wAT;
                    Temp.bStatus = ItemChildren[i].bStatus;
                    Temp.SystemIcon = ItemChildren[i].SystemIcon;
                    Temp.IsChecked = ItemChildren[i].IsChecked;
                    Temp.dwSelfNum = ItemChildren[i].dwSelfNum;
                    // Unlike search hits, these rows also carry dwParentNum.
                    Temp.dwParentNum = ItemChildren[i].dwParentNum;
                    Temp.identity = 1;
                    Temp.ActualDate = ItemChildren[i].ActualDate;
                    SearchViewModel sv = new SearchViewModel(Temp);


                    // just for UI thread to avoid exceptions
                    Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        // The model is read when the queued add runs, not when it was queued, so a
                        // model replaced in between receives these rows.
                        EvmeraGlobal._SearchViewModel.ChildrenList.Add(sv);
                    }));
                }
            }
            catch (Exception ex)
            {
            }

        }


        /// <summary>
        /// This is the deep-scan version of IsDoubleClickFromQuickScanNode. It relies on the same
        /// searchNodeFound flag, which the caller must reset first.
        /// </summary>
        public void IsDoubleClickFromDeepScanNode(ObservableCollection<DeepScanViewModel> Temp, EvmeraSearchNodes person)
        {
            try
            {

                foreach (DeepScanViewModel rsnode in Temp)
                {

                    // The match test is dwSelfNum alone, as in the quick-scan lookup.
                    if (rsnode.dwSelfNum == person.dwSelfNum)
                    {
                        IsDoubleClickAddingForDeepScan(rsnode.ChildrenDeep);
                        searchNodeFound = true;
                        break;
                    }
                    if (searchNodeFound) break;
                    if (rsnode._ChildrenDeep != null)
                        IsDoubleClickFromDeepScanNode(rsnode._ChildrenDeep, person);
                }
            }
            catch (Exception ex)
            {
            }


        }
        /// <summary>
        /// Deep-scan form of IsDoubleClickAddingForQuickScan: children come from ChildrenDeep and
        /// rows get identity 2, with the same immediate clear and queued adds.
        /// </summary>
        public void IsDoubleClickAddingForDeepScan(ObservableCollection<DeepScanViewModel> ItemChildren)
        {
            try
            {
                EvmeraGlobal._SearchViewModel.ChildrenList.Clear();
                int searchcnt = ItemChildren.Count();
                for (int i = 0; i < searchcnt; i++)
                {
                    EvmeraSearchNodes Temp = new EvmeraSearchNodes();
                    Temp.Name = ItemChildren[i].Name;
                    Temp.ullSize = ItemChildren[i].ullSize;
                    Temp.ModifiedDate = ItemChildren[i].ModifiedDate;
                    Temp.path = ItemChildren[i].path;
                    Temp.CurrentAddress = ItemChildren[i].CurrentAddress;
                    Temp.wAT = ItemChildren[i].wAT;
                    Temp.bStatus = ItemChildren[i].bStatus;
                    Temp.SystemIcon = ItemChildren[i].SystemIcon;
                    Temp.IsChecked = ItemChildren[i].IsChecked;
                    Temp.dwSelfNum = ItemChildren[i].dwSelfNum;
                    Temp.dwParentNum = ItemChildren[i].dwParentNum;
                    Temp.ActualDate= ItemChildren[i].ActualDate;
                    Temp.identity = 2;
                    SearchViewModel sv = new SearchViewModel(Temp);

                    // just for UI thread to avoid exceptions
                    Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        EvmeraGlobal._SearchViewModel.ChildrenList.Add(sv);
                    }));
                }
            }
            catch (Exception ex)
            {
            }

        }
        

        /// <summary>
        /// Pushes a search row's check state back onto the quick-scan node with the same dwSelfNum
        /// and selects that node. Matching uses dwSelfNum only, unlike the deep-scan version, which
        /// also compares CurrentAddress. The return value is always false. Whether a node was found
        /// is reported through searchNodeFound, which the caller must reset first.
        /// </summary>
        public bool CheckBoxForQuickscan(ObservableCollection<EvmeraPersonViewModel> Temp, EvmeraSearchNodes person)
        {
            try
            {

                foreach (EvmeraPersonViewModel p in Temp)
                {

                    // IsSelected is set along with the check state, so the matching tree node also
                    // becomes the selected one.
                    if (p.dwSelfNum == person.dwSelfNum)
                    {
                        p.IsChecked = person.IsChecked;
                        p.IsSelected = true;
                        // The flag written and read here is the one on EvmeraGlobal.TreePagexaml,
                        // not this instance's own field.
                        EvmeraGlobal.TreePagexaml.searchNodeFound = true;
                        break;
                    }
                    if (EvmeraGlobal.TreePagexaml.searchNodeFound) break;

                    if (p._children != null)
                        CheckBoxForQuickscan(p._children, person);

                }
            }
            catch (Exception ex)
            {
            }
            return false;
        }
       

        /// <summary>
        /// Deep-scan counterpart of CheckBoxForQuickscan. A node matches only when both dwSelfNum
        /// and CurrentAddress agree; it then takes the row's IsChecked, becomes selected and sets
        /// the same global searchNodeFound. The return value is always false.
        /// </summary>
        public bool CheckBoxForDeepscan(ObservableCollection<DeepScanViewModel> Temp, EvmeraSearchNodes person)
        {
            try
            {

                foreach (DeepScanViewModel p in Temp)
                {

                    if (p.dwSelfNum == person.dwSelfNum && p.CurrentAddress == person.CurrentAddress)
                    {
                        p.IsChecked = person.IsChecked;
                        p.IsSelected = true;
                        EvmeraGlobal.TreePagexaml.searchNodeFound = true;
                        break;
                    }
                    if (EvmeraGlobal.TreePagexaml.searchNodeFound) break;

                    // The subtree is searched before the next sibling, and the flag check above
                    // ends each level once a match is found.
                    if (p._ChildrenDeep != null)
                        CheckBoxForDeepscan(p._ChildrenDeep, person);

                }
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        /// <summary>
        /// While the tree view page is not visible this only hides the tooltip; otherwise it
        /// chooses the rename option, clears the saving path and runs SavingCall.
        /// </summary>
        private void Recover_Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!EvmeraGlobal.TreeViewPageVisible)
                {
                    Tree_Tooltip.Visibility = Visibility.Collapsed;

                }
                else
                {
                    // Option 1 is the default and 8 is used when the selected size is below
                    // 10485760 (10 × 1024 × 1024), e.g. 5000000 gives 8 and 20000000 gives 1.
                    Scan.n_renamedialog = 1;
                    if (Scan.SelectedFilesSize < 10485760)
                        Scan.n_renamedialog = 8;

                    Scan.SavingAlreadyExistFileOption(Scan.n_renamedialog);
                    Tree_Tooltip.Visibility = Visibility.Collapsed;
                    // SavingPath is emptied so that only the folder chosen in SavingCall's dialog
                    // is used.
                    EvmeraGlobal.SavingPath = "";
                    SavingCall();



                }
            }
            catch(Exception ex)
            {
            }



        }
        /// <summary>
        /// Reports whether a drive name such as "D:" belongs to a logical disk that WMI links to a
        /// physical disk, with DriveInfo as the fallback when WMI throws.
        /// </summary>
        public bool CheckSource(string SourceDsk)
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_DiskDrive");
            try
            {


                foreach (ManagementObject d in searcher.Get())
                {
                    object id = d.Properties["DeviceId"].Value;
                    // Walks WMI associations from disk to partitions
                    // (Win32_DiskDriveToDiskPartition) and then to logical disks
                    // (Win32_LogicalDiskToPartition); the doubled braces emit literal braces
                    // around the object path in the query.
                    String queryDiskPartition = String.Format("associators of {{{0}}} " + "where AssocClass = Win32_DiskDriveToDiskPartition", d.Path.RelativePath);
                    ManagementObjectSearcher partitionSearcher = new ManagementObjectSearcher(queryDiskPartition);
                    foreach (ManagementObject pa in partitionSearcher.Get())
                    {
                        String queryLogicalDisk = String.Format(
                            "associators of {{{0}}} " + "where AssocClass = Win32_LogicalDiskToPartition", pa.Path.RelativePath);

                        ManagementObjectSearcher logicalDiskSearcher =
                            new ManagementObjectSearcher(queryLogicalDisk);

                        foreach (ManagementObject ld in logicalDiskSearcher.Get())
                        {
                            // A connection to the storage namespace is opened for every logical
                            // disk before the name test, so a failure here sends control to the
                            // catch even when the drive exists.
                            var managementScope = new ManagementScope(@"\\.\root\microsoft\windows\storage");
                            ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("SELECT * FROM MSFT_PhysicalDisk");

                            managementScope.Connect();
                            managementObjectSearcher.Scope = managementScope;

                            // Exact, case-sensitive match against the logical disk Name, e.g. "D:"
                            // equals "D:" but "d:" does not.
                            if (SourceDsk == Convert.ToString(ld.Properties["Name"].Value))
                            {
                                return true;
                            }

                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // The fallback is a substring test on DriveInfo.Name, e.g. "D:" is found in "D:\".
                foreach (DriveInfo d in DriveInfo.GetDrives())
                {
                    if (d.Name.Contains(SourceDsk))
                    {
                        return true;
                    }

                }
            }


            // Also reached when WMI answers without any matching disk; the DriveInfo fallback runs
            // only after an exception.
            return false;
        }
        /// <summary>
        /// Tells whether a WMI disk matches EvmeraGlobal.findDrive.dr on caption, device ID,
        /// formatted size and a derived type name. Checks run in that order and the first mismatch
        /// moves on to the next disk; a null property skips its own check, but a disk whose
        /// MediaType is null is never reported as a match.
        /// </summary>
        public bool FindPhysical()
        {
            ManagementClass mc = new ManagementClass("Win32_DiskDrive");
            ManagementObjectCollection moc = mc.GetInstances();

            foreach (ManagementObject mo in moc)
            {
                foreach (PropertyData pn in mo.Properties)
                {
                }
            }

            ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_DiskDrive");

            foreach (ManagementObject wmi_HD in searcher.Get())
            {
                try
                {
                    string Name = "";
                    if (wmi_HD.Properties["Caption"].Value != null)
                    {
                        Name = wmi_HD.Properties["Caption"].Value.ToString();
                        if ( (Name) != EvmeraGlobal.findDrive.dr.Name)
                            continue;
                    }

                    string id = "";
                    if (wmi_HD.Properties["DeviceID"].Value != null)
                    {
                        id = wmi_HD.Properties["DeviceID"].Value.ToString();
                        if ((id) != EvmeraGlobal.findDrive.dr.DeviceId)
                            continue;

                    }

                    ulong size = 0;
                    if (wmi_HD.Properties["Size"].Value != null)
                    {
                        // Size is unboxed straight to UInt64; if the boxed value has another type
                        // the unboxing throws and the outer catch skips this disk.
                        size = (UInt64)wmi_HD.Properties["Size"].Value;
                    }

                    string drivespace = "";
                    if (wmi_HD.Properties["Size"].Value != null)
                    {
                        // Sizes are compared as FormatBytes text, so two sizes that format to the
                        // same string count as equal.
                        drivespace = FormatBytes(size);
                        if ((drivespace) != EvmeraGlobal.findDrive.dr.Drivespace)
                            continue;

                    }

                    string drivetype = "";
                    if (wmi_HD.Properties["MediaType"].Value != null)
                    {
                        drivetype = wmi_HD.Properties["MediaType"].Value.ToString();


                        int ss = 0;
                        // The number is built from every digit in DeviceID, e.g.
                        // "\\.\PHYSICALDRIVE1" gives 1; with no digits, or an empty id,
                        // Int32.Parse throws and the outer catch skips the disk.
                        var onlyNumbers = new string(id.ToCharArray().Where(c => char.IsDigit(c)).ToArray());
                        int deviceId = Int32.Parse(onlyNumbers);
                        try
                        {
                            using (var managementObjectSearcher =
                                   new ManagementObjectSearcher(@"\\localhost\ROOT\Microsoft\Windows\Storage",
                                       $"SELECT SpindleSpeed FROM MSFT_PhysicalDisk WHERE DeviceID='{deviceId}'")
                                  )
                            {
                                // Single throws unless exactly one MSFT_PhysicalDisk row comes
                                // back; that failure, like any other in this block, leaves ss at
                                // 0.
                                var selectedDiskInfo =
                                    managementObjectSearcher
                                        .Get()
                                        .Cast<ManagementBaseObject>()
                                        .Single();
                                // The value is unboxed as UInt32 and then cast to int, so a speed
                                // above int.MaxValue turns negative, matches neither branch below
                                // and leaves drivetype as the media type text.
                                ss = (Int32)(UInt32)selectedDiskInfo["SpindleSpeed"];
                            }
                        }
                        catch (Exception ex)
                        {
                            
                        }
                        // Removable media is named by caption: "SD" or "MMC" anywhere in it gives
                        // "SD Card", anything else "USB"; the test is case-sensitive.
                        if (drivetype == "Removable Media")

                        {
                            if (Name.Contains("SD") || Name.Contains("MMC"))
                            {
                                drivetype = "SD Card";
                            }
                            else
                            {
                                drivetype = "USB";
                            }
                        }
                        // Fixed and external hard disk media become "SSD" when ss is 0 and "HDD"
                        // when it is positive, e.g. 7200 gives "HDD", so a failed speed query
                        // reads as "SSD". Any media type not listed, "USB" included, maps to
                        // "USB".
                        switch (drivetype)
                        {
                            case "SD Card":
                                {
                                    drivetype = "SD Card"; break;
                                }
                            case "Fixed hard disk media":
                                {
                                    if (ss == 0)
                                    {
                                        drivetype = "SSD";
                                    }
                                    
                                    else if (ss > 0)
                                        drivetype = "HDD";
                                        break;
                                }
                            case "External hard disk media":
                                {
                                    if (ss == 0)
                                    {
                                        drivetype = "SSD";
                                    }
                                    
                                    else if(ss > 0)
                                        drivetype = "HDD";
                                        break;
                                }
                                
                            default:
                                drivetype = "USB";
                                break;
                        }
                        // The derived type name is the last test; a mismatch here falls through to
                        // the next disk.
                        if ((drivetype) == EvmeraGlobal.findDrive.dr.Drivetype)
                            return true;
                        

                    }
                }
                catch (Exception ex)
                {

                }

            }
        
            // False when no disk passes every check, including when WMI returns no disks.
            return false;
        }

        /// <summary>
        /// Save flow for the selected files. Registered copies check the source, ask for a target
        /// folder, guard against saving onto the scanned drive and against too little space, then
        /// start the saving threads; unregistered copies open a purchase link and start activation.
        /// </summary>
        public void SavingCall()
        {
            try
            {
                if (EvmeraGlobal.IsProgramRegistered)
                {
                    // The source-accessibility check is made only for non-physical scans.
                    if (!EvmeraGlobal.PhysicalDriveScan)
                    {
                        int savingtxtsize = 1;
                        string sourcedrive;
                        // PathDriveName wins when set; otherwise the scanned path from Scan is
                        // used.
                        if (EvmeraGlobal.PathDriveName != "" && EvmeraGlobal.PathDriveName != null)
                            sourcedrive = EvmeraGlobal.PathDriveName;
                        else
                            sourcedrive = Scan.GetScannedPath();
                        // At least two characters are needed for the drive prefix taken below; a
                        // shorter source skips the check.
                        if (sourcedrive.Length >= 2)
                        {
                            savingtxtsize = 2;
                            string path = "";
                            if (EvmeraGlobal.PathDriveName == "" || EvmeraGlobal.PathDriveName == null)
                                path = Scan.GetScannedPath();
                            else
                                path = EvmeraGlobal.PathDriveName;

                            // Only the first two characters are tested, e.g. "E:\Photos" is
                            // checked as "E:"; when CheckSource says no, an error dialog is shown
                            // and nothing is saved.
                            if (CheckSource(path.Substring(0, savingtxtsize)) == false)
                            {
                                EvmeraGlobal.BorderLogoDB = new Dialogs.BorderLogo("Not_Accessible_Source");
                                EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                                EvmeraGlobal.BorderLogoDB.ShowDialog();
                                return;
                            }
                        }
                        
                    }
                    // The dialog's result is not read, only SelectedPath. A cancelled new dialog
                    // leaves SelectedPath empty, which the check below treats as no choice.
                    System.Windows.Forms.FolderBrowserDialog ofd = new System.Windows.Forms.FolderBrowserDialog();
                    ofd.ShowDialog();
                    EvmeraGlobal.SavingPath = ofd.SelectedPath;


                    if (EvmeraGlobal.SavingPath != "")
                    {
                        if (EvmeraGlobal.PhysicalDriveScan)
                        {
                            // All 100 slots of szDriveLogPhy are compared, and the warning dialog
                            // can show once for each slot that matches.
                            for (int i = 0; i < 100; i++)
                            {
                                String LogicalDrive;
                                // Built from the scan drive name, a space and the target's first
                                // two characters, e.g. a target of "F:\Out" adds "F:".
                                LogicalDrive = EvmeraGlobal.szScanDriveName + " " + EvmeraGlobal.SavingPath.Substring(0, 2);
                                if (EvmeraGlobal.szDriveLogPhy[i] == LogicalDrive)
                                {
                                    EvmeraGlobal.BorderLogoDB = new BorderLogo("Save_Same_Drive");
                                    EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                                    EvmeraGlobal.BorderLogoDB.ShowDialog();
                                    // After the dialog, bSaveConfirm decides: false abandons the
                                    // save and sets the flag back to true for next time, true lets
                                    // the save go on.
                                    if (!EvmeraGlobal.bSaveConfirm)
                                    {
                                        EvmeraGlobal.bSaveConfirm = true;
                                        return;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // An unset scan drive name is filled from PathDriveName or the scanned
                            // path, the same choice as for the source check, and it stays set for
                            // later saves.
                            if (EvmeraGlobal.szScanDriveName == "" || EvmeraGlobal.szScanDriveName == null)
                            {
                                if (EvmeraGlobal.PathDriveName == "" || EvmeraGlobal.PathDriveName == null)
                                    EvmeraGlobal.szScanDriveName = Scan.GetScannedPath();
                                else
                                    EvmeraGlobal.szScanDriveName = EvmeraGlobal.PathDriveName;

                            }
                            if (EvmeraGlobal.szScanDriveName != "")
                            {
                                // The same-drive test is a substring test on the full target path,
                                // e.g. scan drive "D:" and target "D:\Recovered" match.
                                if (EvmeraGlobal.SavingPath.Contains(EvmeraGlobal.szScanDriveName))
                                {
                                    EvmeraGlobal.BorderLogoDB = new BorderLogo("Save_Same_Drive");
                                    EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                                    EvmeraGlobal.BorderLogoDB.ShowDialog();
                                    if (!EvmeraGlobal.bSaveConfirm)
                                    {
                                        EvmeraGlobal.bSaveConfirm = true;
                                        return;
                                    }
                                }


                            }

                        }
                        // Free space is checked only for drive-letter targets; a path whose first
                        // two characters hold no ':' skips it.
                        if (EvmeraGlobal.SavingPath.Substring(0, 2).Contains(":"))
                        {
                            double FreeSpace = EvmeraGlobal.mainWindow.GetTotalFreeSpace(EvmeraGlobal.SavingPath.Substring(0, 2) + "\\");
                            // The selected size is divided by 1073741824 (2^30) before the
                            // comparison, e.g. 3221225472 becomes 3.0; the save stops with a
                            // dialog when the free space figure is smaller.
                            if (FreeSpace < (Scan.SelectedFilesSize / 1073741824.0))
                            {

                                EvmeraGlobal.BorderLogoDB = new Dialogs.BorderLogo("Insufficient_Memory_Save");
                                EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                                EvmeraGlobal.BorderLogoDB.ShowDialog();
                                return;
                            }
                        }


                        // Any open preview window is closed before the saving view is reset.
                        if (EvmeraGlobal.Preview_Window != null)
                            EvmeraGlobal.Preview_Window.Close();
                        resetSavingView();

                        Scan.SaveNodeCheck(true);
                        Scan.StopScanning(false);
                        Scan.StopSaving(false);
                        EvmeraGlobal.bSaveStop = true;
                        // Both branches start CallSaveDB and TimeshowingRemainingSave on new
                        // threads; an aborted scan or a loaded recovery session only adds
                        // disabling OpenRecoverySession first.
                        if ((ScanAborted.Visibility == Visibility.Visible) || EvmeraGlobal.LoadRecoverySession)
                        {
                            EvmeraGlobal.mainWindow.OpenRecoverySession.IsEnabled = false;
                            Thread SaveDBsaving = new Thread(() => CallSaveDB());
                            SaveDBsaving.Start();
                            Thread SaveDBsavingtimeremaining = new Thread(() => TimeshowingRemainingSave());
                            SaveDBsavingtimeremaining.Start();

                        }
                        else
                        {
                            Thread SaveDBsaving = new Thread(() => CallSaveDB());
                            SaveDBsaving.Start();
                            Thread SaveDBsavingtimeremaining = new Thread(() => TimeshowingRemainingSave());
                            SaveDBsavingtimeremaining.Start();
                           

                        }

                        // The destination is handed to Scan after those two threads have already
                        // started.
                        Scan.SetDestinationPath(EvmeraGlobal.SavingPath);
                        SavingTimeStart();

                        // A previous saving thread is aborted before b_SavingCancel is cleared and
                        // the new buffer thread starts.
                        if (SavingThread != null)
                        {
                            SavingThread.Abort();
                        }
                        b_SavingCancel = false;
                        SavingThread = new Thread(() => Scan.SavingBufferCallback());
                        SavingThread.Start();
                        if (SavingThreadUIUpdate != null)
                        {
                            SavingThreadUIUpdate.Abort();
                            // The lambda reads Scan.SelectedFileCount and SelectedFilesSize when
                            // the new thread runs, not when it is created.
                            SavingThreadUIUpdate = new Thread(() => Savingprocessrunning(Scan.SelectedFileCount, Scan.SelectedFilesSize));
                            SavingThreadUIUpdate.Start();
                        }
                        else
                        {
                            SavingThreadUIUpdate = new Thread(() => Savingprocessrunning(Scan.SelectedFileCount, Scan.SelectedFilesSize));
                            SavingThreadUIUpdate.Start();
                        }

                        // A running file-by-file thread is likewise aborted before a new one is
                        // started.
                        if (SavingFilebyFileThread != null)
                        {
                            SavingFilebyFileThread.Abort();
                            SavingFilebyFileThread = new Thread(() => SavingFilebyFile());
                            SavingFilebyFileThread.Start();
                        }
                        else
                        {
                            SavingFilebyFileThread = new Thread(() => SavingFilebyFile());
                            SavingFilebyFileThread.Start();
                        }

                        
                        

                    }
                }
                else
                {
                    // The purchase link comes from a BUYURL value under HKLM, first in the plain
                    // SOFTWARE view and then under WOW6432Node; a missing key or value, or any
                    // exception, falls back to the IDS_BUYURL link.
                    if (EvmeraGlobal.IsProgramRegistered == false)
                    {
                        try
                        {
                            using (RegistryKey localKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Evmera Software\Evmera Data Recovery Software [Windows]\0"))
                            {
                                if (localKey != null)
                                {
                                    Object path = localKey.GetValue("BUYURL");
                                    if (path != null)
                                    {
                                        // A value that is not a string becomes null here, which
                                        // makes Process.Start throw and so ends in the IDS_BUYURL
                                        // fallback.
                                        Process.Start(path as string);
                                    }
                                    else
                                        EvmeraGlobal.OpenLink("IDS_BUYURL");
                                }
                                else
                                {
                                    using (RegistryKey key1 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Evmera Software\Evmera Data Recovery Software [Windows]\0"))
                                    {
                                        if (key1 != null)
                                        {
                                            Object path = key1.GetValue("BUYURL");

                                            if (path != null)
                                            {
                                                Process.Start(path as string);
                                            }
                                            else
                                                EvmeraGlobal.OpenLink("IDS_BUYURL");
                                        }
                                        else
                                            EvmeraGlobal.OpenLink("IDS_BUYURL");
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            EvmeraGlobal.OpenLink("IDS_BUYURL");
                        }
                    }
                    // Activation starts on its own thread whether or not a link was opened.
                    Thread activercthread = new Thread(() => EvmeraActivation.LaunchActKey(false));
                    activercthread.Start();

                }
            }

            catch (Exception ex)
            {
            }

        }
    }

    
}
