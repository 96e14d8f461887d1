using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using WpfAnimatedGif;

namespace brireRo.Dialogs
{
    /// <summary>
    /// Interaction logic for Previewer.xaml
    /// </summary>
    public partial class Previewer : Window
    {
        /// <summary>
        /// Path of the saved media file; Play_Media plays it.
        /// </summary>
        public string MediaFileName = "";

        public Previewer()
        {
            InitializeComponent();
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(EvmeraGlobal.imagePath + @"\1-Loading-please-wait.gif");
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
                ImageBehavior.SetAnimatedSource(PreviewerGif, image);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Office is not driven here: the three Office previews write the received bytes to the
        /// preview folder and point the document browser at that file. No bytes mark the file as
        /// corrupted through bCorruptedfile, which the caller reads after the call.
        /// </summary>
        public void MsWordPreview(byte[] data, string ext, string name)
        {
            OfficePreview(data, ext, name);
        }

        public void MsPointPreview(byte[] data, string ext, string name)
        {
            OfficePreview(data, ext, name);
        }

        public void MsExcelPreview(byte[] data, string ext, string name)
        {
            OfficePreview(data, ext, name);
        }

        /// <summary>
        /// Called from the preview thread, so the browser is reached through the dispatcher.
        /// </summary>
        private void OfficePreview(byte[] data, string ext, string name)
        {
            try
            {
                if (data == null || data.Length == 0)
                {
                    EvmeraGlobal.bCorruptedfile = true;
                    return;
                }
                EvmeraGlobal.previewFilePath = Path.Combine(EvmeraGlobal.SavingPath, name + ext);
                File.WriteAllBytes(EvmeraGlobal.previewFilePath, data);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    DocumentPreview.Navigate(new Uri(EvmeraGlobal.previewFilePath));
                });
            }
            catch (Exception)
            {
                EvmeraGlobal.bCorruptedfile = true;
            }
        }

        /// <summary>
        /// Writes the received bytes to the preview folder and points PDFPreviewer at them; a
        /// failure is reported through bPDFError, which the caller reads afterwards.
        /// </summary>
        public void PDFPreview(byte[] data)
        {
            try
            {
                if (data == null || data.Length == 0)
                {
                    EvmeraGlobal.bPDFError = true;
                    return;
                }
                EvmeraGlobal.previewFilePath = Path.Combine(EvmeraGlobal.SavingPath, "Preview.pdf");
                File.WriteAllBytes(EvmeraGlobal.previewFilePath, data);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    PDFPreviewer.PdfPath = EvmeraGlobal.previewFilePath;
                });
            }
            catch (Exception)
            {
                EvmeraGlobal.bPDFError = true;
            }
        }

        private void Play_Media_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MediaFileName != "")
                {
                    if (mePlayer.Source == null || mePlayer.Source.OriginalString != MediaFileName)
                        mePlayer.Source = new Uri(MediaFileName);
                    mePlayer.Play();
                }
            }
            catch (Exception)
            {
            }
        }

        private void Stop_Media_Click(object sender, RoutedEventArgs e)
        {
            mePlayer.Stop();
        }

        /// <summary>
        /// Checks or unchecks every entry of the list; each item's IsChecked carries the check
        /// into the results tree and its selection, whose pass brings this box and Recover.
        /// </summary>
        private void MarkallCheck_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool value = MarkallCheck.IsChecked == true;
                foreach (object item in ImageListbox.Items.Cast<object>().ToList())
                {
                    if (item is ViewModelDeep)
                        ((ViewModelDeep)item).IsChecked = value;
                    else if (item is ViewModel)
                        ((ViewModel)item).IsChecked = value;
                    else if (item is SearchViewModel)
                        ((SearchViewModel)item).IsChecked = value;
                }
                EvmeraGlobal.TreePagexaml.UpdateCheckListValue();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Mark all and Recover start from the list's check state, as the results page keeps them
        /// afterwards.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                EvmeraGlobal.TreePagexaml.UpdateCheckListValue();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Recovers through the results page's own Recover button; its save flow closes this
        /// window once the destination is accepted.
        /// </summary>
        private void RecoverButton_Click(object sender, RoutedEventArgs e)
        {
            EvmeraGlobal.TreePagexaml.RecoverSaveOriginal.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        /// <summary>
        /// Releases the media file so the next preview can delete it; selection in the lists no
        /// longer routes to this window.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            EvmeraGlobal.PreviewLaunched = false;
            mePlayer.Stop();
            mePlayer.Source = null;
        }
    }
}
