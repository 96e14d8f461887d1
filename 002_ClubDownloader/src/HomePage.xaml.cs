/*
 * Backs the first page: a login button that shows the cached AcceptPage, a buy button that opens
 * the link from Global.GetBuyUrl for App.szOPID, and a support link. Both buttons swap between the
 * same hover and normal images as the mouse enters and leaves.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ClubDownloader
{
    public partial class HomePage : Page
    {
        public HomePage()
        {
            InitializeComponent();
        }

        #region Page Button Click Events
        private void Login_Home_Click(object sender, RoutedEventArgs e)
        {
            // AcceptPage's constructor ticks the shared flag only when the page is first created,
            // so returning here later keeps whatever state the user left.
            if(Global.acceptpage == null)
            {                
                Global.acceptpage = new AcceptPage();
            }
            Global.mainwindow.MainFrame.Content = Global.acceptpage;
        }

        private void Login_Home_MouseEnter(object sender, MouseEventArgs e)
        {
            string path = "pack://application:,,,/Image/button-hover.png";
            // ImageSourceConverter turns the pack URI string into an ImageSource built from the
            // application's own resources.
            Login_HomeImg.Source = new ImageSourceConverter().ConvertFromString(path) as ImageSource;
        }

        private void Login_Home_MouseLeave(object sender, MouseEventArgs e)
        {
            string path = "pack://application:,,,/Image/button-normal.png";
            Login_HomeImg.Source = new ImageSourceConverter().ConvertFromString(path) as ImageSource;
        }

        private void BuyNow_Home_Click(object sender, RoutedEventArgs e)
        {            
            // The link comes from GetBuyUrl's registry lookup, with its fallback to the product
            // page.
            Process.Start(Global.GetBuyUrl(App.szOPID));
        }

        private void BuyNow_Home_MouseEnter(object sender, MouseEventArgs e)
        {
            string path = "pack://application:,,,/Image/button-hover.png";
            BuyNow_HomeImg.Source = new ImageSourceConverter().ConvertFromString(path) as ImageSource;
        }

        private void BuyNow_Home_MouseLeave(object sender, MouseEventArgs e)
        {
            string path = "pack://application:,,,/Image/button-normal.png";
            BuyNow_HomeImg.Source = new ImageSourceConverter().ConvertFromString(path) as ImageSource;
        }

        private void CustomerSupportHome_Click(object sender, RoutedEventArgs e)
        {
            // Same support link as on the other pages.
            Process.Start("https://www.evmera.example/support.php");
        }
        #endregion
    }
}
