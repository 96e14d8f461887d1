using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using brireRo.Dialogs;

namespace brireRo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public List<Drives> DriveListItems = new List<Drives>();

        // The row the last scan was started from.
        public Drives dr;

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the drive list: the ready fixed and removable logical drives first, then the four
        /// other locations, which Scan.QuicKScan skips when it walks the drives' $Recycle.Bin.
        /// </summary>
        public void DriveListAdd()
        {
            ComparingPhyLog();
            DriveListItems = new List<Drives>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                try
                {
                    if (!drive.IsReady || (drive.DriveType != DriveType.Fixed && drive.DriveType != DriveType.Removable))
                        continue;

                    string DriveName = drive.Name.Substring(0, 2);
                    string Heading = "";
                    string Drivetype = DiskType(DriveName, drive.DriveType, out Heading);
                    string Cover = "Hard Disk.png";
                    if (Drivetype == "USB")
                        Cover = "USB Disk.png";
                    else if (Drivetype == "SD")
                        Cover = "SD Card Disk.png";

                    ulong total = (ulong)drive.TotalSize;
                    ulong free = (ulong)drive.TotalFreeSpace;
                    int used = 0;
                    if (total > 0)
                        used = (int)((total - free) * 100 / total);

                    DriveListItems.Add(new Drives()
                    {
                        DriveName = DriveName,
                        Name = (drive.VolumeLabel == "" ? "Local Disk" : drive.VolumeLabel) + " (" + DriveName + ")",
                        Heading = Heading,
                        Cover = LoadImage(Cover),
                        Drivetype = Drivetype,
                        Drivespace = Scan.SizeSuffix((long)free) + " free of " + Scan.SizeSuffix((long)total),
                        progressvalue = used,
                        ProgressColor = used >= 90 ? "#C64A4A" : "#1E6FD9"
                    });
                }
                catch (Exception E)
                {
                    EvmeraGlobal.LogFile(E.Message, ExceptionHelper.LineNumber(E), "DriveListAdd");
                }
            }
            DriveListItems.Add(new Drives() { Name = "Desktop", Heading = "Other Locations", Cover = LoadImage("Folder_87x87.png") });
            DriveListItems.Add(new Drives() { Name = "Recycle Bin", Heading = "Other Locations", Cover = LoadImage("Folder_87x87.png") });
            DriveListItems.Add(new Drives() { Name = "Select Folder", Heading = "Other Locations", Cover = LoadImage("Folder_87x87.png") });
            DriveListItems.Add(new Drives() { Name = "Physical Disk", Heading = "Other Locations", Cover = LoadImage("Hard Disk.png") });

            DriveListBox.ItemsSource = DriveListItems;
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(DriveListBox.ItemsSource);
            view.GroupDescriptions.Add(new PropertyGroupDescription("Heading"));
            DriveListBox.SelectedIndex = 0;
        }

        /// <summary>
        /// The device type the quick scan passes to the engine (HDD, SSD, USB or SD), read from the
        /// physical disk that holds the drive, by the same rules as the physical disk list.
        /// </summary>
        private string DiskType(string DriveName, DriveType driveType, out string Heading)
        {
            string index = "";
            foreach (string s in EvmeraGlobal.szDriveLogPhy)
            {
                if (s != null && s.EndsWith(" " + DriveName))
                {
                    index = s.Substring(0, s.IndexOf(' '));
                    break;
                }
            }

            string MediaType = "";
            string Model = "";
            uint RPMSpeed = 0;
            if (index != "")
            {
                try
                {
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Caption, MediaType FROM Win32_DiskDrive WHERE Index = " + index))
                    {
                        foreach (ManagementObject queryObj in searcher.Get())
                        {
                            if (queryObj["MediaType"] != null)
                                MediaType = queryObj["MediaType"].ToString();
                            if (queryObj["Caption"] != null)
                                Model = queryObj["Caption"].ToString();
                        }
                    }
                    using (ManagementObjectSearcher mos = new ManagementObjectSearcher(@"\\localhost\ROOT\Microsoft\Windows\Storage", "SELECT SpindleSpeed FROM MSFT_PhysicalDisk WHERE DeviceID='" + index + "'"))
                    {
                        foreach (ManagementObject queryObj in mos.Get())
                            RPMSpeed = (UInt32)queryObj["SpindleSpeed"];
                    }
                }
                catch (Exception)
                {
                }
            }

            if (MediaType == "")
            {
                Heading = driveType == DriveType.Fixed ? "Select Drive" : "External Drives";
                return driveType == DriveType.Fixed ? "HDD" : "USB";
            }

            Heading = MediaType == "Fixed hard disk media" ? "Select Drive" : "External Drives";
            if (MediaType == "Fixed hard disk media" || MediaType == "External hard disk media")
                return RPMSpeed == 0 ? "SSD" : "HDD";
            if (MediaType == "Removable Media" && (Model.Contains("SD") || Model.Contains("MMC")))
                return "SD";
            return "USB";
        }

        /// <summary>
        /// Fills szDriveLogPhy with one "disk letter" entry per volume, such as "0 C:", from the
        /// WMI disk, partition and logical disk associations. The rest of the 100 slots are set
        /// to "", as their readers walk all of them.
        /// </summary>
        public void ComparingPhyLog()
        {
            for (int i = 0; i < EvmeraGlobal.szDriveLogPhy.Length; i++)
                EvmeraGlobal.szDriveLogPhy[i] = "";

            int n = 0;
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT DeviceID, Index FROM Win32_DiskDrive"))
                {
                    foreach (ManagementObject disk in searcher.Get())
                    {
                        bool bVolume = false;
                        foreach (ManagementObject partition in disk.GetRelated("Win32_DiskPartition"))
                        {
                            foreach (ManagementObject logical in partition.GetRelated("Win32_LogicalDisk"))
                            {
                                if (n < EvmeraGlobal.szDriveLogPhy.Length)
                                {
                                    EvmeraGlobal.szDriveLogPhy[n] = disk["Index"].ToString() + " " + logical["DeviceID"].ToString();
                                    n++;
                                }
                                bVolume = true;
                            }
                        }
                        // A disk without volumes still gets its number, which the physical disk
                        // scan looks up by the disk number it scans.
                        if (!bVolume && n < EvmeraGlobal.szDriveLogPhy.Length)
                        {
                            EvmeraGlobal.szDriveLogPhy[n] = disk["Index"].ToString();
                            n++;
                        }
                    }
                }
            }
            catch (Exception E)
            {
                EvmeraGlobal.LogFile(E.Message, ExceptionHelper.LineNumber(E), "ComparingPhyLog");
            }
        }

        /// <summary>
        /// Free space of the drive root (such as "D:\") in GiB, as its callers compare it with the
        /// selection in bytes / 1073741824. A drive that is missing or not ready gives 0.
        /// </summary>
        public double GetTotalFreeSpace(string driveName)
        {
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady && drive.Name.Equals(driveName, StringComparison.OrdinalIgnoreCase))
                {
                    return drive.TotalFreeSpace / 1073741824.0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Only CheckOneGB calls this, for the saved-data tally of the free allowance. The tally's
        /// format and key are not part of this source, so nothing is decoded: "" makes CheckOneGB
        /// refuse as it does for a missing tally.
        /// </summary>
        public string DecryptString(string encrypted)
        {
            return "";
        }

        /// <summary>
        /// Marks the session that Scan.ReadRecoverySession has read as loaded, for the pages that
        /// read LoadRecoverySession. The drive names are cleared so that they take the session's
        /// scanned path (Scan.GetScannedPath) instead of the last scan's.
        /// </summary>
        public void Recoverysessions(string path)
        {
            EvmeraGlobal.LoadRecoverySession = true;
            EvmeraGlobal.LoadRecoverysessionPath = path;
            EvmeraGlobal.PhysicalDriveScan = false;
            EvmeraGlobal.PathDriveName = "";
            EvmeraGlobal.szScanDriveName = "";
            EvmeraGlobal.SelectedSpecialFolder = "";
            EvmeraGlobal.SelectedFolder = false;
        }

        // Generic wait dialog (search page check all).
        public static void CallLoadingGif()
        {
            Application.Current.Dispatcher.Invoke(new Action(() => ShowPleaseWait("Loading")));
        }

        // Wait dialog while a recovery session is saved; the saver closes it.
        public static void CallSavingSession()
        {
            Application.Current.Dispatcher.Invoke(new Action(() => ShowPleaseWait("SRS_Loading")));
        }

        /// <summary>
        /// Wait dialog while the results are left for home. StopScan closes it when it is done;
        /// it is closed here after two seconds if still open, as it may have been shown after that.
        /// </summary>
        public static void CallReturningGif()
        {
            PleaseWait returning = null;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ShowPleaseWait("Return_Home");
                returning = EvmeraGlobal.pleasewaitDialog;
            }));
            Thread.Sleep(2000);
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (returning != null && EvmeraGlobal.pleasewaitDialog == returning)
                {
                    EvmeraGlobal.pleasewaitDialog.Close();
                    EvmeraGlobal.pleasewaitDialog = null;
                }
            }));
        }

        private static void ShowPleaseWait(string message)
        {
            if (EvmeraGlobal.pleasewaitDialog != null)
                EvmeraGlobal.pleasewaitDialog.Close();
            EvmeraGlobal.pleasewaitDialog = new PleaseWait(message);
            EvmeraGlobal.pleasewaitDialog.Owner = EvmeraGlobal.mainWindow;
            EvmeraGlobal.pleasewaitDialog.Show();
        }

        /// <summary>
        /// Home: shows the drive list again and reloads it. StopScan raises this once it has
        /// released the results.
        /// </summary>
        private void Load_Drive_Click(object sender, RoutedEventArgs e)
        {
            TreePageFrame.Visibility = Visibility.Collapsed;
            NoTreePage.Visibility = Visibility.Hidden;
            DriveListAdd();
        }

        /// <summary>
        /// Scans the selected row through ConnectingDrivePage, or opens the physical disk list;
        /// raised by App.CallLoadingGif after Recoverysessions, it shows the loaded session instead.
        /// </summary>
        private void ScanButton_Click(object sender, RoutedEventArgs e)
        {
            if (EvmeraGlobal.b_LoadingSession && EvmeraGlobal.LoadRecoverySession)
            {
                ResetScanState();
                EvmeraGlobal.bScanClicked = true;
                if (EvmeraGlobal.TreePagexaml == null)
                    EvmeraGlobal.TreePagexaml = new TreePagexaml();
                TreePageFrame.Content = EvmeraGlobal.TreePagexaml;
                NoTreePage.Visibility = Visibility.Hidden;
                TreePageFrame.Visibility = Visibility.Visible;
                Setting.IsEnabled = false;
                OpenRecoverySession.IsEnabled = false;
                // Starts LoadSessionTreePage, which closes the loading dialog and enables the window.
                EvmeraGlobal.TreePagexaml.StartTreepage();
                return;
            }

            Drives selected = DriveListBox.SelectedItem as Drives;
            if (selected == null)
                return;

            if (selected.Name == "Physical Disk" && selected.Drivetype == null)
            {
                // FindDrive's own Scan button starts the physical disk scan.
                EvmeraGlobal.SelectedSpecialFolder = "";
                EvmeraGlobal.findDrive = new FindDrive();
                NoTreePage.Content = EvmeraGlobal.findDrive;
                TreePageFrame.Visibility = Visibility.Collapsed;
                NoTreePage.Visibility = Visibility.Visible;
                return;
            }

            string PathDriveName = selected.DriveName;
            string SpecialFolder = "";
            bool Folder = false;
            if (selected.Drivetype == null)
            {
                if (selected.Name == "Select Folder")
                {
                    System.Windows.Forms.FolderBrowserDialog ofd = new System.Windows.Forms.FolderBrowserDialog();
                    if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK || ofd.SelectedPath == "")
                        return;
                    PathDriveName = ofd.SelectedPath;
                    SpecialFolder = ofd.SelectedPath;
                    Folder = true;
                }
                else if (selected.Name == "Recycle Bin")
                {
                    // The quick scan walks every listed drive's $Recycle.Bin; the deep scan takes
                    // the system drive's.
                    PathDriveName = Path.GetPathRoot(Environment.SystemDirectory).Substring(0, 2) + @"\$Recycle.Bin";
                    SpecialFolder = "Recycle Bin";
                }
                else
                {
                    PathDriveName = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    SpecialFolder = "Desktop";
                }
            }

            dr = selected;
            EvmeraGlobal.ChangeDriveSelected = false;
            EvmeraGlobal.LoadRecoverySession = false;
            EvmeraGlobal.b_LoadingSession = false;
            EvmeraGlobal.PhysicalDriveScan = false;
            EvmeraGlobal.bScanClicked = true;
            ResetScanState();
            TaskBarProgress.ProgressValue = 0;
            TaskBarProgress.ProgressState = TaskbarItemProgressState.Normal;

            EvmeraGlobal.PathDriveName = PathDriveName;
            EvmeraGlobal.szScanDriveName = PathDriveName;
            EvmeraGlobal.SelectedSpecialFolder = SpecialFolder;
            EvmeraGlobal.SelectedFolder = Folder;

            EvmeraGlobal.ConnectingDrivePageObj = new ConnectingDrivePage();
            NoTreePage.Content = EvmeraGlobal.ConnectingDrivePageObj;
            TreePageFrame.Visibility = Visibility.Collapsed;
            NoTreePage.Visibility = Visibility.Visible;
            // Change Drive on the connecting page enables these again.
            Setting.IsEnabled = false;
            OpenRecoverySession.IsEnabled = false;
            EvmeraGlobal.ConnectingDrivePageObj.StartConnecting();
        }

        // The counters and flags FindDrive's Scan also resets before a scan.
        private void ResetScanState()
        {
            EvmeraGlobal.HomeButtonClicked = false;
            Scan.TotalScanFilecount = 0;
            Scan.QuickScanFilecount = 0;
            Scan.DeepScanFilecount = 0;
            Scan.SelectedFileCount = 0;
            Scan.SelectedFileCounttoCore = 0;
            Scan.SelectedFilesSize = 0;
            EvmeraGlobal.SavingNodesHashSet.Clear();
            Scan.DeepScanFileSize = 0;
            Scan.QuickScanFileSize = 0;
            EvmeraGlobal.bOrgShow = false;
            EvmeraGlobal.QuickScanper = 0;
        }

        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            EvmeraGlobal.settingsWindow.Owner = this;
            EvmeraGlobal.settingsWindow.ShowDialog();
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            EvmeraGlobal.AboutDialogDB = new AboutDialog();
            EvmeraGlobal.AboutDialogDB.Owner = this;
            EvmeraGlobal.AboutDialogDB.ShowDialog();
            EvmeraGlobal.AboutDialogDB = null;
        }

        /// <summary>
        /// At home it opens a saved session (.rif) the way a command-line session is opened. On the
        /// results of a finished or aborted deep scan, where the pages set its tooltip to "Save
        /// recovery session", it saves the session.
        /// </summary>
        private async void OpenRecoverySession_Click(object sender, RoutedEventArgs e)
        {
            if (EvmeraGlobal.TreePagexaml != null && TreePageFrame.Visibility == Visibility.Visible)
            {
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.DefaultExt = ".rif";
                dlg.Filter = "Evmera Recovery Scan Information (.rif) | *.rif";
                dlg.FileName = "Evmera Recovery Scan Information" + DateTime.Now.ToString(" # ddd, dd-MMM-yyyy[HH mm ss]");
                if (dlg.ShowDialog() != true)
                    return;

                string filename = dlg.FileName;
                bool bSameDrive;
                if (EvmeraGlobal.PhysicalDriveScan)
                    bSameDrive = EvmeraGlobal.szDriveLogPhy.Contains(EvmeraGlobal.szScanDriveName + " " + filename.Substring(0, 2));
                else
                    bSameDrive = !string.IsNullOrEmpty(EvmeraGlobal.szScanDriveName) && filename.Contains(EvmeraGlobal.szScanDriveName);
                if (bSameDrive)
                {
                    EvmeraGlobal.BorderLogoDB = new BorderLogo("Save_Same_Drive");
                    EvmeraGlobal.BorderLogoDB.Owner = this;
                    EvmeraGlobal.BorderLogoDB.ShowDialog();
                    if (!EvmeraGlobal.bSaveConfirm)
                    {
                        EvmeraGlobal.bSaveConfirm = true;
                        return;
                    }
                }

                CallSavingSession();
                EvmeraGlobal.szRSCurrentFile = filename;
                EvmeraGlobal.bSavingRS = true;
                bool bSaved = false;
                try
                {
                    bSaved = await Task.Run(() => Scan.SaveRecoverySession(filename));
                }
                catch (Exception)
                {
                }
                EvmeraGlobal.bSavingRS = false;
                // Back then leaves without offering to save again.
                if (bSaved)
                    EvmeraGlobal.bAlreadySaved = true;
                if (EvmeraGlobal.pleasewaitDialog != null)
                {
                    EvmeraGlobal.pleasewaitDialog.Close();
                    EvmeraGlobal.pleasewaitDialog = null;
                }
                return;
            }

            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.DefaultExt = ".rif";
            ofd.Filter = "Evmera Recovery Scan Information (.rif) | *.rif";
            if (ofd.ShowDialog() == true)
            {
                EvmeraGlobal.b_LoadingSession = true;
                EvmeraGlobal.szLoadingSessionargs = ofd.FileName;
                Thread thread = new Thread(() => App.CallLoadingGif());
                thread.Start();
            }
        }

        /// <summary>
        /// Closing the window ends the program: CloseApplication makes StopScan end the process
        /// once it has released the results, and the scan and save threads are not left running.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            EvmeraGlobal.CloseApplication = true;
            if (EvmeraGlobal.TreePagexaml != null)
                EvmeraGlobal.TreePagexaml.StopScan();
            Process.GetCurrentProcess().Kill();
        }

        private BitmapImage LoadImage(string filename)
        {
            try
            {
                return new BitmapImage(new Uri(Path.Combine(EvmeraGlobal.imagePath, filename)));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
