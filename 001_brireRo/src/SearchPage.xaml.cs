/*
 * Defines the EvmeraPerson node record and the code-behind for the search results page. The page
 * binds its list to the shared search view model in EvmeraGlobal, and shows either that list or an
 * empty placeholder depending on whether the model has any children. The header check box sets or
 * clears IsChecked on every result. That work runs on the UI dispatcher after a background delay,
 * then the shared please-wait dialog is closed. Locate takes the selected result's name and path
 * and walks the tree page's quick scan or deep scan tree one segment at a time. It then selects,
 * focuses and scrolls to the matching entry there.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Threading;
using brireRo.Dialogs;

namespace brireRo
{
    #region Node details of result page 
    //Node Details to Fill the ListView in Result Page
    public class EvmeraPerson
    {
        public string Name;
        /// <summary>
        /// Backing list for Children, which returns this same instance, so items added through
        /// either name are seen through both.
        /// </summary>
        public List<EvmeraPerson> _children = new List<EvmeraPerson>();
        public List<EvmeraPerson> _GrandChildren = new List<EvmeraPerson>();
        public List<EvmeraPerson> Children { get { return _children; } }
        /// <summary>
        /// Size is held as an unsigned 64-bit value.
        /// </summary>
        public UInt64 ullSize { get; set; }
        public bool? IsChecked { get; set; }
        public System.Windows.Visibility IsVisibility { get; set; }
        public string fType { get; set; }
        public string path { get; set; }
        public ImageSource ListIconTemp { get; set; }
        /// <summary>
        /// pNext, pChild, pParent and CurrentAddress are stored as IntPtr values only; this class
        /// has no members that read through them.
        /// </summary>
        public IntPtr pNext { get; set; }
        public IntPtr pChild { get; set; }
        public IntPtr pParent { get; set; }
        public uint dwSelfNum { get; set; }
        public uint dwParentNum { get; set; }
        public IntPtr CurrentAddress { get; set; }
        public UInt16 wAT { get; set; }
        public byte bStatus { get; set; }
        public ImageSource SystemIcon { get; set; }
        public int identity { get; set; }
        public string ModifiedDate { get; set; }
        public DateTime ActualDate { get; set; }
        public System.Windows.Visibility FolderVisibilty { get; set; }
        public System.Windows.FontWeight Fontweight { get; set; }
        public int Count = 0;
        public bool IsSelected = false;
        public bool IsExpanded = false;
    }
    #endregion Node details of result page 


    /// <summary>
    /// Interaction logic for the search page
    /// </summary>
    public partial class SearchPage : System.Windows.Controls.Page
    {
        public SearchPage()
        {
            // SearchView, EmptySearch and the header template used by the other handlers exist
            // only after this call, so it has to run before anything touches them.
            InitializeComponent();/// Initialising the component which gets created as a result of xmlns:x = in xml file before the compilation  
            SearchView.DataContext = EvmeraGlobal._SearchViewModel;/// Initialised the entire class object with the page1 overall class 
        }

        //method to reset the page wwith all default values of it
        public void pagereset()
        {
            // The results list is shown when the shared model has at least one child, and the
            // empty placeholder when it has none; exactly one of the two is visible afterwards.
            if (EvmeraGlobal._SearchViewModel.ChildrenList.Count == 0)
            {
                SearchView.Visibility = Visibility.Collapsed;
                EmptySearch.Visibility = Visibility.Visible;
            }
            else
            {
                SearchView.Visibility = Visibility.Visible;
                EmptySearch.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Search Page ListView GridView Headers Size and other properties are handled here   
        /// </summary>
        /// 
        private void GridViewColumnHeader_SizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            // Keeps a 60 pixel floor. Dragging a header to 40 marks the event handled and puts the
            // column back at 60, while any width above 60 is left as it is.
            if (sizeChangedEventArgs.NewSize.Width <= 60)
            {
                //prevent the size changed existing the way we initialized it.
                sizeChangedEventArgs.Handled = true;
                //set the size to it's initial value.
                ((GridViewColumnHeader)sender).Column.Width = 60;
            }
        }

        /// <summary>
        /// To Handle the size of the date column
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="sizeChangedEventArgs"></param>
        private void GridViewColumnHeader_SizeChangedDate(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            // Same floor for the date column, set at 100 pixels, so a drag to 80 ends at 100.
            if (sizeChangedEventArgs.NewSize.Width <= 100)
            {
                //prevent the size changed existing the way we initialized it.
                sizeChangedEventArgs.Handled = true;
                //set the size to it's initial value.
                ((GridViewColumnHeader)sender).Column.Width = 100;
            }
        }

        /// <summary>
        /// On Check Box click in Search Page 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // After each row check box click the page reruns the same visibility switch as
            // pagereset, so it turns to the placeholder whenever the shared list is empty.
            if (EvmeraGlobal._SearchViewModel.ChildrenList.Count == 0)
            {
                SearchView.Visibility = Visibility.Collapsed;
                EmptySearch.Visibility = Visibility.Visible;
            }
            else
            {
                SearchView.Visibility = Visibility.Visible;
                EmptySearch.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Method to check all the check boxes on check all count click 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckallName_Click(object sender, RoutedEventArgs e)
        {
            // Both threads start without waiting for each other, one running CallLoadingGif and
            // the other CheckValue, so this handler returns at once and the UI thread stays free.
            Thread loadingGifThread = new Thread(() => MainWindow.CallLoadingGif());
            loadingGifThread.Start();
            Thread Checkitems = new Thread(() => CheckValue());
            Checkitems.Start();
        }

        /// <summary>
        /// Runs off the UI thread. It waits two seconds, then moves all the work onto the
        /// dispatcher, because the header check box and the bound items belong to the UI thread.
        /// </summary>
        public void CheckValue()
        {
            System.Threading.Thread.Sleep(2000);
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // The header check box lives inside the header's template, so it is found by name
                // through FindName on that template.
                CheckBox ch = (CheckBox)this.HeaderNameGridViewSearch.Template.FindName("CheckallName", this.HeaderNameGridViewSearch);
                // The header state sets the direction. True checks every result, while false or
                // null (indeterminate) clears every result.
                if (ch.IsChecked == true)
                {
                    // The count is read once before the loop; the loop only changes IsChecked and
                    // never adds or removes items.
                    int Searchcount = EvmeraGlobal._SearchViewModel.ChildrenList.Count;
                    for (int i = 0; i < Searchcount; i++)
                    {
                        EvmeraGlobal._SearchViewModel.ChildrenList[i].IsChecked = true;
                    }
                }
                else
                {
                    int Searchcount = EvmeraGlobal._SearchViewModel.ChildrenList.Count;
                    for (int i = 0; i < Searchcount; i++)
                    {
                        EvmeraGlobal._SearchViewModel.ChildrenList[i].IsChecked = false;
                    }
                }
                // The shared please-wait dialog is closed and its reference cleared only when one
                // is set; otherwise this step does nothing.
                if (EvmeraGlobal.pleasewaitDialog != null)
                {
                    EvmeraGlobal.pleasewaitDialog.Close();
                    EvmeraGlobal.pleasewaitDialog = null;
                }
            }));
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        //click event of the choose button in add file type click
        private void AddfileSearch_click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks this handler until the AddFileType window closes.
            AddFileType addFileType = new AddFileType();
            addFileType.ShowDialog();
        }


        //not to run recover in double click 
        private void HeaderNameGridViewSearch_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EvmeraGlobal.bSkipDoubleClick = true;
        }

        //locate 
        private void Locate_Click(object sender, RoutedEventArgs e)
        {
            // The shared DoubleClickedSearch flag is reset on every click, even when no row is
            // selected.
            EvmeraGlobal.DoubleClickedSearch = false;
            object selectedItem = SearchView.SelectedItem;
            // With no selection nothing is located, but the click is still marked handled.
            if (selectedItem != null)
            {
                // The selection is read as a SearchViewModel. Its Name is the entry to select and
                // its Path is the folder chain to walk.
                LocateOnTree(((SearchViewModel)SearchView.SelectedItem).Name, ((SearchViewModel)SearchView.SelectedItem).Path);
            }
            e.Handled = true;
        }


        //to Locate from the result page say which is selected item
        private void LocateOnTree(string name, string path)
        {
            //for checking the Allfiles checkbox
            if (EvmeraGlobal.TreePagexaml.AllFiles.IsChecked == false)
                EvmeraGlobal.TreePagexaml.AllFiles.IsChecked = true;


            // level indexes the path segment being matched, and j counts children so that index
            // ends at the target's position in the final folder.
            int level = 1;
            int index = 0;
            int j = 0;
            //split the path(as continuous slash)
            string[] arr = path.Split('\\');
            string[] PathDrive;
            // Falls back to the scanned path when PathDriveName is null or empty; only the number
            // of segments in the result is used.
            if (EvmeraGlobal.PathDriveName == "" || EvmeraGlobal.PathDriveName == null)
                PathDrive = Scan.GetScannedPath().Split('\\');
            else
                PathDrive = EvmeraGlobal.PathDriveName.Split('\\');


            // The root's segment count is the index of the first segment below it. For a root of
            // "C:" (one segment) and a path of "C:\Existing Files\Docs\", arr is C:, Existing
            // Files, Docs and "", and matching starts at arr[1], "Existing Files".
            level = PathDrive.Count();

            //(first item in the arr) quick scan/deep scan item and the level in the arr with with data match and 
            //then iterate the loop until the last item is reached.

            if (arr[level] == "Existing Files" || arr[level] == "Deleted Files")
            {
                // The walk starts at the first quick scan root's children and goes down one tree
                // level for each pass of the while loop.
                ObservableCollection<EvmeraPersonViewModel> _treeNode = EvmeraGlobal.TreePagexaml._familyTree._quickscan[0]._children;
                // _node collects the Name, dwSelfNum and CurrentAddress of the folder matched at
                // index arr.Length - 2.
                EvmeraPerson _node = new EvmeraPerson();
                while (true)
                {
                    // A folder with no children cannot hold the next segment either.
                    if (_treeNode.Count == 0)
                    {
                        EvmeraGlobal.TreePagexaml.GotNode = false;
                        return;
                    }
                    foreach (EvmeraPersonViewModel item in _treeNode)
                    {
                        // A match moves down into that child and on to the next segment, and break
                        // restarts the foreach over the new child list.
                        if (item.Name == arr[level])
                        {
                            // In the example arr.Length - 2 is 2, so "Docs", matched at level 2,
                            // is the node recorded.
                            if (level == arr.Length - 2)
                            {
                                _node.Name = item.Name;
                                _node.dwSelfNum = item.dwSelfNum;
                                _node.CurrentAddress = item.CurrentAddress;

                            }
                            _treeNode = item._children;
                            level++;
                            break;
                        }

                        // Reaching the last sibling without a name match means the path is not in
                        // the tree, so the locate gives up without changing the selection.
                        if (item.CurrentAddress == _treeNode[_treeNode.Count - 1].CurrentAddress && item.Name == _treeNode[_treeNode.Count - 1].Name && item.Name != arr[level])
                        {
                            EvmeraGlobal.TreePagexaml.GotNode = false;
                            return;
                        }
                       

                    }
                    // The walk stops past the last segment or at an empty one. With a trailing
                    // separator arr[3] is "", so _treeNode ends as the children of Docs.
                    if (level >= arr.Length || arr[level] == "")
                        break;
                }
                // The shared quick scan node details are cleared before the tree page rebuilds its
                // selection.
                EvmeraGlobal.qs_nodeDetails.Clear();
                // index is the position of the first child with the matching name. If nothing
                // matches, index stays 0 and the first child is selected.
                foreach (EvmeraPersonViewModel item in _treeNode)
                {
                    if (item.Name == name)
                    {
                        index = j;
                        break;
                    }
                    else
                    {
                        j++;
                    }
                }

                // Raises Click on the tree page's Back button as though it had been pressed,
                // before the new selection is applied.
                EvmeraGlobal.TreePagexaml.Back.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                EvmeraGlobal.TreePagexaml.GotNode = false;
                //_node contains name, dwSelfnum, current address
                //_treeNode which contains the whole list of items
                EvmeraGlobal.TreePagexaml.IsselectedFromIndexLocate(EvmeraGlobal.TreePagexaml._familyTree._quickscan[0]._children, _node);
                // index comes from _treeNode but is applied to _familyTreeList.ChildrenList, so
                // that list is expected to hold the located folder's children in the same order
                // after the call above.
                EvmeraGlobal.TreePagexaml.ListViewQuick.SelectedItem = EvmeraGlobal.TreePagexaml._familyTreeList.ChildrenList[index];
                EvmeraGlobal.TreePagexaml.ListViewQuick.SelectedValue = EvmeraGlobal.TreePagexaml._familyTreeList.ChildrenList[index];
                // With LargeView checked, the large view gets the same item, focus and scroll
                // first; the list view is focused last.
                if (EvmeraGlobal.TreePagexaml.LargeView.IsChecked)
                {
                    EvmeraGlobal.TreePagexaml.QuickScanLargeView.SelectedItem = EvmeraGlobal.TreePagexaml._familyTreeList.ChildrenList[index];
                    EvmeraGlobal.TreePagexaml.QuickScanLargeView.SelectedValue = EvmeraGlobal.TreePagexaml._familyTreeList.ChildrenList[index];
                    EvmeraGlobal.TreePagexaml.QuickScanLargeView.Focus();
                    EvmeraGlobal.TreePagexaml.QuickScanLargeView.ScrollIntoView(EvmeraGlobal.TreePagexaml.QuickScanLargeView.SelectedValue);
                }
                EvmeraGlobal.TreePagexaml.ListViewQuick.Focus();
                EvmeraGlobal.TreePagexaml.ListViewQuick.ScrollIntoView(EvmeraGlobal.TreePagexaml.ListViewQuick.SelectedValue);
            }
            else
            {
                // The deep scan branch repeats the quick scan walk over ChildrenDeep and
                // _ChildrenDeep, with the same stop rules.
                ObservableCollection<DeepScanViewModel> _treeNode1 = EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0].ChildrenDeep;

                DeepScanNodes _node = new DeepScanNodes();
                // When the second segment is "Deep Scan", matching starts at arr[2] and the
                // root-derived level is dropped.
                if (arr[1] == "Deep Scan")
                    level = 2;
                while (true)
                {
                    if (_treeNode1.Count == 0)
                    {
                        EvmeraGlobal.TreePagexaml.GotNode = false;
                        return;
                    }
                    foreach (DeepScanViewModel item in _treeNode1)
                    {
                        if (item.Name == arr[level])
                        {
                            if (level == arr.Length - 2)
                            {
                                _node.Name = item.Name;
                                _node.dwSelfNum = item.dwSelfNum;
                                _node.CurrentAddress = item.CurrentAddress;

                            }
                            _treeNode1 = item._ChildrenDeep;
                            level++;
                            break;
                        }
                        // Same last-sibling test as the quick scan walk: reaching the end of the
                        // siblings without a name match leaves GotNode false and returns.
                        if (item.CurrentAddress == _treeNode1[_treeNode1.Count - 1].CurrentAddress && item.Name == _treeNode1[_treeNode1.Count - 1].Name && item.Name != arr[level])
                        {
                            EvmeraGlobal.TreePagexaml.GotNode = false;
                            return;
                        }
                    }
                    if (level >= arr.Length || arr[level] == "")
                        break;
                }
                // The shared deep scan node details are cleared before the new selection is built.
                EvmeraGlobal.ds_nodeDetails.Clear();
                foreach (DeepScanViewModel item in _treeNode1)
                {
                    if (item.Name == name)
                    {
                        index = j;
                        break;
                    }
                    else
                    {
                        j++;
                    }
                }

                EvmeraGlobal.TreePagexaml.Back.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                EvmeraGlobal.TreePagexaml.GotNode = false;
                // The deep tree counterpart of the quick scan call, given the deep roots and the
                // recorded folder.
                EvmeraGlobal.TreePagexaml.IsselectedFromIndexLocateDeep(EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0].ChildrenDeep, _node);
                // The list selection is applied only when the deep list's ChildrenList is set;
                // otherwise the locate ends after the call above.
                if (EvmeraGlobal.TreePagexaml._dsfamilyTreeList.ChildrenList != null)
                {
                    EvmeraGlobal.TreePagexaml.ListViewDeep.SelectedItem = EvmeraGlobal.TreePagexaml._dsfamilyTreeList.ChildrenList[index];
                    EvmeraGlobal.TreePagexaml.ListViewDeep.SelectedValue = EvmeraGlobal.TreePagexaml._dsfamilyTreeList.ChildrenList[index];
                    if (EvmeraGlobal.TreePagexaml.LargeView.IsChecked)
                    {
                        EvmeraGlobal.TreePagexaml.QuickScanLargeView.SelectedItem = EvmeraGlobal.TreePagexaml._dsfamilyTreeList.ChildrenList[index];
                        EvmeraGlobal.TreePagexaml.QuickScanLargeView.SelectedValue = EvmeraGlobal.TreePagexaml._dsfamilyTreeList.ChildrenList[index];
                        EvmeraGlobal.TreePagexaml.QuickScanLargeView.Focus();
                        EvmeraGlobal.TreePagexaml.QuickScanLargeView.ScrollIntoView(EvmeraGlobal.TreePagexaml.QuickScanLargeView.SelectedValue);
                    }
                    EvmeraGlobal.TreePagexaml.ListViewDeep.Focus();
                    EvmeraGlobal.TreePagexaml.ListViewDeep.ScrollIntoView(EvmeraGlobal.TreePagexaml.ListViewDeep.SelectedValue);
                }

            }
        }

    }
}
