/*
 * Shows a five-second countdown after a drive, partition or folder is chosen, then hands the
 * window over to the scanning and tree pages unless the user picks another drive first.
 * StartConnecting fills the labels, creates the ScanningPage and, if needed, the TreePagexaml in
 * EvmeraGlobal, and starts a background thread that runs ImageTimeUpdateConnecting. That thread
 * updates the digit through the dispatcher and polls EvmeraGlobal.ChangeDriveSelected, which
 * ChangeDrive_Click_ConnectingDrive sets. If the flag is set, the thread drops the prepared pages;
 * otherwise it places them in the main window's frames and starts the scan.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shell;

using System.Windows.Controls.Primitives;

namespace brireRo
{
    /// <summary>
    /// Interaction logic for ConnectingDrivePage.xaml
    /// </summary>
    public partial class ConnectingDrivePage : Page
    {
        public ConnectingDrivePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Re-enables the settings and recovery-session controls and hides the NoTreePage frame.
        /// The countdown thread sees ChangeDriveSelected before its next digit, within about a
        /// second, and then discards the prepared pages instead of showing them.
        /// </summary>
        private void ChangeDrive_Click_ConnectingDrive(object sender, RoutedEventArgs e)
        {
            EvmeraGlobal.mainWindow.TaskBarProgress.ProgressState = TaskbarItemProgressState.None;
            EvmeraGlobal.ChangeDriveSelected = true;
            EvmeraGlobal.mainWindow.Setting.IsEnabled = true;
            EvmeraGlobal.mainWindow.OpenRecoverySession.IsEnabled = true;
            EvmeraGlobal.HomeButtonClicked = true;
            EvmeraGlobal.mainWindow.NoTreePage.Visibility = Visibility.Hidden;


        }

        public void StartConnecting()
        {
            // A loaded recovery session skips the countdown: this branch starts no thread and
            // creates no pages.
            if (EvmeraGlobal.LoadRecoverySession)
            {
                ConnectingDriveFullGrid.Visibility = Visibility.Collapsed;

            }
            else
            {
                string PrnDrv = "";

                // Both branches show the grids and start the same countdown thread; they differ
                // only in the label text.
                if (EvmeraGlobal.PhysicalDriveScan)
                {
                    //For Physical drive scan
                    PrnDrv = "Physical Disk (" + EvmeraGlobal.PathDriveName + ")";
                    ConnectingDrive.Text = "Connecting Drive (" + EvmeraGlobal.PathDriveName + ")";
                    SelectedslctDrive.Text = "Selected: " + PrnDrv;
                    ConnectingDriveFullGrid.Visibility = Visibility.Visible;
                    ConnectingDriveGrid.Visibility = Visibility.Visible;
                    Thread ImageTimeUpdate = new Thread(() => ImageTimeUpdateConnecting());
                    ImageTimeUpdate.Start();
                }
                else
                {
                    //For partition scanning
                    if (EvmeraGlobal.SelectedSpecialFolder == "")
                    {
                        PrnDrv = "Local Disk (" + EvmeraGlobal.PathDriveName + ")";
                        ConnectingDrive.Text = "Connecting Drive (" + EvmeraGlobal.PathDriveName + ")";
                        SelectedslctDrive.Text = "Selected: " + PrnDrv;
                    }
                    else
                    {
                        if (EvmeraGlobal.SelectedFolder) 
                        { 
                            ConnectingDrive.Text = "Connecting Folder " + EvmeraGlobal.SelectedSpecialFolder; 
                        }
                        else { ConnectingDrive.Text = "Connecting " + EvmeraGlobal.SelectedSpecialFolder; }
                        SelectedslctDrive.Text = "Selected: " + EvmeraGlobal.SelectedSpecialFolder;
                    }

                    ConnectingDriveFullGrid.Visibility = Visibility.Visible;
                    ConnectingDriveGrid.Visibility = Visibility.Visible;
                    Thread ImageTimeUpdate = new Thread(() => ImageTimeUpdateConnecting());
                    ImageTimeUpdate.Start();
                }
                // A new ScanningPage is created on every call, while an existing TreePagexaml is
                // kept and reused.
                EvmeraGlobal.ScanningPageObj = new ScanningPage();
                if (EvmeraGlobal.TreePagexaml == null)
                    EvmeraGlobal.TreePagexaml = new TreePagexaml();


            }
        }
        public void ImageTimeUpdateConnecting()
        {
            // Counts from 5 down to 1 and sleeps one second after each digit, so the hand-off
            // comes about five seconds after the start. The cancel flag is checked before each
            // digit, and a cancel skips the remaining digits.
            for (int i = 5; i >= 1; i--)
            {
                if (EvmeraGlobal.ChangeDriveSelected) { break; }
                // Invoke blocks until the UI thread has run the delegate, so the captured loop
                // variable i still holds this pass's value when the text is set.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ImageCount.Text = i.ToString();
                    // Each digit gets its own fixed left margin; the numbers are kept exactly as
                    // given per digit.
                    if (i == 5)
                    {
                        this.ImageCount.Margin = new Thickness(-5, 2, 0, 0);
                    }
                    else if (i == 4)
                    {
                        this.ImageCount.Margin = new Thickness(-8, 2, 0, 0);
                    }
                    else if (i == 3)
                    {
                        this.ImageCount.Margin = new Thickness(-3, 2, 0, 0);
                    }
                    else if (i == 2)
                    {
                        this.ImageCount.Margin = new Thickness(3, 2, 0, 0);
                    }
                    else if (i == 1)
                    {
                        this.ImageCount.Margin = new Thickness(-8, 2, 0, 0);
                    }

                }));
                Thread.Sleep(1000);
            }
            // The flag is read again after the loop so that both an early break and a cancel
            // during the last second lead to discarding the pages.
            if (EvmeraGlobal.ChangeDriveSelected)
            {
                EvmeraGlobal.ScanningPageObj = null;
                EvmeraGlobal.TreePagexaml = null;
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // The scanning page is shown while the tree frame is filled but kept
                    // collapsed, and the tree page is started on the UI thread.
                    EvmeraGlobal.mainWindow.NoTreePage.Content = EvmeraGlobal.ScanningPageObj;
                    EvmeraGlobal.mainWindow.NoTreePage.Visibility = Visibility.Visible;
                    EvmeraGlobal.mainWindow.TreePageFrame.Visibility = Visibility.Collapsed;
                    EvmeraGlobal.mainWindow.TreePageFrame.Content = EvmeraGlobal.TreePagexaml;
                    EvmeraGlobal.TreePagexaml.StartTreepage();
                }));
                // This call is outside the dispatcher, so StartScanning runs on this background
                // thread once the pages are in place.
                EvmeraGlobal.ScanningPageObj.StartScanning();
            }
            // Clears the global reference to this page on both paths, so it can be collected.
            EvmeraGlobal.ConnectingDrivePageObj = null;
            // The second Collect reclaims objects whose finalizers ran during
            // WaitForPendingFinalizers.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }
}
