/*
 * Backs a settings window that shows file types as a two-level tree of categories and their types,
 * with tristate checkboxes. SignatureAdding turns EvmeraFileReading.tagFTNList into nodes, builds
 * the view model bound to FileTypeTree, and snapshots every file type's check state in tree order.
 * Apply copies the tree's checks back into tagFTNList as 0 or 1 and writes the config file, while
 * Clear restores the state from before the last Apply. Click handlers recompute the group and
 * header checkboxes, and enable Apply only when counts or states differ from the saved ones. The
 * window hides instead of closing, so its fields persist between showings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System;
using System.Windows.Media;
using System.Windows.Data;
using System.Reflection;
using System.IO;
using System.Data.SQLite;
using System.Windows.Input;
using System.Runtime;

namespace brireRo.Dialogs
{
    public partial class Settings : Window
    {
       
        public EvmeraDatabase db = new EvmeraDatabase();
        /// <summary>
        /// Root view model; its ChildrenList holds the categories, and each category's ChildrenList
        /// holds file types. SignatureAdding builds it, so members that read it need that to have
        /// run first.
        /// </summary>
        public SettingsViewModel _settingsViewModel;
        /// <summary>
        /// RemoveFromList does nothing while this is null, and CheckUncheck needs it set.
        /// </summary>
        public SettingsViewModel _selected;
        public EvmeraSettingsNode _person;
        public CollectionView viewTemp;

        /// <summary>
        /// Check state of each file type as of the last Apply, one entry per file type in tree
        /// order; ParentCheckStart compares the tree against it.
        /// </summary>
        private List<Nullable<bool>> _OldsettingsViewModel = new List<Nullable<bool>>();
        /// <summary>
        /// State from before the last Apply, which Clear_Click restores; Apply_Click fills it from
        /// the list above just before overwriting that list.
        /// </summary>
        private List<Nullable<bool>> _ClearOldsettingsViewModel = new List<Nullable<bool>>();

        /// <summary>
        /// Scratch results left by the last parentcheck or parentcheckStatus call.
        /// </summary>
        public Boolean oneItemChecked = false;
        public Boolean AllItemChecked = false;
        public Nullable<Boolean> ISparentChek = false;
        /// <summary>
        /// nOldCount is the checked-category count last seen, and nNewCount is the count
        /// parentcheckStatus just took; Apply is enabled when they differ.
        /// </summary>
        public int nOldCount = 0;
        public int nNewCount = 0;



        /// <summary>
        /// The order matters: SignatureAdding builds the view model and snapshots that the Apply
        /// run and ParentCheckStart both index into.
        /// </summary>
        public Settings()
        {
            InitializeComponent();
            SignatureAdding();
            //For first load
            if (!File.Exists(EvmeraGlobal.sltWritePath))
            {
                // With no file at sltWritePath, this raises the Apply button's Click as if it were
                // pressed, saving the loaded selections and refreshing both snapshots.
                Apply.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
               
            }
            // Sets the header checkbox and Apply's enabled state from the freshly built tree.
            ParentCheckStart();
        }
        public void check()
        {
          
        }
        /// <summary>
        /// Sets the selected node's state and writes the config at once, without Apply; the file
        /// goes in the folder holding the running assembly rather than under appdataPath.
        /// </summary>
        public void CheckUncheck(Nullable<Boolean> tempcheck)
        {
            // Combining the assembly's file path with ../ and normalizing it yields that file's
            // directory with a trailing separator, so the file name can be appended directly.
            string appPath = Path.GetFullPath(Path.Combine(Assembly.GetExecutingAssembly().Location, @"../"));
            string dataFileName = appPath + "~st.cfg";
            _selected.IsChecked = tempcheck;
            EvmeraFileReading.WriteSltDat(dataFileName);
          
        }
        /// <summary>
        /// Only user-added types (FileUserType not 0) are removed; built-in types and a null
        /// selection are left alone.
        /// </summary>
        public void RemoveFromList()
        {
            string appPath = EvmeraGlobal.appdataPath;
            string dataFileName = appPath + "~st.cfg";
            if (_selected == null)
            {
            }
            else if (_selected.FileUserType != 0)
            {
                // Single throws when no entry or several match; the catch swallows the exception,
                // and any removals already made stay.
                try
                {
                    EvmeraFileReading.tagFTNList.Remove(EvmeraFileReading.tagFTNList.Single(S => S.Sno == _selected.Sno));
                    SettingsViewModel tempSelected = _settingsViewModel._childrenList.Single(X => X.FileName == _selected.FileTitle);
                    // The entry leaves both the file-type list and the tree node of its category,
                    // found by title, before the config file is rewritten.
                    // The applied-state snapshots drop the entry's place too, so they stay in the
                    // tree's order.
                    SettingsViewModel removed = tempSelected._childrenList.Single(S => S.Sno == _selected.Sno);
                    // The position is found before the removal, because once the node is removed
                    // IndexOf would return -1.
                    int place = _settingsViewModel.ChildrenList.SelectMany(c => c.ChildrenList).ToList().IndexOf(removed);
                    tempSelected._childrenList.Remove(removed);
                    _OldsettingsViewModel.RemoveAt(place);
                    _ClearOldsettingsViewModel.RemoveAt(place);
                    EvmeraFileReading.WriteSltDat(dataFileName);
                }
                catch (Exception)
                {
                }
            }
        }    
        /// <summary>
        /// Maps a stored m_bIsSelected to a tristate: 1 is checked, 2 is indeterminate, and any
        /// other value is unchecked, so 0 and 5 both give false.
        /// </summary>
        public Nullable<Boolean> ConversionforCheckValue(int temp)
        {
            if (temp == 1)
            {
                return true;
            }
            else if (temp == 2)
            {
                return null;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Rebuilds everything from tagFTNList: it clears the global node list, adds one node per
        /// entry, and replaces the view model, ItemsSource and both snapshots, so unapplied checks
        /// are discarded.
        /// </summary>
        public void SignatureAdding()
        {
            int nTotalItems = EvmeraFileReading.tagFTNList.Count();
            EvmeraGlobal.SettingsList.Clear();
            // FileName and FileDescription both take the type description, and FileTitle is the
            // category name that FileCategory looks up.
            for (int i = 0; i < nTotalItems; i++)
            {
                // Sno is the entry's own serial in tagFTNList, so a tree node and its entry keep
                // one Sno however many entries are deleted or added before this runs again.
                EvmeraGlobal.SettingsList.Add(new EvmeraSettingsNode { FileCategory = EvmeraFileReading.tagFTNList[i].m_nCategory, FileExtension = EvmeraFileReading.tagFTNList[i].m_szExtension, FileFallsinCat = EvmeraFileReading.tagFTNList[i].m_blFallsInCat, IsChecked = ConversionforCheckValue(EvmeraFileReading.tagFTNList[i].m_bIsSelected), FileName = EvmeraFileReading.tagFTNList[i].m_szFileTypeDescription, FileDescription = EvmeraFileReading.tagFTNList[i].m_szFileTypeDescription, FileOffset = EvmeraFileReading.tagFTNList[i].m_nSigOffset, FileScanner = EvmeraFileReading.tagFTNList[i].m_dwScanner, FileSize = EvmeraFileReading.tagFTNList[i].m_ullFileSize_DFL, FileTitle = FileCategory(EvmeraFileReading.tagFTNList[i].m_nCategory), FileUserType = EvmeraFileReading.tagFTNList[i].m_bIsUserType, IsCheck = false, Sno = EvmeraFileReading.tagFTNList[i].Sno });
            }
            EvmeraSettingsNode _root = db.SettingsList(EvmeraGlobal.SettingsList);
            _settingsViewModel = new SettingsViewModel(_root);
            // nOldCount starts as the number of checked categories, the count parentcheckStatus
            // compares it with.
            nOldCount = _settingsViewModel.ChildrenList.Count(c => c.IsChecked == true);
            FileTypeTree.ItemsSource = _settingsViewModel.ChildrenList;
            // The snapshots of the applied state, taken from the tree category by category then
            // child by child; every later loop visits the tree in this same order. They follow the
            // rebuilt tree after Add File Type.
            _OldsettingsViewModel = _settingsViewModel.ChildrenList.SelectMany(c => c.ChildrenList).Select(c => c.IsChecked).ToList();
            // A separate copy, so later writes to one list do not show in the other.
            _ClearOldsettingsViewModel = new List<Nullable<bool>>(_OldsettingsViewModel);
        }
        /// <summary>
        /// Finds a category's name by scanning Catagories: no match gives an empty string, and with
        /// several matches the last one wins. Convert.ToInt32 throws OverflowException for numbers
        /// outside the int range.
        /// </summary>
        public String FileCategory(long CatoegoryNo)
        {
            String sCatName = "";

            foreach (KeyValuePair<int, String> item in EvmeraFileReading.Catagories)
            {
                if (item.Key == Convert.ToInt32(CatoegoryNo))
                {
                    sCatName = item.Value;
                }
            }
            return sCatName;
        }
        /// <summary>
        /// ShowDialog blocks until the AddFileType window closes.
        /// </summary>
        private void AddFileType_Click(object sender, RoutedEventArgs e)
        {
            AddFileType objAddFileType = new AddFileType();
            objAddFileType.ShowDialog();
        }
        private void DeleteFileType_Click(object sender, RoutedEventArgs e)
        {
            RemoveFromList();

        }
        /// <summary>
        /// Restores each file type in the first twelve categories to its state from before the last
        /// Apply. Only a saved true stays checked, so a saved null and a saved false both become
        /// unchecked.
        /// </summary>
        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            // j runs through the flat snapshot across categories, so a category's first child maps
            // to the slot after all earlier categories' children; with 3 and then 2 children,
            // category 1's first child is slot 3.
            for (int j = 0, k = 0; k < 12; k++)
            {

                foreach (SettingsViewModel set1 in _settingsViewModel.ChildrenList[k].ChildrenList)
                {
                    if (_ClearOldsettingsViewModel[j] == true)
                        set1.IsChecked = true;
                    else
                        set1.IsChecked = false;

                    j++;

                }

            }
        }
        /// <summary>
        /// Disables Apply, moves the applied snapshot into the Clear snapshot, records the current
        /// checks as applied, copies them into tagFTNList, and writes the config under appdataPath.
        /// It visits only the first twelve categories and expects at least twelve; with fewer, the
        /// indexing throws ArgumentOutOfRangeException.
        /// </summary>
        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            EvmeraGlobal.Useredited = true;
            Apply.IsEnabled = false;
            int i = 0;
            int j = 0;
            EvmeraFileReading.tagFTN tagFileTypeNode = new EvmeraFileReading.tagFTN();

            //Auto clear button
            for (int k = 0; k < 12; k++)
            {
                for (int p = 0; p < _settingsViewModel.ChildrenList[k].ChildrenList.Count; p++)
                {
                    // This copy must come before the loop below overwrites _OldsettingsViewModel,
                    // or Clear would restore the state that was just applied.
                    _ClearOldsettingsViewModel[j] = _OldsettingsViewModel[j];
                    j++;
                }
            }

            for (int k = 0; k < 12; k++)
            {
                for (int p = 0; p < _settingsViewModel.ChildrenList[k].ChildrenList.Count; p++)
                {
                    //Save for Auto clear button
                    _OldsettingsViewModel[i] = _settingsViewModel.ChildrenList[k].ChildrenList[p].IsChecked;

                    //Save Settings to EvmeraFileReading
                    if (_settingsViewModel.ChildrenList[k].ChildrenList[p].IsChecked == true)
                    {
                        // Entries are matched by extension, so every entry with that extension
                        // gets the flag; if two file types share an extension, the later one in
                        // tree order decides.
                        for (int r = 0; r < EvmeraFileReading.tagFTNList.Count; r++)
                        {
                            if (EvmeraFileReading.tagFTNList[r].m_szExtension == _settingsViewModel.ChildrenList[k].ChildrenList[p].FileExtension)
                            {
                                tagFileTypeNode = EvmeraFileReading.tagFTNList[r];
                                tagFileTypeNode.m_bIsSelected = 1;
                                EvmeraFileReading.tagFTNList[r] = tagFileTypeNode;
                            }
                        }
                    }
                    else
                    {
                        // Unchecked and indeterminate states both store 0, so an indeterminate
                        // state is never saved as 2.
                        for (int t = 0; t < EvmeraFileReading.tagFTNList.Count; t++)
                        {
                            if (EvmeraFileReading.tagFTNList[t].m_szExtension == _settingsViewModel.ChildrenList[k].ChildrenList[p].FileExtension)
                            {
                                tagFileTypeNode = EvmeraFileReading.tagFTNList[t];
                                tagFileTypeNode.m_bIsSelected = 0;
                                EvmeraFileReading.tagFTNList[t] = tagFileTypeNode;
                            }
                        }
                    }
                    i++;
                }
            }
            string appPath = EvmeraGlobal.appdataPath;
            string dataFileName = appPath + "~st.cfg";

            EvmeraFileReading.WriteSltDat(dataFileName);
        }
        private void searchbutton_Click(object sender, RoutedEventArgs e)
        {
            SettingSearchProcess();
        }
        /// <summary>
        /// The box is emptied on every focus, so earlier search text is dropped; typing shows in
        /// black until SearchtextBox_LostFocus greys it again.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            SearchtextBox.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#000000");
            SearchtextBox.Text = "";
        }

        /// <summary>
        /// Hides rather than closes, keeping this instance and its state.
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        // The title bar's close button hides the window too, so the one instance built at start
        // can be shown again.
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }

        public void uncheck()
        {
           
        }
        private void CheckBoxSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            
        }
         /// <summary>
         /// Acts on clicks that bubble up from checkboxes, telling them apart by Name or Tag. A
         /// group box pushes its state to every item in its CollectionViewGroup, and an item box
         /// (empty Tag) recomputes its group box. The header branch does nothing here.
         /// </summary>
         private void ListViewSetting_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chkbox = e.OriginalSource as CheckBox;

            if (chkbox != null)
            {
                if (chkbox.Name == "GridHeaderCheckBox")
                {
                }
            }
            if (chkbox != null)
            {
                if (chkbox.Name == "CheckBoxGroup")
                {
                    // The group checkbox's DataContext is the grouped view's CollectionViewGroup,
                    // whose Items are the file-type view models.
                    CollectionViewGroup viewGroup = (CollectionViewGroup)chkbox.DataContext;
                    foreach (SettingsViewModel ClickedItem in viewGroup.Items)
                    {
                        ClickedItem.IsChecked = chkbox.IsChecked.Value;
                    }
                }
            }
            if (chkbox != null)
            {
                if (chkbox.Name != "CheckBoxGroup" && chkbox.Tag != null && chkbox.Tag.ToString() == "")//Parent Node Checkboxes
                {
                    // Walks up the visual tree to the Expander that holds the item, then finds
                    // that Expander's group checkbox by name.
                    Expander temGroup = FindParent<Expander>(chkbox);
     
                    CheckBox parentCheckBox = temGroup.FindName("CheckBoxGroup") as CheckBox;
                    CollectionViewGroup viewGroup = (CollectionViewGroup)temGroup.DataContext;
                    parentCheckBox.IsChecked = parentcheck(viewGroup);
                }
            }
            // Only parentcheckStatus updates nNewCount, so this compares against the count from
            // its last call.
            if (nOldCount != nNewCount)
            {
                Apply.IsEnabled = true;
                nOldCount = nNewCount;
            }
            else
                Apply.IsEnabled = false;
           
        }
        /// <summary>
        /// Lazily yields every descendant of type T depth-first, each before its own children; a
        /// null root yields nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first match in that depth-first order, or null when there is none.
        /// </summary>
        public static childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            foreach (childItem child in FindVisualChildren<childItem>(obj))
            {
                return child;
            }
            return null;
        }
        /// <summary>
        /// Tristate for a group: true when all items are checked, null when only some are, and
        /// false when none are or the group is empty. Indeterminate items count as unchecked, so
        /// [true, null] gives null. The call also leaves oneItemChecked and AllItemChecked set.
        /// </summary>
        public Nullable<Boolean> parentcheck(CollectionViewGroup TempGroup)
        {
            Nullable<Boolean> Parentcheck = null;

            oneItemChecked = false;
            AllItemChecked = true;

            IEnumerable<SettingsViewModel> items = TempGroup.Items.OfType<SettingsViewModel>();

            foreach (SettingsViewModel item in items)
            {
                if (item.IsChecked == true)
                {
                    oneItemChecked = true;
                }
                else
                {
                    AllItemChecked = false;
                }
            }
            if (oneItemChecked == true && AllItemChecked == true)
            {
                Parentcheck = true;
            }
            else if (oneItemChecked == true && AllItemChecked == false)
            {
                Parentcheck = null;
            }
            else
            {
                Parentcheck = false;
            }

            return Parentcheck;
        }
      

        /// <summary>
        /// Recurses up through the visual parents and returns the nearest ancestor of type T, or
        /// null after passing the root.
        /// </summary>
        private static T FindParent<T>(DependencyObject dependencyObject) where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(dependencyObject);

            if (parent == null) return null;

            var parentT = parent as T;
            return parentT ?? FindParent<T>(parent);
        }

        /// <summary>
        /// Sets IsChecked on every category; what that does to the file types under each one is up
        /// to SettingsViewModel.
        /// </summary>
        private void GridHeaderCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            foreach (SettingsViewModel ClickedItem in _settingsViewModel.ChildrenList)
            {
                ClickedItem.IsChecked = true;
            }
        }

        private void GridHeaderCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (SettingsViewModel ClickedItem in _settingsViewModel.ChildrenList)
            {
                ClickedItem.IsChecked = false;
            }
        }
        private void GridHeaderCheckBox_Click(object sender, RoutedEventArgs e)
        {
           
        }
        /// <summary>
        /// Uses the same tristate rule as parentcheck, but over categories, and counts the checked
        /// categories into nNewCount. Apply is enabled only when that count changed since the last
        /// call: going from 3 to 4 checked enables it and stores 4, and a following call that still
        /// counts 4 disables it.
        /// </summary>
        public Nullable<Boolean> parentcheckStatus()
        {
            Nullable<Boolean> Parentcheck = null;
            oneItemChecked = false;
            AllItemChecked = true;
            nNewCount = 0;
            foreach (SettingsViewModel item in _settingsViewModel.ChildrenList)
            {
                if (item.IsChecked == true)
                {
                    oneItemChecked = true;
                    nNewCount++;
                }
                else
                {
                    AllItemChecked = false;
                }
            }
            if (oneItemChecked == true && AllItemChecked == true)
            {
                Parentcheck = true;
            }
            else if (oneItemChecked == true && AllItemChecked == false)
            {
                Parentcheck = null;
            }
            else
            {
                Parentcheck = false;
            }
            if (nOldCount != nNewCount)
            {
                Apply.IsEnabled = true;

                nOldCount = nNewCount;
            }
            else
                Apply.IsEnabled = false;
            return Parentcheck;
        }
        private void checkBoxGroup_Click(object sender, RoutedEventArgs e)
        {

        }
        private void checkBoxGroup_Checked(object sender, RoutedEventArgs e)
        {
           
        }

        private void checkBoxGroup_Unchecked(object sender, RoutedEventArgs e)
        {

            
        }
      
        /// <summary>
        /// Enter runs the same search as the search button.
        /// </summary>
        private void SearchtextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SettingSearchProcess();
            }

        }
        public void SelectedItem()
        {
            int nSelectedItem = 0;
            for (int j = 0; j < 12; j++)
            {
                foreach (SettingsViewModel set1 in _settingsViewModel.ChildrenList[j].ChildrenList)
                {
                    if (set1.IsSelected == true)
                    {
                        nSelectedItem++;
                    }
                }
            }
        }
        /// <summary>
        /// Sets the header checkbox: null if any category is indeterminate; otherwise true when all
        /// are checked, false when none are, and null for a mix.
        /// </summary>
        public void ParentCheckStart()
        {
            int nTempChecked = 0;
            int nTempHalfChecked = 0;
            foreach (SettingsViewModel set in _settingsViewModel.ChildrenList)
            {
                if (set.IsChecked == true)
                {
                    nTempChecked++;
                }
                if (set.IsChecked == null)
                {
                    nTempHalfChecked++;
                }
            }
            if (nTempHalfChecked > 0)
            {
                ParentCheckBox.IsChecked = null;
            }
            else
            {
                // With no categories, 0 equals the count, so the header shows as checked.
                if (nTempChecked == _settingsViewModel.ChildrenList.Count)
                {
                    ParentCheckBox.IsChecked = true;
                }
                else if (nTempChecked == 0)
                {
                    ParentCheckBox.IsChecked = false;
                }
                else
                {
                    ParentCheckBox.IsChecked = null;
                }
            }

            //For parent save
            int i = 0;
            // Enables Apply at the first file type whose state differs from the applied snapshot,
            // then stops both loops; if every state matches, Apply stays disabled. Both the tree
            // and the snapshot follow the same order, so index i lines up with each file type.
            for (int j = 0; j < 12; j++)
            {
                for (int k = 0; k < _settingsViewModel.ChildrenList[j].ChildrenList.Count; k++)
                {
                    if (_OldsettingsViewModel[i] == _settingsViewModel.ChildrenList[j].ChildrenList[k].IsChecked)
                    {
                        Apply.IsEnabled = false;
                    }
                    else
                    {
                        Apply.IsEnabled = true;
                        break;
                    }
                    i++;
                }
                if (Apply.IsEnabled == true)
                    break;
            }
        }
        /// <summary>
        /// Copies the root view model's state onto the header checkbox.
        /// </summary>
        public void ParentCheck()
        {
            if (_settingsViewModel != null)
                ParentCheckBox.IsChecked = _settingsViewModel.IsChecked;
        }
        /// <summary>
        /// The null check covers events raised before SignatureAdding, which runs after
        /// InitializeComponent, has built the view model.
        /// </summary>
        private void ParentCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (_settingsViewModel != null)
                _settingsViewModel.IsChecked = true;
        }

        private void ParentCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_settingsViewModel != null)
                _settingsViewModel.IsChecked = false;
        }
        /// <summary>
        /// Turns the search text grey again once focus leaves; the text itself is kept.
        /// </summary>
        private void SearchtextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            SearchtextBox.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#9c9c9c");
        }
        /// <summary>
        /// Both mouse handlers only turn FileTypeText black.
        /// </summary>
        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FileTypeText.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#000000");
        }
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FileTypeText.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#000000");
        }

        /// <summary>
        /// Checks, expands and selects whatever matches: a category whose FileName contains the
        /// text, or else each matching file type within that category. Matching uses
        /// string.Contains, which is ordinal and case-sensitive, so "jpg" does not find "JPG".
        /// Checks set by earlier searches are never cleared.
        /// </summary>
        private void SettingSearchProcess()
        {
            String sTempSearch = "";
            sTempSearch = SearchtextBox.Text;
            // An empty box, as left by focusing it, searches nothing.
            if (sTempSearch == "")
                return;
            if (sTempSearch.Contains("*"))
            {
                // The '*' wildcards are removed, so "*jpg" and "jpg*" both become "jpg".
                sTempSearch = sTempSearch.Replace("*", "");
            }
            foreach (SettingsViewModel set in _settingsViewModel.ChildrenList)
            {
                // A matching category skips its children, so they are not individually checked or
                // selected here.
                if (set.FileName.Contains(sTempSearch))
                {
                    set.IsChecked = true;
                    set.IsExpanded = true;
                    set.IsSelected = true;
                }
                else
                {
                    int Count = set.ChildrenList.Count();
                    for (int j = 0; j < Count; j++)
                    {
                        if (set.ChildrenList[j].FileName.Contains(sTempSearch))
                        {
                            set.IsExpanded = true;
                            set.ChildrenList[j].IsChecked = true;
                            set.ChildrenList[j].IsSelected = true;
                        }
                    }
                }

            }
        }

    }
}
