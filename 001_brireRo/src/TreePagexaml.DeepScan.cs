/*
 * Runs a deep scan of the drive named in PathDriveName and turns its results into the deep-scan
 * tree shown on this page. DeepScanProcess first binds an empty tree model. It then starts a
 * BackgroundWorker whose callback maps the drive to a physical disk number, and it calls
 * Scan.DeepScan on the calling thread. Once that call returns, it saves a session file, rebuilds
 * the model from Commontree and shows either the completed or the aborted state, chosen by
 * bAbortScan and StopClick. Widget changes go through Application.Current.Dispatcher.Invoke, so
 * these methods can be called from a thread other than the UI thread. dtTickerRemaining updates
 * the remaining-time estimate, and ListViewDeepScanShow chooses which list panel is visible.
 */
using brireRo.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
namespace brireRo
{
    /// <summary>
    /// Interaction logic for TreePagexaml.xaml
    /// </summary>
    public partial class TreePagexaml : Page
    {
        /// <summary>
        /// Steps must run in order: bind an empty tree, start the worker, run the scan, save the
        /// session, rebuild the tree from Commontree, then update the UI. If anything in the try
        /// block throws, the catch block repeats the save and the rebuild. That path skips
        /// MinimizeFootprint, StopScanning(true) and the copy of SavingNodesHashSet. The method
        /// does not return until every modal dialog it opens on the dispatcher has been closed,
        /// because Dispatcher.Invoke waits for its delegate to finish.
        /// </summary>
        public void DeepScanProcess()
        {
            try
            {
                // Commontree starts empty before the scan. The result branches later pass it to
                // GetDeepScanTree to build the final tree, so anything left in it from an earlier
                // scan would be mixed into the new results.
                EvmeraGlobal.Commontree = new EvmeraNODE();
                ds_TemprootPerson = null;
                db.initialize();
                // Building from a fresh empty node gives an initial model that can be bound before
                // any scan data exists. The db session opened just above is closed again straight
                // after.
                ds_TemprootPerson = db.GetDeepScanTree(new EvmeraNODE(), null);
                db.Deinitialize();
                EvmeraGlobal.TreePagexaml._familyTreeDeepSCan = new DeepScanFamilyModel(ds_TemprootPerson);

                // Invoke is synchronous, so the buttons are enabled and the tree is bound before
                // the worker starts and before Scan.DeepScan runs.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Pause.IsEnabled = true;
                    Stop.IsEnabled = true;
                    if(EvmeraGlobal.ScanningPageObj != null)
                        EvmeraGlobal.ScanningPageObj.ScanningCancel.IsEnabled = true;

                    // For a physical-drive scan, the earlier scan is stopped with false and the
                    // first tree is hidden. Only the second tree is shown after this.
                    if (EvmeraGlobal.PhysicalDriveScan)
                    {
                        Scan.StopScanning(false);
                        TreeViewD.FirstTree.Visibility = System.Windows.Visibility.Hidden;
                    }
                    TreeViewD.Secondtree.Visibility = System.Windows.Visibility.Visible;
                    TreeViewD.DeepClock.Visibility = Visibility.Visible;
                    ScanName.Text = "Deep Scan in progress...";
                    TreeViewD.Secondtree.DataContext = EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan;
                    Tree_Tooltip.Visibility = Visibility.Visible;
                }));
                // The worker runs CallBackground at the same time as Scan.DeepScan runs on this
                // thread. Its callback sets the physical disk number and calls
                // DeepScanCallBackUpdate.
                BackgroundWorker m_oWorker = new BackgroundWorker();
                m_oWorker.WorkerReportsProgress = true;
                m_oWorker.DoWork += new DoWorkEventHandler(CallBackground);
                m_oWorker.RunWorkerAsync();

                // Everything after this call treats the scan as ended. It stops the dt timer,
                // calls StopScanning(true) and saves the session.
                Scan.DeepScan(EvmeraGlobal.PathDriveName);

                Scan.MinimizeFootprint();
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    dt.Stop();
                    Scan.StopScanning(true);
                }));

                // The folder sits under the user's Documents folder (SpecialFolder.Personal). If
                // the folder cannot be created, the error is swallowed. The Directory.Exists check
                // below then skips the save, and szRSCurrentFile keeps its old value.
                String ScanInfoSavepath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\Evmera Recovery Scan Information";

                if (!Directory.Exists(ScanInfoSavepath))
                {
                    try
                    {
                        Directory.CreateDirectory(ScanInfoSavepath);
                    }
                    catch (Exception)
                    {

                    }

                }
                try
                {
                    if (Directory.Exists(ScanInfoSavepath))
                    {
                        // The format writes the weekday name, day, month name and year, then
                        // hours, minutes and seconds in 24-hour time. The time parts are separated
                        // by spaces, and '#', ',' and the brackets are copied literally, so no
                        // colons appear in the file name. The name only changes once per second,
                        // so two saves within the same second get the same name.
                        ScanInfoSavepath = ScanInfoSavepath + @"\Rikvr Recovery Scan Information" + DateTime.Now.ToString(" # ddd, dd-MMM-yyyy[HH mm ss]") + ".rif";
                        // Records the path of the saved session, so later actions can refer to the
                        // same file. A failed save leaves the path as it was.
                        if (Scan.SaveRecoverySession(ScanInfoSavepath))
                            EvmeraGlobal.szRSCurrentFile = ScanInfoSavepath;
                    }
                }
                catch (Exception)
                {

                }
                EvmeraGlobal.TreePagexaml.ChangeText.Stop();
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    if(EvmeraGlobal.ScanningPageObj != null)
                        EvmeraGlobal.ScanningPageObj.Scan_in_Progress_Text.Content = "Scanning in progress, please wait...";
                    ScanNameLabel.Visibility = Visibility.Visible;

                    WaitLabel.Visibility = Visibility.Hidden;
                }));
                Scan.MinimizeFootprint();
                EvmeraGlobal.TreePagexaml.CollectingGCTimer.Stop();
                // The set is copied to a list first so that it can be read by index. Entries are
                // added to TempSavingNodesHashSet and do not replace it, so anything already in it
                // stays.
                var tempList = EvmeraGlobal.SavingNodesHashSet.ToList<IntPtr>();
                for (int i = 0; i < EvmeraGlobal.SavingNodesHashSet.Count; i++)
                {
                    EvmeraGlobal.TempSavingNodesHashSet.Add(tempList[i]);
                }
                // Completed path: neither the abort flag nor the stop click is set. Otherwise the
                // else branch shows the aborted state. Both branches build the tree from whatever
                // Commontree holds, so an aborted scan still shows its partial results.
                if (!EvmeraGlobal.bAbortScan && !EvmeraGlobal.StopClick)
                {
                    // The deep file counts and sizes are reset only on the completed path, before
                    // CallFileCalculation runs on the new model. The aborted path calls
                    // CallFileCalculation without this reset.
                    ResetDeepFileCountadndSize();
                    ds_TemprootPerson = db.GetDeepScanTree(EvmeraGlobal.Commontree, null);
                    db.Deinitialize();
                    EvmeraGlobal.TreePagexaml._familyTreeDeepSCan = new DeepScanFamilyModel(ds_TemprootPerson);
                    CallFileCalculation();
                    // Once the model wraps the tree, Commontree and ds_TemprootPerson are cleared.
                    // This drops the page's references to the raw scan tree.
                    EvmeraGlobal.Commontree = new EvmeraNODE();
                    ds_TemprootPerson = null;
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        TreeViewD.Secondtree.DataContext = EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan;
                        // The first root of QuickScan is checked on its own thread, and only when
                        // files are selected. This needs at least one root in the model. The
                        // lambda reads _familyTreeDeepSCan when the thread runs, not when it is
                        // created.
                        if (Scan.SelectedFileCount != 0)
                        {
                            Thread t = new Thread(() => SetCheckChecked(EvmeraGlobal.TreePagexaml._familyTreeDeepSCan.QuickScan[0]));
                            t.Start();
                        }
                        // Only DriveView stays true, and DriveSelectionview then switches the page
                        // to the drive list.
                        EvmeraGlobal.DriveView = true;
                        EvmeraGlobal.DeepScanView = false;
                        EvmeraGlobal.QuickScanView = false;
                        EvmeraGlobal.TreePagexaml.DriveSelectionview();
                        // Recovery is offered only when Scan reports at least one selected file.
                        if (Scan.SelectedFileCount == 0)
                        {
                            EvmeraGlobal.TreePagexaml.RecoverSaveOriginal.IsEnabled = false;
                        }
                        else
                        {
                            EvmeraGlobal.TreePagexaml.RecoverSaveOriginal.IsEnabled = true;
                        }
                        EvmeraGlobal.bDeepCompleted = true;
                        // The net effect here is that a minimized window is restored to Normal
                        // with a 15-unit border margin. A window in any other state is left alone.
                        if (EvmeraGlobal.mainWindow.WindowState == WindowState.Minimized)
                        {
                            if (EvmeraGlobal.mainWindow.WindowState == WindowState.Maximized)
                            {
                                PresentationSource source = PresentationSource.FromVisual(this);

                                double scale = 0;
                                double screenHeight = 0;
                                if (source != null)
                                {
                                    scale = 96d * source.CompositionTarget.TransformToDevice.M11;
                                    screenHeight = 96d * source.CompositionTarget.TransformToDevice.M22;

                                }

                                EvmeraGlobal.mainWindow.MainWindowBorder.Margin = new Thickness(0, 0, 0, 0);
                                EvmeraGlobal.mainWindow.WindowState = WindowState.Maximized;
                            }
                            else
                            {
                                EvmeraGlobal.mainWindow.MainWindowBorder.Margin = new Thickness(15, 15, 15, 15);
                                EvmeraGlobal.mainWindow.WindowState = WindowState.Normal;
                            }
                        }
                        // An earlier logo dialog is closed unless szMessage already reads
                        // "Deep_Completed". The same check below decides whether a new completion
                        // dialog is opened.
                        if (EvmeraGlobal.BorderLogoDB != null && EvmeraGlobal.szMessage != "Deep_Completed")
                            EvmeraGlobal.BorderLogoDB.Close();
                        // If the scanning page is still referenced, it is dropped and memory is
                        // collected before the tree page is put into the main frame. The second
                        // Collect reclaims objects whose finalizers ran during
                        // WaitForPendingFinalizers.
                        if(EvmeraGlobal.ScanningPageObj != null)
                        {
                            EvmeraGlobal.ScanningPageObj = null;

                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            GC.Collect();

                            EvmeraGlobal.mainWindow.TreePageFrame.Content = EvmeraGlobal.TreePagexaml;
                            EvmeraGlobal.mainWindow.NoTreePage.Visibility = Visibility.Hidden;
                            EvmeraGlobal.mainWindow.TreePageFrame.Visibility = Visibility.Visible;
                        }

                        EvmeraGlobal.bDeepCompleted = true;
                        if (EvmeraGlobal.pleasewaitDialog != null)
                        {
                            EvmeraGlobal.pleasewaitDialog.Close();
                            EvmeraGlobal.pleasewaitDialog = null;
                        }

                        // A value of 1 shows the taskbar progress as full.
                        EvmeraGlobal.mainWindow.TaskBarProgress.ProgressValue = 1;

                        // The check on the label text makes these completion steps run only once,
                        // even if this block is reached again after the text has been set.
                        if (ScanName.Text != "Deep Scan completed")
                        {
                            ScanName.Text = "Deep Scan completed";
                            Tree_Tooltip.Visibility = Visibility.Hidden;
                            EvmeraGlobal.Commontree = new EvmeraNODE();
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            GC.Collect();
                            EvmeraGlobal.mainWindow.OpenRecoverySession.IsEnabled = true;
                            EvmeraGlobal.mainWindow.OpenRecoverySession.ToolTip = "Save recovery session";
                            EvmeraGlobal.TreeViewPageVisible = true;
                            Play.Visibility = Visibility.Hidden;
                            Pause.Visibility = Visibility.Hidden;
                            Stop.Visibility = Visibility.Hidden;

                            TreeViewD.DeepClock.Visibility = Visibility.Hidden;
                            TreeViewD.DeepTick.Visibility = Visibility.Visible;
                        }
                        // ShowDialog blocks until the dialog closes. Both the TimePanel step below
                        // and the outer Invoke from the scan thread wait for it.
                        if (EvmeraGlobal.szMessage != "Deep_Completed")
                        {
                            EvmeraGlobal.BorderLogoDB = new BorderLogo("Deep_Completed");
                            EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                            EvmeraGlobal.BorderLogoDB.ShowDialog();
                        }
                        // The delegate is already running on the dispatcher thread, so this nested
                        // Invoke runs inline.
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            TimePanel.Visibility = Visibility.Hidden;
                        }));
                    }));
                }
                else
                {
                    // The aborted path still builds and binds the tree from the partial
                    // Commontree, so files found before the abort remain visible and can be
                    // recovered.
                    ds_TemprootPerson = db.GetDeepScanTree(EvmeraGlobal.Commontree, null);
                    db.Deinitialize();
                    EvmeraGlobal.TreePagexaml._familyTreeDeepSCan = new DeepScanFamilyModel(ds_TemprootPerson);
                    CallFileCalculation();
                    EvmeraGlobal.Commontree = new EvmeraNODE();
                    ds_TemprootPerson = null;
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        TreeViewD.Secondtree.DataContext = EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan;
                        if (Scan.SelectedFileCount != 0)
                        {
                            Thread t = new Thread(() => SetCheckChecked(EvmeraGlobal.TreePagexaml._familyTreeDeepSCan.QuickScan[0]));
                            t.Start();
                        }
                        EvmeraGlobal.DriveView = true;
                        EvmeraGlobal.DeepScanView = false;
                        EvmeraGlobal.QuickScanView = false;
                        EvmeraGlobal.TreePagexaml.DriveSelectionview();

                        Tree_Tooltip.Visibility = Visibility.Hidden;
                        ScanName.Text = "Deep Scan aborted";
                        Tree_Tooltip.Visibility = Visibility.Hidden;
                        EvmeraGlobal.mainWindow.OpenRecoverySession.IsEnabled = true;
                        EvmeraGlobal.mainWindow.OpenRecoverySession.ToolTip = "Save recovery session";
                        Play.Visibility = Visibility.Hidden;
                        Pause.Visibility = Visibility.Hidden;
                        Stop.Visibility = Visibility.Hidden;

                        percentageLabel.Visibility = System.Windows.Visibility.Hidden;
                        percentageLabel1.Visibility = System.Windows.Visibility.Hidden;

                        // BitmapCacheOption.OnLoad decodes the whole image during EndInit, so the
                        // image is ready before it is assigned to ScanAborted.
                        var imgFiles = new BitmapImage();
                        imgFiles.BeginInit();
                        imgFiles.UriSource = new Uri("pack://application:,,,/Images/Scan aborted.png");
                        imgFiles.CacheOption = BitmapCacheOption.OnLoad;
                        imgFiles.EndInit();
                        ScanAborted.Source = imgFiles;
                        ScanAborted.Visibility = Visibility.Visible;
                        EvmeraGlobal.TreePagexaml.OuterEllipse.Visibility = System.Windows.Visibility.Hidden;
                        EvmeraGlobal.TreePagexaml.TreePageProgress.Visibility = Visibility.Hidden;
                        if (EvmeraGlobal.pleasewaitDialog != null)
                        {
                            EvmeraGlobal.pleasewaitDialog.Close();
                            EvmeraGlobal.pleasewaitDialog = null;
                        }
                        // Unlike the completed path, the aborted dialog is opened without checking
                        // szMessage.
                        EvmeraGlobal.BorderLogoDB = new BorderLogo("Deep_Aborted");
                        EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                        EvmeraGlobal.BorderLogoDB.ShowDialog();
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            TimePanel.Visibility = Visibility.Hidden;
                        }));

                        // Commontree is cleared again after the dialog, and memory is collected
                        // before the frame is switched to the tree page.
                        EvmeraGlobal.Commontree = new EvmeraNODE();

                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();
                        if (EvmeraGlobal.ScanningPageObj != null)
                        {
                            EvmeraGlobal.ScanningPageObj = null;

                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            GC.Collect();

                            EvmeraGlobal.mainWindow.TreePageFrame.Content = EvmeraGlobal.TreePagexaml;
                            EvmeraGlobal.mainWindow.NoTreePage.Visibility = Visibility.Hidden;
                            EvmeraGlobal.mainWindow.TreePageFrame.Visibility = Visibility.Visible;
                        }
                    }));

                }

            }
            catch (Exception)
            {

                // The scan failed or an earlier step threw. The timer is stopped and the session
                // is still saved, so results collected so far can be reopened.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    dt.Stop();
                }));
                String ScanInfoSavepath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\Evmera Recovery Scan Information";

                if (!Directory.Exists(ScanInfoSavepath))
                {
                    try
                    {
                        Directory.CreateDirectory(ScanInfoSavepath);
                    }
                    catch (Exception)
                    {

                    }

                }
                try
                {
                    if (Directory.Exists(ScanInfoSavepath))
                    {
                        ScanInfoSavepath = ScanInfoSavepath + @"\Rikvr Recovery Scan Information" + DateTime.Now.ToString(" # ddd, dd-MMM-yyyy[HH mm ss]") + ".rif";
                        if (Scan.SaveRecoverySession(ScanInfoSavepath))
                            EvmeraGlobal.szRSCurrentFile = ScanInfoSavepath;
                    }
                }
                catch (Exception)
                {

                }
                EvmeraGlobal.TreePagexaml.ChangeText.Stop();
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    if (EvmeraGlobal.ScanningPageObj != null)
                        EvmeraGlobal.ScanningPageObj.Scan_in_Progress_Text.Content = "Scanning in progress, please wait...";
                    ScanNameLabel.Visibility = Visibility.Visible;

                    WaitLabel.Visibility = Visibility.Hidden;
                }));
                EvmeraGlobal.TreePagexaml.CollectingGCTimer.Stop();
                // Same choice as in the try block. Note that here Commontree is replaced before
                // CallFileCalculation runs, while the try block calls CallFileCalculation first.
                if (!EvmeraGlobal.bAbortScan && !EvmeraGlobal.StopClick)
                {
                    ResetDeepFileCountadndSize();
                    // ResetDeepFileCountadndSize runs before the rebuild, as on the completed path
                    // in the try block.
                    ds_TemprootPerson = db.GetDeepScanTree(EvmeraGlobal.Commontree, null);
                    db.Deinitialize();
                    EvmeraGlobal.TreePagexaml._familyTreeDeepSCan = new DeepScanFamilyModel(ds_TemprootPerson);
                    EvmeraGlobal.Commontree = new EvmeraNODE();
                    ds_TemprootPerson = null;
                    CallFileCalculation();
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        TreeViewD.Secondtree.DataContext = EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan;
                        if (Scan.SelectedFileCount != 0)
                        {
                            Thread t = new Thread(() => SetCheckChecked(EvmeraGlobal.TreePagexaml._familyTreeDeepSCan.QuickScan[0]));
                            t.Start();
                        }
                        EvmeraGlobal.DriveView = true;
                        EvmeraGlobal.DeepScanView = false;
                        EvmeraGlobal.QuickScanView = false;
                        EvmeraGlobal.TreePagexaml.DriveSelectionview();
                        if (Scan.SelectedFileCount == 0)
                        {
                            EvmeraGlobal.TreePagexaml.RecoverSaveOriginal.IsEnabled = false;
                        }
                        else
                        {
                            EvmeraGlobal.TreePagexaml.RecoverSaveOriginal.IsEnabled = true;
                        }
                        EvmeraGlobal.bDeepCompleted = true;
                        if (EvmeraGlobal.mainWindow.WindowState == WindowState.Minimized)
                        {
                            if (EvmeraGlobal.mainWindow.WindowState == WindowState.Maximized)
                            {
                                PresentationSource source = PresentationSource.FromVisual(this);

                                double scale = 0;
                                double screenHeight = 0;
                                if (source != null)
                                {
                                    scale = 96d * source.CompositionTarget.TransformToDevice.M11;
                                    screenHeight = 96d * source.CompositionTarget.TransformToDevice.M22;

                                }

                                EvmeraGlobal.mainWindow.MainWindowBorder.Margin = new Thickness(0, 0, 0, 0);
                                EvmeraGlobal.mainWindow.WindowState = WindowState.Maximized;
                            }
                            else
                            {
                                EvmeraGlobal.mainWindow.MainWindowBorder.Margin = new Thickness(15, 15, 15, 15);
                                EvmeraGlobal.mainWindow.WindowState = WindowState.Normal;
                            }
                        }
                        // On this path, taskbar progress is set to full before the logo dialog and
                        // the scanning page are handled.
                        EvmeraGlobal.mainWindow.TaskBarProgress.ProgressValue = 1;
                        if (EvmeraGlobal.BorderLogoDB != null && EvmeraGlobal.szMessage != "Deep_Completed")
                            EvmeraGlobal.BorderLogoDB.Close();
                        if (EvmeraGlobal.ScanningPageObj != null)
                        {
                            EvmeraGlobal.ScanningPageObj = null;

                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            GC.Collect();

                            EvmeraGlobal.mainWindow.TreePageFrame.Content = EvmeraGlobal.TreePagexaml;
                            EvmeraGlobal.mainWindow.NoTreePage.Visibility = Visibility.Hidden;
                            EvmeraGlobal.mainWindow.TreePageFrame.Visibility = Visibility.Visible;
                        }
                        EvmeraGlobal.bDeepCompleted = true;
                        if (EvmeraGlobal.pleasewaitDialog != null)
                        {
                            EvmeraGlobal.pleasewaitDialog.Close();
                            EvmeraGlobal.pleasewaitDialog = null;
                        }

                        // The label check again keeps the completion steps from running twice.
                        if (ScanName.Text != "Deep Scan completed")
                        {
                            ScanName.Text = "Deep Scan completed";
                            Tree_Tooltip.Visibility = Visibility.Hidden;
                            EvmeraGlobal.Commontree = new EvmeraNODE();
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            GC.Collect();
                            EvmeraGlobal.mainWindow.OpenRecoverySession.IsEnabled = true;
                            EvmeraGlobal.mainWindow.OpenRecoverySession.ToolTip = "Save recovery session";
                            EvmeraGlobal.TreeViewPageVisible = true;
                            Play.Visibility = Visibility.Hidden;
                            Pause.Visibility = Visibility.Hidden;
                            Stop.Visibility = Visibility.Hidden;

                            TreeViewD.DeepClock.Visibility = Visibility.Hidden;
                            TreeViewD.DeepTick.Visibility = Visibility.Visible;
                        }
                        if (EvmeraGlobal.szMessage != "Deep_Completed")
                        {
                            EvmeraGlobal.BorderLogoDB = new BorderLogo("Deep_Completed");
                            EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                            EvmeraGlobal.BorderLogoDB.ShowDialog();
                        }
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            TimePanel.Visibility = Visibility.Hidden;
                        }));
                    }));
                }
                else
                {
                    // Aborted path inside the catch block: it rebuilds from the partial Commontree
                    // and shows the aborted image and dialog, as in the try block.
                    ds_TemprootPerson = db.GetDeepScanTree(EvmeraGlobal.Commontree, null);
                    db.Deinitialize();
                    EvmeraGlobal.TreePagexaml._familyTreeDeepSCan = new DeepScanFamilyModel(ds_TemprootPerson);
                    CallFileCalculation();
                    EvmeraGlobal.Commontree = new EvmeraNODE();
                    ds_TemprootPerson = null;
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        TreeViewD.Secondtree.DataContext = EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan;
                        if (Scan.SelectedFileCount != 0)
                        {
                            Thread t = new Thread(() => SetCheckChecked(EvmeraGlobal.TreePagexaml._familyTreeDeepSCan.QuickScan[0]));
                            t.Start();
                        }
                        EvmeraGlobal.DriveView = true;
                        EvmeraGlobal.DeepScanView = false;
                        EvmeraGlobal.QuickScanView = false;
                        EvmeraGlobal.TreePagexaml.DriveSelectionview();
                        Tree_Tooltip.Visibility = Visibility.Hidden;
                        ScanName.Text = "Deep Scan aborted";
                        Tree_Tooltip.Visibility = Visibility.Hidden;
                        EvmeraGlobal.mainWindow.OpenRecoverySession.IsEnabled = true;
                        EvmeraGlobal.mainWindow.OpenRecoverySession.ToolTip = "Save recovery session";
                        Play.Visibility = Visibility.Hidden;
                        Pause.Visibility = Visibility.Hidden;
                        Stop.Visibility = Visibility.Hidden;

                        percentageLabel.Visibility = System.Windows.Visibility.Hidden;
                        percentageLabel1.Visibility = System.Windows.Visibility.Hidden;

                        // As above, OnLoad makes the image fully loaded when EndInit returns.
                        var imgFiles = new BitmapImage();
                        imgFiles.BeginInit();
                        imgFiles.UriSource = new Uri("pack://application:,,,/Images/Scan aborted.png");
                        imgFiles.CacheOption = BitmapCacheOption.OnLoad;
                        imgFiles.EndInit();
                        ScanAborted.Source = imgFiles;
                        ScanAborted.Visibility = Visibility.Visible;
                        EvmeraGlobal.TreePagexaml.OuterEllipse.Visibility = System.Windows.Visibility.Hidden;
                        EvmeraGlobal.TreePagexaml.TreePageProgress.Visibility = Visibility.Hidden;
                        if (EvmeraGlobal.pleasewaitDialog != null)
                        {
                            EvmeraGlobal.pleasewaitDialog.Close();
                            EvmeraGlobal.pleasewaitDialog = null;
                        }
                        // The aborted dialog is modal. The rest of this delegate, including the
                        // frame switch, waits until it closes.
                        EvmeraGlobal.BorderLogoDB = new BorderLogo("Deep_Aborted");
                        EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                        EvmeraGlobal.BorderLogoDB.ShowDialog();
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            TimePanel.Visibility = Visibility.Hidden;
                        }));

                        EvmeraGlobal.Commontree = new EvmeraNODE();

                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();

                        if (EvmeraGlobal.ScanningPageObj != null)
                        {
                            EvmeraGlobal.ScanningPageObj = null;
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            GC.Collect();

                            EvmeraGlobal.mainWindow.TreePageFrame.Content = EvmeraGlobal.TreePagexaml;
                            EvmeraGlobal.mainWindow.NoTreePage.Visibility = Visibility.Hidden;
                            EvmeraGlobal.mainWindow.TreePageFrame.Visibility = Visibility.Visible;
                        }
                    }));
                }

            }
        }
        /// <summary>
        /// Runs on each timer tick and projects how much of the scan is left from how far it has
        /// got. The same text is written to this page and, when it exists, to the scanning page.
        /// </summary>
        public void dtTickerRemaining(object sender, EventArgs e)
        {
            // Returns before incrementing remainingTimerTicks while the sector sizes are zero. This
            // keeps the division in the estimate from running on a zero divisor, and it means ticks
            // before the first progress report do not count as elapsed time.
            if (Scan.b_CurrentSecotrsize == 0 || Scan.b_TotalSectorSize == 0)
                return;
            remainingTimerTicks++;
            // Projects the remaining time from the sectors done so far. The elapsed time is
            // remainingTimerTicks times 10 seconds, which assumes this handler fires every 10
            // seconds. That time is divided by the sectors already scanned and multiplied by the
            // sectors still left. For example, after 6 ticks (60 s) with 1,000 of 5,000 sectors
            // done, the estimate is 60 / 1000 * 4000 = 240 s. remainingTimerTicks grows by one on
            // each counted tick, so the estimate stays right only if remainingTimerTicks is reset
            // whenever a scan starts.
            totSecRemain = (remainingTimerTicks * 10) / Convert.ToDouble(Scan.b_CurrentSecotrsize) * (Convert.ToDouble(Scan.b_TotalSectorSize) - Convert.ToDouble(Scan.b_CurrentSecotrsize));

            // TimeSpan.FromSeconds throws on NaN or on values beyond the TimeSpan range. The hours
            // below are the total hours, so an estimate of 25 hours shows as 25:00:00.
            timertRemain = TimeSpan.FromSeconds(totSecRemain);
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                // Three hours and a bit, 3725 seconds, shows as 01:02:05. The hours come from
                // TotalHours cut to an int and padded to two digits, and the minutes and seconds
                // come from the TimeSpan format.
                RemainingTime.Text = ((int)timertRemain.TotalHours).ToString("00") + timertRemain.ToString(@"\:mm\:ss");

                if(EvmeraGlobal.ScanningPageObj != null)
                    EvmeraGlobal.ScanningPageObj.ScanningRemainingTime.Text = ((int)timertRemain.TotalHours).ToString("00") + timertRemain.ToString(@"\:mm\:ss");
            }));

        }

        /// <summary>
        /// Hides the remaining-time panel. The scan paths above do the same through a nested
        /// Invoke.
        /// </summary>
        public void ScanCompletionUIhide()
        {
            TimePanel.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Searches the tree depth first and deselects a node whose Name matches
        /// DeepScanNodes.Name. A match stops the loop only at its own level. Sibling subtrees
        /// already being walked by outer calls keep being searched, so several nodes with the same
        /// name in different branches can be deselected. Children of a matched node are not
        /// visited. Any exception, such as DeepScanNodes being null, ends the search silently.
        /// </summary>
        public void DeepScanNodeSlectionChange(ObservableCollection<DeepScanViewModel> nodes)
        {
            try
            {
                foreach (DeepScanViewModel _child in nodes)
                {
                    if (_child.Name == this.DeepScanNodes.Name)
                    {
                        _child.IsSelected = false;
                        break;
                    }
                    if (_child._ChildrenDeep != null)
                        DeepScanNodeSlectionChange(_child._ChildrenDeep);
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Worker entry point. Exceptions from callback are swallowed, so a failed mapping or
        /// update ends the worker without any notice to the scan thread.
        /// </summary>
        private void CallBackground(object sender, DoWorkEventArgs e)
        {
            try
            {
                callback();

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Runs on the worker thread. It calls GotNode(true) and initialize, sets the physical disk
        /// number, and then hands over to DeepScanCallBackUpdate.
        /// </summary>
        public void callback()
        {
            try
            {
                Scan.GotNode(true);
                Scan.initialize();
                // Searches at most the first 100 logical-to-physical entries. The text before the
                // first space of the matching entry is parsed as the disk number, so "10 E:" gives
                // 10. If that text is not a number, Convert throws and the update loop is skipped.
                for (int i = 0; i < 100; i++)
                {
                    // Contains is a substring match, and the first entry that holds the drive name
                    // wins. If the array has fewer than 100 entries or holds a null entry, the
                    // exception skips the update call. If no entry matches, the disk number is not
                    // set and the update still runs.
                    if (EvmeraGlobal.szDriveLogPhy[i].Contains(EvmeraGlobal.PathDriveName))
                    {
                        string diskNumber = EvmeraGlobal.szDriveLogPhy[i].Split(' ')[0];
                        // Convert.ToUInt16 also throws for numbers outside 0 to 65535, and then
                        // the update is skipped.
                        Scan.SetPhysicalDiskNumber(Convert.ToUInt16(diskNumber));
                        break;
                    }
                }
                // Reached only if nothing above threw.
                Scan.DeepScanCallBackUpdate();
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Chooses the visible panel. Large view takes precedence over preview, and the default
        /// shows only the deep list. The drive-selection and quick lists are hidden in every case.
        /// </summary>
        public void ListViewDeepScanShow()
        {
            try
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    if (EvmeraGlobal.LargeView)
                    {
                        QuickScanLargeView.Visibility = System.Windows.Visibility.Visible;
                        ListViewDeep.Visibility = Visibility.Hidden;
                        PreviewPane.Visibility = Visibility.Hidden;
                        ListViewQuick.Visibility = Visibility.Hidden;
                        ListViewDriveSelection.Visibility = Visibility.Hidden;
                    }
                    else if (EvmeraGlobal.PreviewView)
                    {
                        QuickScanLargeView.Visibility = System.Windows.Visibility.Hidden;
                        PreviewPane.Visibility = System.Windows.Visibility.Visible;
                        ListViewDeep.Visibility = Visibility.Visible;
                        ListViewQuick.Visibility = Visibility.Hidden;
                        ListViewDriveSelection.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        QuickScanLargeView.Visibility = System.Windows.Visibility.Hidden;
                        ListViewQuick.Visibility = Visibility.Hidden;
                        PreviewPane.Visibility = Visibility.Hidden;
                        ListViewDeep.Visibility = Visibility.Visible;
                        ListViewDriveSelection.Visibility = Visibility.Hidden;
                    }
                    // The node details for the shown view are set from ds_nodeDetails before
                    // resetDeepScan runs, so resetDeepScan sees the new value.
                    EvmeraGlobal.ds_GnodeDetails = EvmeraGlobal.ds_nodeDetails;
                    EvmeraGlobal.TreePagexaml.resetDeepScan();
                }));
            }
            catch (Exception) { }
        }
    }
}
