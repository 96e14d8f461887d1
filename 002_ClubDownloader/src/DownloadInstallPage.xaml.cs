/*
 * Downloads a fixed installer address into an exe with a unique name in the temp folder, showing
 * progress in the progress bar. It then runs that file with silent switches, waits for it to exit
 * and deletes it. DownloadFileAsync reports failure by returning false; InstallFile lets a failed
 * start reach its caller. The Retry button repeats AcceptPage's sequence: connection check,
 * download, install and shutdown, with the same two error-panel variants. Cancel exits straight
 * away.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace ClubDownloader
{
    public partial class DownloadInstallPage : Page
    {
        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int Description, int ReservedValue);

        public static bool foundinReg;
        public static string ActkyPathReg="";
        public static string rsactappPath = "";
        private const string FileUrl = "https://download.evmera.example/activation/setup.exe";
        /// <summary>
        /// Computed once per page instance; GetRandomFileName gives a name such as "abcd1234.xyz",
        /// which becomes temp\rvactclb_abcd1234.exe. Every download on this instance reuses that
        /// one path.
        /// </summary>
        public string downloadPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "rvactclb_" + System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetRandomFileName()) + ".exe");

        public DownloadInstallPage()
        {
            InitializeComponent();
        }

        public async Task<bool> DownloadFileAsync()
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    // WebClient raises this event through the synchronization context captured
                    // when the download starts, which is the UI thread when called from the click
                    // handlers, so the progress bar is set directly.
                    client.DownloadProgressChanged += (s, args) =>
                    {
                        progress.Value = args.ProgressPercentage;
                    };
                    await client.DownloadFileTaskAsync(new Uri(FileUrl), downloadPath);
                }
                return true;
            }
            catch (Exception)
            {
                // Any download failure, including a failed connection or a failed file write,
                // gives false rather than an exception.
                return false;
            }
        }

        public void InstallFile()
        {
            bool installed = false;
            try
            {
                // UseShellExecute is false so the exe starts directly with no window; the
                // arguments are the installer's silent, no-cancel switches.
                using (Process proc = new Process()
                {
                    StartInfo = new ProcessStartInfo()
                    {
                        Arguments = "/VERYSILENT /SUPPRESSMSGBOXES /NOCANCEL /FORCECLOSEAPPLICATIONS",
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        FileName = downloadPath,
                        UseShellExecute = false
                    }
                })
                {
                    proc.Start();
                    // Blocks until the installer exits, so callers run this method through
                    // Task.Run.
                    proc.WaitForExit();
                }
                // Set only after the installer has exited, so the exception filter below ignores
                // only a failure of the delete that follows.
                installed = true;
                if (File.Exists(downloadPath))
                {
                    File.Delete(downloadPath);
                }
            }
            // A failed start reaches the callers, which show the page's error panel instead of
            // shutting down; only a failed clean-up of the installer after the run is ignored.
            catch (Exception) when (installed)
            {
                
            }
        }

        /// <summary>
        /// Downloads through the cached Global.downinstallpage but checks and installs using this
        /// instance's downloadPath; these refer to the same file when this page is the cached one,
        /// which is how AcceptPage shows it.
        /// </summary>
        private async void Retry_DI_Click(object sender, RoutedEventArgs e)
        {
            if (InternetGetConnectedState(out int Description, 0))
            {
                No_Internet.Visibility = Visibility.Hidden;
                try
                {
                    if (await Global.downinstallpage.DownloadFileAsync())
                    {
                        if (System.IO.File.Exists(downloadPath))
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                DownloadText.Visibility = Visibility.Hidden;
                                progress.Visibility = Visibility.Hidden;
                                InstallText.Visibility = Visibility.Visible;
                            });
                            await Task.Run(() => 
                            {
                                InstallFile(); 
                            });
                            Application.Current.Shutdown();
                        }
                        else
                        {
                            No_Internet.Visibility = Visibility.Visible;
                            NoText.Visibility = Visibility.Hidden;
                            UnableText.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        No_Internet.Visibility = Visibility.Visible;
                        NoText.Visibility = Visibility.Hidden;
                        UnableText.Visibility = Visibility.Visible;
                    }
                }
                catch (Exception)
                {
                    No_Internet.Visibility = Visibility.Visible;
                    NoText.Visibility = Visibility.Hidden;
                    UnableText.Visibility = Visibility.Visible;
                }
            }
            else
            {
                No_Internet.Visibility = Visibility.Visible;
                NoText.Visibility = Visibility.Visible;
                UnableText.Visibility = Visibility.Hidden;
            }
        }

        private void Cancel_DI_Click(object sender, RoutedEventArgs e)
        {
            // Exits at once, even while a download is still in progress.
            Application.Current.Shutdown();
        }

        private void CustomerSupportDI_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://www.evmera.example/support.php");
        }
    }
}
