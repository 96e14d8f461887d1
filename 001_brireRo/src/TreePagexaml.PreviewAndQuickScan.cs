/*
 * Previews one recovered file's bytes in the shared preview window and runs the quick scan that
 * starts the deep scan. fileUpdate reads the bytes with TakeMemory, then branches on the file
 * category to choose which single pane of EvmeraGlobal.Preview_Window is visible, marshalling
 * every pane change to the UI thread. It uses global flags: bSavingPreviewing, which it clears
 * when done, and bCorruptedfile and bPDFError, which it reads after the office and PDF previewers
 * return. QUickScanProcess runs the blocking quick scan, binds its tree, reports 19% progress and,
 * unless Stop was clicked, starts the deep-scan worker. callbackQS passes quick-scan node updates
 * to Scan.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using Microsoft.Win32;
using System.ComponentModel;
using System.Windows.Threading;

namespace brireRo
{
    public partial class TreePagexaml : Page
    {
        /// <summary>
        /// Shows the recovered file in the preview window according to FileType; any other FileType
        /// only reads the bytes and clears the busy flag. A preview that throws is shown as
        /// corrupted.
        /// </summary>
        public void fileUpdate(string FileType, string extension, IntPtr CurrentAddress, string Filename, ulong nBytesize)
        {
            // The method runs on the caller's thread and sends every pane change to the UI thread.
            // The opening panes and the image branch use Invoke, so they finish before the method
            // goes on; the other branches use BeginInvoke, so the caller does not wait for the
            // panes to change.
            try
            {
                // With no preview window open, no pane is touched here, but TakeMemory is still
                // called and the busy flag is still cleared further down.
                if (EvmeraGlobal.Preview_Window != null)
                {
                    Application.Current.Dispatcher.Invoke(()=>
                    {
                        // A zero address shows the corrupted pane at once, before any bytes are
                        // read. TakeMemory below is still called with that zero address.
                        if (CurrentAddress == IntPtr.Zero)
                        {
                            EvmeraGlobal.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                            EvmeraGlobal.Preview_Window.PreviewerGif.Visibility = Visibility.Hidden;
                            EvmeraGlobal.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                            EvmeraGlobal.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                            EvmeraGlobal.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                            EvmeraGlobal.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                            EvmeraGlobal.Preview_Window.CorruptedStack.Visibility = Visibility.Visible;
                            EvmeraGlobal.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                            EvmeraGlobal.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                            EvmeraGlobal.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                            EvmeraGlobal.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            // Any other address shows the PreviewerGif animation while the bytes
                            // are read. The image, text, media and office branches hide it again
                            // when they pick their own pane.
                            EvmeraGlobal.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                            EvmeraGlobal.Preview_Window.PreviewerGif.Visibility = Visibility.Visible;
                            EvmeraGlobal.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                            EvmeraGlobal.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                            EvmeraGlobal.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                            EvmeraGlobal.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                            EvmeraGlobal.Preview_Window.CorruptedStack.Visibility = Visibility.Hidden;
                            EvmeraGlobal.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                            EvmeraGlobal.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                            EvmeraGlobal.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                            EvmeraGlobal.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                        }
                    });
                }
                // This runs for every FileType, including ones the switch ignores. If it throws,
                // the switch is skipped and the outer catch shows the corrupted pane.
                byte[] managedArray = TakeMemory(FileType, extension, CurrentAddress, Filename, nBytesize);

                switch (FileType)
                {
                    case "Images":
                        try
                        {
                            // The window is checked again here because the null test above only
                            // guarded the opening pane update.
                            if (EvmeraGlobal.Preview_Window != null)
                            {
                                // Invoke runs LoadImage on the UI thread and waits for it. An
                                // exception thrown by the decoder is therefore rethrown on this
                                // thread and handled by the catch below, which shows the corrupted
                                // pane.
                                Application.Current.Dispatcher.Invoke(()=>
                                {
                                    BitmapImage bitmapimage = Scan.LoadImage(managedArray);
                                    // A null result means the bytes gave no bitmap. For ".arw"
                                    // files that case shows the second unsupported pane; any other
                                    // extension shows the corrupted pane.
                                    if (bitmapimage == null)
                                    {
                                        if (extension == ".arw")
                                        {
                                            EvmeraGlobal.Preview_Window.PreviewerGif.Visibility = Visibility.Hidden;
                                            EvmeraGlobal.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                                            EvmeraGlobal.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                                            EvmeraGlobal.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                                            EvmeraGlobal.Preview_Window.UnsuportedStack1.Visibility = Visibility.Visible;
                                            EvmeraGlobal.Preview_Window.CorruptedStack.Visibility = Visibility.Hidden;
                                            EvmeraGlobal.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                                            EvmeraGlobal.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                                            EvmeraGlobal.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                                            EvmeraGlobal.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                                        }
                                        else
                                        {
                                            EvmeraGlobal.Preview_Window.PreviewerGif.Visibility = Visibility.Hidden;
                                            EvmeraGlobal.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                                            EvmeraGlobal.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                                            EvmeraGlobal.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                                            EvmeraGlobal.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                                            EvmeraGlobal.Preview_Window.CorruptedStack.Visibility = Visibility.Visible;
                                            EvmeraGlobal.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                                            EvmeraGlobal.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                                            EvmeraGlobal.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                                            EvmeraGlobal.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                                        }
                                    }
                                    else
                                    {
                                        // The decoded bitmap replaces whatever picture the image
                                        // control held for the previous file, and then only the
                                        // image pane is made visible.
                                        EvmeraGlobal.Preview_Window.SelectedImage.Source = bitmapimage;
                                        EvmeraGlobal.Preview_Window.PreviewerGif.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.SelectedImage.Visibility = Visibility.Visible;
                                        EvmeraGlobal.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.CorruptedStack.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                                    }
                                });
                            }
                        }
                        catch (Exception)
                        {
                            // This is reached when LoadImage or a pane update throws inside
                            // Invoke. It shows the same corrupted pane as a null bitmap from a
                            // non-".arw" file.
                            if (EvmeraGlobal.Preview_Window != null)
                            {
                                Application.Current.Dispatcher.Invoke(()=>
                                {
                                    EvmeraGlobal.Preview_Window.PreviewerGif.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.CorruptedStack.Visibility = Visibility.Visible;
                                    EvmeraGlobal.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                                });
                            }
                        }
                        break;
                    case "Documents":
                        // With no window open, nothing is decoded and the branch only falls
                        // through to clearing the busy flag.
                        if (EvmeraGlobal.Preview_Window != null)
                        {
                            // The whole buffer is decoded as UTF-8 on the calling thread; invalid
                            // byte sequences become replacement characters rather than throwing. A
                            // null array would throw here and reach the outer catch.
                            string filecontent = System.Text.Encoding.UTF8.GetString(managedArray);
                            try
                            {
                                // BeginInvoke returns at once, so this try only covers queuing the
                                // update. The lambda runs later on the UI thread, after
                                // bSavingPreviewing has already been cleared below.
                                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    // The decoded text fully replaces the previous file's text
                                    // before the text pane and its scroll viewer are shown.
                                    EvmeraGlobal.Preview_Window.TextPreview.Text = filecontent;
                                    EvmeraGlobal.Preview_Window.TextPreviewScroll.Visibility = Visibility.Visible;
                                    EvmeraGlobal.Preview_Window.TextPreview.Visibility = Visibility.Visible;
                                    EvmeraGlobal.Preview_Window.PreviewerGif.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.TextPreviewScroll.Visibility = Visibility.Visible;
                                    EvmeraGlobal.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.CorruptedStack.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                                }));
                            }
                            catch (Exception)
                            {
                            }
                        }
                        break;
                    case "Media":
                        // As in the text branch, BeginInvoke means this catch covers only the
                        // queuing, not the button handlers that run later.
                        try
                        {
                            if (EvmeraGlobal.Preview_Window != null)
                            {
                                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    // Stop is clicked before the new file name is set, and Play is
                                    // clicked last, after the media pane is visible. Both work by
                                    // raising Click on the window's own buttons, so their handlers
                                    // do the actual playback work.
                                    EvmeraGlobal.Preview_Window.Stop_Media.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                                    EvmeraGlobal.Preview_Window.PreviewerGif.Visibility = Visibility.Hidden;
                                    // Playback uses the path held in EvmeraGlobal.pathSource,
                                    // not managedArray, so that path must already refer to the
                                    // file being previewed.
                                    EvmeraGlobal.Preview_Window.MediaFileName = EvmeraGlobal.pathSource;
                                    EvmeraGlobal.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.CorruptedStack.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.MediaElement_Stack.Visibility = Visibility.Visible;
                                    EvmeraGlobal.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                                    EvmeraGlobal.Preview_Window.Play_Media.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                                }));
                            }
                        }
                        catch (Exception)
                        {
                        }
                        break;
                    case "OfficeFiles":
                        if (EvmeraGlobal.Preview_Window != null)
                        {
                            // Every occurrence of the extension is removed, not only a trailing
                            // one. For example, "photo.doc" with ".doc" becomes "photo" before it
                            // is passed on as the file name.
                            Filename=Filename.Replace(extension,"");
                            // The office previewers are called directly on this thread, not
                            // through the dispatcher. An extension outside these eight calls none
                            // of them, yet the document pane is still shown below unless
                            // bCorruptedfile is set.
                            if (extension.Equals(".doc") || extension.Equals(".docx") || extension.Equals(".rtf"))
                                EvmeraGlobal.Preview_Window.MsWordPreview(managedArray, extension, Filename);
                            else if (extension.Equals(".ppt") || extension.Equals(".pptx"))
                                EvmeraGlobal.Preview_Window.MsPointPreview(managedArray, extension, Filename);
                            else if (extension.Equals(".xls") || extension.Equals(".xlsx") || extension.Equals(".csv"))
                                EvmeraGlobal.Preview_Window.MsExcelPreview(managedArray, extension, Filename);
                            try
                            {
                                // bCorruptedfile is read on this thread once the previewer call
                                // has returned, not inside the queued lambda, so the branch is
                                // chosen before the UI work is queued.
                                if (!EvmeraGlobal.bCorruptedfile)
                                {
                                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    // The window is checked again inside the lambda because the
                                    // lambda runs later, when the global is read a second time.
                                    if (EvmeraGlobal.Preview_Window != null)
                                    {
                                        EvmeraGlobal.Preview_Window.PreviewerGif.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.CorruptedStack.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.DocumentPreview.Visibility = Visibility.Visible;
                                        EvmeraGlobal.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                                    }
                                }));
                                }
                                else
                                {
                                    // The corrupted pane replaces the document pane when the flag
                                    // was set during the previewer call.
                                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    if (EvmeraGlobal.Preview_Window != null)
                                    {
                                        EvmeraGlobal.Preview_Window.PreviewerGif.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.CorruptedStack.Visibility = Visibility.Visible;
                                        EvmeraGlobal.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                                    }
                                }));
                                    // The flag is reset right after the corrupted pane is queued,
                                    // so the next office file starts with it false. The queued
                                    // lambda does not read the flag, so the reset cannot change
                                    // what it shows.
                                    EvmeraGlobal.bCorruptedfile = false;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                        break;
                    case "PDF":
                        if (EvmeraGlobal.Preview_Window != null)
                        {
                            // PDFPreview runs on this thread and returns before the pane choice
                            // below is queued.
                            EvmeraGlobal.Preview_Window.PDFPreview(managedArray);
                            try
                            {
                                // Unlike the office branch, bPDFError is read inside the queued
                                // lambda. Its value is the one it holds when the UI thread runs
                                // the lambda, not when it was queued.
                                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    if (EvmeraGlobal.bPDFError == false)
                                    {
                                        EvmeraGlobal.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.CorruptedStack.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.PDFPreviewer.Visibility = Visibility.Visible;
                                        EvmeraGlobal.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                                    }
                                    else
                                    {
                                        EvmeraGlobal.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.CorruptedStack.Visibility = Visibility.Visible;
                                        EvmeraGlobal.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                                        EvmeraGlobal.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                                        // The error flag is cleared once the corrupted pane is
                                        // shown, so the next PDF starts with a clear flag.
                                        EvmeraGlobal.bPDFError = false;
                                    }
                                }));
                            }
                            catch (Exception)
                            {
                            }
                        }
                        break;
                    // Unknown categories leave the panes as the top of the method set them: the
                    // loading animation for a real address, or the corrupted pane for a zero
                    // address.
                    default:
                        break;
                }
                // Cleared after every branch, including unknown file types, and by the catch
                // below when anything above throws.
                EvmeraGlobal.bSavingPreviewing = false;

            }
            // An aborted preview leaves the flag and the panes to the preview that replaces it.
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception )
            {
                // A failed read or decode shows the file as corrupted, as the image case does.
                EvmeraGlobal.bSavingPreviewing = false;
                // Only the animation and the corrupted pane are changed here. Any other pane keeps
                // the visibility it had when the exception was thrown.
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (EvmeraGlobal.Preview_Window != null)
                    {
                        EvmeraGlobal.Preview_Window.PreviewerGif.Visibility = Visibility.Hidden;
                        EvmeraGlobal.Preview_Window.CorruptedStack.Visibility = Visibility.Visible;
                    }
                }));
            }
        }
        void QuickScanWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {


        } 
        /// <summary>
        /// Runs a quick scan of EvmeraGlobal.PathDriveName on the calling thread and binds its
        /// tree. It then shows 19% progress and, unless Stop was clicked, starts the deep scan on a
        /// worker. Any exception ends the method without a message.
        /// </summary>
        public void QUickScanProcess()
        {
            try
            {
                // A five-second timer that calls CollectingGCFunc runs for the whole scan. It is
                // started here, and this method does not stop it.
                EvmeraGlobal.TreePagexaml.CollectingGCTimer.Interval = TimeSpan.FromSeconds(5);
                // The page is reused for later scans, so the handler is removed before it is
                // added and CollectingGCFunc fires once per tick.
                EvmeraGlobal.TreePagexaml.CollectingGCTimer.Tick -= new EventHandler(EvmeraGlobal.TreePagexaml.CollectingGCFunc);
                EvmeraGlobal.TreePagexaml.CollectingGCTimer.Tick += new EventHandler(EvmeraGlobal.TreePagexaml.CollectingGCFunc);
                EvmeraGlobal.TreePagexaml.CollectingGCTimer.Start();

                // quickscanstart stays true until QuicKScan returns. QuickScanStarted stays false
                // until the quick tree has been fixed further down.
                quickscanstart = true;
                EvmeraGlobal.QuickScanStarted = false;
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    // Pause and Stop are disabled for the quick phase, and this method does not
                    // enable them again.
                    Pause.IsEnabled = false;
                    Stop.IsEnabled = false;
                    TreeViewD.QuickClock.Visibility = Visibility.Visible;
                }));
                tempperson = null;
                // default of a struct-typed EvmeraNODE passes an empty node to GetQuickScan.
                EvmeraNODE targetNode = default(EvmeraNODE);
                // The database is open only around GetQuickScan. The root node it returns feeds
                // the view model, and the database is closed before Scan is set up.
                db.initialize();
                rootPerson = db.GetQuickScan(targetNode, tempperson);
                db.Deinitialize();
                // The view model wraps the root node; its _quickscan member is what the first tree
                // binds to below.
                _familyTree = new EvmeraFamilyTreeViewModel(rootPerson);
                // Scan is set up in this order: initialize, a false stop state, the device type,
                // the physical disk number, and then the scan itself.
                Scan.initialize();
                Scan.StopScanning(false);
                // Each of the four drive-type strings selects one device code. Any other string
                // leaves the device type unset by this method.
                if (EvmeraGlobal.mainWindow.dr.Drivetype == "HDD")
                {
                    Scan.SetDeviceType(1);
                }
                else if (EvmeraGlobal.mainWindow.dr.Drivetype == "SSD")
                {
                    Scan.SetDeviceType(6);
                }
                else if (EvmeraGlobal.mainWindow.dr.Drivetype == "USB")
                {
                    Scan.SetDeviceType(9);
                }
                else if (EvmeraGlobal.mainWindow.dr.Drivetype == "SD")
                {
                    Scan.SetDeviceType(12);
                }
                // At most 100 entries are checked, and the loop stops at the first one whose text
                // contains the drive name. With no match, no disk number is set. A null entry
                // before the match, or a non-numeric prefix, throws into the outer catch and ends
                // the method.
                for (int i = 0; i < 100; i++)
                {
                    if (EvmeraGlobal.szDriveLogPhy[i].Contains(EvmeraGlobal.PathDriveName))
                    {
                        // The text before the first space of the matching entry ("10 C:") is the
                        // physical disk number.
                        Scan.SetPhysicalDiskNumber(Convert.ToUInt16(EvmeraGlobal.szDriveLogPhy[i].Split(' ')[0]));
                        break;
                    }
                }
                // Invoke is used rather than BeginInvoke, so the first tree is bound before the
                // worker below starts.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    TreeViewD.FirstTree.DataContext = _familyTree._quickscan;
                });
                // The worker runs callbackQS alongside the scan and takes the live quick-scan
                // nodes while QuicKScan below holds this thread, as the deep scan does.
                BackgroundWorker m_oWorkerQS = new BackgroundWorker();
                m_oWorkerQS.DoWork += new DoWorkEventHandler(CallBackgroundQS);
                m_oWorkerQS.RunWorkerAsync();
                // QuicKScan holds this thread until the quick scan returns, and MinimizeFootprint
                // runs straight after it.
                Scan.QuicKScan(EvmeraGlobal.PathDriveName);
                Scan.MinimizeFootprint();
                quickscanstart = false;
                // quickscanGotFullNode is true only from the end of the quick scan until
                // setQuickscanStaticTree has run below, where it is reset to false.
                quickscanGotFullNode = true;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // ChangeText is stopped here. It is restarted with a five-minute interval only
                    // when no session is loading, the scan was not aborted and the deep scan has
                    // not already completed.
                    EvmeraGlobal.TreePagexaml.ChangeText.Stop();
                    if(EvmeraGlobal.ScanningPageObj!=null)
                        EvmeraGlobal.ScanningPageObj.Scan_in_Progress_Text.Content = "Scanning in progress, please wait...";
                    // The scan-name label replaces the wait label once the quick phase is over.
                    ScanNameLabel.Visibility = Visibility.Visible;
                    WaitLabel.Visibility = Visibility.Hidden;
                    if (EvmeraGlobal.b_LoadingSession == false)
                    {
                        if (EvmeraGlobal.bAbortScan == false && EvmeraGlobal.bDeepCompleted == false)
                        {
                            EvmeraGlobal.TreePagexaml.ChangeText.Interval = TimeSpan.FromMinutes(5);
                            // Removed before it is added, so repeated quick scans still make
                            // ChangeProgressText fire once per tick.
                            EvmeraGlobal.TreePagexaml.ChangeText.Tick -= new EventHandler(EvmeraGlobal.TreePagexaml.ChangeProgressText);
                            EvmeraGlobal.TreePagexaml.ChangeText.Tick += new EventHandler(EvmeraGlobal.TreePagexaml.ChangeProgressText);
                            EvmeraGlobal.TreePagexaml.ChangeText.Start();
                        }
                    }
                    // 68.4 is 19% of a full 360-degree arc (0.19 × 360 = 68.4). It matches the
                    // "19%" text and the 0.19 taskbar value, so all three progress displays agree
                    // at the end of the quick phase.
                    if (EvmeraGlobal.ScanningPageObj != null)
                        EvmeraGlobal.ScanningPageObj.ScanningPageProgress.EndAngle = 68.4;
                    TreePageProgress.EndAngle = 68.4;
                    percentage.Text = "19%";
                    EvmeraGlobal.mainWindow.TaskBarProgress.ProgressValue = 0.19;
                    percentageTB.Margin = new Thickness(5, 0, 0, 0);
                    percentageTB1.Margin = new Thickness(16, 0, 0, 0);
                    if (EvmeraGlobal.ScanningPageObj != null)
                    {
                        // The scanning page is optional, so its percentage text and style are set
                        // only when that page exists.
                        EvmeraGlobal.ScanningPageObj.Scanpercentage.Text = "19";
                        EvmeraGlobal.ScanningPageObj.Scanpercentage.FontWeight = FontWeights.Regular;
                        EvmeraGlobal.ScanningPageObj.Scanpercentage.FontSize = 20;
                        EvmeraGlobal.ScanningPageObj.Scanpercentage.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#c6c6c6");
                        EvmeraGlobal.ScanningPageObj.ScanpercentageTB.Margin = new Thickness(7, 0, 0, 0);
                        EvmeraGlobal.ScanningPageObj.ScanpercentageTB1.Margin = new Thickness(8, 0, 0, 0);
                    }
                });

                // If Stop was clicked, the method ends here without fixing the quick tree,
                // clearing the global trees or starting the deep scan.
                if (EvmeraGlobal.StopClick == false)
                {
                    // The quick tree is fixed before QuickScanStarted becomes true, so anything
                    // that tests that flag sees the finished tree.
                    setQuickscanStaticTree();
                    quickscanGotFullNode = false;
                    EvmeraGlobal.QuickScanStarted = true;
                    // Both global trees are reset to empty nodes, and then a forced, blocking
                    // generation-2 collection runs before the file counts are calculated.
                    EvmeraGlobal.Commontree = default(EvmeraNODE);
                    EvmeraGlobal.DeletedTree = default(EvmeraNODE);
                    GC.Collect(2, GCCollectionMode.Forced);
                    CallFileCalculation();

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The second tree is shown before the deep scan worker starts.
                        TreeViewD.Secondtree.Visibility = Visibility.Visible;
                    });
                    // The deep scan worker reports progress and runs DeepScanWorker_DoWork, with
                    // DeepScanWorker_RunWorkerCompleted attached. It is started before the dialog
                    // below, so it keeps running while the dialog is open.
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.WorkerReportsProgress = true;
                    worker.DoWork += new DoWorkEventHandler(DeepScanWorker_DoWork);
                    worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(DeepScanWorker_RunWorkerCompleted);
                    worker.RunWorkerAsync();

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        TreeViewD.QuickClock.Visibility = Visibility.Hidden;
                        TreeViewD.QuickTick.Visibility = Visibility.Visible;
                        // ShowDialog inside Invoke keeps this thread waiting until the dialog is
                        // closed. The deep scan worker is already running by then.
                        EvmeraGlobal.BorderLogoDB = new Dialogs.BorderLogo("Quick_Completed");
                        EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                        EvmeraGlobal.BorderLogoDB.ShowDialog();
                    });
                }
            }
            catch (Exception) { };

        }
        /// <summary>
        /// Tells Scan that a quick-scan node is ready, then asks it to update. Any exception is
        /// swallowed, so it does not reach the worker that calls this method.
        /// </summary>
        public void callbackQS()
        {
            try
            {
                // GotNodeQS(true) is called before QuickScanCallBackUpdate, so the update runs
                // after the flag is set.
                Scan.GotNodeQS(true);
                Scan.QuickScanCallBackUpdate();
            }
            catch (Exception)
            {
            }
        }
    }

}
