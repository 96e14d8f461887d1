/*
 * Handles saving recovered files: checking the free-data allowance, choosing and checking a
 * destination folder, running the save on background threads, and reporting progress and
 * completion on modal dialogs. TempSaveOneGB is the entry point. It checks the source and
 * destination, then starts the saving dialog, the elapsed-time timer, Scan.SavingBufferCallback,
 * the Savingprocessrunning progress loop and the SavingFilebyFile node walker, which all run at
 * once. These threads share state through EvmeraGlobal flags and counters (nCurSaveFile,
 * CurrentSaveSize, bSaveCompleted, bSaveDialogRunning, CalledSaveComp, bSaveStop) and through
 * b_SavingCancel. The walker sets bSaveCompleted when it finishes, and SavingCancel_Click sets
 * b_SavingCancel, which both loops poll. A finished save ends either in savingsucessfull, which
 * swaps in a completion page, or in CallSaveCompletedDB, which shows a completion dialog,
 * depending on whether the scan was aborted or a recovery session was loaded.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using System.IO;
using System.Windows.Shapes;
using System.Data.SqlClient;
using System.Windows.Media.Animation;
using System.Threading;
using System.ComponentModel.DataAnnotations;
using System.ServiceProcess;
using System.Linq;
using System.Data.SQLite;
using System.Windows.Forms;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Reflection;

namespace brireRo
{
    public partial class TreePagexaml : System.Windows.Controls.Page
    {
        /// <summary>
        /// Decides whether the current selection still fits under the free-data limit
        /// (EvmeraGlobal.OneGB), counting what earlier sessions already saved. It always
        /// refreshes OneGBText with the selected size. It returns false if the selection alone is
        /// at or over the limit, or if the stored tally file is missing or decrypts to an empty
        /// string.
        /// </summary>
        public bool CheckOneGB()
        {
            EvmeraGlobal.OneGBText = "Total data selected: " + FormatBytes(Scan.SelectedFilesSize);
            if (Scan.SelectedFilesSize < EvmeraGlobal.OneGB)
            {
                ulong TempSavedSize = 0;
                if (File.Exists(EvmeraGlobal.appdataPath +  "\\Evmera\\DRS\\Temp-0.dat"))
                {
                    string fileName = EvmeraGlobal.appdataPath + "\\Evmera\\DRS\\Temp-0.dat";
                    using (StreamReader sw = new StreamReader(fileName))
                    {
                        string result = sw.ReadToEnd();
                        // The tally file is read whole and passed through the main window's
                        // DecryptString, and the result is parsed as a decimal byte count. Text
                        // that is not a number makes Convert.ToUInt64 throw, and nothing in this
                        // method catches it.
                        string SavedFreeSpace = EvmeraGlobal.mainWindow.DecryptString(result);

                        if (SavedFreeSpace != "")
                            TempSavedSize = Convert.ToUInt64(SavedFreeSpace);
                        else
                            return false;
                    }
                }
                else
                {
                    return false;
                }

                // Once earlier saves have reached the limit, this test fails and the method
                // returns false; skipping the subtraction also keeps the unsigned value from
                // wrapping around.
                if (TempSavedSize < EvmeraGlobal.OneGB)
                {
                    // Worked example with a limit of 1000 bytes and 400 already saved: 600 remain,
                    // so a 600-byte selection passes the <= test below and a 601-byte selection
                    // falls through to return false.
                    ulong Remaningmemory = EvmeraGlobal.OneGB - TempSavedSize;
                    if (Scan.SelectedFilesSize <= Remaningmemory)
                    {
                        // The three-line summary replaces the one-line text set at the top, so the
                        // longer text is shown only when the save is allowed.
                        EvmeraGlobal.OneGBText = "";
                        EvmeraGlobal.OneGBText = "Total data selected              : " + FormatBytes(Scan.SelectedFilesSize);
                        EvmeraGlobal.OneGBText = EvmeraGlobal.OneGBText + "\r\nPreviously saved data          : " + FormatBytes(TempSavedSize) + "\r\n";
                        EvmeraGlobal.OneGBText = EvmeraGlobal.OneGBText + "Remaining free data            : " + FormatBytes(Remaningmemory);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Starts a save. For path scans it confirms the source root still exists. It then asks for
        /// a destination folder, warns when the destination is on the scanned drive, checks free
        /// space, and finally launches the dialog, timer and worker threads. Every early return
        /// leaves the save unstarted.
        /// </summary>
        public void TempSaveOneGB()
        {
            // Physical-drive scans skip the source check, because their source is the drive itself
            // and not a folder path.
            if (!EvmeraGlobal.PhysicalDriveScan)
            {
                int len = 1;
                string access="";
                if (EvmeraGlobal.PathDriveName != "" && EvmeraGlobal.PathDriveName != null)
                    access = EvmeraGlobal.PathDriveName;
                else
                    access = Scan.GetScannedPath();

                // Only sources of at least two characters are checked. The first two characters
                // are taken as the drive prefix, so "D:\\Photos" is tested as "D:".
                if (access.Length >=2)
                {
                    len = 2;

                    // This repeats the choice made for access: PathDriveName when it is set,
                    // otherwise the scanned path.
                    string TempAccess = "";
                    if (EvmeraGlobal.PathDriveName == "" || EvmeraGlobal.PathDriveName == null)
                        TempAccess = Scan.GetScannedPath();
                    else
                        TempAccess = EvmeraGlobal.PathDriveName;

                    if (!Directory.Exists(TempAccess.Substring(0, len)))
                    {
                        EvmeraGlobal.BorderLogoDB = new Dialogs.BorderLogo("Not_Accessible_Source");
                        EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                        EvmeraGlobal.BorderLogoDB.ShowDialog();
                        return;
                    }
                }
            }


            // The dialog's result is not read. When the user cancels, SelectedPath stays an empty
            // string, so the test below skips the whole save.
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.ShowDialog();
            EvmeraGlobal.SavingPath = dialog.SelectedPath;


            if (EvmeraGlobal.SavingPath != "")
            {

                if (EvmeraGlobal.PhysicalDriveScan)
                {
                    // Each of the 100 entries in szDriveLogPhy is compared with "<scan drive name>
                    // <destination drive prefix>". With a scan drive name of "Disk1" and a
                    // destination of "E:\\Out", the string is "Disk1 E:". A match means the
                    // destination is on the disk being scanned.
                    for (int i = 0; i < 100; i++)
                    {
                        string LogicalDrive = EvmeraGlobal.szScanDriveName + " " + EvmeraGlobal.SavingPath.Substring(0, 2);
                        if (EvmeraGlobal.szDriveLogPhy[i] == LogicalDrive)
                        {
                            EvmeraGlobal.BorderLogoDB = new Dialogs.BorderLogo("Save_Same_Drive");
                            EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                            EvmeraGlobal.BorderLogoDB.ShowDialog();
                            // bSaveConfirm is read after the warning closes. False abandons the
                            // save, and the flag is set back to true so the next attempt starts
                            // from the default.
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

                    if (EvmeraGlobal.szScanDriveName != null)
                    {
                        // For path scans the warning uses a plain substring test: it fires if the
                        // scan drive name appears anywhere in the destination path.
                        if (EvmeraGlobal.SavingPath.Contains(EvmeraGlobal.szScanDriveName))
                        {
                            EvmeraGlobal.BorderLogoDB = new Dialogs.BorderLogo("Save_Same_Drive");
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


                 // Free space is asked for the destination's drive root, such as "E:\\". The
                 // selection is divided by 1073741824 (2^30) before comparing, so the returned
                 // value is treated as gibibytes. A 5,368,709,120-byte selection needs at least
                 // 5.0.
                 double TotalFreeSpace = EvmeraGlobal.mainWindow.GetTotalFreeSpace(EvmeraGlobal.SavingPath.Substring(0, 2) + "\\");

                 if (TotalFreeSpace < ((double)Scan.SelectedFilesSize / 1073741824.0))
                 {
                     EvmeraGlobal.BorderLogoDB = new Dialogs.BorderLogo("Insufficient_Memory_Save");
                     EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                     EvmeraGlobal.BorderLogoDB.ShowDialog();
                     return;
                 }

                // The preview window is closed before saving starts.
                if (EvmeraGlobal.Preview_Window != null)
                    EvmeraGlobal.Preview_Window.Close();

                // These resets run before any thread starts. bSaveStop = true later decides
                // whether cancelling asks for confirmation and whether the completion dialog is
                // launched.
                resetSavingView();
                Scan.SaveNodeCheck(true);
                Scan.StopScanning(false);
                Scan.StopSaving(false);
                EvmeraGlobal.bSaveStop = true;

                // The saving dialog and remaining-time threads start when the scan was aborted or
                // a recovery session was loaded. Otherwise they start only when a BorderLogoDB
                // dialog has been created or the scan is of a physical drive. Without the saving
                // dialog, bSaveDialogRunning stays false and progress updates leave the dialog
                // untouched.
                if (this.ScanAborted.Visibility == Visibility.Visible || EvmeraGlobal.LoadRecoverySession)
                {
                    EvmeraGlobal.mainWindow.OpenRecoverySession.IsEnabled = false;
                    // CallSaveDB blocks inside Dispatcher.Invoke until its modal dialog closes, so
                    // it gets its own thread and this method can go on starting the others.
                    Thread t = new Thread(() => CallSaveDB());
                    t.Start();

                    Thread t3 = new Thread(() => TimeshowingRemainingSave());
                    t3.Start();
                }
                else
                {
                    if (EvmeraGlobal.BorderLogoDB != null || EvmeraGlobal.PhysicalDriveScan)
                    {
                        Thread t = new Thread(() => CallSaveDB());
                        t.Start();

                        Thread t3 = new Thread(() => TimeshowingRemainingSave());
                        t3.Start();
                    }
                }

                // The destination is given to Scan before the buffer thread starts, so the native
                // save writes to the chosen folder.
                Scan.SetDestinationPath(EvmeraGlobal.SavingPath);
                SavingTimeStart();
               
                // A previous buffer thread is aborted before a new one is created. b_SavingCancel
                // is cleared first, so the new loops do not stop at once because of an earlier
                // cancel.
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
                    // The count and size passed in are only starting values; the progress loop
                    // reads fresh values from the globals on every pass.
                    SavingThreadUIUpdate = new Thread(() => Savingprocessrunning(Scan.SelectedFileCount, Scan.SelectedFilesSize));
                    SavingThreadUIUpdate.Start();
                }
                else
                {
                    SavingThreadUIUpdate = new Thread(() => Savingprocessrunning(Scan.SelectedFileCount, Scan.SelectedFilesSize));
                    SavingThreadUIUpdate.Start();
                }

                // As with the progress thread, any earlier per-file walker is aborted and a new
                // one is started, so only one walker drives SavingNodePath at a time.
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

        /// <summary>
        /// Marks the saving dialog as running and shows it modally on the UI thread. The calling
        /// thread waits until the dialog closes. The timer ticker and the progress loop both check
        /// bSaveDialogRunning before they touch the dialog.
        /// </summary>
        public void CallSaveDB()
        {
            System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate
            {
                EvmeraGlobal.bSaveDialogRunning = true;
                EvmeraGlobal.BorderLogoDBSaving = new Dialogs.BorderLogo("Saving_Recovery_Files");
                EvmeraGlobal.BorderLogoDBSaving.Owner = EvmeraGlobal.mainWindow;
                EvmeraGlobal.BorderLogoDBSaving.ShowDialog();
            }
            );
        }

        /// <summary>
        /// Shows the completion dialog on the UI thread. Before showing it, it stops the timer and
        /// copies in the last elapsed time and the saved-files text. After the dialog closes, it
        /// clears SavingPath, bSaveDialogRunning and CalledSaveComp, so a later save starts from a
        /// clean state.
        /// </summary>
        public void CallSaveCompletedDB()
        {
            System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate
            {
                EvmeraGlobal.BorderLogoDB = new Dialogs.BorderLogo("Saving_Recovery_Files_Completed");
                EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                SavingElapsedTimer.Stop();
                EvmeraGlobal.BorderLogoDB.SaveElapsedTextChange(EvmeraGlobal.szlastElapsed);
                EvmeraGlobal.BorderLogoDB.SaveSavedTextChange(EvmeraGlobal.NoofFilesSaved);
                EvmeraGlobal.BorderLogoDB.ShowDialog();
                EvmeraGlobal.SavingPath = "";
                EvmeraGlobal.bSaveDialogRunning = false;
                EvmeraGlobal.CalledSaveComp = false;
            }
            );
        }

        public void SavingTimeStart()
        {
            SavingElapsedTimer.Interval = TimeSpan.FromSeconds(1); // Set the timer to tick every second

            // The handler is removed before it is added, so a later save does not attach it twice.
            SavingElapsedTimer.Tick -= new EventHandler(SavingElapsedTimerTicker);
            SavingElapsedTimer.Tick += new EventHandler(SavingElapsedTimerTicker);
            SavingElapsedTimer.Start();

            // SavestartTime is the base for every tick's elapsed time, so a new save restarts the
            // clock from zero.
            SavestartTime = DateTime.Now;
        }

        void SavingElapsedTimerTicker(object sender, EventArgs e)
        {


            tickCount = tickCount + 1;
            // The elapsed time is measured against SavestartTime on each tick instead of being
            // added up from ticks. The "hh\\:mm\\:ss" format escapes the colons, so 1 h 2 min 5 s
            // shows as "01:02:05".
            elapsedTime = DateTime.Now - SavestartTime;


            // szlastElapsed changes only while the saving dialog is open, so the completion dialog
            // shows the last time the saving dialog displayed.
            if (EvmeraGlobal.BorderLogoDBSaving != null && EvmeraGlobal.bSaveDialogRunning)
            {
                EvmeraGlobal.BorderLogoDBSaving.SaveElapsedTextChange(elapsedTime.ToString("hh\\:mm\\:ss"));
                EvmeraGlobal.szlastElapsed = elapsedTime.ToString("hh\\:mm\\:ss");
            }
        }

        /// <summary>
        /// Moves to the completion page after a save from an aborted scan or a loaded recovery
        /// session. bSaveTwo makes it do the work once: every later call returns at once until
        /// something else clears the flag.
        /// </summary>
        public void savingsucessfull()
        {
            if (EvmeraGlobal.bSaveTwo)
            {
                return;
            }

            // Any open BorderLogoDB and saving dialog are closed before the page swap, so no modal
            // dialog stays over the completion page.
            if (EvmeraGlobal.BorderLogoDB != null)
            {
                EvmeraGlobal.BorderLogoDB.Close();
                EvmeraGlobal.BorderLogoDB = null;
            }
            if (EvmeraGlobal.BorderLogoDBSaving != null)
            {
                EvmeraGlobal.BorderLogoDBSaving.Close();

            }
            EvmeraGlobal.SavingCompletedPageObj = new EvmeraSavingCompletedPage();
            // The page swap runs on the UI thread because the callers are background threads.
            // Content is set to null before the new page is assigned, then the tree frame is
            // hidden and NoTreePage is shown.
            System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate
            {
                EvmeraGlobal.mainWindow.NoTreePage.Content = null;
                EvmeraGlobal.mainWindow.NoTreePage.Content = EvmeraGlobal.SavingCompletedPageObj;

                EvmeraGlobal.mainWindow.TreePageFrame.Visibility = System.Windows.Visibility.Hidden;
                EvmeraGlobal.mainWindow.NoTreePage.Visibility = System.Windows.Visibility.Visible;

            }
            );
            // The counts are filled in after the page is shown, using the SavingCompletedPageObj
            // created just above.
            SavingAppearance();
            EvmeraGlobal.bSaveTwo = true;
        }

        /// <summary>
        /// Writes the saved-files line on the completion page. A finished save shows the full
        /// selection on both sides, using the gTotalfile size string cached by the progress loop. A
        /// cancelled save shows nCurSaveFile and CurrentSaveSize against the totals. For example, 3
        /// of 10 files reads "3 (&lt;saved size&gt;) / 10 (&lt;total&gt;) files".
        /// </summary>
        public void SavingAppearance()
        {
            System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate
            {
                if (!b_SavingCancel)
                {
                    EvmeraGlobal.SavingCompletedPageObj.SavedFilesinSavingDone.Text = Scan.SelectedFileCount.ToString() + " (" + gTotalfile + ")" + " / " + Scan.SelectedFileCount.ToString() + " (" + gTotalfile + ")" + " files";
                }
                else
                {
                    string szCurSSize = FormatBytes(EvmeraGlobal.CurrentSaveSize);
                    EvmeraGlobal.SavingCompletedPageObj.SavedFilesinSavingDone.Text = EvmeraGlobal.nCurSaveFile.ToString() + " (" + szCurSSize + ")" + " / " + Scan.SelectedFileCount.ToString() + " (" + gTotalfile + ")" + " files";
                }
            }
            );
        }

        /// <summary>
        /// The two parameters are only starting values and are overwritten from the globals on
        /// every pass.
        /// </summary>
        public void Savingprocessrunning(ulong ullTotalFilesSavedfromDLL, ulong ullTotalBufferSavedfromDLL)
        {
            // bInto100 is set inside a dispatcher delegate when the completion branch runs, and is
            // checked after the delegate returns to end the loop.
            bool bInto100 = false;

            double percentageV = 0;

            // Cleared here and set to true by SavingFilebyFile or ContinuingSave when their walk
            // ends; this is the signal the loop waits for.
            EvmeraGlobal.bSaveCompleted = false;

            while (true)
            {
                // Closing the window, going home, or having already launched the completion dialog
                // ends the loop without the cleanup at the bottom.
                if (Scan.g_bCloseWindow || EvmeraGlobal.HomeButtonClicked || EvmeraGlobal.CalledSaveComp)
                    return;
                ullTotalFilesSavedfromDLL = EvmeraGlobal.nCurSaveFile;
                // Dll_UI_sectorno is divided by SelectedFilesSize for the percentage, so it is
                // read here as the saved amount in the same unit. It is also stored as
                // CurrentSaveSize for the cancelled-save text.
                ullTotalBufferSavedfromDLL = Scan.Dll_UI_sectorno;
                EvmeraGlobal.CurrentSaveSize = ullTotalBufferSavedfromDLL;

                if (ullTotalBufferSavedfromDLL > 1048576)
                {
                    try
                    {
                        // The saved amount is converted to MiB. bCurSecequalSave is raised each
                        // time at least one more MiB has passed since the last mark. With the old
                        // mark at 3.0 and 4.2 now, 4.2 >= 4.0 moves the mark to 4.2, and the next
                        // raise comes at 5.2 or more.
                        EvmeraGlobal.nTempCalculateSave = Convert.ToDouble(ullTotalBufferSavedfromDLL) / 1048576;
                        if (EvmeraGlobal.nTempOldCalculateSave + 1 <= EvmeraGlobal.nTempCalculateSave)
                        {
                            EvmeraGlobal.nTempOldCalculateSave = EvmeraGlobal.nTempCalculateSave;
                            EvmeraGlobal.bCurSecequalSave = true;
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }

                // Only selections above 1 MiB get real progress. Smaller ones take the else
                // branch, which walks the dialog through 0, 25, 50 and 75% one second apart, and
                // shows 100% once the save has finished or been cancelled.
                if (Scan.SelectedFilesSize > 1048576)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate
                    {
                        // A percentage is computed only when something has been saved and it does
                        // not exceed the selection. 256 MiB of 1024 MiB gives 25%, drawn as an arc
                        // EndAngle of 90 degrees (25 × 3.6), which reaches 360 at 100%.
                        if (ullTotalBufferSavedfromDLL != 0 && Scan.SelectedFilesSize >= ullTotalBufferSavedfromDLL)
                        {
                            Scan.SaveNodeCheck(true);

                            percentageV = ((Convert.ToDouble(ullTotalBufferSavedfromDLL)) / (Convert.ToDouble(Scan.SelectedFilesSize)) * 100);

                            if (EvmeraGlobal.BorderLogoDBSaving != null && EvmeraGlobal.bSaveDialogRunning)
                            {
                                EvmeraGlobal.BorderLogoDBSaving.SavePercentageTextChange(Convert.ToUInt64(percentageV).ToString());
                                EvmeraGlobal.BorderLogoDBSaving.SaveDialogProgress.EndAngle = percentageV * 3.6;
                            }
                        }
                        else if (ullTotalBufferSavedfromDLL == Scan.SelectedFilesSize)
                        {
                            percentageV = 100;
                            
                            if (EvmeraGlobal.BorderLogoDBSaving != null && EvmeraGlobal.bSaveDialogRunning)
                            {
                                EvmeraGlobal.BorderLogoDBSaving.SavePercentageTextChange(Convert.ToUInt64(percentageV).ToString());
                                EvmeraGlobal.BorderLogoDBSaving.SaveDialogProgress.EndAngle = percentageV * 3.6;
                            }
                        }
                        // gTotalfile caches the formatted total, which SavingAppearance and the
                        // cancelled completion text reuse later.
                        if (ullTotalFilesSavedfromDLL != 0)
                        {
                            string SaveSize = FormatBytes(ullTotalBufferSavedfromDLL);
                            string TotalSize = FormatBytes(Scan.SelectedFilesSize);

                            EvmeraGlobal.NoofFilesSaved = ullTotalFilesSavedfromDLL.ToString() + " (" + SaveSize + ")" + " / " + Scan.SelectedFileCount.ToString() + " (" + TotalSize + ")" + " files";
                            gTotalfile = TotalSize;
                            EvmeraGlobal.szlastText = ullTotalFilesSavedfromDLL.ToString() + " (" + SaveSize + ")" + " / " + Scan.SelectedFileCount.ToString() + " (" + TotalSize + ")" + " files";

                            if (EvmeraGlobal.BorderLogoDBSaving != null && EvmeraGlobal.bSaveDialogRunning)
                            {
                                EvmeraGlobal.BorderLogoDBSaving.SaveSavedTextChange(ullTotalFilesSavedfromDLL.ToString() + " (" + SaveSize + ")" + " / " + Scan.SelectedFileCount.ToString() + " (" + TotalSize + ")" + " files");
                            }
                        }

                        // Before the first file is counted, a fixed zero-size line is shown in
                        // place of the live saved size.
                        if (ullTotalFilesSavedfromDLL == 0)
                        {
                            string TotalSize = FormatBytes(Scan.SelectedFilesSize);

                            EvmeraGlobal.NoofFilesSaved = "0 (0.00 GB) / " + Scan.SelectedFileCount.ToString() + " (" + TotalSize + ")" + " files";

                            if (EvmeraGlobal.BorderLogoDBSaving != null && EvmeraGlobal.bSaveDialogRunning)
                            {
                                EvmeraGlobal.BorderLogoDBSaving.SaveSavedTextChange("0 (0.00 GB) / " + Scan.SelectedFileCount.ToString() + " (" + TotalSize + ")" + " files");
                            }
                        }

                        // percentageV is a captured local, so a value of 100 from an earlier pass
                        // still counts. A finished signal from the walker also ends the save, even
                        // if the byte count never exactly matched.
                        if ((percentageV == 100 || ullTotalBufferSavedfromDLL == Scan.SelectedFilesSize) || EvmeraGlobal.bSaveCompleted)
                        {

                            string TotalSize = FormatBytes(Scan.SelectedFilesSize);
                            EvmeraGlobal.szlastText = Scan.SelectedFileCount.ToString() + " (" + TotalSize + ")" + " / " + Scan.SelectedFileCount.ToString() + " (" + TotalSize + ")" + " files";
                            EvmeraGlobal.NoofFilesSaved = Scan.SelectedFileCount.ToString() + " (" + TotalSize + ")" + " / " + Scan.SelectedFileCount.ToString() + " (" + TotalSize + ")" + " files";
                            SavingElapsedTimer.Stop();
                            // Both counters are reset, so a later save does not start from this
                            // save's numbers.
                            Scan.Dll_UI_Filecount = 0;
                            Scan.Dll_UI_sectorno = 0;

                            // Combining the assembly path with "../" and resolving it gives the
                            // exe's folder with a trailing separator. "C:\\App\\x.exe" becomes
                            // "C:\\App\\", so "FT.txt" can be appended directly.
                            string exeDir = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.Reflection.Assembly.GetExecutingAssembly().Location, @"../"));
                            string filepath = exeDir + "FT.txt";
                            // When FT.txt exists without the IDS_FTS marker, b_FirstTimeSave is
                            // set and the file is rewritten to hold only the marker. Only the
                            // first finished save after that sees true. A missing FT.txt leaves
                            // the flag unchanged.
                            if (File.Exists(filepath))
                            {
                                string line = File.ReadAllText(filepath);
                                if (line.Contains("IDS_FTS"))
                                {
                                    if (!EvmeraGlobal.b_FirstTimeSave)
                                        EvmeraGlobal.b_FirstTimeSave = false;
                                }
                                else
                                {
                                    EvmeraGlobal.b_FirstTimeSave = true;
                                    using (StreamWriter sw = File.CreateText(filepath))
                                    {
                                        sw.WriteLine("IDS_FTS");
                                    }
                                }
                            }

                            // Aborted scans and recovery sessions end on the completion page.
                            // Other saves close the saving dialog with its final texts and open
                            // the completion dialog instead.
                            if (this.ScanAborted.Visibility == Visibility.Visible || EvmeraGlobal.LoadRecoverySession)
                            {
                                savingsucessfull();
                            }
                            else
                                if (EvmeraGlobal.BorderLogoDBSaving != null)
                                {
                                    EvmeraGlobal.BorderLogoDBSaving.SaveElapsedTextChange(EvmeraGlobal.szlastElapsed);
                                    EvmeraGlobal.BorderLogoDBSaving.SaveSavedTextChange(EvmeraGlobal.szlastText);
                                    EvmeraGlobal.BorderLogoDBSaving.Close();
                                    if (EvmeraGlobal.bSaveStop)
                                    {
                                        // The completion dialog blocks in Dispatcher.Invoke, so it
                                        // runs on its own thread. CalledSaveComp = true makes this
                                        // loop return on its next check and prevents a second
                                        // launch.
                                        Thread t = new Thread(() => CallSaveCompletedDB());
                                        t.Start();
                                        EvmeraGlobal.CalledSaveComp = true;
                                    }
                                }

                            bInto100 = true;
                        }

                    }
                    );


                }
                else
                {

                    // Selections of 1 MiB or less take this branch. Skltn_Border_Logo_Btn5 is
                    // disabled on the saving dialog before the timed steps start.
                    System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate
                    {
                        if (EvmeraGlobal.BorderLogoDBSaving != null && EvmeraGlobal.bSaveDialogRunning)
                        {
                            EvmeraGlobal.BorderLogoDBSaving.Skltn_Border_Logo_Btn5.IsEnabled = false;
                        }

                        percentageV = 0; 
                        if (EvmeraGlobal.BorderLogoDBSaving != null && EvmeraGlobal.bSaveDialogRunning)
                        {
                            EvmeraGlobal.BorderLogoDBSaving.SavePercentageTextChange(Convert.ToUInt64(percentageV).ToString());
                            EvmeraGlobal.BorderLogoDBSaving.SaveDialogProgress.EndAngle = percentageV * 3.6;
                        }
                    }
                   );
                    System.Threading.Thread.Sleep(1000);
                    System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate
                    {
                        percentageV = 25;
                        if (EvmeraGlobal.BorderLogoDBSaving != null && EvmeraGlobal.bSaveDialogRunning)
                        {
                            EvmeraGlobal.BorderLogoDBSaving.SavePercentageTextChange(Convert.ToUInt64(percentageV).ToString());
                            EvmeraGlobal.BorderLogoDBSaving.SaveDialogProgress.EndAngle = percentageV * 3.6;
                        }
                    }
                    );
                    System.Threading.Thread.Sleep(1000);
                    System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate
                    {
                        percentageV = 50;
                        if (EvmeraGlobal.BorderLogoDBSaving != null && EvmeraGlobal.bSaveDialogRunning)
                        {
                            EvmeraGlobal.BorderLogoDBSaving.SavePercentageTextChange(Convert.ToUInt64(percentageV).ToString());
                            EvmeraGlobal.BorderLogoDBSaving.SaveDialogProgress.EndAngle = percentageV * 3.6;
                        }
                    }
                    );
                    System.Threading.Thread.Sleep(1000);
                    System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate
                    {
                        percentageV = 75;
                        if (EvmeraGlobal.BorderLogoDBSaving != null && EvmeraGlobal.bSaveDialogRunning)
                        {
                            EvmeraGlobal.BorderLogoDBSaving.SavePercentageTextChange(Convert.ToUInt64(percentageV).ToString());
                            EvmeraGlobal.BorderLogoDBSaving.SaveDialogProgress.EndAngle = percentageV * 3.6;
                        }
                    }
                    );
                    System.Threading.Thread.Sleep(1000);
                    // After the timed steps, the loop polls every 100 ms until the walker reports
                    // completion or a cancel arrives, keeping CurrentSaveSize current for the
                    // cancelled-save text.
                    while (!EvmeraGlobal.bSaveCompleted && !b_SavingCancel)
                    {
                        if (Scan.g_bCloseWindow || EvmeraGlobal.HomeButtonClicked || EvmeraGlobal.CalledSaveComp)
                            return;
                        EvmeraGlobal.CurrentSaveSize = Scan.Dll_UI_sectorno;
                        System.Threading.Thread.Sleep(100);
                    }
                    System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate
                    {
                        percentageV = 100;
                        if (EvmeraGlobal.BorderLogoDBSaving != null && EvmeraGlobal.bSaveDialogRunning)
                        {
                            EvmeraGlobal.BorderLogoDBSaving.SavePercentageTextChange(Convert.ToUInt64(percentageV).ToString());
                            EvmeraGlobal.BorderLogoDBSaving.SaveDialogProgress.EndAngle = percentageV * 3.6;
                        }


                        string szSelectedFilesSize = FormatBytes(Scan.SelectedFilesSize);
                        gTotalfile = szSelectedFilesSize;
                        EvmeraGlobal.NoofFilesSaved = Scan.SelectedFileCount.ToString() + " (" + szSelectedFilesSize + ")" + " / " + Scan.SelectedFileCount.ToString() + " (" + szSelectedFilesSize + ")" + " files";
                        EvmeraGlobal.szlastText = Scan.SelectedFileCount.ToString() + " (" + szSelectedFilesSize + ")" + " / " + Scan.SelectedFileCount.ToString() + " (" + szSelectedFilesSize + ")" + " files";
                        SavingElapsedTimer.Stop();
                        Scan.Dll_UI_Filecount = 0;
                        Scan.Dll_UI_sectorno = 0;

                        string exeDir = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.Reflection.Assembly.GetExecutingAssembly().Location, @"../"));
                        string filepath = exeDir + "FT.txt";
                        if (File.Exists(filepath))
                        {
                            string line = File.ReadAllText(filepath);
                            if (line.Contains("IDS_FTS"))
                            {
                                if (!EvmeraGlobal.b_FirstTimeSave)
                                    EvmeraGlobal.b_FirstTimeSave = false;
                            }
                            else
                            {
                                EvmeraGlobal.b_FirstTimeSave = true;
                                using (StreamWriter sw = File.CreateText(filepath))
                                {
                                    sw.WriteLine("IDS_FTS");
                                }
                            }
                        }

                        if (this.ScanAborted.Visibility == Visibility.Visible || EvmeraGlobal.LoadRecoverySession)
                        {
                            savingsucessfull();
                        }
                        else
                            if (EvmeraGlobal.BorderLogoDBSaving != null)
                            {
                                // Here the dialog text uses nCurSaveFile and CurrentSaveSize
                                // rather than the full totals, so a cancelled small save reports
                                // what was actually written.
                                string CurrentSaveSize = FormatBytes(EvmeraGlobal.CurrentSaveSize);
                                EvmeraGlobal.BorderLogoDBSaving.SaveElapsedTextChange(EvmeraGlobal.szlastElapsed);
                                EvmeraGlobal.BorderLogoDBSaving.SaveSavedTextChange(EvmeraGlobal.nCurSaveFile.ToString() + " (" + CurrentSaveSize + ")" + " / " + Scan.SelectedFileCount.ToString() + " (" + gTotalfile + ")" + " files");
                                EvmeraGlobal.BorderLogoDBSaving.Close();
                                if (EvmeraGlobal.bSaveStop)
                                {
                                    Thread t = new Thread(() => CallSaveCompletedDB());
                                    t.Start();
                                    EvmeraGlobal.CalledSaveComp = true;
                                }
                            }
                    }
                    );

                }

                // Every ending path here resets the MiB marks and calls StopSaving(true) before
                // leaving. The return paths near the top of the loop skip this step.
                if ((percentageV == 100 || b_SavingCancel) || bInto100)
                {
                    EvmeraGlobal.nTempCalculateSave = 0;
                    EvmeraGlobal.nTempOldCalculateSave = 0;
                    Scan.StopSaving(true);
                    return;
                }
            }
        }

        /// <summary>
        /// Cancels a running save. When bSaveStop is set, the Abort_Saving dialog asks for
        /// confirmation and its answer is read from bMessageresult. Otherwise the cancel counts as
        /// confirmed. The work goes through EvmeraGlobal.TreePagexaml rather than this instance, so
        /// the cancel flag lands on the page the worker threads read.
        /// </summary>
        public void SavingCancel_Click()
        {
            if (EvmeraGlobal.bSaveStop)
            {
                EvmeraGlobal.BorderLogoDB = new Dialogs.BorderLogo("Abort_Saving");
                EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                EvmeraGlobal.BorderLogoDB.ShowDialog();
            }
            else
            {
                EvmeraGlobal.bMessageresult = true;
            }
            if (EvmeraGlobal.bMessageresult)
            {
                EvmeraGlobal.TreePagexaml.b_SavingCancel = true;
                // An aborted scan with no saving dialog open only swaps back to NoTreePage and
                // stops the timer. Any other state closes the confirmation dialog and shows the
                // completion dialog on its own thread, because that call blocks.
                if (EvmeraGlobal.TreePagexaml.ScanAborted.Visibility == Visibility.Visible && EvmeraGlobal.bSaveDialogRunning == false)
                {
                    EvmeraGlobal.mainWindow.TreePageFrame.Visibility = System.Windows.Visibility.Hidden;
                    EvmeraGlobal.mainWindow.NoTreePage.Visibility = System.Windows.Visibility.Visible;
                    SavingElapsedTimer.Stop();
                }
                else
                {
                    if (EvmeraGlobal.BorderLogoDB != null)
                    {
                        EvmeraGlobal.BorderLogoDB.Close();
                    }
                    Thread t = new Thread(() => EvmeraGlobal.TreePagexaml.CallSaveCompletedDB());
                    t.Start();
                }
                // Aborted scans without a dialog, and recovery sessions, also go to the completion
                // page; resetSavingView then runs for every confirmed cancel.
                if ((EvmeraGlobal.TreePagexaml.ScanAborted.Visibility == Visibility.Visible && EvmeraGlobal.bSaveDialogRunning == false) || EvmeraGlobal.LoadRecoverySession)
                {
                    EvmeraGlobal.TreePagexaml.savingsucessfull();
                }
                EvmeraGlobal.TreePagexaml.resetSavingView();
            }
            else
            {
                // When the cancel is declined and the scan was not aborted, the confirmation
                // dialog is closed and CallSaveDB shows the saving dialog again, setting
                // bSaveDialogRunning back to true.
                if (EvmeraGlobal.TreePagexaml.ScanAborted.Visibility != Visibility.Visible)
                {
                    if (EvmeraGlobal.BorderLogoDB != null)
                    {
                        EvmeraGlobal.BorderLogoDB.Close();
                    }
                    Thread t = new Thread(() => EvmeraGlobal.TreePagexaml.CallSaveDB());
                    t.Start();
                }
            }
        }

        /// <summary>
        /// BackgroundWorker DoWork handler that clears the cancel flag and runs the native buffer
        /// callback on the worker's thread. Any exception is swallowed, so the worker completes
        /// normally.
        /// </summary>
        public void CallSavingbufferWorker(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                b_SavingCancel = false;
                Scan.SavingBufferCallback();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Drives the save one node at a time. Only the first entry of SavingPreviewNodesList is
        /// saved as a one-file job, and then the list is cleared. If the native side then reports a
        /// break, bPreviewSavingCompleted is set and the main pass is skipped. Otherwise, after a
        /// 2-second pause, each node in SavingNodesList is saved in order and bSaveCompleted is
        /// raised at the end.
        /// </summary>
        public void SavingFilebyFile()
        {
            try
            {
                // A failure before the main loop resumes from the first selected node, not from
                // where an earlier save stopped.
                EvmeraGlobal.ncurerrorfile = 0;
                ulong count = Convert.ToUInt64(EvmeraGlobal.SavingPreviewNodesList.Count());
                if (count != 0)
                {
                    // A zero pointer at the head of the preview list ends the whole method,
                    // including the main pass.
                    if (EvmeraGlobal.SavingPreviewNodesList[0] == System.IntPtr.Zero)
                    {
                        return;
                    }

                    Scan.SetTotalFileCount(1);
                    Scan.StopScanning(false);
                    // Marshal.PtrToStructure copies the native node into a managed EvmeraNODE,
                    // from which only ullSize is read here.
                    Scan.CurrentFileSizetoSave = ((EvmeraNODE)Marshal.PtrToStructure(EvmeraGlobal.SavingPreviewNodesList[0], typeof(EvmeraNODE))).ullSize;
                    Scan.eachnodesaved = false;
                    Scan.SavingNodePath(EvmeraGlobal.SavingPreviewNodesList[0], 1);
                    EvmeraGlobal.SavingPreviewNodesList.Clear();
                    Scan.SetDestinationPath(EvmeraGlobal.SavingPath);
                    Scan.StopSaving(true);
                    Scan.SetStopSavingCallback(true);
                    if (Scan.GetBreakSavingCallback())
                    {
                        EvmeraGlobal.bPreviewSavingCompleted = true;
                        return;
                    }
                }

                Thread.Sleep(2000);
                ulong count1 = Convert.ToUInt64(EvmeraGlobal.SavingNodesList.Count());
                EvmeraGlobal.nCurSaveFile = 0;
                ulong SelectedFileCount = Scan.SelectedFileCounttoCore;
                // The native side is told the total is SelectedFileCount, while the loop below
                // runs to SelectedFileCounttoCore and indexes SavingNodesList directly by i.
                // count1 only decides whether the loop runs at all.
                Scan.SetTotalFileCount(Scan.SelectedFileCount);
                Scan.StopScanning(false);
                if (count1 != 0)
                {
                    for (ulong i = 0; i < SelectedFileCount; i++)
                    {
                        if (b_SavingCancel)
                        {
                            Scan.StopSaving(true);
                            break;
                        }
                        // ncurerrorfile is set to the next index before the node is saved. If
                        // saving node i=4 throws, ncurerrorfile is 5, and the catch below resumes
                        // at 5, skipping the node that failed.
                        EvmeraGlobal.ncurerrorfile = i + 1;
                        EvmeraNODE SavingRow = (EvmeraNODE)Marshal.PtrToStructure(EvmeraGlobal.SavingNodesList[Convert.ToInt32(i)], typeof(EvmeraNODE));
                        Scan.CurrentFileSizetoSave = SavingRow.ullSize;
                        Scan.eachnodesaved = false;
                        Scan.SavingNodePath(EvmeraGlobal.SavingNodesList[Convert.ToInt32(i)], Scan.SelectedFileCounttoCore);
                        // SavingRow was copied before SavingNodePath ran, so the status tested is
                        // the one the node had then. Only statuses 0 and 1 add to nCurSaveFile,
                        // which the progress loop shows as files saved.
                        if (SavingRow.bStatus == 0 || SavingRow.bStatus == 1)
                            EvmeraGlobal.nCurSaveFile++;
                    }
                    // This runs after both a full pass and a cancel break. Either way,
                    // bSaveCompleted releases the progress loop's wait.
                    Scan.SetStopSavingCallback(true);

                    EvmeraGlobal.bSaveCompleted = true;
                }
            }
            catch (Exception ex)
            {
                ContinuingSave(EvmeraGlobal.ncurerrorfile);
            }
        }

        /// <summary>
        /// Resumes the node walk from startIndex after a failure, with the same loop body as
        /// SavingFilebyFile. Each further exception calls this method again from the updated
        /// ncurerrorfile, so every failing node is skipped, and each failure adds one level of
        /// recursion.
        /// </summary>
        public void ContinuingSave(ulong startIndex)
        {
            try
            {
                ulong SelectedFileCount = Scan.SelectedFileCounttoCore;
                for (ulong i = startIndex; i < SelectedFileCount; i++)
                {
                    if (b_SavingCancel)
                    {
                        Scan.StopSaving(true);
                        break;
                    }

                    EvmeraGlobal.ncurerrorfile = i + 1;
                    EvmeraNODE SavingRow = (EvmeraNODE)Marshal.PtrToStructure(EvmeraGlobal.SavingNodesList[Convert.ToInt32(i)], typeof(EvmeraNODE));
                    Scan.CurrentFileSizetoSave = SavingRow.ullSize;
                    Scan.eachnodesaved = false;
                    Scan.SavingNodePath(EvmeraGlobal.SavingNodesList[Convert.ToInt32(i)], Scan.SelectedFileCounttoCore);
                    if (SavingRow.bStatus == 0 || SavingRow.bStatus == 1)
                        EvmeraGlobal.nCurSaveFile++;
                }
                Scan.SetStopSavingCallback(true);

                EvmeraGlobal.bSaveCompleted = true;
            }
            catch (Exception ex)
            {
                ContinuingSave(EvmeraGlobal.ncurerrorfile);
            }
        }

        /// <summary>
        /// Adds the size of node i in SavingNodesList to Scan.ns_totalfilesize. An exception from a
        /// bad index or the marshal copy is swallowed, and the total is left unchanged.
        /// </summary>
        public void calculatesize(ulong i)
        {
            try
            {
                EvmeraNODE node = (EvmeraNODE)Marshal.PtrToStructure(EvmeraGlobal.SavingNodesList[Convert.ToInt32(i)], typeof(EvmeraNODE));
                Scan.ns_totalfilesize += node.ullSize;
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Clears GotNode, then runs QuickListviewUpdationCheck over q_parent's Children against
        /// q_DeepScanNodes, but only when both are set. Exceptions are swallowed.
        /// </summary>
        public void QuickListviewUpdation()
        {
            try
            {

                GotNode = false;
                if (q_parent != null && q_DeepScanNodes != null)
                {

                    QuickListviewUpdationCheck(q_parent.Children, q_DeepScanNodes);
                }
            }

            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Does the same for the deep scan: GotNode is cleared, and DeepScanListviewUpdationCheck
        /// runs over parent.ChildrenDeep against DeepScanNodes when both exist. Exceptions are
        /// swallowed.
        /// </summary>
        public void DeepScanListviewUpdation()
        {
            try
            {
                GotNode = false;
                if (parent != null && this.DeepScanNodes != null)
                {
                    DeepScanListviewUpdationCheck(parent.ChildrenDeep, this.DeepScanNodes);
                }
            }
            catch (Exception ex)
            {
            }
        }
    }

}
