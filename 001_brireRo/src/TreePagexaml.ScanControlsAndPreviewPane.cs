/*
 * Drives the scan results page: pausing, resuming and aborting a running scan, keeping column
 * widths and the tree header lined up, switching between details, preview and large views, and
 * filling the preview pane for quick scan and deep scan nodes. Pause and abort share the page
 * flags PauseClick, PlayClick, StopClick, TreeViewPageVisible, bAbortScan and bRetryBorder, and
 * the view handler writes the EvmeraGlobal view flags that the list refresh methods read. The
 * preview update methods store the selected node in _previewPerson or _PreviewDeepscanNodes, and
 * PreviewButton_Click later reads those fields, so an update must run before the button is used. A
 * thumbnail is built by sending the node address to the engine, fetching and copying its buffer,
 * releasing that buffer, then scaling and decoding the copy.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Documents;
using ListViewItem = System.Windows.Controls.ListViewItem;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using DataFormats = System.Windows.DataFormats;
using DataObject = System.Windows.DataObject;
using DragDropEffects = System.Windows.DragDropEffects;
using MessageBox = System.Windows.MessageBox;
using ScrollViewer = System.Windows.Controls.ScrollViewer;
using System.ComponentModel;
using static brireRo.EvmeraGlobal;
using Size = System.Windows.Size;
using System.Windows.Controls.Primitives;
using static System.Net.WebRequestMethods;
using System.Net;
using GridView = System.Windows.Controls.GridView;
using System.Windows.Shell;
using Point = System.Windows.Point;
using brireRo.Dialogs;
using System.Security.Policy;
using System.Windows.Media.Animation;

namespace brireRo
{
    /// <summary>
    /// Interaction logic for TreePagexaml.xaml 
    /// </summary>
    /// 
    public partial class TreePagexaml : Page
    {
        #region  PlayPause
        /// <summary>
        ///  To Pause the scanning and then abort or resume it
        /// </summary>
        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            //Change the button
            try
            {
                // The scan is paused before the abort question is asked, so the engine stays
                // paused while the dialog is open. Play is shown, Pause is hidden and disabled,
                // and the taskbar progress shows the paused state.
                PauseClick = true;
                TreeViewPageVisible = true;
                Pause.IsEnabled = false;
                Scan.PauseResumeScanning(true);
                Play.Visibility = Visibility.Visible;
                Pause.Visibility = Visibility.Hidden;
                Stop.Visibility = Visibility.Visible;
                mainWindow.TaskBarProgress.ProgressState = TaskbarItemProgressState.Paused;
                // Invoke runs this block on the UI thread and waits for it to finish. The scan
                // name text acts as the state marker: either deep text becomes "Deep Scan paused",
                // and any other text becomes "Quick Scan paused". For example, "Quick Scan in
                // progress..." becomes "Quick Scan paused". Later checks compare against these
                // exact strings.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (ScanName.Text.Equals("Deep Scan in progress...") || ScanName.Text.Equals("Deep Scan paused"))
                        ScanName.Text = "Deep Scan paused";
                    else
                        ScanName.Text = "Quick Scan paused";
                    // The scanning page object may be null, so it is only recoloured when it
                    // exists. Orange marks the paused state on both progress fills.
                    if (EvmeraGlobal.ScanningPageObj != null)
                        EvmeraGlobal.ScanningPageObj.ScanningPageProgress.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#f98600");
                    TreePageProgress.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#f98600");

                }));
            }
            catch (Exception ex)
            {
            }

            // When bRetryBorder is false the scan is aborted straight away without asking, and
            // the flag is set back for the next prompt. Otherwise the modal dialog blocks here and
            // is expected to set bAbortScan from the user's choice before the check below.
            if (!bRetryBorder)
            {
                bAbortScan = true;
                bRetryBorder = true;
            }
            else
            {
                // A new dialog is created for each prompt and stored globally. Its owner is the
                // main window, and ShowDialog does not return until the dialog is closed.
                EvmeraGlobal.BorderLogoDB = new BorderLogo("Abort_Scanning");
                EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                EvmeraGlobal.BorderLogoDB.ShowDialog();
            }


            // bAbortScan chooses between the abort branch and the resume branch. When bRetryBorder
            // was false it has just been set to true, otherwise it holds whatever the dialog left
            // in it.
            if (bAbortScan)
            {
                try
                {
                    // dt is stopped and the engine is told to stop before the aborted state is
                    // drawn.
                    dt.Stop();
                    Scan.StopScanning(true);
                    bOrgShow = true;
                    // bOrgShow is set just before CallOrgGif starts on its own thread, so that
                    // method can see the flag when it runs.
                    var orgGifThread = new Thread(Scan.CallOrgGif);
                    orgGifThread.Start();
                    Play.Visibility = Visibility.Visible;
                    StopClick = true;
                    // BeginInvoke only queues the aborted-state UI changes, so Stop_Click can
                    // return before they are drawn.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        TreeViewPageVisible = true;
                        percentageLabel.Visibility = Visibility.Hidden;
                        percentageLabel1.Visibility = Visibility.Hidden;
                        var imgFiles = new BitmapImage();
                        imgFiles.BeginInit();

                        // The aborted image is loaded from the application resources. OnLoad reads
                        // it fully during EndInit.
                        imgFiles.UriSource = new Uri("pack://application:,,,/Images/Scan aborted.png");

                        imgFiles.CacheOption = BitmapCacheOption.OnLoad;
                        imgFiles.EndInit();
                        ScanAborted.Source = imgFiles;
                        ScanAborted.Visibility = Visibility.Visible;
                        EvmeraGlobal.TreePagexaml.OuterEllipse.Visibility = Visibility.Hidden;
                        EvmeraGlobal.TreePagexaml.TreePageProgress.Visibility = Visibility.Hidden;
                        Play.Visibility = Visibility.Hidden;
                        Pause.Visibility = Visibility.Hidden;
                        Stop.Visibility = Visibility.Hidden;
                        // The taskbar bar is forced to full (1 means 100%) and switched to the
                        // error state to mark the abort.
                        mainWindow.TaskBarProgress.ProgressValue = 1;
                        mainWindow.TaskBarProgress.ProgressState = TaskbarItemProgressState.Error;
                        // The recover button is enabled only when at least one file is selected. A
                        // count of zero disables it.
                        if (Scan.SelectedFileCount == 0)
                        {
                            EvmeraGlobal.TreePagexaml.RecoverSaveOriginal.IsEnabled = false;
                        }
                        else
                        {
                            EvmeraGlobal.TreePagexaml.RecoverSaveOriginal.IsEnabled = true;
                        }
                        // The deep branch runs when the name says "Deep Scan paused" (set at the
                        // top of this method) or when PhysicalDriveScan is true. Every other case
                        // is treated as a quick scan abort.
                        if (ScanName.Text == "Deep Scan paused" || PhysicalDriveScan)
                        {
                            ScanName.Text = "Deep Scan aborted";
                            Tree_Tooltip.Visibility = Visibility.Hidden;
                            // Only the deep status icons in the tree are switched to the aborted
                            // icon, and the tree tooltip is hidden.
                            TreeViewD.DeepClock.Visibility = Visibility.Hidden;
                            TreeViewD.DeepTick.Visibility = Visibility.Hidden;
                            TreeViewD.DeepAborted.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            TreeViewD.QuickClock.Visibility = Visibility.Hidden;
                            TreeViewD.QuickTick.Visibility = Visibility.Hidden;
                            TreeViewD.QuickAborted.Visibility = Visibility.Visible;
                            ScanName.Text = "Quick Scan aborted";
                            // Only the quick abort shows the extra "Quick_Aborted" dialog. It is
                            // modal inside the queued UI block.
                            EvmeraGlobal.BorderLogoDB = new BorderLogo("Quick_Aborted");
                            EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                            EvmeraGlobal.BorderLogoDB.ShowDialog();
                        }
                    }));
                }
                catch (Exception ex)
                {
                }
            }
            else
            {
                try
                {
                    // This resume path does the same work as Play_Click, but it clears
                    // TreeViewPageVisible, makes Stop visible and updates the UI through Invoke.
                    TreeViewPageVisible = false;
                    PauseClick = false;
                    PlayClick = true;
                    Scan.PauseResumeScanning(false);
                    Pause.IsEnabled = true;
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        TreePageProgress.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#3bc475");
                        // Pause is made visible only when it is hidden, and Play is always hidden
                        // here.
                        if (Pause.Visibility == Visibility.Hidden)
                        {
                            Pause.Visibility = Visibility.Visible;
                        }
                        Play.Visibility = Visibility.Hidden;
                        Stop.Visibility = Visibility.Visible;
                        mainWindow.TaskBarProgress.ProgressState = TaskbarItemProgressState.Normal;
                        // The taskbar value is restored from TBPer, the last stored percentage, so
                        // the bar continues from where the pause left it.
                        mainWindow.TaskBarProgress.ProgressValue = EvmeraGlobal.TBPer;
                        // The name text maps back: either deep text becomes "Deep Scan in
                        // progress...", and anything else becomes "Quick Scan in progress...".
                        if (ScanName.Text.Equals("Deep Scan paused") || ScanName.Text.Equals("Deep Scan in progress..."))
                            ScanName.Text = "Deep Scan in progress...";
                        else
                            ScanName.Text = "Quick Scan in progress...";
                    }));
                }
                catch (Exception ex)
                {
                }
            }
        }

        #endregion
        #region TreeViewPaging

        /// <summary>
        /// This handler has an empty body, so visibility changes of the text block do nothing.
        /// </summary>
        private void TextBlock_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }
        /// <summary>
        ///  To calculate the size of the text
        /// </summary>
        public Size MeasureString(string s)
        {
            try
            {
                // A null or empty string returns a zero size without creating a TextBlock.
                if (string.IsNullOrEmpty(s))
                    return new Size(0, 0);
                // The text is measured in bold at size 14, whatever font the target control uses.
                // The result therefore matches only text drawn with those settings.
                var textBlock = new TextBlock
                {
                    Text = s,
                    FontSize = 14,

                    FontWeight = FontWeights.Bold
                };
                // An infinite constraint gives the natural unwrapped size. For text without line
                // breaks, the width is the full single-line width.
                textBlock.Measure(new Size(
                    double.PositiveInfinity,
                    double.PositiveInfinity));

                return new Size(
                    textBlock.DesiredSize.Width,
                    textBlock.DesiredSize.Height);
            }
            catch (Exception ex)
            {
                // Any exception during measuring also gives a zero size.
                return new Size(0, 0);
            }
        }
        /// <summary>
        /// To set the minimum value of the size of the Grid Column 
        /// </summary>
        private void GridViewColumnHeader_SizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            try
            {
                // Any width of 80 or less is snapped back to 80. For example, dragging the column
                // to 60 sets it to 80. Handled stops the event from routing further.
                if (sizeChangedEventArgs.NewSize.Width <= 80.0d)
                {
                    sizeChangedEventArgs.Handled = true;
                    (sender as GridViewColumnHeader).Column.Width = 80;
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// To set the minimum value of the size of the Grid Column 
        /// </summary>
        private void GridViewColumnHeader_SizeChangedDate(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            try
            {
                // The date column uses a strict less-than test, so its minimum is 123. A width of
                // exactly 123 is left as it is, and 100 becomes 123.
                if (sizeChangedEventArgs.NewSize.Width < 123.0d)
                {
                    sizeChangedEventArgs.Handled = true;
                    (sender as GridViewColumnHeader).Column.Width = 123;
                }
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region ParameterWhileloadingrtree  TreePage2
        /// <summary>
        /// Aligns the tree header with the GridSplitter
        /// </summary>
        private void ListViewDriveSelection_SizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            try
            {
                // GetOffset gives the splitter's position relative to its visual parent. Its X
                // value becomes both the header panel width and the left margin of Movingitem. For
                // example, a splitter at X = 240 gives a width of 240 and a margin of (240, 5, 0,
                // 0).
                var tt = VisualTreeHelper.GetOffset(gridsplitter);
                var treeval = tt.X;
                TreeViewD.HeaderStackPanel.Width = treeval;
                TreeViewD.Movingitem.Margin = new Thickness(treeval, 5, 0, 0);
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region View
        /// <summary>
        ///  To Set the DetailsView,PreviewView and LargeView
        /// </summary>
        private void DetailView_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Three menu items share this handler, and the sender's Name picks the branch. A
                // branch runs only when its item has just become checked.
                var menuItem = sender as MenuItem;
                if (menuItem.Name == "DetailView" && menuItem.IsChecked)
                {
                    var imgFiles = new System.Windows.Media.Imaging.BitmapImage();
                    imgFiles.BeginInit();

                    imgFiles.UriSource = new Uri("pack://application:,,,/Images/Details.png");

                    imgFiles.CacheOption = BitmapCacheOption.OnLoad;
                    imgFiles.EndInit();
                    ViewIcon.Source = imgFiles;
                    // In details mode only DetailView is true. The other two items are unchecked
                    // so that only one stays ticked.
                    EvmeraGlobal.DetailView = true;
                    EvmeraGlobal.PreviewView = false;
                    EvmeraGlobal.LargeView = false;
                    PreviewView.IsChecked = false;
                    LargeView.IsChecked = false;
                }
                else if (menuItem.Name == "PreviewView" && menuItem.IsChecked)
                {
                    var imgFiles = new System.Windows.Media.Imaging.BitmapImage();
                    imgFiles.BeginInit();
                    imgFiles.UriSource = new Uri("pack://application:,,,/Images/Preview pane.png");

                    imgFiles.CacheOption = BitmapCacheOption.OnLoad;
                    imgFiles.EndInit();
                    ViewIcon.Source = imgFiles;
                    // Preview mode sets both DetailView and PreviewView, so it is the details list
                    // with the preview pane added.
                    EvmeraGlobal.DetailView = true;
                    EvmeraGlobal.PreviewView = true;
                    EvmeraGlobal.LargeView = false;
                    LargeView.IsChecked = false;
                    DetailView.IsChecked = false;
                    // Only the first visible list is reset, checked in this order: drive
                    // selection, quick, then deep.
                    if (ListViewDriveSelection.Visibility == Visibility.Visible)
                        DriveSelectionview();
                    else if (ListViewQuick.Visibility == Visibility.Visible)
                    {
                        resetQUickSCan();
                    }
                    else if (ListViewDeep.Visibility == Visibility.Visible)
                    {
                        resetDeepScan();
                    }
                }
                else if (menuItem.Name == "LargeView" && menuItem.IsChecked)
                {
                    var imgFiles = new System.Windows.Media.Imaging.BitmapImage();
                    imgFiles.BeginInit();
                    imgFiles.UriSource = new Uri("pack://application:,,,/Images/Large icons.png");

                    imgFiles.CacheOption = BitmapCacheOption.OnLoad;
                    imgFiles.EndInit();
                    ViewIcon.Source = imgFiles;
                    // Large view clears both DetailView and PreviewView.
                    EvmeraGlobal.DetailView = false;
                    EvmeraGlobal.PreviewView = false;
                    EvmeraGlobal.LargeView = true;
                    PreviewView.IsChecked = false;
                    DetailView.IsChecked = false;
                }
                else if (!PreviewView.IsChecked && !DetailView.IsChecked && !LargeView.IsChecked)
                {
                    EvmeraGlobal.DetailView = true;
                    EvmeraGlobal.PreviewView = false;
                    EvmeraGlobal.LargeView = false;
                    DetailView.IsChecked = true;
                }

                // After any branch, the list is shown again from the global view flags, with
                // QuickScanView checked first. In preview mode the visible list can therefore be
                // refreshed both here and in the branch above.
                if (EvmeraGlobal.QuickScanView == true)
                    EvmeraGlobal.TreePagexaml.ListViewQuickScanShow();
                else if (EvmeraGlobal.DeepScanView == true)
                    EvmeraGlobal.TreePagexaml.ListViewDeepScanShow();
                else if (EvmeraGlobal.DriveView == true)
                    EvmeraGlobal.TreePagexaml.DriveSelectionview();
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region Previewer
        /// <summary>
        /// To load the image for the image items
        /// </summary>
        public ImageSource ImageForPreview(ulong TullSize, string Tname)
        {
            ImageSource source = null;
            try
            {
                // A size of zero is treated as a folder and gets the Folder_87x87.png image from
                // the Images folder under the application base directory. Any other size gets an
                // icon looked up by file name.
                if (TullSize == 0)
                {
                    string startupPath = AppDomain.CurrentDomain.BaseDirectory;
                    string userPath = "Images";
                    string path = System.IO.Path.Combine(startupPath, userPath);
                    source = new BitmapImage(new Uri(path + "//Folder_87x87.png"));
                }
                else
                    source = EvmeraIconManagerTemp.FindIconForFilename(Tname, false);
                return source;
            }
            catch (Exception)
            {
                // On an exception the method returns whatever source held at that point, which is
                // null if no assignment finished.
                return source;
            }
        }
        /// <summary>
        /// DataGrid for Quick Scan
        /// </summary>
        public void PreviewUpdateQuick(EvmeraPerson NodeDetails)
        {
            try
            {
                // bStatus 0 and 1 take the file path with the "Preview" button. Any other value is
                // shown as a folder with the "Open" button.
                if (NodeDetails.bStatus == 0 || NodeDetails.bStatus == 1)
                {
                    // The node is kept in _previewPerson so that PreviewButton_Click knows what to
                    // preview or open.
                    _previewPerson = NodeDetails;
                    PreviewbuttonText.Text = "Preview";

                    bool ImageType = false;
                    // The name is lower-cased before the extension is taken, so matching ignores
                    // case. For example, "Photo.JPG" gives ".jpg".
                    var extension = Path.GetExtension(NodeDetails.Name.ToLower());




                    // An extension is treated as an image when it contains any supported filter
                    // entry, unless the extension contains "tif".
                    if (EvmeraGlobal.ImagesFilterSupported.Any(x => extension.Contains(x)) && !extension.Contains("tif") && !extension.Contains("tiff"))
                        ImageType = true;   


                    if (ImageType)
                    {
                        // The thumbnail request follows a fixed order: flag the load, send the
                        // node address, then fill the default RawImage struct by ref with
                        // GetThumbnail.
                        EvmeraGlobal.LoadThumbnail = true;
                        Scan.SendFileForPreview(NodeDetails.CurrentAddress);
                        var thumbNailBuffer = default(Scan.RawImage);
                        Scan.GetThumbnail(ref thumbNailBuffer);

                        // Copy the nsize bytes the thumbnail buffer holds, as TakeMemory does.
                        var array = new byte[thumbNailBuffer.nsize];
                        Marshal.Copy(thumbNailBuffer.pBitmap, array, 0, (int)thumbNailBuffer.nsize);
                        // The engine's thumbnail buffer is released once it has been copied.
                        Scan.DeleteThumbnail(ref thumbNailBuffer);
                        // The copied bytes are scaled by MakeThumbnail with 127 and 88, then
                        // decoded. A null result from ByteToImage falls back to the large shell
                        // icon.
                        var thumbNailByte = Scan.MakeThumbnail(array, 127, 88);
                        var imageSource = ByteToImage(thumbNailByte);
                        if (imageSource != null)
                        {
                            // Freezing makes the image read-only before it is assigned to the
                            // preview image.
                            imageSource.Freeze();
                            PreviewImage.Source = imageSource;
                        }
                        else
                            PreviewImage.Source = IconManager.GetLargeIcon(NodeDetails.Name, false, false);
                    }
                    else
                    {
                        // Files that are not images always show the large icon for their file
                        // name.
                        PreviewImage.Source = IconManager.GetLargeIcon(NodeDetails.Name, false, false);
                    }

                    PreviewName.Text = NodeDetails.Name;
                    // ullSize is cast to long and formatted with 2 decimal places.
                    PreviewSize.Content = Scan.SizeSuffix((long)NodeDetails.ullSize, 2);
                    PreviewDM.Content = NodeDetails.ModifiedDate;
                    PreviewTextSize.Visibility = Visibility.Visible;
                    PreviewDMText.Visibility = Visibility.Visible;
                    PreviewSize.Visibility = Visibility.Visible;
                    PreviewDM.Visibility = Visibility.Visible;

                    // The leading dot is removed for the type label, so ".png" shows as "png". A
                    // name with no extension shows "Folder".
                    if (extension != "")
                        extension = extension.Remove(0, 1);
                    else
                        extension = "Folder";

                    PreviewType.Content = extension;
                    PreviewPath.Text = NodeDetails.path;
                }
                else
                {
                    // The folder layout stores the node, switches the button to "Open", shows the
                    // common folder image and hides the size and date fields.
                    _previewPerson = NodeDetails;
                    PreviewbuttonText.Text = "Open";
                    PreviewImage.Source = CommonFolderImage;
                    PreviewName.Text = NodeDetails.Name;
                    PreviewTextSize.Visibility = Visibility.Hidden;
                    PreviewDMText.Visibility = Visibility.Hidden;
                    PreviewSize.Visibility = Visibility.Hidden;
                    PreviewDM.Visibility = Visibility.Hidden;
                    PreviewType.Content = "Folder";
                    PreviewPath.Text = NodeDetails.path;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// DataGrid for Deep Scan
        /// </summary>
        public void PreviewUpdateDeep(DeepScanNodes NodeDetails)
        {
            try
            {
                // This method mirrors PreviewUpdateQuick for deep scan nodes, and stores the node
                // in _PreviewDeepscanNodes instead. _previewPerson is not cleared here.
                if (NodeDetails.bStatus == 0 || NodeDetails.bStatus == 1)
                {
                    _PreviewDeepscanNodes = NodeDetails;
                    PreviewbuttonText.Text = "Preview";
                    bool ImageType = false;
                    var extension = Path.GetExtension(NodeDetails.Name.ToLower());
                    // The image test is the same as in the quick path: a supported filter match
                    // with no "tif" in the extension.
                    if (EvmeraGlobal.ImagesFilterSupported.Any(x => extension.Contains(x)) && !extension.Contains("tif") && !extension.Contains("tiff"))
                        ImageType = true;
                    if (ImageType)
                    {
                        EvmeraGlobal.LoadThumbnail = true;
                        // The thumbnail sequence runs in the same order as in the quick path: send
                        // the address, fetch, copy, release, scale and decode.
                        Scan.SendFileForPreview(NodeDetails.CurrentAddress);
                        var thumbNailBuffer = default(Scan.RawImage);
                        Scan.GetThumbnail(ref thumbNailBuffer);

                        var array = new byte[thumbNailBuffer.nsize];
                        Marshal.Copy(thumbNailBuffer.pBitmap, array, 0, (int)thumbNailBuffer.nsize);
                        Scan.DeleteThumbnail(ref thumbNailBuffer);
                        var thumbNailByte = Scan.MakeThumbnail(array, 127, 88);
                        var imageSource = ByteToImage(thumbNailByte);
                        if (imageSource != null)
                        {
                            imageSource.Freeze();
                            PreviewImage.Source = imageSource;
                        }
                        else
                            PreviewImage.Source = IconManager.GetLargeIcon(NodeDetails.Name, false, false);
                    }
                    else
                    {
                        PreviewImage.Source = IconManager.GetLargeIcon(NodeDetails.Name, false, false);
                    }

                    PreviewName.Text = NodeDetails.Name;
                    PreviewSize.Content = Scan.SizeSuffix((long)NodeDetails.ullSize, 2);
                    PreviewDM.Content = NodeDetails.ModifiedDate;
                    PreviewTextSize.Visibility = Visibility.Visible;
                    PreviewDMText.Visibility = Visibility.Visible;
                    PreviewSize.Visibility = Visibility.Visible;
                    PreviewDM.Visibility = Visibility.Visible;

                    // The dot is stripped in the same way, so for example ".mp4" shows as "mp4"
                    // and an empty extension shows as "Folder".
                    if (extension != "")
                        extension = extension.Remove(0, 1);
                    else
                        extension = "Folder";

                    PreviewType.Content = extension;
                    PreviewPath.Text = NodeDetails.path;
                }
                else
                {
                    // The folder or other-status layout matches the quick version, with the button
                    // set to "Open".
                    _PreviewDeepscanNodes = NodeDetails;
                    PreviewbuttonText.Text = "Open";
                    PreviewImage.Source = CommonFolderImage;
                    PreviewName.Text = NodeDetails.Name;
                    PreviewTextSize.Visibility = Visibility.Hidden;
                    PreviewDMText.Visibility = Visibility.Hidden;
                    PreviewSize.Visibility = Visibility.Hidden;
                    PreviewDM.Visibility = Visibility.Hidden;
                    PreviewType.Content = "Folder";
                    PreviewPath.Text = NodeDetails.path;
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Preview or Open button click
        /// </summary>
        private void PreviewButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The quick path is taken whenever _previewPerson is non-null. Otherwise the deep
                // node stored by PreviewUpdateDeep is used.
                if (_previewPerson != null)
                {
                    if (_familyTreeList != null)
                    {
                        // With a list present, the button text decides the action: "Preview"
                        // launches the previewer, and any other text moves into the folder.
                        if (PreviewbuttonText.Text == "Preview")
                            _familyTreeList.LaunchPreviewer(_previewPerson);
                        else
                            _familyTreeList.FolderTraverse(_previewPerson);
                    }
                    else
                    {
                        // With no list, the node is searched for in the root's children.
                        // GnodeDetails and GotNode are reset first so that the search starts
                        // clean, and then the quick tree is redrawn. An empty root collection
                        // throws here, and the catch below absorbs it.
                        if (EvmeraGlobal.TreePagexaml._familyTree._quickscan[0] != null)
                        {
                            EvmeraGlobal.GnodeDetails.Clear();
                            EvmeraGlobal.TreePagexaml.GotNode = false;
                            EvmeraGlobal.TreePagexaml.IsselectedFromIndex(EvmeraGlobal.TreePagexaml._familyTree._quickscan[0]._children, _previewPerson);
                            EvmeraGlobal.TreePagexaml.resetQUickSCan();
                        }
                    }
                }
                else
                {
                    if (_dsfamilyTreeList != null)
                    {
                        if (PreviewbuttonText.Text == "Preview")
                            _dsfamilyTreeList.LaunchPreviewer(_PreviewDeepscanNodes);
                        else
                            _dsfamilyTreeList.FolderTraverse(_PreviewDeepscanNodes);
                    }
                    else
                    {
                        // This is the deep counterpart. It clears ds_GnodeDetails, searches the
                        // first deep root's children and redraws the deep tree.
                        if (EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0] != null)
                        {
                            EvmeraGlobal.ds_GnodeDetails.Clear();
                            EvmeraGlobal.TreePagexaml.GotNode = false;
                            EvmeraGlobal.TreePagexaml.IsselectedFromIndexDeep(EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0]._ChildrenDeep, _PreviewDeepscanNodes);
                            EvmeraGlobal.TreePagexaml.resetDeepScan();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        #endregion


        #region ButtonClick

        /// <summary>
        /// To resume the paused scan
        /// </summary>
        private void Play_Click(object sender, RoutedEventArgs e)
        {
            // ChangeText is started before the try, so it runs even if a later step throws.
            ChangeText.Start();
            try
            {
                // Resuming sets PauseClick false and PlayClick true, and restarts the engine
                // through PauseResumeScanning(false). The UI is updated directly, without a
                // dispatcher call.
                PauseClick = false;
                PlayClick = true;
                Scan.PauseResumeScanning(false);
                Pause.IsEnabled = true;
                Play.Visibility = Visibility.Hidden;
                Pause.Visibility = Visibility.Visible;
                mainWindow.TaskBarProgress.ProgressState = TaskbarItemProgressState.Normal;
                // The taskbar returns to normal at the stored TBPer value, and the progress fill
                // turns green again.
                mainWindow.TaskBarProgress.ProgressValue = EvmeraGlobal.TBPer;
                TreePageProgress.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#3bc475");
                // The name text maps back: either deep text becomes "Deep Scan in progress...",
                // and any other text becomes "Quick Scan in progress...".
                if (ScanName.Text.Equals("Deep Scan paused") || ScanName.Text.Equals("Deep Scan in progress..."))
                    ScanName.Text = "Deep Scan in progress...";
                else
                    ScanName.Text = "Quick Scan in progress...";
            }
            catch (Exception ex)
            {
            }
        }


        #endregion
    }
}
