/*
 * Keeps the first command-line argument, if any, in szOPID, then shows the shared main window with
 * the home page in its frame.
 */
using System.Windows;

namespace ClubDownloader
{
    public partial class App : Application
    {
        // OPID of the product that started the downloader (see CNameandWNameofapp)
        public static string szOPID = "";

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // With no arguments, szOPID keeps its empty default.
            if (e.Args.Length > 0)
            {
                szOPID = e.Args[0];
            }
            Global.mainwindow = new MainWindow();
            Global.homepage = new HomePage();
            Global.mainwindow.MainFrame.Content = Global.homepage;
            Global.mainwindow.Show();
        }
    }
}
