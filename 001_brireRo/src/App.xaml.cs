/*
 * Starts the WPF application as a single instance, then takes one of two startup paths: with no
 * command-line arguments it opens the main window behind a splash screen, and with arguments it
 * treats them as a recovery session to load. Both paths fill the shared main window in
 * EvmeraGlobal with drives and run the same activation check, which reads its status values from
 * the SQLite database. The session path also starts a reporting executable once and then hands off
 * to CallLoadingGif. CallLoadingGif reads the session on a worker thread and sends every window
 * change back to the UI dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Threading.Tasks;
using rikvrcommon;
using System.IO;
using System.Diagnostics;
using System.Threading;
using brireRo.Dialogs;
using System.Net.NetworkInformation;
using System.Security.Cryptography;

namespace brireRo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Held in a static field for the life of the process, so the named mutex stays referenced
        /// and owned while the application runs.
        /// </summary>
        private static Mutex mutex;

        /// <summary>
        /// Initializes a new instance of the App class.
        /// </summary>
        private App()
        {
            bool createdNew;

            // initiallyOwned is true, so the first process takes ownership. createdNew comes back
            // false when another process already made a mutex with this name, which makes the name
            // a single-instance key across processes.
            mutex = new Mutex(true, "Evmera Data Recovery Software 1.0", out createdNew);
            if (!createdNew)
            {
                MessageBox.Show("Evmera Data Recovery Software 1.0 is already running! Exiting the application.", "Evmera Data Recovery Software");
                // Kill ends the process at once, before any startup handler or window runs.
                Process.GetCurrentProcess().Kill();
            }

        }

        /// <summary>
        /// Runs on its own thread, started from Application_Startup. Each Dispatcher.Invoke blocks
        /// this thread until the UI thread has run the delegate.
        /// </summary>
        public void PerSplash()
        {
            EvmeraSplashScreen splashScreen = null;
            // splashScreen is captured by the lambda and assigned on the UI thread, and the second
            // Invoke below reads it there to close it.
            Dispatcher.Invoke(() => { splashScreen = new EvmeraSplashScreen(); splashScreen.Show(); });

            Application.Current.Dispatcher.Invoke(() =>
            {
                // Reuses a window already set by Application_Startup and creates one only when
                // none exists yet.
                if (EvmeraGlobal.mainWindow == null)
                    EvmeraGlobal.mainWindow = new MainWindow();

                if (EvmeraGlobal.mainWindow != null)
                {
                    EvmeraGlobal.mainWindow.DriveListAdd();
                 
                }

                splashScreen.Close();
                splashScreen = null;
                EvmeraGlobal.mainWindow.Show();

                EvmeraSqlLiteDataBase sqlDatabase = new EvmeraSqlLiteDataBase();
                // ExecuteScalar returns a string here, and the check below counts only the exact
                // value "1" as set, so any other string skips activation.
                string trailstatus = sqlDatabase.ExecuteScalar("SELECT RVAST FROM RVACINF WHERE RVOPID='151'");
                string clubstatus = sqlDatabase.ExecuteScalar("SELECT RVAST FROM RVCLUB WHERE RVOPID='151'");

                // Activation runs only when either table reports "1", CheckRegistry returns true
                // and the file at ActkyPathReg exists. If any step fails, it is skipped with no
                // message.
                if (trailstatus == "1" || clubstatus == "1")
                {
                    if (EvmeraActivation.CheckRegistry())
                    {
                        if (File.Exists(EvmeraActivation.ActkyPathReg))
                        {
                            EvmeraActivation.CallActKey("151\\TYStT4JH\\PTS");
                        }
                    }
                }

                // Waits for pending finalizers, then requests an optimized collection of all
                // generations once startup work is done.
                GC.WaitForPendingFinalizers();
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Optimized);
            });
        }
        public static void CallUpdateSuite()
        {
        }

        /// <summary>
        /// startup event app

        /// call for per splash screen and current domain excepction
        /// new loading window launch
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;

            // No arguments means a normal start, and any argument means a saved recovery session
            // is to be reopened. b_LoadingSession records which case applies for the rest of the
            // program.
            if (e.Args.Length == 0)
            {
                EvmeraGlobal.b_LoadingSession = false;

                Task.Factory.StartNew(() =>
                {
                    Dispatcher.Invoke(() =>
                    {
                        // PerSplash marshals its UI work back to this dispatcher, which is busy
                        // until this callback returns. By then mainWindow is set below, so
                        // PerSplash reuses that window instead of creating one.
                        Thread thread = new Thread(PerSplash);
                        thread.Start();


                        EvmeraGlobal.mainWindow = new MainWindow();
                    });
                });
            }
            else
            {
                // Shown directly because this handler already runs on the UI thread.
                EvmeraSplashScreen splashScreen = new EvmeraSplashScreen();
                splashScreen.Show();
                string args = "";

                EvmeraGlobal.b_LoadingSession = true;

                // Rejoins the arguments with single spaces, so args [a, b, c] gives "a b c".
                // Quotes and runs of spaces from the original command line are not kept.
                for (int i = 0; i < e.Args.Length; i++)
                {
                    args += e.Args[i];
                    if (i < e.Args.Length - 1)
                    {
                        args += " ";
                    }
                }
                EvmeraGlobal.szLoadingSessionargs = args;

                Task.Factory.StartNew(() =>
                {
                    Dispatcher.Invoke(() =>
                    {
                        EvmeraGlobal.mainWindow = new MainWindow();
                        splashScreen.Close();
                        EvmeraGlobal.mainWindow.Show();

                        if (EvmeraGlobal.mainWindow != null)
                        {
                            EvmeraGlobal.mainWindow.DriveListAdd();
                            
                        }

                        EvmeraSqlLiteDataBase sqlDatabase = new EvmeraSqlLiteDataBase();
                        string trailstatus = sqlDatabase.ExecuteScalar("SELECT RVAST FROM RVACINF WHERE RVOPID='151'");
                        string clubstatus = sqlDatabase.ExecuteScalar("SELECT RVAST FROM RVCLUB WHERE RVOPID='151'");

                        if (trailstatus == "1" || clubstatus == "1")
                        {
                            if (EvmeraActivation.CheckRegistry())
                            {
                                if (File.Exists(EvmeraActivation.ActkyPathReg))
                                {
                                    EvmeraActivation.CallActKey("151\\TYStT4JH\\PTS");
                                }
                            }
                        }
                        
                        // bCheckReport turns true only after Process.Start runs, so the reporting
                        // tool is started once and not again on later passes through this code.
                        if (EvmeraGlobal.bCheckReport == false)
                        {
                            string str_uid = sqlDatabase.ExecuteScalar("SELECT CAST(TAGVALUE AS VARCHAR(255)) AS TAGVALUE FROM MINFO where TAGNAME ='UID'");
                            // If the cast query returns an empty string, the UID is read again
                            // with the plain column query.
                            if (str_uid == "")
                            {
                                str_uid = sqlDatabase.ExecuteScalar(
                            "SELECT TAGVALUE FROM MINFO where TAGNAME ='UID'");
                            }

                            // Any exception while building or starting the process is caught and
                            // dropped, so the session load goes on without the reporter.
                            try
                            {
                                Process process = new Process();

                                // Packs three fields separated by '$': a fixed product label, the
                                // log file path and the UID.
                                process.StartInfo.Arguments = "Evmera Data Recovery Software" + "$" + EvmeraGlobal.logfilepath + "$" + str_uid;
                                string szPathFileExe = System.IO.Directory.GetParent(EvmeraGlobal.filePathNearExe).ToString();
                                // GetParent drops the last path part and GetDirectoryName drops
                                // the next one. For example, C:\a\b\c.exe resolves to
                                // C:\a\reporting\rvreport.exe.
                                process.StartInfo.FileName = System.IO.Path.GetDirectoryName(szPathFileExe) + "\\reporting\\rvreport.exe";
                                if (File.Exists(process.StartInfo.FileName) == true)
                                {
                                    process.Start();
                                    EvmeraGlobal.bCheckReport = true;
                                }
                                process.Dispose();
                            }
                            catch (Exception)
                            {

                            }
                        }
                        // CallLoadingGif sleeps and reads the session, so it runs on a new thread
                        // and leaves the UI thread free to show the wait dialog it queues.
                        Thread thread = new Thread(() => CallLoadingGif());
                        thread.Start();
                        
                    });
                });
            }
        }

        /// <summary>
        /// Must run off the UI thread. BeginInvoke only queues the dialog, and the one-second Sleep
        /// gives the dispatcher time to show it before the blocking session read.
        /// </summary>
        public static void CallLoadingGif()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                EvmeraGlobal.mainWindow.IsEnabled = false;
                EvmeraGlobal.pleasewaitDialog = new PleaseWait("Loading_Recovery_Session");
                EvmeraGlobal.pleasewaitDialog.Owner = EvmeraGlobal.mainWindow;
                EvmeraGlobal.pleasewaitDialog.Show();
            }));
            Thread.Sleep(1000);

            // initialize must come before ReadRecoverySession, and GetScannedPath is read only
            // after the session has been read.
            Scan.initialize();
            Scan.ReadRecoverySession(EvmeraGlobal.szLoadingSessionargs);

            string szsname = Scan.GetScannedPath();
            
            // An empty scanned path means the session named no disk. The wait dialog closes, the
            // window is enabled again, a modal notice is shown and b_LoadingSession is cleared.
            if (szsname == "" )
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (EvmeraGlobal.pleasewaitDialog != null)
                    {
                        EvmeraGlobal.pleasewaitDialog.Close();
                        EvmeraGlobal.pleasewaitDialog = null;
                    }
                    EvmeraGlobal.mainWindow.IsEnabled = true;
                    EvmeraGlobal.BorderLogoDB = new BorderLogo("Load_Session_No_Disk");
                    EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                    EvmeraGlobal.BorderLogoDB.ShowDialog();

                    EvmeraGlobal.b_LoadingSession = false;
                }));
            }
            else
            {
                // The path is stored globally, then on the UI thread the window loads the session
                // and raises the Scan button's Click event, taking the same route as a user click.
                EvmeraGlobal.loadRecoveryPathchk = szsname;

                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    EvmeraGlobal.mainWindow.Recoverysessions(EvmeraGlobal.szLoadingSessionargs);
                    EvmeraGlobal.mainWindow.ScanButton.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                }));
            }
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = (Exception)e.ExceptionObject;
        }

        void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Exception ex = e.Exception;
            // Logs the message with the line number taken from the exception, then marks it
            // handled so WPF does not shut the application down.
            EvmeraGlobal.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "Current_DispatcherUnhandledException");
            e.Handled = true;
        }
    }
}
