/*
 * Runs the page that shows scan results for a drive, folder or physical disk. StartTreepage sets
 * the headings and then takes one of two paths: it loads a saved recovery session on its own
 * thread, or it readies the UI for a new scan. Animationcall later plays the startup animation,
 * starts a one-second timer and hands over to ProcessStart. ProcessStart binds the views and
 * starts either a quick scan, through a BackgroundWorker plus a thread that ticks the percentage,
 * or a deep scan through another worker. Counts, flags and preview state are mostly static
 * EvmeraGlobal and Scan members shared with other pages. For previews, ImageUpdate keeps one
 * replaceable thread, and TakeMemory returns file bytes either from a copy saved into a scratch
 * folder or from an engine thumbnail.
 */
namespace brireRo
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Resources;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    public partial class TreePagexaml : Page

    {
        #region Initializing Start Values
        public EvmeraPerson tempperson = new EvmeraPerson();
        public EvmeraFamilyTreeViewModel _familyTree;
        public BackgroundWorker SearchWrk;
        public bool onetime = false;
        /// <summary>
        /// Cleared when StartTreepage runs and again each time TakeMemory starts a new
        /// saving-buffer thread.
        /// </summary>
        public bool b_SavingCancel = false;
        private double percentageVdeep = 0;
        private short perdeep = 0;
        private short oldPerdeep = 0;
        public int tempperdeep = 0;
        public DispatcherTimer PercentageDeepTimer = new DispatcherTimer();
        private DispatcherTimer SavingElapsedTimer = new DispatcherTimer();
        public DeepScanFamilyModel _familyTreeDeepSCan;
        public ViewModel _familyTreeList;
        public ViewModelDeep _dsfamilyTreeList;
        public DriveSelectionViewModel _driveSelectionViewModel;
        public EvmeraPerson rootPerson;
        public DeepScanNodes ds_TemprootPerson;
        public EvmeraPerson _previewPerson;
        public DeepScanNodes _PreviewDeepscanNodes;
        public DeepScanNodes DeepScanNodes;
        public DeepScanViewModel parent;
        public ObservableCollection<DeepScanViewModel> _ChildrenDeep;
        public EvmeraPerson q_DeepScanNodes;
        public EvmeraPersonViewModel q_parent;
        public ObservableCollection<EvmeraPersonViewModel> q_ChildrenDeep;
        public string searchtext = "";
        private EvmeraDatabase db = new EvmeraDatabase();
        public int Identity = 0;
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [System.Runtime.InteropServices.DllImport("user32", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr handle, int Msg, IntPtr wParam, IntPtr lParam);
        public bool GotNode = false;
        public bool searchNodeFound = false;
        public int LostPartitioncount = 0;
        public PathViewModel pathViewModel;
        #endregion

        #region Initializing Global Variables
        private System.Windows.Controls.GridViewColumnHeader listViewSortCol = null;
        private EvmeraSortAdorner listViewSortAdorner = null;
        public string gTotalfile;
        /// <summary>
        /// Holds the engine's saving-buffer thread started by TakeMemory; a previous instance is
        /// aborted before a new one replaces it.
        /// </summary>
        public Thread SavingThread;
        public Thread SavingThreadUIUpdate;
        /// <summary>
        /// Runs SavingFilebyFile during a preview save; like SavingThread, any earlier instance is
        /// aborted before the next one starts.
        /// </summary>
        public Thread SavingFilebyFileThread;
        /// <summary>
        /// The single thread used for file previews; ImageUpdate aborts a live one before starting
        /// the next, so only the latest request keeps running.
        /// </summary>
        public Thread ThreadForFilePreviwe;
        public System.Threading.Thread ImageThread;
        public System.Threading.Thread LoadSessionThread;
        public System.Threading.Thread StopScanThread;
        private DateTime startTime = new DateTime();
        private DateTime pausetime = new DateTime();
        private DateTime SavestartTime = new DateTime();
        private DateTime emptytime = new DateTime();
        private DateTime SectorStarttime = new DateTime();
        private DateTime SectorEndtime = new DateTime();
        private TimeSpan Sectortimegap = new TimeSpan(0, 0, 0);
        private TimeSpan OldSectortimegap = new TimeSpan(0, 0, 0);
        private TimeSpan SectortimegapSave = new TimeSpan(0, 0, 0);
        private TimeSpan OldSectortimegapSave = new TimeSpan(0, 0, 0);
        private TimeSpan elapsedTime = new TimeSpan(0, 0, 0);
        private TimeSpan pauseElapsedTime = new TimeSpan(0, 0, 0);
        private TimeSpan temppauseElapsedTime = new TimeSpan(0, 0, 0);
        /// <summary>
        /// One-second timer started in Animationcall with dtTicker as its Tick handler; startTime
        /// is recorded at the same moment on the UI thread.
        /// </summary>
        public DispatcherTimer dt = new DispatcherTimer();

        public DispatcherTimer dtRemaining = new DispatcherTimer();

        public DispatcherTimer DynamicAlignTimer = new DispatcherTimer();

        public DispatcherTimer CollectingGCTimer = new DispatcherTimer();

        public DispatcherTimer ChangeText = new DispatcherTimer();
        public bool searchstop = false;
        public bool quickscanstart = false;
        /// <summary>
        /// Either flag set to true makes TimerforPercentage return at its next check, so no further
        /// percentage steps are applied.
        /// </summary>
        public bool quickscanGotFullNode = false;
        public bool quickscanGotFullTree = false;
        /// <summary>
        /// Set to true when ProcessStart launches a quick scan and reset to false each time
        /// StartTreepage runs.
        /// </summary>
        public bool updateGiff = false;
        private int tickCount = 0;
        private int remainingTimerTicks = 0;
        private double totSecRemain = 0;
        private TimeSpan timertRemain = new TimeSpan(0, 0, 0);
        private TimeSpan temprtRemain = new TimeSpan(0, 0, 0);
        private string strrtRemain = "";

        private System.Drawing.SizeF Lastsize;
        private System.Drawing.SizeF NewSize;
        private System.Drawing.SizeF OldBigsize;
        private System.Drawing.Graphics graphicsK = System.Drawing.Graphics.FromImage(new System.Drawing.Bitmap(1, 1));
        private System.Drawing.FontFamily ff = new System.Drawing.FontFamily("Verdana");
        private BindingListCollectionView blcv = null;
        private string tmpcheck = "";
        public bool bStopDAT = false;
        private GridViewColumnHeader _lastHeaderClicked = null;
        private ListSortDirection _lastDirection = ListSortDirection.Ascending;
        #endregion
       
        #region Initializing Page Elements         
        public TreePagexaml()
        {
            // Only loads the XAML-defined controls; scan state is set up later by StartTreepage
            // and ProcessStart.
            this.InitializeComponent();
        }
        #endregion

        #region Initialing TreeView Page
        //function to Start the TreePage
        public void StartTreepage()
        {
            //set drive name
            if (EvmeraGlobal.PhysicalDriveScan)
            {
                // A PathDriveName longer than three characters, that is longer than a root such as
                // C:\, is shown by its special-folder name; otherwise the drive letter is wrapped
                // in a Physical Disk label.
                if (EvmeraGlobal.PathDriveName.Length > 3)
                {
                    TreeViewD.DriveNameText.Text = EvmeraGlobal.SelectedSpecialFolder;
                }
                else
                {
                    TreeViewD.DriveNameText.Text = "Physical Disk (" + EvmeraGlobal.PathDriveName + ")";
                }
            }

            // A fresh path model is built on every start, and its ChildrenList is bound through
            // the dispatcher so the binding happens on the UI thread even when this method is
            // called from another thread.
            EvmeraPathPerson _PathPerson = new EvmeraPathPerson();
            pathViewModel = new PathViewModel(_PathPerson);
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ListviewPath.ItemsSource = pathViewModel.ChildrenList;
            }));

            // Reset per start so a cancel or GIF state left by an earlier scan does not carry over
            // into this one.
            b_SavingCancel = false;
            updateGiff = false;
            // Loading a recovery session: the three list views are unbound so no stale results
            // show while LoadSessionTreePage rebuilds them on its own thread, and the live-scan
            // progress, buttons, name and timer panels are hidden because no scan is running.
            if (EvmeraGlobal.LoadRecoverySession)
            {
                ListViewDriveSelection.DataContext = null;
                ListViewQuick.DataContext = null;
                ListViewDeep.DataContext = null; //while loading session
                resetQuickscanPercentage();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    FilesFoundStack.Visibility = Visibility.Collapsed;
                }));
                LoadSessionThread = new Thread(() => LoadSessionTreePage());
                LoadSessionThread.Start();
                GiffStackPanel.Visibility = Visibility.Hidden;
                ScanningButtonStack.Visibility = Visibility.Hidden;
                ScanName.Visibility = Visibility.Collapsed;
                TimePanel.Visibility = Visibility.Hidden;
                EvmeraGlobal.TreeViewPageVisible = true;
                RecoverSaveOriginal.IsEnabled = false;
            }
            else
            {
                // New deep scan of a physical disk: the first tree is hidden, the second tree and
                // its tooltip are shown, and the taskbar progress is set to indeterminate because
                // no percentage is tracked for this path here.
                if (EvmeraGlobal.PhysicalDriveScan)
                {
                    resetQuickscanPercentage();
                    EvmeraGlobal.ChangeDriveSelected = false;
                    GiffStackPanel.Visibility = Visibility.Visible;
                    ScanningButtonStack.Visibility = Visibility.Visible;
                    ScanName.Visibility = Visibility.Visible;
                    TimePanel.Visibility = Visibility.Visible;
                    TreeViewD.FirstTree.Visibility = Visibility.Collapsed;
                    string drivename = "";
                    // Cleared so a stop flag left from an earlier scan is not seen by the new one.
                    EvmeraGlobal.StopClick = false;
                    drivename = "Physical Disk (" + EvmeraGlobal.PathDriveName + ")";
                    PathDriveName.Text = drivename;
                    EvmeraGlobal.mainWindow.TaskBarProgress.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
                    ScanName.Text = "Deep Scan in progress...";

                    Tree_Tooltip.Visibility = Visibility.Visible;
                    TreeViewD.Secondtree.Visibility = Visibility.Visible;
                }
                else
                {
                    // New quick scan of a volume or folder: an empty SelectedSpecialFolder means a
                    // plain drive, labelled Local Disk with its letter; otherwise the folder name
                    // itself is the label.
                    resetQuickscanPercentage();
                    EvmeraGlobal.ChangeDriveSelected = false;
                    GiffStackPanel.Visibility = Visibility.Visible;
                    ScanningButtonStack.Visibility = Visibility.Visible;
                    ScanName.Visibility = Visibility.Visible;
                    TimePanel.Visibility = Visibility.Visible;
                    string drivename = "";
                    EvmeraGlobal.StopClick = false;
                    if (EvmeraGlobal.SelectedSpecialFolder == "")
                    {
                        drivename = "Local Disk (" + EvmeraGlobal.PathDriveName + ")";
                        PathDriveName.Text = drivename;
                    }
                    else
                    {
                        drivename = EvmeraGlobal.SelectedSpecialFolder;
                        PathDriveName.Text = EvmeraGlobal.SelectedSpecialFolder;
                    }
                    EvmeraGlobal.mainWindow.TaskBarProgress.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
                    // ImageTimeUpdate is started on its own thread and forwards to
                    // dispatcherTimer_Tick.
                    Thread t = new Thread(() => ImageTimeUpdate());
                    t.Start();
                    TreeViewD.Secondtree.Visibility = Visibility.Collapsed;
                }            
            }
        }
        #endregion

        #region Timer for Scanning/Saving Progress
        //function to reset scanned files
        public void resetQuickscanPercentage()
        {
            // Clears the abort flags and the five file count and size counters so totals from a
            // previous scan are not added to the new one.
            Scan.g_bCloseWindow = false;
            EvmeraGlobal.bAbortScan = false;
            Scan.TotalScanFilecount = 0;
            Scan.QuickScanFilecount = 0;
            Scan.DeepScanFilecount = 0;
            Scan.DeepScanFileSize = 0;
            Scan.QuickScanFileSize = 0;
        }

        //function to update time in UI
        public void ImageTimeUpdate()
        {
            dispatcherTimer_Tick();
        }
        //thread function to increment progress percentage for quick scan
        /// <summary>
        /// Time mainting for quick scan
        /// </summary>
        public void TimerforPercentage()
        {

            
            // The tooltip sequence runs once per flag set. The flag is cleared first, then the
            // first scanning-page tooltip appears, and two seconds later the second tooltip with
            // its triangle. Each step checks ScanningPageObj because that page may not exist.
            if (EvmeraGlobal.bShowTooltip)
            {
                EvmeraGlobal.bShowTooltip = false;
                if (EvmeraGlobal.ScanningPageObj != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        EvmeraGlobal.ScanningPageObj.Scan_Tooltip_1.Visibility = Visibility.Visible;
                    }));
                }
                Thread.Sleep(2000);
                if (EvmeraGlobal.ScanningPageObj != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        EvmeraGlobal.ScanningPageObj.Scan_Tooltip_2.Visibility = Visibility.Visible;
                        EvmeraGlobal.ScanningPageObj.Scan_Tooltip_2_Triangle.Visibility = Visibility.Visible;
                    }));
                }
            }
            // Advances the quick-scan percentage by one every 10 seconds for at most 18 steps,
            // about three minutes. The value therefore rises by at most 18 points from here;
            // starting at 0 it can reach 18.
            for (int i = 0; i < 18; i++)
            {
                // The completion flags are checked before and after each sleep and again after the
                // UI update, so a finished scan stops the ticking within one cycle.
                if (quickscanGotFullNode || quickscanGotFullTree)
                    return;
                Thread.Sleep(10000);
                if (quickscanGotFullNode || quickscanGotFullTree)
                    return;
                // The percentage advances even when quickscanstart is false; only the UI update
                // below is skipped in that case.
                EvmeraGlobal.QuickScanper++;
                if (quickscanstart)
                {

                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                                                
                        if (EvmeraGlobal.ScanningPageObj != null)
                        {
                            // A percentage becomes an arc angle by multiplying by 3.6, so 100
                            // gives 360 degrees and 25 gives 90. The taskbar takes a fraction
                            // instead, so 25 becomes 0.25.
                            EvmeraGlobal.ScanningPageObj.ScanningPageProgress.EndAngle = EvmeraGlobal.QuickScanper * 3.6;
                        }
                        TreePageProgress.EndAngle = EvmeraGlobal.QuickScanper * 3.6;

                        EvmeraGlobal.mainWindow.TaskBarProgress.ProgressValue = EvmeraGlobal.QuickScanper / 100d;
                        percentage.Text = EvmeraGlobal.QuickScanper.ToString() + "%";

                        percentageTB.Margin = new Thickness(10, 0, 0, 0);
                        percentageTB1.Margin = new Thickness(10, 0, 0, 0);

                        if (EvmeraGlobal.ScanningPageObj != null)
                        {
                            EvmeraGlobal.ScanningPageObj.Scanpercentage.Text = EvmeraGlobal.QuickScanper.ToString();
                            EvmeraGlobal.ScanningPageObj.Scanpercentage.FontWeight = FontWeights.Regular;
                            EvmeraGlobal.ScanningPageObj.Scanpercentage.FontSize = 20;
                            EvmeraGlobal.ScanningPageObj.Scanpercentage.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#c6c6c6");
                        }
                        // Margins shift when the number gains a second digit. Below 10, both
                        // labels sit at 10; from 10 on, they move to 5 and 16 (5 and 8 on the
                        // scanning page) to make room for the wider text.
                        if (EvmeraGlobal.QuickScanper < 10)
                        {
                            percentageTB.Margin = new Thickness(10, 0, 0, 0);
                            percentageTB1.Margin = new Thickness(10, 0, 0, 0);
                            if (EvmeraGlobal.ScanningPageObj != null)
                                EvmeraGlobal.ScanningPageObj.ScanpercentageTB.Margin = new Thickness(10, 0, 0, 0);
                        }
                        else
                        {
                            percentageTB.Margin = new Thickness(5, 0, 0, 0);
                            percentageTB1.Margin = new Thickness(16, 0, 0, 0);
                            if (EvmeraGlobal.ScanningPageObj != null)
                            {
                                EvmeraGlobal.ScanningPageObj.ScanpercentageTB.Margin = new Thickness(5, 0, 0, 0);
                                EvmeraGlobal.ScanningPageObj.ScanpercentageTB1.Margin = new Thickness(8, 0, 0, 0);
                            }
                        }
                    }));

                }
                if (quickscanGotFullNode || quickscanGotFullTree)
                    return;
            }
        }
        #endregion

        #region Staring Process
        //function to Start the QuickScan and Deep Scanning Process
        public void ProcessStart()
        {                       
            // Detail view and the All Files filter are switched on for every run before the views
            // are bound.
            EvmeraGlobal.DetailView = true;
            AllFiles.IsChecked = true;

            TreeViewD.DataContext = _familyTree; //in order to maintain both the treeviews to bind same Original List

            //Quick Scan Selected 
            if (EvmeraGlobal.PathDriveName.Length > 3)
            {
                // Same labelling rule as StartTreepage: a name longer than three characters is a
                // special folder; otherwise it is labelled physical or local disk according to
                // PhysicalDriveScan.
                TreeViewD.DriveNameText.Text = EvmeraGlobal.SelectedSpecialFolder;
            }
            else
            {
                if (EvmeraGlobal.PhysicalDriveScan)
                {
                    TreeViewD.DriveNameText.Text = "Physical Disk (" + EvmeraGlobal.PathDriveName + ")";
                }
                else
                {
                    TreeViewD.DriveNameText.Text = "Local Disk (" + EvmeraGlobal.PathDriveName + ")";
                }
            }
            ListViewQuick.DataContext = _familyTreeList;
            // A new, empty drive-selection model replaces any earlier one on each start.
            DriveSelectionNodes _DriveSelectionNodes = new DriveSelectionNodes();
            _driveSelectionViewModel = new DriveSelectionViewModel(_DriveSelectionNodes);
            ListViewDriveSelection.DataContext = _driveSelectionViewModel;

            // A quick scan is used for a volume or folder and a deep scan for a physical disk.
            // Both run their work on a BackgroundWorker so the UI thread stays free, and both set
            // TreeViewPageVisible to false first.
            if (!EvmeraGlobal.PhysicalDriveScan)
            {
                //performing quick scan
                EvmeraGlobal.TreeViewPageVisible = false;
                // The worker runs QuickScanWorker_DoWork on a pool thread and raises
                // QuickScanWorker_RunWorkerCompleted on the creating thread when that work ends.
                BackgroundWorker QuickScanWorker = new BackgroundWorker();
                QuickScanWorker.WorkerReportsProgress = true;
                QuickScanWorker.DoWork += new DoWorkEventHandler(QuickScanWorker_DoWork);
                QuickScanWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(QuickScanWorker_RunWorkerCompleted);
                QuickScanWorker.RunWorkerAsync();                
                // Only the quick-scan branch sets updateGiff and starts the TimerforPercentage
                // thread.
                updateGiff = true;
                System.Threading.Thread percentageThread = new System.Threading.Thread(() => TimerforPercentage());
                percentageThread.Start();
            }
            else
            {
                //Perfoming Deep Scan
                EvmeraGlobal.TreeViewPageVisible = false;
                BackgroundWorker DeepScanWorker = new BackgroundWorker();
                DeepScanWorker.WorkerReportsProgress = true;
                DeepScanWorker.DoWork += new DoWorkEventHandler(DeepScanWorker_DoWork);
                DeepScanWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(DeepScanWorker_RunWorkerCompleted);
                DeepScanWorker.RunWorkerAsync();
            }
        }
        #endregion

        #region Total Files Found Label
        //function to update total count in UI
        public void CallFileCalculation()
        {
            // Total found is the engine tree count plus the existing and deleted counts, so 100 +
            // 20 + 5 gives 125. Sizes are summed the same way and shown through FormatBytes.
            EvmeraGlobal.nTotCalculateCount = EvmeraGlobal.Commontree.ullFilesCount + EvmeraGlobal.nExistingCount + EvmeraGlobal.nDeletedCount;
            EvmeraGlobal.nTotCalculateSize = EvmeraGlobal.Commontree.ullSize + EvmeraGlobal.nExistingSize + EvmeraGlobal.nDeletedSize;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Labels are written through the dispatcher so this method can run on a worker
                // thread; the scanning-page label is skipped when that page is absent.
                if (EvmeraGlobal.ScanningPageObj != null) EvmeraGlobal.ScanningPageObj.ScanningFoundFiles.Content = EvmeraGlobal.nTotCalculateCount + "(" + FormatBytes(EvmeraGlobal.nTotCalculateSize) + ")";
                TreeViewD.TotalFileCount.Text = "(" + EvmeraGlobal.nTotCalculateCount + ")";
                FilesSize.Text = EvmeraGlobal.nTotCalculateCount + " files (" + FormatBytes(EvmeraGlobal.nTotCalculateSize) + ")";
            }));
        }
        #endregion

        #region Showing Scanning Time

        #region Scanning Time Label
        public void dispatcherTimer_Tick()
        {
        }
        #endregion

        #region Animation on treepage startup
        //function to do animation on treepage startup 
        public void Animationcall(Grid GridUI, String GridName)
        {
            // The collection runs twice around WaitForPendingFinalizers so objects freed by
            // finalizers are also reclaimed before the scan starts.
            Animation(GridUI, GridName);            
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // The timer is set up on the UI thread because a DispatcherTimer raises Tick on
                // the thread of its dispatcher.
                dt.Interval = TimeSpan.FromSeconds(1);
                dt.Tick += new EventHandler(dtTicker);
                dt.Start();
                startTime = System.DateTime.Now;
            }));
            // Blocks the calling thread for two seconds, so ProcessStart is dispatched to the UI
            // thread two seconds after the timer starts.
            System.Threading.Thread.Sleep(2000);
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ProcessStart();
            }));
        }
        #endregion

        #endregion

        #region Abort Scanning

        #region Quick Scan Method
        //function to perform Quick scanning Process
        private void QuickScanWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Exceptions from the quick scan are swallowed here and again in scanDone, so the
                // worker completes with no Error set.
                scanDone();
            }
            catch (Exception)
            { }
        }

        //function to check whether scanned fully or not
        public void scanDone()
        {
            try
            {
                QUickScanProcess();
            }
            catch (Exception)
            { }
        }
        #endregion

        #endregion
       
        #region Run File PReview

         #region Function to Get Preview Image & Long Video Format
        /// <summary>
        /// update image preview pane
        /// </summary>
        /// <param name="FileType"></param>
        /// <param name="extension"></param>
        /// <param name="CurrentAddress"></param>
        /// <param name="Filename"></param>
        /// <param name="nBytesize"></param>
        public void ImageUpdate(string FileType, string extension, IntPtr CurrentAddress, string Filename, ulong nBytesize)
        {
            try
            {
                // Only one preview runs at a time: a still-running preview thread is aborted
                // before the new request starts, and any exception here is ignored.
                if (ThreadForFilePreviwe != null)
                {
                    if (ThreadForFilePreviwe.IsAlive)
                    {
                        ThreadForFilePreviwe.Abort();
                    }
                }
                // The lambda captures this call's arguments, so the new thread works on this file
                // even if another request follows at once.
                ThreadForFilePreviwe = new Thread(() => fileUpdate(FileType,extension, CurrentAddress, Filename,nBytesize));
                ThreadForFilePreviwe.Start();

            }
            catch (Exception)
            {
            }
        }
        #endregion
        
        #region Function to Save Media Files
        /// <summary>
        /// function to save video/pdf/Doc/Excel/PPT ; take bitmap for other formats
        /// </summary>
        /// <param name="FileType"></param>
        /// <param name="extension"></param>
        /// <param name="CurrentAddress"></param>
        /// <param name="Filename"></param>
        /// <param name="nBytesize"></param>
        /// <returns></returns>
        public byte[] TakeMemory(string FileType, string extension, IntPtr CurrentAddress, string Filename, ulong nBytesize)
        {
            // Stays null if any step below throws, since the catch leaves it unset and it is
            // returned as is.
            byte[] data = null;
            // Videos, Word, PowerPoint, Excel, CSV and PDF files are previewed from a saved copy:
            // the engine writes the file into a scratch folder under CommonApplicationData and its
            // bytes are read back. All other types take the thumbnail branch.
            try
            {
                //video formats                
                if (FileType.Equals("Media") || extension.Equals(".doc") || extension.Equals(".docx") || extension.Equals(".rtf") || extension.Equals(".ppt") || extension.Equals(".pptx") || extension.Equals(".xls") || extension.Equals(".xlsx") || extension.Equals(".csv") || extension.Equals(".pdf"))
                {
                    // Start saving session
                    EvmeraGlobal.SavingPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\~Evmera";

                    // Clears the previous preview file and recreates the scratch folder, except
                    // when FileType is Images.
                    if (!FileType.Equals("Images"))
                        ClearSavedFiles(FileType, extension);

                    // If a preview save is already marked as running, this waits a fixed two
                    // seconds once before taking over the flag.
                    if (EvmeraGlobal.bSavingPreviewing)
                    {
                        Thread.Sleep(2000);
                    }
                    // bPreviewSavingCompleted starts false here, and the loop below waits until it
                    // becomes true.
                    EvmeraGlobal.bSavingPreviewing = true;
                    EvmeraGlobal.bPreviewSavingCompleted = false;
                    // Adds this node to the preview save list, resets the engine's progress
                    // counters, clears its stop flags and points its output at the scratch folder
                    // before any saving thread starts.
                    EvmeraGlobal.SavingPreviewNodesList.Add(CurrentAddress);
                    Scan.Dll_UI_Filecount = 0;
                    Scan.Dll_UI_sectorno = 0;
                    Scan.SaveNodeCheck(true);
                    Scan.StopScanning(false);
                    Scan.StopSaving(false);
                    Scan.SetDestinationPath(EvmeraGlobal.SavingPath);
                    if (SavingThread != null)
                    {
                        SavingThread.Abort();
                    }
                    b_SavingCancel = false;
                    SavingThread = new Thread(() => Scan.SavingBufferCallback());
                    SavingThread.Start();
                    if (SavingFilebyFileThread != null)
                    {
                        SavingFilebyFileThread.Abort();
                    }
                    SavingFilebyFileThread = new Thread(() => SavingFilebyFile());
                    SavingFilebyFileThread.Start();
                    // After a one-second head start, this polls every 10 ms until the save reports
                    // completion; the calling thread stays blocked until then.
                    System.Threading.Thread.Sleep(1000);
                    while (!EvmeraGlobal.bPreviewSavingCompleted)
                    {
                        System.Threading.Thread.Sleep(10);
                    }

                    // Finds the saved copy by searching all subfolders for the first path
                    // containing Filename; pathSource keeps its earlier value if none matches.
                    string[] files = System.IO.Directory.GetFiles(EvmeraGlobal.SavingPath, "*", System.IO.SearchOption.AllDirectories);
                    int size = files.Length;
                    for (int i = 0; i < size; i++)
                    {
                        if (files[i].Contains(Filename))
                        {
                            EvmeraGlobal.pathSource = files[i];
                            break;
                        }
                    }
                    // Reads up to nBytesize bytes in a loop because Read may return fewer bytes
                    // than asked. A shorter file stops at end of file and leaves the rest of the
                    // buffer zero; for example, nBytesize 5000 with a 3000-byte file gives 3000
                    // read bytes and 2000 zeros.
                    using (FileStream fs = new FileStream(EvmeraGlobal.pathSource, FileMode.Open, FileAccess.Read))
                    {
                        Microsoft.Win32.SafeHandles.SafeFileHandle sfh = fs.SafeFileHandle;
                        byte[] fileData = new byte[nBytesize];
                        int bufferSize = (int)nBytesize;
                        int readPos = 0;
                        while (bufferSize > 0)
                        {
                            int bytesRead = fs.Read(fileData, readPos, bufferSize);
                            if (bytesRead == 0)
                            { // end of file
                                break;
                            }
                            readPos += bytesRead;
                            bufferSize -= bytesRead;
                        }
                        data = fileData;
                        fs.Close();
                    }
                }
                else
                {
                    // Thumbnail path: after a two-second pause, the node is sent to the engine,
                    // which fills Rimage with a bitmap pointer and its size.
                    System.Threading.Thread.Sleep(2000);
                    Scan.SendFileForPreview(CurrentAddress);
                    Scan.RawImage Rimage = new Scan.RawImage();
                    Scan.GetThumbnail(ref Rimage);
                    // The copy length is the smaller of the engine's size and nBytesize: with
                    // nsize 4096 and nBytesize 10000, the array holds 4096 bytes.
                    if ((long)Rimage.nsize < (int)nBytesize)
                    {
                        nBytesize = Rimage.nsize;
                    }

                    data = new byte[nBytesize];
                    // Marshal.Copy reads unmanaged memory at pBitmap, so the length must not
                    // exceed the engine's buffer, which the size check above keeps.
                    Marshal.Copy(Rimage.pBitmap, data, 0, (int)nBytesize);
                    // The engine's thumbnail buffer is released once it has been copied.
                    Scan.DeleteThumbnail(ref Rimage);
                }
            }
            catch (Exception)
            {

            }
            return data;

        }
        /// <summary>
        /// Method to reSave current selection to new folder;
        /// </summary>
        /// <param name="FileType"></param>
        /// <param name="extension"></param>
        public void ClearSavedFiles(string FileType, string extension)
        {
            try
            {
                try
                {
                    // Releases whatever holds the previous preview file so it can be removed.
                    // Media playback is stopped and unloaded; for other non-PDF types, Excel is
                    // quit and its COM object released before the file is deleted; for PDFs, the
                    // viewer's path is blanked.
                    if (FileType.Equals("Media"))
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (EvmeraGlobal.Preview_Window != null && EvmeraGlobal.Preview_Window.mePlayer.Source != null)
                            {
                                EvmeraGlobal.Preview_Window.mePlayer.Stop();
                                EvmeraGlobal.Preview_Window.mePlayer.Source = null;
                            }
                        }));
                    }
                    else if (!extension.Equals(".pdf"))
                    {
                        if (System.IO.File.Exists(EvmeraGlobal.pathSource))
                        {//remove already saved file
                            if (EvmeraGlobal.excelapplication != null)
                            {
                                EvmeraGlobal.excelapplication.Quit();
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(EvmeraGlobal.excelapplication);
                                EvmeraGlobal.excelapplication = null;
                            }
                            // Collecting and waiting for finalizers lets released handles close
                            // before File.Delete runs on the same file.
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            System.IO.File.Delete(EvmeraGlobal.pathSource);
                        }
                    }
                    else if (extension.Equals(".pdf"))
                    {
                        if (EvmeraGlobal.Preview_Window != null)
                        {
                            Application.Current.Dispatcher.Invoke((System.Action)(() =>
                            {
                                EvmeraGlobal.Preview_Window.PDFPreviewer.PdfPath = "";
                            }));
                        }
                        // For a PDF the file is deleted whenever pathSource is non-empty.
                        if (EvmeraGlobal.pathSource != "")
                        {
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            System.IO.File.Delete(EvmeraGlobal.pathSource);
                        }
                    }
                    // The scratch folder is created if it is missing. Otherwise every entry is
                    // reset to Normal attributes so read-only items do not block the recursive
                    // delete, playback is stopped again, and the folder is deleted and recreated
                    // empty.
                    if (!System.IO.Directory.Exists(EvmeraGlobal.SavingPath))
                        System.IO.Directory.CreateDirectory(EvmeraGlobal.SavingPath);
                    else
                    {
                        System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(EvmeraGlobal.SavingPath);
                        setAttributesNormal(di);
                        if (FileType.Equals("Media"))
                        {
                            // BeginInvoke queues this stop without waiting, unlike the Invoke used
                            // above.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (EvmeraGlobal.Preview_Window != null && EvmeraGlobal.Preview_Window.mePlayer.Source != null)
                                {
                                    EvmeraGlobal.Preview_Window.mePlayer.Stop();
                                    EvmeraGlobal.Preview_Window.mePlayer.Source = null;
                                }
                            }));
                        }
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        // Deletes the folder with all contents; the collection just before it lets
                        // finalizers close handles on files inside.
                        di.Delete(true);
                        System.IO.Directory.CreateDirectory(EvmeraGlobal.SavingPath);
                    }
                }
                catch (Exception)
                {
                }
            }
            finally
            {

                // The finally block runs even when the deletes throw, so the pending preview list
                // and the engine's saving values are reset before the next save.
                if (EvmeraGlobal.SavingPreviewNodesList.Count > 0)
                {
                    EvmeraGlobal.SavingPreviewNodesList.Clear();
                }
                Scan.ResetSavingValues();
            }
        }

        public void setAttributesNormal(DirectoryInfo dir)
        {
            // Walks the tree depth-first, setting each subfolder to Normal before descending into
            // it and then the files of the current folder. Every entry below dir is cleared, while
            // dir itself keeps its attributes.
            foreach (var subDir in dir.GetDirectories())
            {
                subDir.Attributes = FileAttributes.Normal;
                setAttributesNormal(subDir);
            }
            foreach (var file in dir.GetFiles())
            {
                file.Attributes = FileAttributes.Normal;
            }
        }
        #endregion
        #endregion
    }        
}
