/*
 * Handlers here let the user leave the recovery tree page. They either go back to the live
 * scanning page or stop the scan, optionally after saving the session to a .rif file, and return
 * to drive selection. Back_Click decides which path applies from shared flags on EvmeraGlobal. It
 * then starts StopScan on its own thread. StopScan resets the shared scan state and marshals every
 * window change onto the dispatcher. The remaining members keep the drive checkbox in step with
 * the first node of the quick and deep trees, build thumbnails from bytes, animate page margins
 * and handle small UI events.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace brireRo {
    
    
    /// <summary>
    /// TreePagexaml
    /// </summary>
    public partial class TreePagexaml : System.Windows.Controls.Page, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {

        /// <summary>
        /// Leaves search results, returns to the scanning page while a scan is still running, or
        /// ends the scan. The order of checks matters: each early return skips the stop-and-cleanup
        /// steps further down.
        /// </summary>
        private async void Back_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // A running scan blocks leaving the page only when the tree page exists, no
                // saving-completed page is shown and the search view is not visible. With search
                // results on screen, Back first returns to the tree instead.
                if (EvmeraGlobal.TreePagexaml != null && EvmeraGlobal.SavingCompletedPageObj == null && SearchView.Visibility != System.Windows.Visibility.Visible)
                {
                    // "Still running" means neither aborted nor deep-completed, and no saved
                    // session is being loaded. The same test is repeated below.
                    if (((!EvmeraGlobal.bAbortScan && !EvmeraGlobal.bDeepCompleted)) && (!EvmeraGlobal.b_LoadingSession))
                    {
                        EvmeraGlobal.BorderLogoDB = new brireRo.Dialogs.BorderLogo("Scanning_In_Progress");
                        EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                        EvmeraGlobal.BorderLogoDB.ShowDialog();
                        return;
                    }
                }
                // BackClick is set before either branch, so it stays set whether the user only
                // leaves search results or leaves the whole page.
                Scan.MinimizeFootprint();
                EvmeraGlobal.BackClick = true;
                // A hidden tree grid means search results are showing. In that case Back only acts
                // on the search view and never stops the scan.
                if (TreeGrid.Visibility == System.Windows.Visibility.Hidden)
                {
                    // After a double-click from the search list, the previous search text is put
                    // back and the search is run again by raising the search button's Click event,
                    // as if the user pressed it.
                    if (EvmeraGlobal.DoubleClickedSearch)
                    {
                        EvmeraGlobal.DoubleClickedSearch = false;
                        SearchtextBox.Text = searchtext;
                        EvmeraGlobal.TreePagexaml.searchbutton.RaiseEvent(new System.Windows.RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    }
                    else
                    {
                        // Otherwise the running search is signalled to stop and its results are
                        // cleared. The box gets its placeholder text back, and the tree and path
                        // list are shown again.
                        searchstop = true;
                        if (EvmeraGlobal._SearchViewModel != null)
                        {
                            if (EvmeraGlobal._SearchViewModel.ChildrenList.Count() > 0)
                            {

                                EvmeraGlobal._SearchViewModel.ChildrenList.Clear();
                            }
                        }
                        // The placeholder begins with a space, so any code that tests for the
                        // empty box must compare against this exact text.
                        SearchtextBox.Text = (" Search files or folders");
                        TreeGrid.Visibility = (Visibility.Visible);
                        SearchView.Visibility = (Visibility.Hidden);
                        ListviewPath.Visibility = (Visibility.Visible);
                        SearchReultText.Visibility = (Visibility.Collapsed);
                    }
                }
                else
                {
                    // The tree is visible and the scan has not finished. The user goes back to a
                    // fresh scanning page that shows the same progress as this page.
                    if (((!EvmeraGlobal.bAbortScan && !EvmeraGlobal.bDeepCompleted)) && (!EvmeraGlobal.b_LoadingSession))
                    {
                        Tree_Tooltip.Visibility = (Visibility.Collapsed);
                        // The old scanning page is released and collected before a new one is
                        // built. The second GC.Collect frees objects that became unreachable once
                        // their finalizers ran.
                        EvmeraGlobal.ScanningPageObj = null;
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();
                        // Back_Click runs on the UI thread, so this Invoke and the nested Invokes
                        // run their delegates at once, in order.
                        EvmeraGlobal.ScanningPageObj = new ScanningPage();
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            EvmeraGlobal.ScanningPageObj.Scan_Tooltip_1.Visibility =
                       (System.Windows.Visibility.Hidden);
                            EvmeraGlobal.ScanningPageObj.Scan_Tooltip_2.Visibility =
                            (System.Windows.Visibility.Hidden);

                            EvmeraGlobal.ScanningPageObj.Scan_Tooltip_2_Triangle.Visibility =
                            (System.Windows.Visibility.Hidden);
                            EvmeraGlobal.ScanningPageObj.ScanningFoundFiles.Content = (FilesSize.Text);
                            EvmeraGlobal.ScanningPageObj.ScanningElapsedTime.Text = (ElapsedTime.Text);
                            EvmeraGlobal.ScanningPageObj.ScanningRemainingTime.Text = (RemainingTime.Text);
                            // Drops the last character of the percentage text, so a text of "42%"
                            // is copied as "42". An empty text would throw, and the outer catch
                            // would end the handler silently.
                            EvmeraGlobal.ScanningPageObj.Scanpercentage.Text = percentage.Text.Remove(percentage.Text.Length - 1, 1);
                            string SelectedDriveRecover = "";
                            // The caption has three cases: a physical disk scan, a drive scan when
                            // no special folder is chosen, and the special folder's own name
                            // otherwise.
                            if (EvmeraGlobal.PhysicalDriveScan)
                            {
                                SelectedDriveRecover = "Physical Disk (" + EvmeraGlobal.PathDriveName + ")";
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    EvmeraGlobal.ScanningPageObj.ScanningDriveName.Text = ("Scanning: " + SelectedDriveRecover);
                                    EvmeraGlobal.ScanningPageObj.ScanningSelectedDriveName.Text = ("Selected: " + SelectedDriveRecover);
                                }));
                            }
                            else if (EvmeraGlobal.SelectedSpecialFolder == "")
                            {
                                SelectedDriveRecover = "Local Disk (" + EvmeraGlobal.PathDriveName + ")";
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    EvmeraGlobal.ScanningPageObj.ScanningDriveName.Text = ("Scanning: " + SelectedDriveRecover);
                                    EvmeraGlobal.ScanningPageObj.ScanningSelectedDriveName.Text = ("Selected: " + SelectedDriveRecover);
                                }));
                            }
                            else
                            {
                                SelectedDriveRecover = EvmeraGlobal.SelectedSpecialFolder;
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    EvmeraGlobal.ScanningPageObj.ScanningDriveName.Text = ("Scanning: " + EvmeraGlobal.SelectedSpecialFolder);
                                    EvmeraGlobal.ScanningPageObj.ScanningSelectedDriveName.Text = ("Selected: " + EvmeraGlobal.SelectedSpecialFolder);
                                }));
                            }
                            // Margins depend on the number's width. "0" gets 10 and 0, "100" gets
                            // 0 and 11, and any other value gets 7 and 8. The match is exact, so
                            // the text must already have lost its last character.
                            if (EvmeraGlobal.ScanningPageObj.Scanpercentage.Text == "0")
                            {
                                EvmeraGlobal.ScanningPageObj.ScanpercentageTB.Margin = (new System.Windows.Thickness(10, 0, 0, 0));
                                EvmeraGlobal.ScanningPageObj.ScanpercentageTB1.Margin = (new System.Windows.Thickness(0, 0, 0, 0));
                            }
                            else if (EvmeraGlobal.ScanningPageObj.Scanpercentage.Text == "100")
                            {
                                EvmeraGlobal.ScanningPageObj.ScanpercentageTB.Margin = (new System.Windows.Thickness(0, 0, 0, 0));
                                EvmeraGlobal.ScanningPageObj.ScanpercentageTB1.Margin = (new System.Windows.Thickness(11, 0, 0, 0));
                            }
                            else
                            {
                                EvmeraGlobal.ScanningPageObj.ScanpercentageTB.Margin = (new System.Windows.Thickness(7, 0, 0, 0));
                                EvmeraGlobal.ScanningPageObj.ScanpercentageTB1.Margin = (new System.Windows.Thickness(8, 0, 0, 0));
                            }
                            // The scanning page is placed in the NoTreePage frame, and the tree
                            // frame is collapsed rather than cleared, so the tree page object
                            // survives.
                            EvmeraGlobal.mainWindow.NoTreePage.Content = EvmeraGlobal.ScanningPageObj;
                            EvmeraGlobal.mainWindow.TreePageFrame.Visibility = Visibility.Collapsed;
                            EvmeraGlobal.mainWindow.NoTreePage.Visibility = Visibility.Visible;

                            // The slide-in animation starts on a new thread. Animation marshals
                            // its work back to the dispatcher, so the thread only schedules it.
                            System.Threading.Thread thread1 = new System.Threading.Thread(() =>
                                            Animation(EvmeraGlobal.ScanningPageObj.ScanningGrid, "ScanningGrid"));
                            thread1.Start();
                        }));
                        return;
                    }
                    // From here on the scan is finished, aborted or a loaded session. The save
                    // prompt appears only for a live scan that is not yet saved. Its answer comes
                    // back through bCommonClose and bMessageresult.
                    if ((!EvmeraGlobal.b_LoadingSession) && (!EvmeraGlobal.bAlreadySaved))
                    {
                        EvmeraGlobal.BorderLogoDB = new brireRo.Dialogs.BorderLogo("Save_Recovery_Session");
                        EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                        EvmeraGlobal.BorderLogoDB.ShowDialog();
                        // bCommonClose means the prompt was dismissed. The flag is reset and the
                        // page stays open with nothing stopped.
                        if (EvmeraGlobal.bCommonClose)
                        {
                            EvmeraGlobal.bCommonClose = false;
                            return;
                        }
                    }
                    else
                    {
                        // A loaded or already-saved session is never offered for saving. The flags
                        // are cleared so the save branch below is skipped.
                        EvmeraGlobal.bMessageresult = false;
                        EvmeraGlobal.PhysicalDriveScan = false;
                        EvmeraGlobal.loadRecoveryPathchk = "";
                    }

                    // The prompt set bMessageresult when the user chose to save.
                    if ((EvmeraGlobal.bMessageresult) && (!EvmeraGlobal.bAlreadySaved))
                    {

                        Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                        dlg.DefaultExt = ".rif"; // Default file extension 
                        dlg.Filter = "Evmera Recovery Scan Information (.rif) | *.rif";
                        // The default name ends with the weekday, day, month, year and a bracketed
                        // time. The time uses spaces instead of colons, because colons are not
                        // allowed in Windows file names.
                        string curdate = DateTime.Now.ToString(" # ddd, dd-MMM-yyyy[HH mm ss]");
                        dlg.FileName = "Evmera Recovery Scan Information" + curdate;
                        // Show save file dialog box
                        System.Nullable<bool> result = dlg.ShowDialog();

                        // Process save file dialog box results
                        if (result == true)
                        {
                            // If the save dialog is cancelled, this block is skipped. The code
                            // still falls through to stopping the scan, so nothing is saved.
                            if (EvmeraGlobal.PhysicalDriveScan)
                            {
                                // For a physical disk, the first 100 entries of szDriveLogPhy are
                                // compared with the scan drive name, a space and the first two
                                // characters of the chosen path. For "D:\a.rif" those are "D:".
                                // The array must hold at least 100 entries.
                                for (int i = 0; i < 100; i++)
                                {
                                    // The compare string is rebuilt on each pass, even though its
                                    // parts do not change inside the loop.
                                    string szcompare = EvmeraGlobal.szScanDriveName + " " + dlg.FileName.Substring(0, 2);
                                    if (EvmeraGlobal.szDriveLogPhy[i] == szcompare)
                                    {
                                        EvmeraGlobal.BorderLogoDB = new brireRo.Dialogs.BorderLogo("Save_Same_Drive");
                                        EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                                        EvmeraGlobal.BorderLogoDB.ShowDialog();
                                        // bSaveConfirm false means the user declined to save onto
                                        // the scanned drive. It is reset to true and the whole
                                        // Back action ends. If the user confirmed, the loop goes
                                        // on and may warn again on a later match.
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
                                // For a drive or folder scan, the path is tested with Contains, so
                                // the warning appears when the scan drive name occurs anywhere in
                                // the chosen path.
                                if (EvmeraGlobal.szScanDriveName != null)
                                {
                                    if (dlg.FileName.Contains(EvmeraGlobal.szScanDriveName))
                                    {
                                        EvmeraGlobal.BorderLogoDB = new brireRo.Dialogs.BorderLogo("Save_Same_Drive");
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
                            // The saving animation runs on its own thread while the save itself is
                            // awaited below.
                            System.Threading.Thread callSavingRSthread = new System.Threading.Thread(() =>
                                        MainWindow.CallSavingSession());
                            callSavingRSthread.Start();

                            // The chosen path and the bSavingRS flag are published before the save
                            // starts, so other code can see which file is being written.
                            EvmeraGlobal.szRSCurrentFile = dlg.FileName;
                            EvmeraGlobal.bSavingRS = true;
                            bool bSaved = false;
                            try
                            {
                                // The save runs on the thread pool so the window keeps responding.
                                // bSavingRS is cleared either way so no later step waits on a save
                                // that has ended.
                                bSaved = await Task.Run(() => Scan.SaveRecoverySession(dlg.FileName));
                            }
                            catch (Exception ex)
                            { }
                            EvmeraGlobal.bSavingRS = false;
                            // A failed save is reported and the page stays open, so the scan
                            // results are not released unsaved.
                            if (!bSaved)
                            {
                                // The please-wait dialog is closed before the error dialog is
                                // shown, so the error is not hidden behind it.
                                if (EvmeraGlobal.pleasewaitDialog != null)
                                {
                                    EvmeraGlobal.pleasewaitDialog.Close();
                                    EvmeraGlobal.pleasewaitDialog = null;
                                }
                                EvmeraGlobal.BorderLogoDB = new brireRo.Dialogs.BorderLogo("Not_Accessible_Destination");
                                EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                                EvmeraGlobal.BorderLogoDB.ShowDialog();
                                return;
                            }
                            // StopScan then shows the completion message of the save.
                            EvmeraGlobal.szMessage = "Saving_Recovery_Session";


                        }
                        // StopScan runs on its own thread, because it can block while it polls
                        // szMessage. It marshals its UI changes back through the dispatcher.
                        StopScanThread = new System.Threading.Thread(() => StopScan());
                        StopScanThread.Start();
                        if (EvmeraGlobal.BorderLogoDB != null)
                        {
                            EvmeraGlobal.BorderLogoDB.Close();
                        }
                        // Dinitialize is called right after StopScan is started, not after it
                        // finishes.
                        Scan.Dinitialize();
                    }
                    else
                    {
                        // Without a save, the returning animation and StopScan start together. The
                        // tree frame is cleared and the global page reference is dropped here,
                        // before the collection.
                        System.Threading.Thread callReturnthread = new System.Threading.Thread(() =>
                          MainWindow.CallReturningGif());
                        callReturnthread.Start();
                        StopScanThread = new System.Threading.Thread(() => StopScan());
                        StopScanThread.Start();
                        if (EvmeraGlobal.pleasewaitDialog != null)
                        {
                            EvmeraGlobal.pleasewaitDialog.Close();
                            EvmeraGlobal.pleasewaitDialog = null;
                        }
                        Scan.Dinitialize();
                        // Clearing the frame content and EvmeraGlobal.TreePagexaml removes the
                        // references to this page, so the GC passes below can reclaim it.
                        EvmeraGlobal.mainWindow.TreePageFrame.Content = null;
                        EvmeraGlobal.mainWindow.TreePageFrame.Visibility = Visibility.Collapsed;
                        EvmeraGlobal.mainWindow.NoTreePage.Visibility = Visibility.Collapsed;
                        EvmeraGlobal.TreePagexaml = null;
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();
                    }

                    // Both exit paths reset the view choice to Detail, in the globals and on the
                    // toggle buttons, so the next tree page opens in detail view.
                    EvmeraGlobal.DetailView = true;
                    EvmeraGlobal.PreviewView = false;
                    EvmeraGlobal.LargeView = false;
                    DetailView.IsChecked = true;
                    PreviewView.IsChecked = false;
                    LargeView.IsChecked = false;
                    EvmeraGlobal.mainWindow.TaskBarProgress.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;
                }

            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Tears down the scan and returns the window to drive selection. It is meant to run off
        /// the UI thread and sends all window work through Dispatcher.Invoke. The engine is
        /// stopped, the tree released and saving stopped before any state is reset.
        /// </summary>
        public async void StopScan()
        {
            EvmeraGlobal.StopClick = true;
            Scan.StopScanning(true);
            Scan.ReleaseTree(true);
            Scan.g_bCloseWindow = true;
            Scan.StopSaving(true);
            // The cleanup runs only when the scan was aborted or deep-completed, or a session was
            // loading. Back_Click returns earlier while a scan is live, so its calls always meet
            // this condition.
            if ((!(!EvmeraGlobal.bAbortScan && !EvmeraGlobal.bDeepCompleted)) || (EvmeraGlobal.b_LoadingSession))
            {
                if (EvmeraGlobal.BorderLogoDB != null)
                {
                    // While a dialog is open and szMessage is "Feedback", this thread polls every
                    // 500 ms. Cleanup waits until that message changes.
                    while (EvmeraGlobal.szMessage == "Feedback")
                    {
                        System.Threading.Thread.Sleep(500);
                    }
                }
                // The deep-completed and loading-session flags are cleared before the tree and
                // counters reset, so a new scan starts from neutral flags.
                if (EvmeraGlobal.bDeepCompleted)
                    EvmeraGlobal.bDeepCompleted = false;
                if (EvmeraGlobal.b_LoadingSession)
                    EvmeraGlobal.b_LoadingSession = false;
                // The node details, the common tree and all size and count totals are set back to
                // empty or zero for the next scan.
                EvmeraGlobal.GnodeDetails.Clear();
                EvmeraGlobal.Commontree = new EvmeraNODE();
                db = null;
                EvmeraGlobal.TreePagexaml = null;
                EvmeraGlobal.nTempCalculate = 0;
                EvmeraGlobal.nTempOldCalculate = 0;
                Scan.DeepScanFileSize = 0;
                EvmeraGlobal.nExistingSize = 0;
                EvmeraGlobal.nDeletedSize = 0;
                EvmeraGlobal.nExistingCount = 0;
                EvmeraGlobal.nDeletedCount = 0;
                Scan.DeepScanFilecount = 0;

                // The GC passes run on the dispatcher, so they run in turn with UI work rather
                // than alongside it.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {

                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                }));

                if (System.Windows.Application.Current != null)
                {
                    // This part is skipped when there is no current Application, for example
                    // during shutdown.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (EvmeraGlobal.pleasewaitDialog != null)
                        {
                            EvmeraGlobal.pleasewaitDialog.Close();
                            EvmeraGlobal.pleasewaitDialog = null;
                        }
                        // A stop that follows a session save shows the completion dialog, unless
                        // the save was cancelled. In that case only the cancel flag is reset. The
                        // message is taken once.
                        if (EvmeraGlobal.szMessage == "Saving_Recovery_Session")
                        {
                            EvmeraGlobal.szMessage = "";
                            if (EvmeraGlobal.BorderLogoDB != null)
                                EvmeraGlobal.BorderLogoDB.Close();
                            if (!EvmeraGlobal.bSRSCancelled)
                            {
                                EvmeraGlobal.BorderLogoDBSaving = new brireRo.Dialogs.BorderLogo("Saving_Completed");
                                EvmeraGlobal.BorderLogoDBSaving.Owner = EvmeraGlobal.mainWindow;
                                EvmeraGlobal.BorderLogoDBSaving.ShowDialog();
                            }
                            else
                            {
                                EvmeraGlobal.bSRSCancelled = false;
                            }
                        }
                        else
                        {
                            if (EvmeraGlobal.BorderLogoDB != null)
                                EvmeraGlobal.BorderLogoDB.Close();
                        }

                        // The main window is returned to its idle state. Settings and opening a
                        // recovery session are enabled again, and the scan-clicked flag is
                        // cleared.
                        EvmeraGlobal.mainWindow.NoTreePage.Visibility = Visibility.Hidden;
                        EvmeraGlobal.mainWindow.Setting.IsEnabled = true;
                        EvmeraGlobal.mainWindow.OpenRecoverySession.ToolTip = ("Open recovery session");
                        EvmeraGlobal.mainWindow.OpenRecoverySession.IsEnabled = true;
                        EvmeraGlobal.HomeButtonClicked = true;
                        EvmeraGlobal.bScanClicked = false;

                        // Every page reference is dropped, then both frames get a new empty Frame,
                        // so no old page stays reachable from the window.
                        EvmeraGlobal.mainWindow.NoTreePage.Content = null;
                        EvmeraGlobal.mainWindow.TreePageFrame.Content = null;
                        if (EvmeraGlobal.ConnectingDrivePageObj != null)
                            EvmeraGlobal.ConnectingDrivePageObj = null;
                        if (EvmeraGlobal.ScanningPageObj != null)
                            EvmeraGlobal.ScanningPageObj = null;
                        if (EvmeraGlobal.TreePagexaml != null)
                            EvmeraGlobal.TreePagexaml = null;
                        if (EvmeraGlobal.SavingCompletedPageObj != null)
                            EvmeraGlobal.SavingCompletedPageObj = null;
                        EvmeraGlobal.mainWindow.NoTreePage.Content = null;
                        EvmeraGlobal.mainWindow.TreePageFrame.Content = null;
                        // The content is set to null twice and then replaced. The final state is a
                        // fresh empty Frame in each host.
                        EvmeraGlobal.mainWindow.NoTreePage.Content = new System.Windows.Controls.Frame();
                        EvmeraGlobal.mainWindow.TreePageFrame.Content = new System.Windows.Controls.Frame();
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();
                        EvmeraGlobal.mainWindow.TaskBarProgress.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;
                        // When the application is closing, the report window or process is dealt
                        // with first, and then this process is killed. The drive-selection reset
                        // below never runs in that case.
                        if (EvmeraGlobal.CloseApplication)
                        {
                            // 0x8000 is WM_APP, the first Win32 message number set aside for
                            // application-defined messages.
                            int WM_APP = 0x8000;

                            IntPtr hWnd = FindWindow(null, "Evmera Error Report");

                            // If no window has that title, each process with the given name is
                            // asked to close its main window. If it is still running, it is
                            // killed.
                            if (hWnd == IntPtr.Zero)
                            {
                                string processName = "rvreport";

                                System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName(processName);

                                foreach (var process in processes)
                                {
                                    process.CloseMainWindow();
                                    if (!process.HasExited)
                                    {
                                        process.Kill();
                                    }
                                }
                            }

                            // A found window receives the WM_APP message with zero parameters and
                            // is not closed.
                            if (hWnd != IntPtr.Zero)
                                SendMessage(hWnd, WM_APP, IntPtr.Zero, IntPtr.Zero);
                            // Kill ends this process at once, so no later line in this delegate
                            // runs.
                            System.Diagnostics.Process.GetCurrentProcess().Kill();
                        }
                        // Pause, abort and already-saved are cleared so the next scan starts
                        // fresh.
                        EvmeraGlobal.PauseClick = false;
                        EvmeraGlobal.bAbortScan = false;
                        EvmeraGlobal.bAlreadySaved = false;
                        // Raising Load_Drive's Click event shows drive selection again, as if the
                        // user pressed the button.
                        EvmeraGlobal.mainWindow.Load_Drive.RaiseEvent(new System.Windows.RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    }));
                }
            }
            // Runs on every call, even when the cleanup block was skipped.
            EvmeraGlobal.bDeepCompleted = false;
        }

        /// <summary>
        /// Spreads the drive checkbox state to the tree: first the check list, then the first
        /// quick-scan node. Null is the mixed state of a three-state checkbox.
        /// </summary>
        public void DriveCheckBox(System.Nullable<bool> isChecked)
        {
            try
            {
                // Errors, such as a null EvmeraGlobal.TreePagexaml, are caught and ignored, and
                // the method does nothing further.
                EvmeraGlobal.TreePagexaml.UpdateCheckListValue(isChecked);


                if (EvmeraGlobal.PhysicalDriveScan)
                {
                    if (EvmeraGlobal.TreePagexaml._familyTreeDeepSCan != null)
                    {
                        // The field is checked again inside the dispatcher call, because it can
                        // become null between the outer check and the call running.
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (EvmeraGlobal.TreePagexaml._familyTreeDeepSCan != null)
                            {
                                EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0].IsChecked = isChecked;
                            }
                        }));
                    }
                }
                else
                {
                    // A physical scan has only the deep tree. Other scans set the first node of
                    // both the quick and deep trees, but only when both trees exist.
                    if (EvmeraGlobal.TreePagexaml._familyTree != null)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (EvmeraGlobal.TreePagexaml._familyTree != null && EvmeraGlobal.TreePagexaml._familyTreeDeepSCan != null)
                            {
                                EvmeraGlobal.TreePagexaml._familyTree._quickscan[0].IsChecked = isChecked;
                                EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0].IsChecked = isChecked;
                            }
                        }));
                    }
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Works the other way from DriveCheckBox. It sets the drive checkbox from the first node
        /// of each tree.
        /// </summary>
        public void DriveCheckBoxSecond()
        {
            try
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (EvmeraGlobal.PhysicalDriveScan)
                    {
                        if (EvmeraGlobal.TreePagexaml._familyTreeDeepSCan != null)
                        {
                            if (EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0].IsChecked == true)
                            {
                                TreeViewD.DriveCheckBox.IsChecked = true;
                            }
                            else if (EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0].IsChecked == false)
                            {
                                TreeViewD.DriveCheckBox.IsChecked = false;
                            }
                            else if (EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0].IsChecked == null)
                            {
                                TreeViewD.DriveCheckBox.IsChecked = null;
                            }
                        }

                    }
                    else
                    {
                        // Both trees must agree. Both true gives true, and both false gives false.
                        // If either is null, the result is null. One true and one false matches no
                        // branch, so the checkbox keeps its old value.
                        if (EvmeraGlobal.TreePagexaml._familyTreeDeepSCan != null && EvmeraGlobal.TreePagexaml._familyTree != null)
                        {
                            if (EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0].IsChecked == true
                                && EvmeraGlobal.TreePagexaml._familyTree._quickscan[0].IsChecked == true)
                            {
                                TreeViewD.DriveCheckBox.IsChecked = true;
                            }
                            else if (EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0].IsChecked == false
                                && EvmeraGlobal.TreePagexaml._familyTree._quickscan[0].IsChecked == false)
                            {
                                TreeViewD.DriveCheckBox.IsChecked = false;
                            }
                            else if (EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0].IsChecked == null
                                || EvmeraGlobal.TreePagexaml._familyTree._quickscan[0].IsChecked == null)
                            {
                                TreeViewD.DriveCheckBox.IsChecked = null;
                            }
                        }
                    }
                }));
            }
            catch (Exception exx)
            { }
        }

      /// <summary>
      /// Returns null when thumbnails are turned off or the bytes cannot be decoded. The caller
      /// must accept a missing image.
      /// </summary>
      public System.Windows.Media.ImageSource ByteToImage(byte[] imageData)
        {
            try
            {
                if (!EvmeraGlobal.LoadThumbnail)
                {
                    return null;
                }

                // The image reads from a MemoryStream over the given array. EndInit starts the
                // decode, and a format error there is caught below.
                System.Windows.Media.Imaging.BitmapImage biImg = new System.Windows.Media.Imaging.BitmapImage();
                System.IO.MemoryStream ms = new System.IO.MemoryStream(imageData);
                biImg.BeginInit();
                biImg.StreamSource = ms;
                biImg.EndInit();

                return biImg;
            }
            catch (Exception ex)
            {

                return null;
            }


        }

        /// <summary>
        /// Scrolling re-evaluates which items are in view, with the scrolled control passed as the
        /// sender.
        /// </summary>
        private void HandleScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            ShowVisibleItems(sender);
        }

        /// <summary>
        /// Hides the scan tooltip only. No state is changed.
        /// </summary>
        private void Scan_TooltipClick(object sender, System.Windows.RoutedEventArgs e)
        {

            Scan_Tooltip.Visibility = Visibility.Hidden;
        }


        /// <summary>
        /// Leaves the tree without stopping the scan or resetting counters. It re-enables the main
        /// window commands and hides the NoTreePage frame.
        /// </summary>
        private void ChangeDrive_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            EvmeraGlobal.mainWindow.TaskBarProgress.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;
            EvmeraGlobal.ChangeDriveSelected = true;
            EvmeraGlobal.mainWindow.Setting.IsEnabled = true;
            EvmeraGlobal.mainWindow.OpenRecoverySession.IsEnabled = true;
            EvmeraGlobal.HomeButtonClicked = true;
            EvmeraGlobal.mainWindow.NoTreePage.Visibility = (System.Windows.Visibility.Hidden);
        }

        /// <summary>
        /// Hover swaps the exit icon for its alternate image, and MouseLeave puts the normal one
        /// back.
        /// </summary>
        private void ExitTreeView_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var bitmap = new System.Windows.Media.Imaging.BitmapImage();

            bitmap.BeginInit();
            bitmap.UriSource = new Uri("pack://application:,,,/Images/Exit Tree View_W.png");
            // OnLoad reads the whole image during EndInit, so the image does not depend on the
            // resource stream afterwards.
            bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            bitmap.EndInit();
            Exit_Tree_View_Img.Source = bitmap;
        }

        private void ExitTreeView_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var bitmap = new System.Windows.Media.Imaging.BitmapImage();

            bitmap.BeginInit();
            bitmap.UriSource = new Uri("pack://application:,,,/Images/Exit Tree View.png");
            bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            bitmap.EndInit();
            Exit_Tree_View_Img.Source = bitmap;
        }

        /// <summary>
        /// Animates a grid's margin from its current value. The target and duration depend on the
        /// grid name.
        /// </summary>
        private void Animation(Grid grd, string gridName)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                updateGiff = false;
                System.Windows.Media.Animation.ThicknessAnimation thicAnim = new System.Windows.Media.Animation.ThicknessAnimation();
                thicAnim.From = grd.Margin;

                // "ScanningGrid" moves to 0,10,0,-10 in 0.3 s, "SavingProcessGrid" to 0,79,0,-79
                // in 0.5 s, and any other name back to zero in 0.3 s.
                if (gridName == "ScanningGrid")
                {
                    thicAnim.To = new Thickness(0, 10, 0, -10);
                    thicAnim.Duration = new Duration(TimeSpan.FromSeconds(.3));
                }
                else if (gridName == "SavingProcessGrid")
                {
                    thicAnim.To = new Thickness(0, 79, 0, -79);
                    thicAnim.Duration = new Duration(TimeSpan.FromSeconds(.5));
                }
                else
                {
                    thicAnim.To = new Thickness(0, 0, 0, 0);
                    thicAnim.Duration = new Duration(TimeSpan.FromSeconds(.3));
                }
                // Only the scanning grid registers a completion handler, so updateGiff is set back
                // to true only after that animation ends.
                if (gridName == "ScanningGrid")
                    thicAnim.Completed += new EventHandler(myanim_Completed);
                grd.BeginAnimation(Grid.MarginProperty, thicAnim);
            }));
        }

        /// <summary>
        /// Sets updateGiff back to true when the scanning-grid animation ends. Animation sets it to
        /// false at the start.
        /// </summary>
        private void myanim_Completed(object sender, EventArgs e)
        {
            updateGiff = true;
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (ScanName.Text != "Deep Scan paused")
                {
                    if (EvmeraGlobal.ScanningPageObj != null)
                    {
                    }
                }
            }));
        }

        /// <summary>
        /// Enter in the search box runs the search, like clicking the search button.
        /// </summary>
        private void SearchtextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                searchbutton.RaiseEvent(new System.Windows.RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
            }
        }


        /// <summary>
        /// Switches to the drive view and hides every entry in the path list.
        /// </summary>
        private void DrivePath_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                EvmeraGlobal.DriveView = true;
                EvmeraGlobal.DeepScanView = false;
                EvmeraGlobal.QuickScanView = false;
                EvmeraGlobal.TreePagexaml.DriveSelectionview();
                int icount = pathViewModel._childrenList.Count();
                for (int i = 0; i < icount; i++)
                {
                    // Dispatcher.Invoke runs synchronously, so each delegate sees the current
                    // value of i before the loop moves on.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        pathViewModel._childrenList[i].IsVisibility = System.Windows.Visibility.Collapsed;
                    }));
                }

            }
            catch (Exception ex) { }
        }


        /// <summary>
        /// Sets the check value only on the first selected child and then stops. Children that are
        /// not selected are never touched.
        /// </summary>
        public void DeepAllcheckList(DeepScanViewModel CurrentNodeParent, bool CheckValue)
        {
            int iCount = CurrentNodeParent.ChildrenDeep.Count(); // loop the child
            for (int i = 0; i < iCount; i++)
            {
                if (CurrentNodeParent.ChildrenDeep[i].IsSelected)
                {
                    CurrentNodeParent.ChildrenDeep[i].IsChecked = CheckValue;


                    break;
                }
            }
        }

        /// <summary>
        /// Works like DeepAllcheckList on the quick-scan tree. A null parent does nothing.
        /// </summary>
        public void QuickAllcheckList(EvmeraPersonViewModel CurrentNodeParent, bool CheckValue)
        {

            if (CurrentNodeParent != null)
            {

                int iCount = CurrentNodeParent.Children.Count(); // loop the child
                for (int i = 0; i < iCount; i++)
                {
                    if (CurrentNodeParent.Children[i].IsSelected)
                    {
                        CurrentNodeParent.Children[i].IsChecked = CheckValue;


                        break;
                    }
                }
            }
        }
        
    }
}
