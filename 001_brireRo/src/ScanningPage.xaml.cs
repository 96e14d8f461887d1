using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace brireRo
{
    /// <summary>
    /// Interaction logic for ScanningPage.xaml
    /// </summary>
    public partial class ScanningPage : Page
    {
        public ScanningPage()
        {
            InitializeComponent();
            // A page rebuilt during a running scan takes Cancel's state from the tree page's Stop.
            if (EvmeraGlobal.TreePagexaml != null)
                ScanningCancel.IsEnabled = EvmeraGlobal.TreePagexaml.Stop.IsEnabled;
        }

        /// <summary>
        /// Called from the UI thread or from a worker thread, so the page is set up through the
        /// dispatcher. Animationcall runs on its own thread: it slides the page in, starts the
        /// elapsed-time timer and, two seconds later, the scan itself.
        /// </summary>
        public void StartScanning()
        {
            string SelectedDrive = "";
            if (EvmeraGlobal.PhysicalDriveScan)
                SelectedDrive = "Physical Disk (" + EvmeraGlobal.PathDriveName + ")";
            else if (EvmeraGlobal.SelectedSpecialFolder == "")
                SelectedDrive = "Local Disk (" + EvmeraGlobal.PathDriveName + ")";
            else
                SelectedDrive = EvmeraGlobal.SelectedSpecialFolder;

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ScanningDriveName.Text = "Scanning: " + SelectedDrive;
                ScanningSelectedDriveName.Text = "Selected: " + SelectedDrive;
                // Cancel is enabled with the tree page's Stop once the deep scan starts.
                ScanningCancel.IsEnabled = false;
            }));

            Thread AnimationThread = new Thread(() => EvmeraGlobal.TreePagexaml.Animationcall(ScanningGrid, "ScanningGrid"));
            AnimationThread.Start();
        }

        /// <summary>
        /// Cancel runs the tree page's Stop: the scan is paused and Abort_Scanning asks whether to
        /// abort. An aborted scan shows the tree page with the files found so far; a declined
        /// abort has already resumed the scan.
        /// </summary>
        private void ScanningCancel_Click(object sender, RoutedEventArgs e)
        {
            EvmeraGlobal.TreePagexaml.Stop.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            if (EvmeraGlobal.bAbortScan)
            {
                EvmeraGlobal.ScanningPageObj = null;
                EvmeraGlobal.mainWindow.TreePageFrame.Content = EvmeraGlobal.TreePagexaml;
                EvmeraGlobal.mainWindow.NoTreePage.Visibility = Visibility.Hidden;
                EvmeraGlobal.mainWindow.TreePageFrame.Visibility = Visibility.Visible;
            }
            else
            {
                ScanningPageProgress.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#3bc475");
            }
        }

        /// <summary>
        /// Shows the tree page, with the files found so far, while the scan goes on.
        /// </summary>
        private void ViewFiles_Click(object sender, RoutedEventArgs e)
        {
            Scan_Tooltip_1.Visibility = Visibility.Hidden;
            Scan_Tooltip_2.Visibility = Visibility.Hidden;
            Scan_Tooltip_2_Triangle.Visibility = Visibility.Hidden;
            EvmeraGlobal.mainWindow.TreePageFrame.Content = EvmeraGlobal.TreePagexaml;
            EvmeraGlobal.mainWindow.NoTreePage.Visibility = Visibility.Hidden;
            EvmeraGlobal.mainWindow.TreePageFrame.Visibility = Visibility.Visible;
        }

        private void Scan_Tooltip_1_Click(object sender, RoutedEventArgs e)
        {
            Scan_Tooltip_1.Visibility = Visibility.Hidden;
        }

        private void Scan_Tooltip_2_Click(object sender, RoutedEventArgs e)
        {
            Scan_Tooltip_2.Visibility = Visibility.Hidden;
            Scan_Tooltip_2_Triangle.Visibility = Visibility.Hidden;
        }
    }
}
