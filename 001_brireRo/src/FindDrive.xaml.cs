/*
 * Lists the machine's physical disks so the user can pick one to scan, and keeps the
 * application-wide static state that the pages share. EvmeraGlobal is a static holder of fields,
 * plus helpers that append to a log file beside the executable, open targets listed in a data
 * file, and force garbage collection. The FindDrive page builds one Disk row per Win32_DiskDrive
 * instance and uses the MSFT_PhysicalDisk spindle speed to tell SSD from HDD. It binds the rows
 * grouped by heading, and it rebuilds the list when the main window receives a device arrival or
 * removal message while the page is loaded. Its scan button resets the shared counters and
 * selections, stores the chosen disk number, then starts the scanning page and shows the tree
 * page. Both the logging helper and the disk listing write logfile.log under the same
 * EvmeraGlobal.tLock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Reflection;
using brireRo.Dialogs;
using System.ComponentModel;
using System.Threading;
using System.Windows.Shell;

namespace brireRo
{
    /// <summary>
    /// Static fields shared by every page and dialog, with no instances. Values set by one page,
    /// such as the scan drive name or the counters, are read by others, so the order in which pages
    /// assign them matters.
    /// </summary>
    class EvmeraGlobal
    {
        static public ImageSource CommonFolderImage;
        static public ImageSource CommonLostParitionImage;
        static public SearchViewModel _SearchViewModel;
        static public EvmeraNODE Commontree;
        static public EvmeraNODE DeletedTree;
        static public EvmeraNODE CurrentNode;
        static public EvmeraNODE ds_CurrentNode;
        static public string PathDriveName;
        static public MainWindow mv;
        static public string cltPath;
        static public string sltPath;
        static public string appdataPath;
        static public string sltWritePath;
        static public string szTmpText = "_Temp";
        /// <summary>
        /// The product 1024 * 1024 * 1024 = 1073741824 is computed as an int constant, which still
        /// fits, and is then widened to ulong.
        /// </summary>
        static public ulong OneGB = 1024 * 1024 * 1024;
        static public string OneGBText = "";
        static public string OneGBSerialNo = "";
        static public bool SearchStatus = false;
        static public bool ShowDeletedFiles = true;
        static public bool ShowExistingFiles = true;
        static public bool LoadThumbnail = false;
        /// <summary>
        /// FindDevice_Click sets this to true whenever the scan button is pressed, even when no
        /// disk is selected.
        /// </summary>
        static public bool PhysicalDriveScan = false;
        static public bool NameAllchecked = false;

        //for saving recovery
        static public bool bSaveStop = false;
        static public bool shBool = false;

        //tree data obj
        static public ConnectingDrivePage ConnectingDrivePageObj;
        /// <summary>
        /// FindDevice_Click replaces this with a new ScanningPage on every scan start.
        /// </summary>
        static public ScanningPage ScanningPageObj;

        /// <summary>
        /// Created only on the first scan start and reused after that. Later scans call
        /// StartTreepage on the same instance and assign it to the frame again.
        /// </summary>
        static public TreePagexaml TreePagexaml;

        //saving completion
        static public EvmeraSavingCompletedPage SavingCompletedPageObj;

        //find devices
        static public FindDrive findDrive;

        //BOOLEAN value for page switching
        static public bool bMainPage = false;
        static public bool bConnectingPage = false;
        static public bool bScanningPage = false;
        static public bool bTreePage = false;
        static public bool bSavingPage = false;
        static public bool bSavingCompPage = false;
        static public bool bSavingRS = false;

        static public string HEADER_NAME = "Evmera Data Recovery Software";
        static public string CLASS_NAME = "RVDRS";
        static public string ACTKEY_CLASSNAME = "RIKVRDRSACT_CLASS";
        static public string MUTEX_NAME = "BrireRoySoftware";
        static public string PID = "YOUR_PRODUCT_ID";
        static public string RVOPID = "151";
      
        /// <summary>
        /// FindDevice_Click clears this, together with LoadRecoverySession and b_LoadingSession, at
        /// each physical-disk scan start.
        /// </summary>
        static public bool ChangeDriveSelected = false;
        static public bool HomeButtonClicked = false;
        static public bool GotLostPartitionStatictree = false;
        static public bool ProActivated = false;
        static public bool BasicAcitvated = false;
        static public bool MediaActivated = false;
        static public bool PrimeActivated = false;

        static public bool IsProgramRegistered = false;
        static public bool bCheckOnceCallAct = false;
        static public bool bCheckLiveActivationOnce = true;
        static public bool bActkeyBtnClicked = false;
        static public bool DoubleClickedSearch = false;

        //For Back Button in TreePage
        static public bool TopPathValue = false;

        /// <summary>
        /// Must point at a window whose handle already exists before a FindDrive is constructed.
        /// The constructor looks up the HwndSource from this window's handle.
        /// </summary>
        public static MainWindow mainWindow;

        static public EvmeraNODE PNV_PtrNode;
        static public string PNV_StrNode = "";

        static public EvmeraNODE NTP_ParentNode;
        static public string NTP_ParentName = "";

        static public Microsoft.Office.Interop.Excel.Application excelapplication;
        static public Microsoft.Office.Interop.Excel.Workbook excelWorkbookApp;
        static public Microsoft.Office.Interop.Word.Application wordapplication;

        static public DeepScanViewModel TempLastInsterted;
        static public double MaxWinHeight;
        static public double MaxWinWidth;

        static public Previewer Preview_Window;

        public static string szNameExpanded = "";
        public static double TBPer = 0;

        public static ulong nTotCalculateCount = 0;
        public static ulong nTotCalculateSize = 0;

        /// <summary>
        /// Fixed at 100 slots. Code that fills it must keep its index below 100.
        /// </summary>
        public static string[] szDriveLogPhy = new string[100];


        public static ulong nQSCount = 0;
        public static ulong nDSCount = 0;

        public static ulong ncurerrorfile = 0;

        public static uint nLastInstertedFolder = 0;

        static public int SettingTotalItem = 0;

        static public short QuickScanper = 0;

        static public bool bCheckedActkey = true;

        static public ImageSource tempSource;

        static public ulong CurrentSaveSize = 0;

        static public ulong nCurSaveFile = 0;

        static public Dialogs.Settings settingsWindow;

        static public BorderLogo BorderLogoDB;
        static public BorderLogo BorderLogoDBSaving;
        static public PleaseWait pleasewaitDialog;
        static public AboutDialog AboutDialogDB;

        public static System.Collections.Generic.List<EvmeraPathPerson> CurrentItemPathList;

        static public bool LoadRecoverySession = false;

        static public bool BackClick = false;

        //for close all running scan and stopping thread when closing through taskbar
        static public bool CloseApplication = false;

        static public string szMessage = "";
        public static Drives LoadedSessiondrive = new Drives();

        public static string LoadRecoverysessionPath = "";

        public static bool TreeViewPageVisible = false;
        public static int nSizeMarshal = 0;

        public static string loadRecoveryPathchk = "";

        public static System.Collections.Generic.List<EvmeraPerson> GnodeDetails = new System.Collections.Generic.List<EvmeraPerson>();

        public static Thread Scanningbufferthread = null;

        public static string SelectedPathScan = "";
        public static bool SelectedFolder = false;
        public static string SelectedSpecialFolder = "";
        /// <summary>
        /// Combining the assembly path with "../" and normalising it gives the folder that holds
        /// the executable, ending with a separator. For example, C:\App\evmera.exe becomes C:\App\,
        /// so file names are appended by plain concatenation as in LogFile.
        /// </summary>
        public static string filePathNearExe = Path.GetFullPath(Path.Combine(System.Reflection.Assembly.GetExecutingAssembly().Location, "../"));
        public static System.Collections.Generic.List<string> FileTypeDefault = new System.Collections.Generic.List<string>();


        //save the search nodes after search
        public static System.Collections.Generic.List<EvmeraSearchNodes> SearchNodeList = new System.Collections.Generic.List<EvmeraSearchNodes>();

        //save the drive nodes for selecting scan and save
        public static System.Collections.Generic.List<DriveSelectionNodes> DriveSelectionList = new System.Collections.Generic.List<DriveSelectionNodes>();

        //save the drive nodes for deep scan
        public static System.Collections.Generic.List<DeepScanNodes> ds_GnodeDetails = new System.Collections.Generic.List<DeepScanNodes>();

        public static System.Collections.Generic.List<DeepScanNodes> ds_nodeDetails = new System.Collections.Generic.List<DeepScanNodes>();
        public static System.Collections.Generic.List<EvmeraPerson> qs_nodeDetails = new System.Collections.Generic.List<EvmeraPerson>();

        //saving paths
        public static string SavingPath = "";

        public static System.Collections.Generic.List<EvmeraSettingsNode> SettingsList = new System.Collections.Generic.List<EvmeraSettingsNode>();

        public static bool Useredited = false;

        public static System.Collections.Generic.List<string> TestingNames = new System.Collections.Generic.List<string>();

        public static string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
        public static string imageRelativePath = "Images";
        /// <summary>
        /// Images folder under the application base directory. LoadImage builds each disk icon URI
        /// from it.
        /// </summary>
        public static string imagePath = Path.Combine(baseDirectory, imageRelativePath);

        //hide folder
        public static bool GLobalHidden = false;
        public static bool GlobalFiles = false;

        //for disabling selection during scanning
        public static bool bAbortScan = false;

        public static bool CalledSaveComp = false;
        public static bool bRepeatThread = false;
        public static bool bShowTooltip = true;
        public static bool bSaveConfirm = true;

        public static bool bCorruptedfile = false;
        public static bool bPDFError = false;

        public static bool bSkipDoubleClick = false;

        static public bool b_LoadingSession = false;

        static public bool b_FirstTime = false;
        static public bool b_FirstTimeSave = false;


        //save clicked or preview clicked
        public static bool bSaveTwo = false;

        public static bool bCommonClose = false;

        public static bool bClickPreviewcheck = false;
        public static bool bSavingPreviewing = false;

        //save completed or preview saving completed
        public static bool bSaveCompleted = false;
        public static bool bPreviewSavingCompleted = false;


        //for showing save recovery success and save
        public static bool bAlreadySaved = false;

        public static bool bRetryBorder = true;

        static public bool bDoNotBorder = false;

        static public bool bScanClicked = false;

        //advanced filter Apply
        public static bool nAdvanceApply = false;


        public static string szLoadingSessionargs = "";

        /// <summary>
        /// Lock that serialises every write to logfile.log, both in LogFile and in the per-disk
        /// lines FindDeviceadd appends. Without it, two threads could open the file at once and one
        /// open would fail.
        /// </summary>
        public static object tLock = new object();

        public static string logfilepath = "";

        //previewer timerclick and exit click
        public static bool qs_ThumbnailState = false;
        public static bool QuickScanStarted = false;

        public static bool PlayClick = false;
        public static bool PauseClick = false;
        public static bool StopClick = false;


        public static bool AppDataSlt = false;

        public static string szlastText = "";
        public static string szlastElapsed = "";

        public static string szScanDriveName = "";
        public static string szRSCurrentFile = "";
        public static string pathSource = "";
        public static string previewFilePath = "";
        public static string oldpathSourcepdf = "";



        public static bool LargeView = false;
        public static bool DetailView = false;
        public static bool PreviewView = false;
        public static bool DriveView = false;


        public static bool QuickScanView = false;
        public static bool DeepScanView = false;

        public static bool PreviewLaunched = false;
        public static bool QS_PreviewLaunched = false;
        public static bool DS_PreviewLaunched = false;

        public static bool bMessageresult = false;

        //save progress
        public static bool bSRSCancelled = false;

        public static bool bCurSecequal = false;
        public static bool bCurSecequalSave = false;

        public static bool bDeepCompleted = false;

        public static bool bSaveDialogRunning = false;

        public static bool bOrgShow = false;


        public static bool bMemExceed = false;

        public static ulong bTotalMen = 0;


        public static double nTempCalculate = 0;
        public static double nTempOldCalculate = 0;

        public static double nTempCalculateSave = 0;
        public static double nTempOldCalculateSave = 0;

        public static ulong nEFC = 0;
        public static ulong nEFS = 0;

        public static uint nDSselfnum = 0;

        public static string NoofFilesSaved = "";

        public static ulong nExistingCount = 0;
        public static ulong nDeletedCount = 0;
        public static ulong nDeepCount = 0;

        public static ulong nExistingSize = 0;
        public static ulong nDeletedSize = 0;
        public static ulong nDeepSize = 0;

        /// <summary>
        /// These collections hold IntPtr values. SavingNodesHashSet is emptied at each
        /// physical-disk scan start, so selections from an earlier scan do not carry over.
        /// </summary>
        public static System.Collections.Generic.List<IntPtr> SavingNodesList = new System.Collections.Generic.List<IntPtr>();

        public static System.Collections.Generic.List<IntPtr> SavingPreviewNodesList = new System.Collections.Generic.List<IntPtr>();

        public static System.Collections.Generic.HashSet<IntPtr> SavingNodesHashSet = new System.Collections.Generic.HashSet<IntPtr>();
        public static System.Collections.Generic.HashSet<IntPtr> TempSavingNodesHashSet = new System.Collections.Generic.HashSet<IntPtr>();
        public static System.Collections.Generic.HashSet<IntPtr> DeepScanCheckBoxRetain = new System.Collections.Generic.HashSet<IntPtr>();

        public static System.Collections.Generic.List<IntPtr> DeepScanCheckBoxRetainList = new System.Collections.Generic.List<IntPtr>();

        //For understanding the threads working in scanning
        public static bool bThreadWaittoDone = false;

        //store the thumbnail supported formats
        public static System.Collections.Generic.List<string> ImagesFilter = new System.Collections.Generic.List<string>();
        public static System.Collections.Generic.List<string> AudioFilter = new System.Collections.Generic.List<string>();
        public static System.Collections.Generic.List<string> VideoFilter = new System.Collections.Generic.List<string>();
        public static System.Collections.Generic.List<string> OtherFilter = new System.Collections.Generic.List<string>();
        public static System.Collections.Generic.List<string> DocumentFilter = new System.Collections.Generic.List<string>();
        public static System.Collections.Generic.List<string> EmailFilter = new System.Collections.Generic.List<string>();

        public static System.Collections.Generic.List<string> Word = new System.Collections.Generic.List<string>();
        public static System.Collections.Generic.List<string> Excel = new System.Collections.Generic.List<string>();
        public static System.Collections.Generic.List<string> PPT = new System.Collections.Generic.List<string>();
        public static System.Collections.Generic.List<string> PDF = new System.Collections.Generic.List<string>();

        public static System.Collections.Generic.List<string> ImagesFilterSupported = new System.Collections.Generic.List<string>();


        public static System.Collections.Generic.List<bool> OldBoolValue = new System.Collections.Generic.List<bool>();
        public static System.Collections.Generic.List<bool> FilterBoolValue = new System.Collections.Generic.List<bool>();

        /// <summary>
        /// A list of string lists, so it can hold the extension lists above side by side.
        /// </summary>
        public static System.Collections.Generic.List<System.Collections.Generic.List<string>> FilterLists = new System.Collections.Generic.List<System.Collections.Generic.List<string>>();
        public static System.Collections.Generic.List<bool> FilesizeFilter = new System.Collections.Generic.List<bool>();
        public static System.Collections.Generic.List<bool> DateFilters = new System.Collections.Generic.List<bool>();

        public static AdvancedFilter advancefiltertab = new AdvancedFilter();

        public static bool bCheckReport = false;

        //Log File Function
        public static void LogFile(string sExceptionName, int nErrorLineNo, string methodname)
        {
            // Logile.log flushing
            try
            {
                // The path is rebuilt inside the lock on each call, and the writer is opened and
                // closed each time. Every entry reaches disk before the lock is released.
                lock (tLock)
                {
                    logfilepath = filePathNearExe + "logfile.log";
                    StreamWriter log;

                    // StreamWriter creates the file on the first call. Later calls open it for
                    // appending, so earlier entries are kept.
                    if (!File.Exists(logfilepath))
                    {
                        log = new StreamWriter(logfilepath);
                    }
                    else
                    {
                        log = File.AppendText(logfilepath);
                    }

                    // Closes the writer, also when a write throws, so the next call can open the
                    // file again.
                    using (log)
                    {
                        // The first argument picks the entry kind: an empty string writes a
                        // version header, a single space writes an INFO line, and anything else
                        // writes an EXCEPTION line. For example, LogFile(" ", 3, "Start") writes
                        // the current time followed by "INFO 3 Start".
                        if (sExceptionName != "")
                        {
                            if (sExceptionName == " ")
                            {
                                log.WriteLine(DateTime.Now.ToString() + " INFO " + nErrorLineNo.ToString() + " " + methodname);
                            }
                            else
                            {
                                // Newlines in the message are turned into spaces, so each
                                // exception stays on one line of the log.
                                if (sExceptionName.Contains("\n"))
                                    sExceptionName = sExceptionName.Replace("\n", " ");
                                log.WriteLine(DateTime.Now.ToString() + " EXCEPTION " + sExceptionName + " " + nErrorLineNo.ToString() + " " + methodname);
                            }
                        }
                        else
                        {
                            //Get file version from res.rc (VERSIONINFO)
                            FileVersionInfo appVersion = FileVersionInfo.GetVersionInfo(filePathNearExe + "evmera.exe");
                            // The version is read from evmera.exe next to the application. If that
                            // file cannot be read, the outer catch discards the entry.
                            log.WriteLine("Version:" + appVersion.FileVersion + ", Data Time:" + DateTime.Now.ToString());
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads lnks.dat beside the executable and starts the first line that contains szID,
        /// skipping szID plus one separator character. For example, a line "ABC target" with szID
        /// "ABC" starts "target". The match uses Contains, so the cut always counts from the start
        /// of the line. Failures such as a missing file are logged and not rethrown.
        /// </summary>
        public static void OpenLink(string szID)
        {
            try
            {
                string[] readText = File.ReadAllLines(EvmeraGlobal.filePathNearExe + "lnks.dat");
                foreach (string s in readText)
                {
                    if (s.Contains(szID))
                    {
                        System.Diagnostics.Process.Start(s.Substring(szID.Length + 1));
                        break;
                    }
                }
            }
            catch (Exception E)
            {
                EvmeraGlobal.LogFile(E.Message, ExceptionHelper.LineNumber(E), "OpenLink");
            }
        }

        /// <summary>
        /// Collecting twice around WaitForPendingFinalizers also reclaims objects that became
        /// unreachable only after their finalizers ran.
        /// </summary>
        public static void CollectingGC()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

    }

    public partial class FindDrive : Page
    {
        /// <summary>
        /// Win32 WM_DEVICECHANGE and the two event codes HwndHandler reacts to. Other event codes
        /// are ignored.
        /// </summary>
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        //driver info
        public FindDrive()
        {
            InitializeComponent();

            // Builds the list once at construction. After that, it is rebuilt only by device
            // messages, the reload button, or another call.
            FindDeviceadd();
            // Device changes reach the main window; the list follows them while the page is shown.
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(EvmeraGlobal.mainWindow).Handle);
            // The hook is added on Loaded and removed on Unloaded, so device messages rebuild the
            // list only while the page is shown. Navigating away stops the rebuilds without
            // disposing anything.
            Loaded += (s, e) => source.AddHook(HwndHandler);
            Unloaded += (s, e) => source.RemoveHook(HwndHandler);
        }

        /// <summary>
        /// Builds a new Disk list from Win32_DiskDrive on the calling thread and binds it to
        /// LostDevices. It then adds grouping and sorting to the new default view and asks the main
        /// window to compare against its physical-disk log. Each pass creates a new list, so the
        /// grouping is set up on the new view every time.
        /// </summary>
        void FindDeviceadd()
        {
            List<Disk> disk = new List<Disk>();
            using (var CaptionLookup = new ManagementClass("Win32_DiskDrive"))
            using (var moCollection = CaptionLookup.GetInstances())
            foreach (ManagementObject mo in moCollection)
            {
                foreach (PropertyData propertyData in mo.Properties)
                {

                }
                mo.Dispose();
            }
            // Each instance is handled inside its own try. A failure on one disk, such as a parse
            // error, skips only that disk, and the loop goes on to the next.
            using (ManagementObjectSearcher searcher = new
            ManagementObjectSearcher("select * from Win32_DiskDrive"))
            using (ManagementObjectCollection queryCollection = searcher.Get())
            foreach (ManagementObject queryObj in queryCollection)
            {
                
                try
                {
                    string DriveModel = "";
                    // WMI properties can be null. Each string stays empty and the size stays zero
                    // when the property is absent.
                    if (queryObj.Properties["Caption"].Value != null)
                        DriveModel = queryObj.Properties["Caption"].Value.ToString();

                    string DeviceId = "";
                    if (queryObj.Properties["DeviceID"].Value != null)
                        DeviceId = queryObj.Properties["DeviceID"].Value.ToString();

                    UInt64 DriveByteSize = 0;
                    // Size is read once as raw bytes and once as text. Only the text form is shown
                    // and used in the filter below.
                    if (queryObj.Properties["Size"].Value != null)
                        DriveByteSize = (UInt64)queryObj.Properties["Size"].Value;

                    string DriveSize = "";
                    if (queryObj.Properties["Size"].Value != null)
                        DriveSize = FormatBytes(DriveByteSize);

                    string DriveType = "";
                    if (queryObj.Properties["MediaType"].Value != null)
                        DriveType = queryObj.Properties["MediaType"].Value.ToString();

                    string DriveIcon = "";

                    int RPMSpeed = 0;
                    // Keeps only the digits of the device id, so \\.\PHYSICALDRIVE1 gives 1. An id
                    // with no digits makes Int32.Parse throw, and the outer catch then drops that
                    // disk from the list.
                    string tempdeviceid = new string(DeviceId.ToCharArray().Where(c => Char.IsDigit(c)).ToArray());
                    Int32 mydeviceId = Int32.Parse(tempdeviceid);
                    try
                    {
                        using (ManagementObjectSearcher mos = new
                            ManagementObjectSearcher(@"\\localhost\ROOT\Microsoft\Windows\Storage", String.Format("SELECT SpindleSpeed FROM MSFT_PhysicalDisk WHERE DeviceID='{0}'", mydeviceId.ToString())))
                        {
                            // Single throws when the storage namespace returns no row or more than
                            // one row for this number. The inner catch then leaves RPMSpeed at 0,
                            // which the switch below reads as SSD.
                            ManagementBaseObject singleton = mos.Get().Cast<ManagementBaseObject>().Single();
                            // A spindle speed above Int32.MaxValue becomes negative after this
                            // cast. Neither branch below then applies, and the type keeps its WMI
                            // text.
                            RPMSpeed = (int)(UInt32)singleton["SpindleSpeed"];
                        }

                    }
                    catch (Exception )
                    {
                        
                    }

                    // Removable media is split by model text: a model containing "SD" or "MMC"
                    // becomes "SD Card", and everything else becomes "USB".
                    if (DriveType == "Removable Media")
                    {
                        if (DriveModel.Contains("SD") || DriveModel.Contains("MMC"))
                        {
                            DriveType = "SD Card";
                        }
                        else
                        {
                            DriveType = "USB";
                        }
                    }

                    // Keeps the media type before the reduction below, because the icon switch
                    // needs it.
                    string MediaType = DriveType;
                    // Reduces the type to one of SSD, HDD, SD Card or USB, with the one exception
                    // of the negative speed above. For example, fixed hard disk media with a speed
                    // of 7200 becomes HDD, with 0 it becomes SSD, and "USB" from the removable
                    // step falls to the default.
                    switch (DriveType)
                    {
                        case "Fixed hard disk media":
                            if (RPMSpeed == 0)
                                DriveType = "SSD";
                            else if(RPMSpeed > 0)
                                DriveType = "HDD";
                            break;
                        case "External hard disk media":
                            if (RPMSpeed == 0)
                                DriveType = "SSD";
                            else if (RPMSpeed > 0)
                                DriveType = "HDD";
                            break;
                        case "SD Card":
                            DriveType = "SD Card";
                            break;
                        default:                            
                            DriveType = "USB";
                            break;
                    }

                    // The icon follows the media type as it was before that reduction: fixed disks
                    // get the hard disk icon, SD cards their own, and every other value the USB
                    // icon.
                    switch (MediaType)
                    {
                        case "Fixed hard disk media":
                            DriveIcon = "Hard Disk.png";
                            break;
                        case "External hard disk media":
                            DriveIcon = "USB Disk.png";
                            break;
                        case "SD Card":
                            DriveIcon = "SD Card Disk.png";
                            break;
                        default:
                            DriveIcon = "USB Disk.png";
                            break;
                    }

                    // Leaves out a disk whose model contains "Multi" and has no size text. Any
                    // other disk, including one with no size, is listed.
                    if (!(DriveModel.Contains("Multi") && DriveSize == ""))
                    {
                        // Every row shares the heading "Physical Disk", so the grouped view shows
                        // a single group.
                        disk.Add(new Disk()
                        {
                            Name = DriveModel,
                            Heading = "Physical Disk",
                            Cover = LoadImage(DriveIcon),
                            Drivetype = DriveType,
                            Drivespace = DriveSize,
                            ProgressColor = "#C64A4A",
                            DeviceId = mydeviceId.ToString()
                        });

                        // Appends one line per listed disk to the same logfile.log that LogFile
                        // writes, under the same EvmeraGlobal.tLock.
                        lock (EvmeraGlobal.tLock)
                        using (StreamWriter w = new StreamWriter(EvmeraGlobal.filePathNearExe + "logfile.log", true))
                        {
                            // Example line: the current time followed by " | DriveList: Physical
                            // Disk-1|<model>|<size>|SSD".
                            w.WriteLine(DateTime.Now.ToString() + " | DriveList: Physical Disk-" + mydeviceId.ToString() + "|" + DriveModel + "|" +  DriveSize + "|" + DriveType);
                        }
                    }


                }
                catch (Exception)
                {
                }
                // Each instance is disposed after use, whether or not it was added to the list.
                queryObj.Dispose();

                LostDevices.ItemsSource = disk;
            }

            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(LostDevices.ItemsSource);
            PropertyGroupDescription groupDescription = new PropertyGroupDescription("Heading");
            view.GroupDescriptions.Add(groupDescription);
            // Grouping and sorting are both on Heading. Rows within the group keep the order in
            // which WMI returned them.
            view.SortDescriptions.Add(new SortDescription("Heading", ListSortDirection.Ascending));

            EvmeraGlobal.mainWindow.ComparingPhyLog();

        }

        /// <summary>
        /// Divides by 1024 while the value is at least 1024, moving one suffix up each time, and
        /// prints at most two decimals. For example, 1536 becomes "1.5 KB", 2147483648 becomes "2
        /// GB", and 500 stays "500 Bytes".
        /// </summary>
        private static String FormatBytes(UInt64 bytes)
        {
            string[] Suffix = { "Bytes", "KB", "MB", "GB", "TB", "PB" };
            var i = 0;
            double dblSByte = bytes;
            // The loop divides the integer count, while dblSByte keeps the fractional quotient of
            // the last step. Only that last step's fraction is shown, so 1572864 gives 1.5 MB.
            for (; i < Suffix.Length && bytes >= 1024; i++, bytes /= 1024)
                dblSByte = bytes / 1024.0;

            return String.Format("{0:0.##} {1}", dblSByte, Suffix[i]);
        }

        BitmapImage LoadImage(string filename)
        {
            // Builds an absolute file URI inside the Images folder. A missing image file surfaces
            // from BitmapImage while the row is being built.
            return new BitmapImage(new Uri(EvmeraGlobal.imagePath + "//" + filename));
        }

        /// <summary>
        /// The row selected at the last scan start. Its DeviceId becomes the scan drive name.
        /// </summary>
        public Disk dr;

        private void FindDevice_Click(object sender, RoutedEventArgs e)
        {
            // The shared scan state is reset before the selection is checked, so these resets also
            // happen when no disk is selected.
            EvmeraGlobal.ChangeDriveSelected = false;
            EvmeraGlobal.LoadRecoverySession = false;
            EvmeraGlobal.b_LoadingSession = false;

            EvmeraGlobal.bScanClicked = true;

            Scan.TotalScanFilecount = 0;
            Scan.QuickScanFilecount = 0;
            Scan.DeepScanFilecount = 0;

            //since this flag uses in tree selection alone which is in quickscan and deepscan
            Scan.SelectedFileCount = 0;
            Scan.SelectedFileCounttoCore = 0;
            Scan.SelectedFilesSize = 0;

            EvmeraGlobal.SavingNodesHashSet.Clear();

            Scan.DeepScanFileSize = 0;
            Scan.QuickScanFileSize = 0;

            EvmeraGlobal.bOrgShow = false;

            EvmeraGlobal.mainWindow.TaskBarProgress.ProgressValue = 0;
            EvmeraGlobal.mainWindow.TaskBarProgress.ProgressState = TaskbarItemProgressState.Normal;

            EvmeraGlobal.PhysicalDriveScan = true;

            if (LostDevices.SelectedItems.Count != 0)
            {
                // Only the first selected row is used, and its disk number becomes both
                // PathDriveName and szScanDriveName.
                dr = (Disk)LostDevices.SelectedItems[0];
                EvmeraGlobal.PathDriveName = dr.DeviceId;
                EvmeraGlobal.szScanDriveName = EvmeraGlobal.PathDriveName;

                //https://stackoverflow.com/questions/29221818/wpf-frame-content-does-not-refresh-when-set-to-the-same-value
                if (EvmeraGlobal.TreePagexaml == null)
                    EvmeraGlobal.TreePagexaml = new TreePagexaml();

                EvmeraGlobal.ScanningPageObj = new ScanningPage();

                // Scanning is started before the tree page is started and shown.
                EvmeraGlobal.ScanningPageObj.StartScanning();
                EvmeraGlobal.TreePagexaml.StartTreepage();


                EvmeraGlobal.mainWindow.TreePageFrame.Content = EvmeraGlobal.TreePagexaml;
                EvmeraGlobal.mainWindow.NoTreePage.Visibility = Visibility.Collapsed;
                EvmeraGlobal.mainWindow.TreePageFrame.Visibility = Visibility.Visible;
                // Settings and loading a recovery session stay disabled from here on. Other code
                // must enable them again.
                EvmeraGlobal.mainWindow.Setting.IsEnabled = false;
                EvmeraGlobal.mainWindow.OpenRecoverySession.IsEnabled = false;
            }
            else
            {
                // With no row selected, a modal dialog is shown and bScanClicked is cleared again
                // after it closes. The rest of the reset state stays as set above.
                EvmeraGlobal.BorderLogoDB = new BorderLogo("Select_Scan_Physical");
                EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                EvmeraGlobal.BorderLogoDB.ShowDialog();
                EvmeraGlobal.bScanClicked = false;
            }
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            // Hidden rather than Collapsed, so the element still takes up its layout space.
            EvmeraGlobal.mainWindow.NoTreePage.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Both handled device events rebuild the disk list. Setting handled to false lets the main
        /// window and any other hooks still process every message, and the return value is then
        /// unused.
        /// </summary>
        IntPtr HwndHandler(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
        {
            if (msg == WM_DEVICECHANGE)
            {
                switch ((int)wparam)
                {
                    case DBT_DEVICEARRIVAL:
                        Usb_DeviceAdded();
                        break;

                    case DBT_DEVICEREMOVECOMPLETE:
                        Usb_DeviceRemoved();
                        break;
                }
            }
            handled = false;
            return IntPtr.Zero;
        }

        void Usb_DeviceRemoved()
        {
            // The rebuild is queued at Background priority on the page's dispatcher instead of
            // running inside the message hook. Several quick messages each queue their own full
            // rebuild.
            this.Dispatcher.BeginInvoke(new Action
                 (() => FindDeviceadd()),
            System.Windows.Threading.DispatcherPriority.Background);
        }


        void Usb_DeviceAdded()
        {
            this.Dispatcher.BeginInvoke(new Action
                     (() => FindDeviceadd()),
                System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// The partition button goes back to white until a list item is pressed again. The main
        /// window stays disabled while a please-wait dialog is shown and the list is rebuilt on the
        /// UI thread.
        /// </summary>
        private void FindReload_Click(object sender, RoutedEventArgs e)
        {
            FindDevicePartition.Style = EvmeraGlobal.mainWindow.FindResource("WhiteButton") as Style;

            EvmeraGlobal.mainWindow.IsEnabled = false;

            EvmeraGlobal.pleasewaitDialog = new Dialogs.PleaseWait("Reload_drives");
            EvmeraGlobal.pleasewaitDialog.Owner = EvmeraGlobal.mainWindow;
            EvmeraGlobal.pleasewaitDialog.Show();

            FindDeviceadd();

            // The dialog is closed on a separate thread so the UI thread stays free. It stays up
            // for the rebuild time plus five seconds.
            Thread thread = new Thread(() => CallWaitFive());
            thread.Start();
        }

        /// <summary>
        /// Sleeps five seconds on its own thread, then closes the please-wait dialog and re-enables
        /// the main window through the application dispatcher. The null check skips Close when the
        /// shared field has already been cleared.
        /// </summary>
        public static void CallWaitFive()
        {
            Thread.Sleep(5000);

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (EvmeraGlobal.pleasewaitDialog != null)
                {
                    EvmeraGlobal.pleasewaitDialog.Close();
                    EvmeraGlobal.pleasewaitDialog = null;
                }
                EvmeraGlobal.mainWindow.IsEnabled = true;
            }));

        }

        private void ListViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing any list item styles the partition button blue, which FindReload_Click
            // reverts to white.
            FindDevicePartition.Style = EvmeraGlobal.mainWindow.FindResource("BlueButton") as Style;
        }
        
    }

    /// <summary>
    /// A bound row of the disk list. The XAML uses Name, Drivetype, Drivespace, Cover and
    /// ProgressColor. DeviceId holds the disk number passed to the scan.
    /// </summary>
    public class Disk
    {
        public string Name { get; set; }
        public string DeviceId { get; set; }
        public string Heading { get; set; }
        public BitmapImage Cover { get; set; }
        public string Drivetype { get; set; }
        public string Drivespace { get; set; }
        public string ProgressColor { get; set; }
    }
}
