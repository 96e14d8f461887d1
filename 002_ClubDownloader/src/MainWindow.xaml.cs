/*
 * Code-behind for the main window; it only builds the XAML-defined content.
 */
using System.Windows;

namespace ClubDownloader
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
