/*
 * Keeps the page's list header check boxes and the preview window's mark-all box and Recover
 * button in step with what is checked, handles the save-cancel prompt, search-box placeholder,
 * media-button hover images and double-clicks, and loads image thumbnails for the large view.
 * ShowVisibleItems finds the rows now inside the scroll viewport, puts generic icons back on
 * quick-scan rows that scrolled out, and starts ThumbnailLoad or ThumbnailLoadDeep on ImageThread.
 * The loaders and ShowVisibleItems share two flags: LoadThumbnail tells a running loader to stop,
 * and bThreadWaittoDone tells ShowVisibleItems that the loader has finished. A new loader starts
 * only after the old one has reported through that flag.
 */
using Microsoft.Win32;
using brireRo.Dialogs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using WpfAnimatedGif;
using brireRo;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Threading;
using System.Data.SQLite;
using System.Linq;

namespace brireRo
{
    public partial class TreePagexaml : Page
    {
        #region Small/Large view button
        /// <summary>
        /// The header box of the shown list takes its folder's check; the drive list and the
        /// search list take the drive's.
        /// </summary>
        public void UpdateCheckListValue()
        {
            // The search list and the drive list take the drive check box's state; a folder list
            // takes the state of its first row's parent, so that list must hold at least one row
            // here.
            if (SearchView.Visibility == Visibility.Visible || ListViewDriveSelection.Visibility == Visibility.Visible)
                UpdateCheckListValue(TreeViewD.DriveCheckBox.IsChecked);
            else if (ListViewQuick.Visibility == Visibility.Visible)
                UpdateCheckListValue(q_ChildrenDeep[0].Parent.IsChecked);
            else if (ListViewDeep.Visibility == Visibility.Visible)
                UpdateCheckListValue(_ChildrenDeep[0].Parent.IsChecked);
        }

        /// <summary>
        /// Which list is visible picks the branch, tested in the order written, so a visible search
        /// list wins over the other lists. Each branch that finds the preview window open either
        /// recounts the checks or, when bClickPreviewcheck is set, skips one recount and clears the
        /// flag.
        /// </summary>
        public void UpdateCheckListValue(bool? UpdatedValue)
        {
            if (SearchView.Visibility == Visibility.Visible)
            {
                // The search list uses the same header grid as the drive list, so it shares that
                // header's CheckallName box.
                CheckBox chkHeader = ((CheckBox)HeaderNameGridViewDRS.Template.FindName("CheckallName", HeaderNameGridViewDRS));
                chkHeader.IsChecked = UpdatedValue;

                if (EvmeraGlobal.Preview_Window != null)
                {
                    if (!EvmeraGlobal.bClickPreviewcheck)
                    {
                        // checkcount is the number of rows that can be marked, and count is how
                        // many of them are checked; rows whose Size text is "0.00 bytes" or empty
                        // are left out of both.
                        int count = 0;
                        int checkcount = 0;

                        foreach (SearchViewModel item in EvmeraGlobal._SearchViewModel.ChildrenList)
                        {
                            if (item.Size != "0.00 bytes" && item.Size!="")
                            {
                                checkcount = checkcount + 1;
                            }
                        }

                        foreach (SearchViewModel item in EvmeraGlobal._SearchViewModel.ChildrenList)
                        {
                            if (item.IsChecked == true && item.Size != "0.00 bytes" && item.Size != "")
                            {
                                count = count + 1;
                            }
                        }
                        // Worked example: with 5 countable rows, 5 checked gives a checked box and
                        // an enabled Recover, 0 checked gives an unchecked box and a disabled
                        // Recover, and 2 checked gives a mixed box with Recover enabled. With no
                        // countable rows both counts are 0, and this first test wins, so the box
                        // is checked.
                        if (checkcount == count)
                        {
                            EvmeraGlobal.Preview_Window.MarkallCheck.IsChecked = true;
                            EvmeraGlobal.Preview_Window.RecoverButton.IsEnabled = true;
                        }
                        else if (count == 0)
                        {
                            EvmeraGlobal.Preview_Window.MarkallCheck.IsChecked = false;
                            EvmeraGlobal.Preview_Window.RecoverButton.IsEnabled = false;
                        }
                        else
                        {
                            EvmeraGlobal.Preview_Window.MarkallCheck.IsChecked = null;
                            EvmeraGlobal.Preview_Window.RecoverButton.IsEnabled = true;
                        }
                    }
                    else
                    {
                        // The recount is skipped only once: the flag is cleared so the next call
                        // recounts.
                        EvmeraGlobal.bClickPreviewcheck = false;
                    }
                }
            }
            else if (ListViewQuick.Visibility == Visibility.Visible)
            {
                CheckBox chkHeader = ((CheckBox)HeaderNameGridView.Template.FindName("CheckallName", HeaderNameGridView));
                chkHeader.IsChecked = UpdatedValue;
                if (EvmeraGlobal.Preview_Window != null)
                {
                    if (!EvmeraGlobal.bClickPreviewcheck)
                    {
                        int count = 0;
                        int checkcount = 0;
                        // The preview's source decides which list is counted: the deep-scan list
                        // when it was opened from a deep scan, the quick-scan list when opened
                        // from a quick scan, otherwise the search results.
                        if (EvmeraGlobal.DS_PreviewLaunched)
                        {
                            foreach (ViewModelDeep item in _dsfamilyTreeList.ChildrenList)
                            {
                                if (item.Size != "0.00 bytes" && item.Size!="")
                                {
                                    checkcount = checkcount + 1;
                                }
                            }
                        }
                        else if (EvmeraGlobal.QS_PreviewLaunched)
                        {
                            foreach (ViewModel item in _familyTreeList.ChildrenList)
                            {
                                // Quick-scan rows are counted by status instead of Size text: only
                                // status 0 and 1 count.
                                if (item.Status == 0 || item.Status == 1)
                                {
                                    checkcount = checkcount + 1;
                                }
                            }
                        }
                        else
                        {
                            foreach (SearchViewModel item in EvmeraGlobal._SearchViewModel.ChildrenList)
                            {
                                if (item.Size != "0.00 bytes" && item.Size!="")
                                {
                                    checkcount = checkcount + 1;
                                }
                            }
                        }
                        // This second pass must pick the same list as the pass above, or the two
                        // counts would come from different lists.
                        if (EvmeraGlobal.DS_PreviewLaunched)
                        {
                            foreach (ViewModelDeep item in _dsfamilyTreeList.ChildrenList)
                            {
                                if (item.IsChecked == true && item.Size != "0.00 bytes" && item.Size != "")
                                {
                                    count = count + 1;
                                }
                            }
                        }
                        else if (EvmeraGlobal.QS_PreviewLaunched)
                        {
                            foreach (ViewModel item in _familyTreeList.ChildrenList)
                            {
                                if (item.IsChecked == true && (item.Status == 0 || item.Status == 1))
                                {
                                    count = count + 1;
                                }
                            }
                        }
                        else
                        {
                            foreach (SearchViewModel item in EvmeraGlobal._SearchViewModel.ChildrenList)
                            {
                                if (item.IsChecked == true && item.Size != "0.00 bytes" && item.Size != "")
                                {
                                    count = count + 1;
                                }
                            }
                        }
                        // Same three outcomes as the search branch: all checked, none checked, or
                        // a mix.
                        if (checkcount == count)
                        {
                            EvmeraGlobal.Preview_Window.MarkallCheck.IsChecked = true;
                            EvmeraGlobal.Preview_Window.RecoverButton.IsEnabled = true;
                        }
                        else if (count == 0)
                        {
                            EvmeraGlobal.Preview_Window.MarkallCheck.IsChecked = false;
                            EvmeraGlobal.Preview_Window.RecoverButton.IsEnabled = false;
                        }
                        else
                        {
                            EvmeraGlobal.Preview_Window.MarkallCheck.IsChecked = null;
                            EvmeraGlobal.Preview_Window.RecoverButton.IsEnabled = true;
                        }
                    }
                    else
                    {
                        EvmeraGlobal.bClickPreviewcheck = false;
                    }
                }
            }
            else if (ListViewDeep.Visibility == Visibility.Visible)
            {
                CheckBox chkHeader = ((CheckBox)HeaderNameGridViewDS.Template.FindName("CheckallName", HeaderNameGridViewDS));
                chkHeader.IsChecked = UpdatedValue;
                if (EvmeraGlobal.Preview_Window != null)
                {
                    if (!EvmeraGlobal.bClickPreviewcheck)
                    {
                        int count = 0;
                        int checkcount = 0;
                        // Same selection of source list as the quick-list branch, reached through
                        // the EvmeraGlobal.TreePagexaml reference instead of this instance's
                        // fields.
                        if (EvmeraGlobal.DS_PreviewLaunched)
                        {
                            foreach (ViewModelDeep item in EvmeraGlobal.TreePagexaml._dsfamilyTreeList.ChildrenList)
                            {
                                if (item.Size != "0.00 bytes" && item.Size != "")
                                {
                                    checkcount = checkcount + 1;
                                }
                            }
                        }
                        else if (EvmeraGlobal.QS_PreviewLaunched)
                        {
                            foreach (ViewModel item in EvmeraGlobal.TreePagexaml._familyTreeList.ChildrenList)
                            {
                                if (item.Status == 0 || item.Status == 1)
                                {
                                    checkcount = checkcount + 1;
                                }
                            }
                        }
                        else
                        {
                            foreach (SearchViewModel item in EvmeraGlobal._SearchViewModel.ChildrenList)
                            {
                                if (item.Size != "0.00 bytes" && item.Size != "")
                                {
                                    checkcount = checkcount + 1;
                                }
                            }
                        }
                        if (EvmeraGlobal.DS_PreviewLaunched)
                        {
                            foreach (ViewModelDeep item in EvmeraGlobal.TreePagexaml._dsfamilyTreeList.ChildrenList)
                            {
                                if (item.IsChecked == true && item.Size != "0.00 bytes" && item.Size != "")
                                {
                                    count = count + 1;
                                }
                            }
                        }
                        else if (EvmeraGlobal.QS_PreviewLaunched)
                        {
                            foreach (ViewModel item in EvmeraGlobal.TreePagexaml._familyTreeList.ChildrenList)
                            {
                                if (item.IsChecked == true && (item.Status == 0 || item.Status == 1))
                                {
                                    count = count + 1;
                                }
                            }
                        }
                        else
                        {
                            foreach (SearchViewModel item in EvmeraGlobal._SearchViewModel.ChildrenList)
                            {
                                if (item.IsChecked == true && item.Size != "0.00 bytes" && item.Size != "")
                                {
                                    count = count + 1;
                                }
                            }
                        }
                        if (checkcount == count)
                        {
                            EvmeraGlobal.Preview_Window.MarkallCheck.IsChecked = true;
                            EvmeraGlobal.Preview_Window.RecoverButton.IsEnabled = true;
                        }
                        else if (count == 0)
                        {
                            EvmeraGlobal.Preview_Window.MarkallCheck.IsChecked = false;
                            EvmeraGlobal.Preview_Window.RecoverButton.IsEnabled = false;
                        }
                        else
                        {
                            EvmeraGlobal.Preview_Window.MarkallCheck.IsChecked = null;
                            EvmeraGlobal.Preview_Window.RecoverButton.IsEnabled = true;
                        }
                    }
                    else
                    {
                        EvmeraGlobal.bClickPreviewcheck = false;
                    }
                }
            }
            else if (ListViewDriveSelection.Visibility == Visibility.Visible)
            {
                // The drive list copies the value straight to the preview's mark-all box, with no
                // recount and without touching Recover.
                CheckBox chkHeader = ((CheckBox)HeaderNameGridViewDRS.Template.FindName("CheckallName", HeaderNameGridViewDRS));
                chkHeader.IsChecked = UpdatedValue;
                if (EvmeraGlobal.Preview_Window != null)
                    EvmeraGlobal.Preview_Window.MarkallCheck.IsChecked = UpdatedValue;
            }
            else if (QuickScanLargeView.Visibility == Visibility.Visible)
            {
                // The large view has no header box, so only the preview window's controls are
                // updated.
                if (EvmeraGlobal.Preview_Window != null)
                {
                    if (!EvmeraGlobal.bClickPreviewcheck)
                    {
                        int count = 0;
                        int checkcount = 0;

                        if (EvmeraGlobal.DS_PreviewLaunched)
                        {
                            foreach (ViewModelDeep item in EvmeraGlobal.TreePagexaml._dsfamilyTreeList.ChildrenList)
                            {
                                if (item.Size != "0.00 bytes" && item.Size != "")
                                {
                                    checkcount = checkcount + 1;
                                }
                            }
                        }
                        else if (EvmeraGlobal.QS_PreviewLaunched)
                        {
                            foreach (ViewModel item in EvmeraGlobal.TreePagexaml._familyTreeList.ChildrenList)
                            {
                                if (item.Status == 0 || item.Status == 1)
                                {
                                    checkcount = checkcount + 1;
                                }
                            }
                        }
                        else
                        {
                            foreach (SearchViewModel item in EvmeraGlobal._SearchViewModel.ChildrenList)
                            {
                                if (item.Size != "0.00 bytes" && item.Size != "")
                                {
                                    checkcount = checkcount + 1;
                                }
                            }
                        }
                        if (EvmeraGlobal.DS_PreviewLaunched)
                        {
                            foreach (ViewModelDeep item in EvmeraGlobal.TreePagexaml._dsfamilyTreeList.ChildrenList)
                            {
                                if (item.IsChecked == true && item.Size != "0.00 bytes" && item.Size != "")
                                {
                                    count = count + 1;
                                }
                            }
                        }
                        else if (EvmeraGlobal.QS_PreviewLaunched)
                        {
                            foreach (ViewModel item in EvmeraGlobal.TreePagexaml._familyTreeList.ChildrenList)
                            {
                                if (item.IsChecked == true && (item.Status == 0 || item.Status == 1))
                                {
                                    count = count + 1;
                                }
                            }
                        }
                        else
                        {
                            foreach (SearchViewModel item in EvmeraGlobal._SearchViewModel.ChildrenList)
                            {
                                if (item.IsChecked == true && item.Size != "0.00 bytes" && item.Size != "")
                                {
                                    count = count + 1;
                                }
                            }
                        }
                        if (checkcount == count)
                        {
                            EvmeraGlobal.Preview_Window.MarkallCheck.IsChecked = true;
                            EvmeraGlobal.Preview_Window.RecoverButton.IsEnabled = true;
                        }
                        else if (count == 0)
                        {
                            EvmeraGlobal.Preview_Window.MarkallCheck.IsChecked = false;
                            EvmeraGlobal.Preview_Window.RecoverButton.IsEnabled = false;
                        }
                        else
                        {
                            EvmeraGlobal.Preview_Window.MarkallCheck.IsChecked = null;
                            EvmeraGlobal.Preview_Window.RecoverButton.IsEnabled = true;
                        }
                    }
                    else
                    {
                        EvmeraGlobal.bClickPreviewcheck = false;
                    }
                }
            }
        }
        /// <summary>
        /// The header box's state is pushed to the rows of the list now shown. A mixed (null)
        /// header is handled like an unchecked one, because only a value of true checks the rows.
        /// </summary>
        private void CheckallName_Click(object sender, RoutedEventArgs e)
        {
            if (ListViewQuick.Visibility == Visibility.Visible)
            {
                CheckBox chkHeader = ((CheckBox)HeaderNameGridView.Template.FindName("CheckallName", HeaderNameGridView));
                if (chkHeader.IsChecked == true)
                {
                    // q_parent is the folder whose rows the quick list is showing.
                    QuickAllcheckList(q_parent, true);
                }
                else
                {
                    QuickAllcheckList(q_parent, false);
                }
            }
            else if (ListViewDeep.Visibility == Visibility.Visible)
            {
                CheckBox chkHeader = ((CheckBox)HeaderNameGridViewDS.Template.FindName("CheckallName", HeaderNameGridViewDS));
                if (chkHeader.IsChecked == true)
                {
                    DeepAllcheckList(parent, true);
                }
                else
                {
                    DeepAllcheckList(parent, false);
                }
            }
            else if (ListViewDriveSelection.Visibility == Visibility.Visible)
            {
                // In the drive list a header check sets the root node of each scan tree that
                // exists, and the root then passes it down.
                CheckBox chkHeader = ((CheckBox)HeaderNameGridViewDRS.Template.FindName("CheckallName", HeaderNameGridViewDRS));
                if (chkHeader.IsChecked == true)
                {
                    if (_familyTree != null)
                        _familyTree._quickscan[0].IsChecked = true;
                    if (_familyTreeDeepSCan != null)
                        _familyTreeDeepSCan._quickscan[0].IsChecked = true;
                }
                else
                {
                    if (_familyTree != null)

                        _familyTree._quickscan[0].IsChecked = false;
                    if (_familyTreeDeepSCan != null)
                        _familyTreeDeepSCan._quickscan[0].IsChecked = false;
                }
            }
        }
        #endregion

        #region Back Buttons/Search Bar Events
        /// <summary>
        /// When a save is running, the Abort_Saving dialog is shown modally; it is expected to
        /// leave the answer in bMessageresult before ShowDialog returns. When no save is running,
        /// the cancel counts as confirmed without asking.
        /// </summary>
        public void Cancelling_Save()
        {
            if (EvmeraGlobal.bSaveStop)
            {
                EvmeraGlobal.BorderLogoDB = new BorderLogo("Abort_Saving");
                EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                EvmeraGlobal.BorderLogoDB.ShowDialog();
            }
            else
            {
                EvmeraGlobal.bMessageresult = true;
            }

            if (EvmeraGlobal.bMessageresult)
            {
                // A confirmed cancel sets the page flag, stops the save through Scan.StopSaving,
                // and finishes on a worker thread through CallSaveCompletedDB, then clears the
                // save counters.
                b_SavingCancel = true;
                Scan.StopSaving(true);
                if (EvmeraGlobal.BorderLogoDB != null)
                {
                    EvmeraGlobal.BorderLogoDB.Close();
                }
                Thread ThSave = new Thread(() => CallSaveCompletedDB());
                ThSave.Start();
                resetSavingView();
            }
            else
            {
                // A declined cancel closes the prompt and starts the save again on a new thread
                // through CallSaveDB.
                if (EvmeraGlobal.BorderLogoDB != null)
                {
                    EvmeraGlobal.BorderLogoDB.Close();
                }
                Thread ThSave = new Thread(() => CallSaveDB());
                ThSave.Start();
            }
        }
        /// <summary>
        /// Puts the grey placeholder back when the box is left empty. The placeholder text starts
        /// with a space, and every comparison against it has to match that exactly.
        /// </summary>
        private void SearchtextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            SearchtextBox.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#9c9c9c");
            if (SearchtextBox.Text == "" || SearchtextBox.Text == " Search files or folders")
            {
                SearchtextBox.Text = " Search files or folders";
            }
        }
        #endregion

        #region Tree Tooltip
        private void Tree_TooltipClick(object sender, RoutedEventArgs e)
        {
            Tree_Tooltip.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region Media Control

        /// <summary>
        /// Each media button swaps its image for a hover version when it gets focus and swaps it
        /// back when it loses focus. With OnLoad, the pack-resource image is read in full at
        /// EndInit.
        /// </summary>
        private void Pause_GotFocus(object sender, RoutedEventArgs e)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(@"pack://application:,,,/Images/Pause_Mouse Hover.png");
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            PauseImg.Source = image;
        }

        private void Pause_LostFocus(object sender, RoutedEventArgs e)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(@"pack://application:,,,/Images/pause.png");
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            PauseImg.Source = image;
        }

        private void Stop_GotFocus(object sender, RoutedEventArgs e)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(@"pack://application:,,,/Images/Stop_Mouse Hover.png");
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            StopImg.Source = image;
        }

        private void Stop_LostFocus(object sender, RoutedEventArgs e)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(@"pack://application:,,,/Images/stop.png");
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            StopImg.Source = image;
        }

        private void Play_GotFocus(object sender, RoutedEventArgs e)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(@"pack://application:,,,/Images/Play_Mouse Hover.png");
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            PlayImg.Source = image;
        }
        private void Play_LostFocus(object sender, RoutedEventArgs e)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(@"pack://application:,,,/Images/Play.png");
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            PlayImg.Source = image;
        }

        #endregion

        #region Double Click events
        /// <summary>
        /// Every header double-click sets bSkipDoubleClick, so a double-click on the header can be
        /// told apart from one on a row.
        /// </summary>
        private void HeaderNameGridView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EvmeraGlobal.bSkipDoubleClick = true;
        }

        private void HeaderTypeGridview_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EvmeraGlobal.bSkipDoubleClick = true;
        }

        private void GridViewColumnHeader_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EvmeraGlobal.bSkipDoubleClick = true;
        }

        // A double-clicked row opens its folder or previews its file. With no row selected a
        // header's double-click has no row to skip, so its flag is cleared.
        private void List_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Each row type has its own DoubleClickMethod; a row of any other type, or no
            // selection, just clears the skip flag.
            object item = ((ListView)sender).SelectedItem;
            if (item is ViewModel)
                ((ViewModel)item).DoubleClickMethod();
            else if (item is ViewModelDeep)
                ((ViewModelDeep)item).DoubleClickMethod();
            else if (item is DriveSelectionViewModel)
                ((DriveSelectionViewModel)item).DoubleClickMethod();
            else
                EvmeraGlobal.bSkipDoubleClick = false;
        }

        /// <summary>
        /// Sets the page's bStopDAT flag as soon as the splitter drag begins.
        /// </summary>
        private void gridsplitter_DragStarted(object sender, DragStartedEventArgs e)
        {
            bStopDAT = true;
        }
        #endregion

        #region Saving View Close/Open bool values
        /// <summary>
        /// Rebuilds the saved-files text as zero saved out of the selection. For example, 12
        /// selected files that FormatBytes shows as "3.40 MB" give "0 (0.00 GB) / 12 (3.40 MB)
        /// files". The timer and the engine's file and sector counters are reset with it.
        /// </summary>
        public void resetSavingView()
        {
            Scan.ResetSavingValues();
            string sSize2 = FormatBytes(Scan.SelectedFilesSize);
            EvmeraGlobal.NoofFilesSaved =  "0" + " (0.00 GB) " + "/ " + Scan.SelectedFileCount + " (" + sSize2 + ")" + " files";

            SavingElapsedTimer.Stop();
            Scan.Dll_UI_Filecount = 0;
            Scan.Dll_UI_sectorno = 0;
        }
        #endregion

        #region Thumbnail

        /// <summary>
        /// Preview of the file for list icons.
        /// </summary>
        public void ThumbnailLoad(List<ViewModel> item, int FileCount)
        {
            // Runs on ImageThread. It sets LoadThumbnail to true, and ShowVisibleItems sets it to
            // false to make a running loader stop at its next row.
            EvmeraGlobal.LoadThumbnail = true;
            byte[] imageBytes;
            Scan.RawImage rawImage = new Scan.RawImage();
            try
            {
                for (int i = 0; i < FileCount; i++)
                {
                    // A row is loaded only while its icon still equals the generic icon for its
                    // name, so rows that already have a thumbnail are skipped. It must also be at
                    // most 10485760 bytes (10 × 1024 × 1024), which keeps the (int) cast of the
                    // size below in range.
                    if (item[i].ListIconTemp == IconManager.GetLargeIcon(item[i].Name, false, false) && item[i]._person.ullSize <= 10485760)
                    {
                        if (!EvmeraGlobal.LoadThumbnail)
                        {
                            break;
                        }
                        // The ".arw" test is on the name as written, while the ".tif" and ".tiff"
                        // tests are on its lower-case form.
                        if (!item[i].Name.Contains(".arw") && !item[i].Name.ToLower().Contains(".tif") && !item[i].Name.ToLower().Contains(".tiff"))
                        {

                            // The loop pauses 100 ms before each engine request, then sends the
                            // row's address and reads the engine's result into rawImage.
                            Thread.Sleep(100);
                            Scan.SendFileForPreview(item[i].CurrentAddress);
                            Scan.GetThumbnail(ref rawImage);
                            // Bytes are copied out only when the engine reports at least the
                            // file's size in nsize, and exactly ullSize bytes are taken from
                            // pBitmap.
                            if (!(rawImage.nsize < item[i]._person.ullSize))
                            {
                                imageBytes = new byte[item[i]._person.ullSize];
                                System.Runtime.InteropServices.Marshal.Copy(rawImage.pBitmap, imageBytes, 0, (int)item[i]._person.ullSize);
                                ImageSource imgS = ByteToImage(imageBytes);
                                byte[] newBuffer = null;
                                if (imgS != null)
                                {
                                    // An image of at least 127 wide and 88 high is shrunk to a
                                    // 127×88 thumbnail and decoded again. A smaller image is used
                                    // as decoded, and one that fails to decode (null) leaves the
                                    // row's icon unchanged.
                                    if (imgS.Height >= 88 && imgS.Width >= 127)
                                    {
                                        newBuffer = Scan.MakeThumbnail(imageBytes, 127, 88);
                                        imgS = null;
                                        imgS = ByteToImage(newBuffer);
                                    }
                                }
                                if (imgS != null)
                                {
                                    // The image is frozen because it was built on this worker
                                    // thread and is shown by the UI thread.
                                    imgS.Freeze();
                                    item[i].ListIconTemp = imgS;
                                }
                                newBuffer = null;
                                imageBytes = null;
                            }
                            // The engine's thumbnail buffer is released once it has been read.
                            Scan.DeleteThumbnail(ref rawImage);
                            // A fresh RawImage is used for the next row after the engine has
                            // released the old one.
                            rawImage = new Scan.RawImage();
                        }

                    }
                }
                // Set after the loop whether it ran to the end or stopped at LoadThumbnail.
                // ShowVisibleItems waits on this flag before it starts another loader.
                EvmeraGlobal.bThreadWaittoDone = true;
            }
            catch (ThreadAbortException ThExc)
            {
            }
            catch (Exception ex)
            {
                // Any other failure also reports the loader as done, so ShowVisibleItems does not
                // wait on it for ever. An aborted thread does not set the flag.
                EvmeraGlobal.bThreadWaittoDone = true;
            }
        }
        /// <summary>
        /// Showing items on the scroll - Quickscan
        /// </summary>
        private void ShowVisibleItems(object sender)
        {
            // Runs only in the large view. The branch depends on whether the quick-scan or the
            // deep-scan results are shown there.
            bool isImage = false;
            if (EvmeraGlobal.LargeView && EvmeraGlobal.QuickScanView)
            {
                // sender is the scroll viewer, and its render area is the viewport that each row
                // container is tested against.
                FrameworkElement parent = (FrameworkElement)sender;
                bool starttoLoad = false;
                bool stoptoLoad = false;
                int countafterone = 0;
                List<ViewModel> ItemLists = new List<ViewModel>();
                foreach (ViewModel item in QuickScanLargeView.Items)
                {
                    FrameworkElement child = (FrameworkElement)QuickScanLargeView.ItemContainerGenerator.ContainerFromItem(item);
                    // Collecting starts at the first visible row and stops at the first row that
                    // is not visible after it, so only one block of rows is gathered.
                    if (!stoptoLoad && IsFullyOrPartiallyVisible(child, parent))
                    {
                        isImage = false;
                        string extension = System.IO.Path.GetExtension(item.Name.ToLower());
                        // A row qualifies when its Size text is neither "0.00 Bytes" nor empty and
                        // its lower-case extension contains any entry of ImagesFilter.
                        if (item.Size != "0.00 Bytes" && item.Size != "")
                        {
                            isImage = EvmeraGlobal.ImagesFilter.Any(x => extension.Contains(x));
                        }
                        if (isImage)
                        {
                            ItemLists.Add(item);
                        }
                        starttoLoad = true;
                    }
                    else if (starttoLoad)
                    {
                        stoptoLoad = true;
                    }
                    if (starttoLoad)
                    {
                        if (stoptoLoad)
                        {
                            if (++countafterone > 1)
                            {
                            }
                        }
                    }
                    // A row outside the viewport gets its generic icon, or the common folder
                    // image, back on the UI thread. Because ThumbnailLoad only loads rows that
                    // still have the generic icon, a row scrolled back into view qualifies again.
                    if (!IsFullyOrPartiallyVisible(child, parent))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (item.Size != "0.00 Bytes" && item.Size != "")
                            {
                                item.ListIconTemp = IconManager.GetLargeIcon(item.Name, false, false);
                            }
                            else
                                item.ListIconTemp = EvmeraGlobal.CommonFolderImage;
                        });
                    }
                }
              
                try
                {
                    if (ItemLists.Count > 0)
                    {

                        // Before a new loader starts, the running one is told to stop, and this
                        // thread spins until that loader sets bThreadWaittoDone.
                        EvmeraGlobal.LoadThumbnail = false;
                        if (ImageThread != null)
                        {
                            do
                            {
                            }
                            while (!EvmeraGlobal.bThreadWaittoDone);
                            if (!ImageThread.IsAlive)
                                ImageThread.Abort();
                        }
                        // The flag is cleared before the new thread starts, so the next call waits
                        // for this loader.
                        EvmeraGlobal.bThreadWaittoDone = false;
                        // ItemLists is a new list on each call, so the loader's list is not shared
                        // with the next call.
                        ImageThread = new Thread(() => ThumbnailLoad(ItemLists, ItemLists.Count));
                        ImageThread.Start();
                    }
                }
                catch (Exception ex)
                {
                }
            }
            else if (EvmeraGlobal.LargeView && EvmeraGlobal.DeepScanView)
            {
                FrameworkElement parent = (FrameworkElement)sender;
                bool starttoLoad = false;
                bool stoptoLoad = false;
                int countafterone = 0;
                List<ViewModelDeep> ItemLists = new List<ViewModelDeep>();
                foreach (ViewModelDeep item in QuickScanLargeView.Items)
                {
                    FrameworkElement child = (FrameworkElement)QuickScanLargeView.ItemContainerGenerator.ContainerFromItem(item);
                    if (!stoptoLoad && IsFullyOrPartiallyVisible(child, parent))
                    {
                        bool imagelogo = false;
                        string extension ="";
                        try
                        {

                            // Folder rows keep an empty extension; a name that GetExtension
                            // rejects with ArgumentException also keeps it empty.
                            if (item.Type != "Folder")
                                extension = System.IO.Path.GetExtension(item.Name.ToLower());
                         }
                        catch (ArgumentException argex)
                        {
                        }

                      
                        if (item.Size != "0.00 Bytes" && item.Size != "")
                        {
                            imagelogo = EvmeraGlobal.ImagesFilter.Any(x => extension.Contains(x));
                        }
                        if (imagelogo)
                        {
                            ItemLists.Add(item);
                        }
                        starttoLoad = true;
                    }
                    else if (starttoLoad)
                    {
                        stoptoLoad = true;
                    }
                    if (starttoLoad)
                    {
                        if (stoptoLoad)
                        {
                            if (++countafterone > 1)
                            {
                            }
                        }
                    }
                    // Unlike the quick-scan branch, deep-scan rows that have scrolled out of view
                    // keep whatever icon they have.
                    if (!IsFullyOrPartiallyVisible(child, parent))
                    {
                    }
                }
                try
                {
                    if (ItemLists.Count > 0)
                    {
                        EvmeraGlobal.LoadThumbnail = false;
                        if (ImageThread != null)
                        {
                            do
                            {
                            }
                            while (!EvmeraGlobal.bThreadWaittoDone);
                            // Here the earlier loader thread is aborted after it has reported
                            // done, and only then is the next one started.
                            ImageThread.Abort();
                        }
                        EvmeraGlobal.bThreadWaittoDone = false;
                        ImageThread = new Thread(() => ThumbnailLoadDeep(ItemLists, ItemLists.Count));
                        ImageThread.Start();
                    }

                }
                catch (Exception ex)
                {
                }
            }
        }
        /// <summary>
        /// Follows the same steps and flag use as ThumbnailLoad, but reads sizes from the deep-scan
        /// node and makes a new RawImage for each row.
        /// </summary>
        public void ThumbnailLoadDeep(List<ViewModelDeep> item, int FileCount)
        {
            EvmeraGlobal.LoadThumbnail = true;
            try
            {
                for (int i = 0; i < FileCount; i++)
                {
                    // The same size limit of 10 × 1024 × 1024 bytes keeps the (int) cast in the
                    // copy below in range.
                    if (item[i].ListIconTemp == IconManager.GetLargeIcon(item[i].Name, false, false) && item[i]._DeepScanNodes.ullSize <= 10485760)
                    {
                        if (!EvmeraGlobal.LoadThumbnail)
                        {
                            break;
                        }
                        if (!item[i].Name.Contains(".arw") && !item[i].Name.ToLower().Contains(".tif") && !item[i].Name.ToLower().Contains(".tiff"))
                        {
                            Thread.Sleep(100);
                            Scan.SendFileForPreview(item[i].CurrentAddress);
                            Scan.RawImage rawImage = new Scan.RawImage();
                            Scan.GetThumbnail(ref rawImage);
                            // As in the quick loader, exactly ullSize bytes are copied, and only
                            // when the engine's nsize is at least that size.
                            if (!(rawImage.nsize < item[i]._DeepScanNodes.ullSize))
                            {
                                byte[] imageBytes = new byte[item[i]._DeepScanNodes.ullSize];
                               System.Runtime.InteropServices.Marshal.Copy(rawImage.pBitmap, imageBytes, 0, (int)item[i]._DeepScanNodes.ullSize);
                                ImageSource imgS = ByteToImage(imageBytes);
                                byte[] newBuffer = null;
                                if (imgS != null)
                                {
                                    if (imgS.Height >= 88 && imgS.Width >= 127)
                                    {
                                        newBuffer = Scan.MakeThumbnail(imageBytes, 127, 88);
                                        imgS = ByteToImage(newBuffer);
                                    }
                                }
                                if (imgS != null)
                                {
                                    imgS.Freeze();
                                    item[i].ListIconTemp = imgS;
                                }
                            }
                            // The engine buffer is released for each row that was requested,
                            // whether or not it gave an image.
                            Scan.DeleteThumbnail(ref rawImage);
                        }
                    }
                }
                EvmeraGlobal.bThreadWaittoDone = true;
            }
            catch (ThreadAbortException ThExc)
            {
            }
            catch (Exception ex)
            {
                EvmeraGlobal.bThreadWaittoDone = true;
            }
        }
        /// <summary>
        /// Maps the child's own bounds into the scroll viewer's coordinates and tests them against
        /// the viewer's render area. Example: in a 400-high viewport, a 30-high row at y 390
        /// overlaps and counts as visible, while one at y 450 does not.
        /// </summary>
        protected bool IsFullyOrPartiallyVisible(FrameworkElement child, FrameworkElement scrollViewer)
        {
            try
            {
                var ttv = child.TransformToAncestor(scrollViewer);
                Rect bounds = ttv.TransformBounds(new Rect(new Point(0, 0), child.RenderSize));
                var viewport = new Rect(new Point(0, 0), scrollViewer.RenderSize);
                return viewport.IntersectsWith(bounds);
            }
            catch (Exception ex)
            {
                // A container that is not realized (null) or not below the viewer throws, and is
                // counted as not visible.
                return false;
            }
        }
        #endregion
    }
}
