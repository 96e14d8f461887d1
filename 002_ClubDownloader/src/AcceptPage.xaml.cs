/*
 * Runs the page where the user ticks a checkbox image before activation, and then the activation
 * itself. Clicking the checkbox flips the shared Global.bCheckedActkey flag, changes the image and
 * enables or disables the activate button to match. Activation shows the cached
 * DownloadInstallPage in the main window's frame and checks for a connection through WinINet. If
 * connected, it downloads the installer, runs it on a worker thread and shuts the application
 * down. Any failure leaves that page's error panel visible with one of two texts. Pages are kept
 * in Global static fields, so each is built at most once and then reused.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace ClubDownloader
{
    public partial class AcceptPage : Page
    {
        /// <summary>
        /// WinINet call that returns true when the system reports an Internet connection; the
        /// Description flags it writes are not read by this page.
        /// </summary>
        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int Description, int ReservedValue);

        public AcceptPage()
        {
            InitializeComponent();
            // The flag is static on Global, so the hover handlers, the click toggle and any later
            // navigation back here all read this one value, starting as ticked.
            Global.bCheckedActkey = true;
        }

        #region Mouse Action

        /// <summary>
        /// Hover changes the image only while unticked, so a ticked box keeps its ticked image;
        /// OnLoad caching makes the resource load fully during EndInit.
        /// </summary>
        private void Check_Actkey_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!Global.bCheckedActkey)
            { 
               BitmapImage logoImage = new BitmapImage();
               logoImage.BeginInit();
               logoImage.UriSource = new Uri(@"pack://application:,,,/Image/checboxes 2.png");
               logoImage.CacheOption = BitmapCacheOption.OnLoad;
               logoImage.EndInit();
               Check_Actkey_Image.Source = logoImage;
            }
        }

        /// <summary>
        /// Puts back image 1, the same image the click handler sets when unticking, so leaving the
        /// box after a hover undoes the hover image.
        /// </summary>
        private void Check_Actkey_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!Global.bCheckedActkey)
            {
                BitmapImage logoImage = new BitmapImage();
                logoImage.BeginInit();
                logoImage.UriSource = new Uri(@"pack://application:,,,/Image/checboxes 1.png");
                logoImage.CacheOption = BitmapCacheOption.OnLoad;
                logoImage.EndInit();
                Check_Actkey_Image.Source = logoImage;
            }
        }
        #endregion

        /// <summary>
        /// Toggles the flag and keeps Activate_License enabled exactly when the flag is true; for
        /// example, with the flag false, a click sets it true, shows image 3 and enables the
        /// button.
        /// </summary>
        private void Check_Actkey_Click(object sender, RoutedEventArgs e)
        {
            if (!Global.bCheckedActkey)
            {
                Global.bCheckedActkey = true;
                
                BitmapImage logoImage = new BitmapImage();
                logoImage.BeginInit();
                logoImage.UriSource = new Uri(@"pack://application:,,,/Image/checboxes 3.png");
                logoImage.CacheOption = BitmapCacheOption.OnLoad;
                logoImage.EndInit();
                Check_Actkey_Image.Source = logoImage;
                Activate_License.IsEnabled = true;
            }
            else
            {
                Global.bCheckedActkey = false;
                
                BitmapImage logoImage = new BitmapImage();
                logoImage.BeginInit();
                logoImage.UriSource = new Uri(@"pack://application:,,,/Image/checboxes 1.png");
                logoImage.CacheOption = BitmapCacheOption.OnLoad;
                logoImage.EndInit();
                Check_Actkey_Image.Source = logoImage;
                Activate_License.IsEnabled = false;
            }          
            
        }

        private void CustomerSupportLicense_Click(object sender, RoutedEventArgs e)
        {
            // Opens the support link using the system's default handler for the address.
            Process.Start("https://www.evmera.example/support.php");
        }
        /// <summary>
        /// Navigates first, so the user sees the download page even when the connection check fails
        /// and the error panel is the only result.
        /// </summary>
        private async void Activate_License_Click(object sender, RoutedEventArgs e)
        {
            #region check if downinstall page was loaded before
            // Created lazily once and reused, so a later Retry on that page works on the same
            // instance and the same downloadPath.
            if (Global.downinstallpage == null)
            {
                Global.downinstallpage = new DownloadInstallPage();
            }
            Global.mainwindow.MainFrame.Content = Global.downinstallpage;
            #endregion
            if (InternetGetConnectedState(out int Description, 0))
            {
                // internet connected
                Global.downinstallpage.No_Internet.Visibility = Visibility.Hidden;
                try
                {
                    // DownloadFileAsync turns its own failures into false, so this catch mainly
                    // receives failures from InstallFile, such as an installer that cannot be
                    // started.
                    if (await Global.downinstallpage.DownloadFileAsync())
                    { // returns true if it was success
                        
                        // Success is confirmed by the file actually being present at downloadPath,
                        // not only by the true result.
                        if (System.IO.File.Exists(Global.downinstallpage.downloadPath))
                        {
                            // Replaces the download text and progress bar with the install text
                            // before the long, blocking install begins.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                Global.downinstallpage.DownloadText.Visibility = Visibility.Hidden;
                                Global.downinstallpage.progress.Visibility = Visibility.Hidden;
                                Global.downinstallpage.InstallText.Visibility = Visibility.Visible;
                            });
                            // InstallFile waits for the installer to exit, so running it on the
                            // thread pool keeps the window responsive during the install.
                            await Task.Run(() => 
                            { 
                                Global.downinstallpage.InstallFile(); 
                            });
                            // The application closes only after the installer process has exited.
                            Application.Current.Shutdown();
                        }
                        else
                        {
                            // Shows UnableText and hides NoText; this variant means a download or
                            // install failure rather than a missing connection.
                            Global.downinstallpage.No_Internet.Visibility = Visibility.Visible;
                            Global.downinstallpage.NoText.Visibility = Visibility.Hidden;
                            Global.downinstallpage.UnableText.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        Global.downinstallpage.No_Internet.Visibility = Visibility.Visible;
                        Global.downinstallpage.NoText.Visibility = Visibility.Hidden;
                        Global.downinstallpage.UnableText.Visibility = Visibility.Visible;
                    }
                }
                catch (Exception)
                {
                    Global.downinstallpage.No_Internet.Visibility = Visibility.Visible;
                    Global.downinstallpage.NoText.Visibility = Visibility.Hidden;
                    Global.downinstallpage.UnableText.Visibility = Visibility.Visible;
                }
            }
            else
            {
                // internet not connected
                Global.downinstallpage.No_Internet.Visibility = Visibility.Visible;
                // Shows NoText and hides UnableText; this is the variant for no connection.
                Global.downinstallpage.NoText.Visibility = Visibility.Visible;
                Global.downinstallpage.UnableText.Visibility = Visibility.Hidden;
            }
        }

        private void Back_License_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the cached HomePage, or creates it if none has been built yet.
            if (Global.homepage == null)
            {
                Global.homepage = new HomePage();
            }
            Global.mainwindow.MainFrame.Content = Global.homepage;
        }
    }
}
