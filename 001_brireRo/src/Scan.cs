/*
 * Binds a native scan and recovery engine through P/Invoke and holds the static state that engine
 * callbacks share with the WPF pages. A quick scan runs DeletedRecovery, and a deep scan runs
 * StartDeepScanOnLogicalDisk. Callbacks registered through GetFilesFoldersQS, GetFilesFolders,
 * SectorCalculation and BufferCalculation carry nodes, sector progress and saving events back to
 * the UI. Deep-scan nodes are queued in pListOfNodeVectors and drained in batches by a worker
 * thread into the tree page. Saving sets the engine's options and then calls SavingNode, and a
 * rename prompt can be raised on the UI thread. Preview reads chunked data from a named pipe, then
 * takes a thumbnail from the engine and shows it scaled.
 */
using brireRo.Dialogs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Linq;
using System.Text;
using System.IO.Pipes;
using TreeView = System.Windows.Controls.TreeView;
using MessageBox = System.Windows.MessageBox;
using Label = System.Windows.Controls.Label;
using Image = System.Windows.Controls.Image;
using Application = System.Windows.Application;
using Stretch = System.Windows.Media.Stretch;

namespace brireRo
{
    public partial class Scan
    {
        public static string settinginFilepath;
        public static EvmeraSettingIniFile objSettingIniFile;
        public static string tempvalue;
        
        /// <summary>
        /// Two 32-bit halves, low part first, of the 64-bit file time that DosDateTimeToFileTime
        /// writes out.
        /// </summary>
        public struct UFILETIME
        {
            public uint dwLowDateTime;
            public uint dwHighDateTime;
        }
        /// <summary>
        /// The 64-bit file time goes in as a single ulong by reference, and the DOS date and time
        /// come back as separate 16-bit values.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        public static extern int FileTimeToDosDateTime(ref ulong fileTimeInfo, out ushort dateValue, out ushort TimeValue);
        [DllImport("kernel32.dll")]
        public static extern bool DosDateTimeToFileTime(ushort wFatDate, ushort wFatTime, out UFILETIME lpFileTime);
        
        /// <summary>
        /// SavingNodePath calls this last, after it has sent the file count, the existing-file
        /// option and the node-saved flags.
        /// </summary>
        [DllImport("RVProc.dll", EntryPoint = "SavingNode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SavingNode(IntPtr Currentaddress);
        
        /// <summary>
        /// Every path through the deep-scan progress callback ends with GotNode(true), including
        /// its exception path, and DeepScan also sends true once before the scan starts.
        /// </summary>
        [DllImport("RVProc.dll", EntryPoint = "GotNode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GotNode(bool bGotNode);
        
        [DllImport("RVProc.dll", EntryPoint = "ScanDrive", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ScanDrive();
        
        [DllImport("RVProc.dll", EntryPoint = "GetDeepScanCompleted", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetDeepScanCompleted();
        
        [DllImport("RVProc.dll", EntryPoint = "GetBreakSavingCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetBreakSavingCallback();
        
        /// <summary>
        /// No EntryPoint on the entries that use CharSet.Unicode, so the method name itself is
        /// looked up in the library.
        /// </summary>
        [DllImport("RVProc.dll", EntryPoint = "DinitializeQuickScan", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool DinitializeQuickScan();
        
        [DllImport("RVProc.dll", EntryPoint = "initialize", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool initialize();
        
        [DllImport("RVProc.dll", EntryPoint = "Dinitialize", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Dinitialize();
        
        [DllImport("RVProc.dll", EntryPoint = "get_version", CallingConvention = CallingConvention.Cdecl)]
        public static extern string get_version();
        
        [DllImport("RVProc.dll", EntryPoint = "ValidateEldos", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ValidateEldos([MarshalAs(UnmanagedType.LPWStr)]string strDriveName);
        
        /// <summary>
        /// QuicKScan and DeepScan both call this and GetPDObject before scanning, and they discard
        /// the returned pointers.
        /// </summary>
        [DllImport("RVProc.dll", EntryPoint = "GetDLLObject", CallingConvention = CallingConvention.Cdecl)]
        
        public static extern IntPtr GetDLLObject();
        
        [DllImport("RVProc.dll", EntryPoint = "GetPDObject", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetPDObject();
        
        /// <summary>
        /// A result above zero is the condition under which QuicKScan and DeepScan read the root
        /// nodes back from the engine.
        /// </summary>
        [DllImport("RVProc.dll", EntryPoint = "GetSectorSize", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetSectorSize();
        
        /// <summary>
        /// Fills the caller's EvmeraNODE in place through the reference, so the caller passes in a
        /// freshly constructed struct.
        /// </summary>
        [DllImport("RVProc.dll", EntryPoint = "GetRootNode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetRootNode(ref EvmeraNODE pRootNode);
        
        [DllImport("RVProc.dll", EntryPoint = "GetDisk", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetDisk(ref EvmeraNODE strNode);
        
        /// <summary>
        /// The quick-scan entry point; for the Recycle Bin it is called once for each drive's
        /// recycle folder.
        /// </summary>
        [DllImport("RVProc.dll", EntryPoint = "DeletedRecovery", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeletedRecovery([MarshalAs(UnmanagedType.LPWStr)]string strDriveName);
        
        /// <summary>
        /// DeepScan calls this only after ValidateEldos succeeds and after the sector callback
        /// thread and the remaining-time timer are started. Its bool result is not used.
        /// </summary>
        [DllImport("RVProc.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool StartDeepScanOnLogicalDisk([MarshalAs(UnmanagedType.LPWStr)]string strDriveName);
        
        /// <summary>
        /// Registers the deep-scan node callback; each call hands over a node pointer and a second
        /// pointer that the shown callback does not read.
        /// </summary>
        [DllImport("RVProc.dll", EntryPoint = "GetFilesFolders", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetFilesFolders(
        [MarshalAs(UnmanagedType.FunctionPtr)] ProgressCallback callbackPointer);
        
        /// <summary>
        /// The registered delegate only receives the current scanned location; see
        /// ScanningbufferCallback.
        /// </summary>
        [DllImport("RVProc.dll", EntryPoint = "SectorCalculation", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SectorCalculation([MarshalAs(UnmanagedType.FunctionPtr)] GetScanSectorCallback callbackPointer);
        
        /// <summary>
        /// Registers the saving callback built in SavingBufferCallback, which carries sector, file
        /// count, rename request, file name and node-saved state.
        /// </summary>
        [DllImport("RVProc.dll", EntryPoint = "BufferCalculation", CallingConvention = CallingConvention.Cdecl)]
        public static extern void BufferCalculation([MarshalAs(UnmanagedType.FunctionPtr)] GetSavingBufferCallback callbackPointer);
        
        [DllImport("RVProc.dll", EntryPoint = "UpdateBoolValue", CallingConvention = CallingConvention.Cdecl)]
        public static extern void UpdateBoolValue(bool tempValue);
        
        [DllImport("RVProc.dll", EntryPoint = "SetStartSector", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetStartSector(ulong nStartSector);
        
        [DllImport("RVProc.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SetDestinationPath([MarshalAs(UnmanagedType.LPWStr)] string strDestinationPath);
        
        [DllImport("RVProc.dll", EntryPoint = "SaveTree", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SaveTree();
        
        [DllImport("RVProc.dll", EntryPoint = "MarkAllQuickScan", CallingConvention = CallingConvention.Cdecl)]
        public static extern void MarkAllQuickScan(bool bQS);
        
        [DllImport("RVProc.dll", EntryPoint = "MarkAllDeepScan", CallingConvention = CallingConvention.Cdecl)]
        public static extern void MarkAllDeepScan(bool bDS);
        
        [DllImport("RVProc.dll", EntryPoint = "GetTotalSectors", CallingConvention = CallingConvention.Cdecl)]
        public static extern ulong GetTotalSectors();
        
        [DllImport("RVProc.dll", EntryPoint = "SetTotalFileCount", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetTotalFileCount(ulong n_filecount);
        
        /// <summary>
        /// Receives n_renamedialog, which starts at 1 and is set to 2 when a preview is running
        /// during saving and no rename dialog is shown.
        /// </summary>
        [DllImport("RVProc.dll", EntryPoint = "SavingAlreadyExistFileOption", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SavingAlreadyExistFileOption(short nExistingFileOption);
        
        [DllImport("RVProc.dll", EntryPoint = "SaveNodeCheck", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SaveNodeCheck(bool Saved);
        
        [DllImport("RVProc.dll", EntryPoint = "SetNodeSaved", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetNodeSaved(bool Saved);
        
        [DllImport("RVProc.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SetRenamedFile([MarshalAs(UnmanagedType.LPWStr)] string fileRenamed);
        
        [DllImport("RVProc.dll", EntryPoint = "StopSaving", CallingConvention = CallingConvention.Cdecl)]
        public static extern void StopSaving(bool bStopSaving);
        
        [DllImport("RVProc.dll", EntryPoint = "StopScanning", CallingConvention = CallingConvention.Cdecl)]
        public static extern void StopScanning(bool bStopScanning);
        
        [DllImport("RVProc.dll", EntryPoint = "SetPhysicalDiskNumber", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetPhysicalDiskNumber(uint nPhysicalDiskNumber);
        
        /// <summary>
        /// Quick-scan counterpart of GetFilesFolders; its callback receives only the node pointer.
        /// </summary>
        [DllImport("RVProc.dll", EntryPoint = "GetFilesFoldersQS", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetFilesFoldersQS(
        [MarshalAs(UnmanagedType.FunctionPtr)] ProgressCallbackQS callbackPointer);
        
        [DllImport("RVProc.dll", EntryPoint = "SectorCalculationQS", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SectorCalculationQS([MarshalAs(UnmanagedType.FunctionPtr)] GetScanSectorCallbackQS callbackPointer);
        
        [DllImport("RVProc.dll", EntryPoint = "GotNodeQS", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GotNodeQS(bool bGotNode);
        
        [DllImport("RVProc.dll", EntryPoint = "PauseResumeScanning", CallingConvention = CallingConvention.Cdecl)]
        public static extern void PauseResumeScanning(bool bPause);
        
        /// <summary>
        /// Callers send a custom path only when a special folder is selected; the Recycle Bin
        /// branch sends one per drive.
        /// </summary>
        [DllImport("RVProc.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SetCustomPath([MarshalAs(UnmanagedType.LPWStr)] string strDriveName);
        /*Open_Session*/
        [DllImport("RVProc.dll",CharSet=CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool ReadRecoverySession([MarshalAs(UnmanagedType.LPWStr)] string OpenSessionPath);
        /*Save_Session*/
        [DllImport("RVProc.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool SaveRecoverySession([MarshalAs(UnmanagedType.LPWStr)] string SaveSessionPath);
        
        [DllImport("RVProc.dll", EntryPoint = "SetDeviceType", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetDeviceType(uint nDeviceType);
        
        /// <summary>
        /// The lower-case library name resolves to the same module as RVProc.dll because Windows
        /// file names are not case-sensitive.
        /// </summary>
        [DllImport("rvproc.dll", EntryPoint = "ConnectDisconnectPipe", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ConnectDisconnectPipe(bool bConnectPipe);
        
        /// <summary>
        /// Declared with CharSet.Ansi, but it takes a raw node pointer, so no string is marshalled.
        /// </summary>
        [DllImport("rvproc.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendFileForPreview(IntPtr pNode);
        
        [DllImport("RVProc.dll", EntryPoint = "GetQuickRootNode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetQuickRootNode(ref EvmeraNODE pQuickRootNode);
        
        [DllImport("RVProc.dll", EntryPoint = "GetDeepRootNode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetDeepRootNode(ref EvmeraNODE pDeepRootNode);
        
        [DllImport("RVProc.dll", EntryPoint = "ReleaseTree", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ReleaseTree(bool bReleaseTree);
        
        [DllImport("RVProc.dll", EntryPoint = "ResetSavingValues", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ResetSavingValues();
        
        [DllImport("RVProc.dll", EntryPoint = "GetNodeSaved", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetNodeSaved();
        
        [DllImport("RVProc.dll", EntryPoint = "SetNULLforLP", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetNULLforLP(bool bLPSetNULL);
        
        [DllImport("RVProc.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetOrganizingFilesFolders();
        
        [DllImport("RVProc.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetReadFailureIssues();
        
        [DllImport("RVProc.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ResetReadFailureIssues();
        
        [DllImport("RVProc.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetDiskFailureIssues();
        
        [DllImport("RVProc.dll", EntryPoint = "GetDeletedRootNode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetDeletedRootNode(ref EvmeraNODE pDeletedRootNode);
        
        /// <summary>
        /// The marshaller turns the returned wide-character pointer into a managed string.
        /// </summary>
        [DllImport("RVProc.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.LPWStr)]
        public static extern string GetScannedPath();

        /// <summary>
        /// Frees the buffer that GetThumbnail filled; receivemessage copies the bytes out between
        /// the two calls.
        /// </summary>
        [DllImport("rvproc.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeleteThumbnail(ref RawImage img);

        // Thumbnail generation
        [DllImport("rvproc.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetThumbnail(ref RawImage img);

        /// <summary>
        /// Pack 1 with explicit offsets puts the bitmap pointer directly after the 4-byte size at
        /// offset 4, with no padding between them.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        public struct RawImage
        {
            [FieldOffset(0)] public uint nsize;
            [FieldOffset(4)] public IntPtr pBitmap;
        }
        
        [DllImport("RVProc.dll", EntryPoint = "SetStopSavingCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetStopSavingCallback(bool bstopsavingcallback);

        
        //pipe
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            /// <summary>
            /// lpData is marshalled as a null-terminated ANSI string, and cbData holds its byte
            /// count as a separate field.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        /// <summary>
        /// These four fields are overwritten by the saving callback with the engine's latest
        /// sector, file count, rename request and node-saved values.
        /// </summary>
        public static bool eachnodesaved = false;
        public static bool Dll_UI_renameDLG = false;
        public static ulong Dll_UI_Filecount = 0;
        public static ulong Dll_UI_sectorno = 0;
        /// <summary>
        /// The last node pointer accepted by either scan callback; a callback that repeats the same
        /// pointer is treated as a duplicate and ignored.
        /// </summary>
        public static IntPtr tempNode = IntPtr.Zero;

        /// <summary>
        /// True while QuicKScan or DeepScan is driving the engine, false once the scan call
        /// returns; ReleaseImageBuffer also clears it.
        /// </summary>
        public static bool ds_Pipe = false;

        public static string _dynamicnodeName = "";

        /// <summary>
        /// Total from GetTotalSectors at deep-scan start; the sector callbacks keep
        /// b_CurrentSecotrsize updated against it.
        /// </summary>
        public static ulong b_TotalSectorSize = 0;
        public static ulong b_CurrentSecotrsize = 0;
        private sealed class ImageBufferState
        {
            public char[] ImageBuffer;
            /// <summary>
            /// The buffer must hold at least four chars. When the first four are all '0' it only
            /// waits 100 ms; otherwise it waits, zeroes the whole buffer, sets imageLoad and clears
            /// ds_Pipe.
            /// </summary>
            internal void ReleaseImageBuffer()
            {
                 if (ImageBuffer[0].Equals('0') && ImageBuffer[1].Equals('0') && ImageBuffer[2].Equals('0') && ImageBuffer[3].Equals('0'))
                {
                    Thread.Sleep(100);
                }
                else
                {
                    Thread.Sleep(100);
                    Array.Clear(ImageBuffer, 0, ImageBuffer.Length);
                    imageLoad = true;
                    ds_Pipe = false;
                }
            }
        }

        private sealed class PreviewBitmap
        {
            public Bitmap bmp;
            /// <summary>
            /// Assigns to a WPF control, so it has to run on the dispatcher thread; the bitmap is
            /// converted through BitmapToImageSource.
            /// </summary>
            internal void ShowPreview()
            {
                EvmeraGlobal.Preview_Window.SelectedImage.Source = BitmapToImageSource(bmp);
            }
        }

        public static ulong ns_filecount = 0;
        public static ulong n_tempSectorno = 0;
        public static ulong ns_totalfilesize = 0;
        /// <summary>
        /// Existing-file option sent to the engine, 1 by default; the saving callback changes it to
        /// 2 when it skips the rename dialog.
        /// </summary>
        public static short n_renamedialog = 1;
        /// <summary>
        /// Name sent back with SetRenamedFile after a rename prompt; the saving callback sends its
        /// current value.
        /// </summary>
        public static string renamedfile = "";
        /// <summary>
        /// Set before a rename prompt is handled and cleared after the answer is sent, so
        /// overlapping saving callbacks raise at most one dialog.
        /// </summary>
        public static bool renamePromptOpen = false;

        /// <summary>
        /// The order matters to the engine's state: the count and existing-file option are set
        /// first, SaveNodeCheck(true) and SetNodeSaved(false) reset the per-node saved flags, and
        /// only then does SavingNode start on the given node.
        /// </summary>
        public static void SavingNodePath(IntPtr TempCurrentAddress, ulong n_filecount)
        {
            SetTotalFileCount(n_filecount);
            SavingAlreadyExistFileOption(n_renamedialog);
            SaveNodeCheck(true);
            SetNodeSaved(false);
            Scan.SavingNode(TempCurrentAddress);
        }

        /**** For Full SaveTree ****/
        public static ulong QuickScanFilecount = 0;
        /// <summary>
        /// Counters and flags for saving the full tree; QuickScanFilecount is incremented by the
        /// quick-scan callback for each real node it receives.
        /// </summary>
        public static ulong DeepScanFilecount = 0;
        public static ulong TotalScanFilecount = 0;
        public static ulong QuickScanFileSize = 0;
        public static ulong DeepScanFileSize = 0;
        public static bool QuickScanFullCheck = false;
        public static bool DeepScanFullCheck = false;
        public static bool WholeDriveCheck = false;
        public static bool SelectedNodeCheck = false;
        public static ulong SelectedFilesSize = 0;
        public static ulong SelectedFileCount = 0;
        public static ulong CurrentFileSizetoSave = 0;

        /* Using to close small top window and update top node fullsize */
        public static bool g_bCloseWindow = false; 
        /// <summary>
        /// Set to true by the quick-scan callback when the first real node arrives, and not reset
        /// in the code shown here.
        /// </summary>
        public static bool QuickScanFullSize = false;
        public static bool imageLoad = false;

        public static ulong SelectedFileCounttoCore = 0;

        public static void SavingFullTree(bool bQS, bool bDS, ulong filecount)
        {
        }

        /// <summary>
        /// Forwards the destination folder to the engine; it must be set before saving starts.
        /// </summary>
        public static void Savingpath(string SavingPath)
        {
            SetDestinationPath(SavingPath);
        }

        public static void MinimizeFootprint()
        {
        }

        /// <summary>
        /// Builds the saving callback, keeps it in a static field and registers it. The callback
        /// updates the Dll_UI fields and, when a rename is requested, blocks the engine's calling
        /// thread on the UI thread until the user has answered.
        /// </summary>
        public static void SavingBufferCallback()
        {
            GetSavingBufferCallback SBBcallback = (sectorno, nFilecount, nrenameDialog, nfilename, dll_NodeSaved) =>
            {
                // Acts when the sector differs from the last one answered, when a rename is
                // requested, or when nothing has been answered yet (n_tempSectorno is 0), and only
                // while saving is not cancelled. For example, with n_tempSectorno at 500, a call
                // for sector 500 with no rename is ignored, while a call for 520 updates the
                // fields.
                if ((n_tempSectorno != sectorno || nrenameDialog || n_tempSectorno == 0) && !EvmeraGlobal.TreePagexaml.b_SavingCancel)
                {
                    Dll_UI_Filecount = nFilecount;
                    Dll_UI_sectorno = sectorno;
                    eachnodesaved = dll_NodeSaved;
                    Dll_UI_renameDLG = nrenameDialog;
                    // The renamePromptOpen flag makes sure only one rename prompt is handled at a time.
                    // It is cleared again only after the answer has been passed back to the
                    // engine.
                    if (nrenameDialog && renamePromptOpen == false)
                    {
                        renamePromptOpen = true;
                        // Dispatcher.Invoke is synchronous, so the engine thread that called back
                        // waits until the dialog has closed and the option and new name have been
                        // sent.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (!EvmeraGlobal.bSavingPreviewing)
                            {
                                EvmeraGlobal.BorderLogoDB = new BorderLogo("File_Rename");
                                EvmeraGlobal.BorderLogoDB.Nameupdation(nfilename);
                                EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                                EvmeraGlobal.BorderLogoDB.Topmost = true;
                                EvmeraGlobal.BorderLogoDB.Activate();
                                EvmeraGlobal.BorderLogoDB.ShowDialog();
                                EvmeraGlobal.szMessage = "Saving_Recovery_Files";
                            }
                            else
                            {
                                // While a preview runs during saving, no dialog is shown and
                                // option 2 is sent instead.
                                n_renamedialog = 2;
                            }
                            SavingAlreadyExistFileOption(n_renamedialog);
                            SetRenamedFile(renamedfile);
                            // Records the sector that was answered, so further callbacks for the
                            // same sector without a rename request are skipped.
                            n_tempSectorno = sectorno;
                            renamePromptOpen = false;
                        }
                        ));
                    }
                }
            };
            // The engine keeps this callback and calls it later while saving, so a static field
            // holds it and the collector cannot free it first.
            savingBufferCallback = SBBcallback;
            BufferCalculation(SBBcallback);
        }

        /* Scanning Pipe */
        public static void ScanningQuickScanNamedPipe()
        {            
        }
        /// <summary>
        /// DeepScan runs this on its own thread. The callback only stores the engine's scanned
        /// location in b_CurrentSecotrsize, which the progress display reads.
        /// </summary>
        public static void ScanningbufferCallback()
        {
            GetScanSectorCallback SBbcallback = (ullScannedCurrentLocation) =>
            {
                b_CurrentSecotrsize = ullScannedCurrentLocation;
            };
            // The engine calls it after this thread has returned: a static field keeps it alive.
            sectorCallback = SBbcallback;
            SectorCalculation(SBbcallback);
        }

        public static void ScanningbufferCallbackQS()
        {
            // The second argument, the total sector count, is not used; only the current location
            // is stored.
            GetScanSectorCallbackQS SBbcallback = (ullScannedCurrentLocation, ullTotalSectors) =>
            {
                b_CurrentSecotrsize = ullScannedCurrentLocation;
            };
            sectorCallbackQS = SBbcallback;
            SectorCalculationQS(SBbcallback);
        }

        /// <summary>
        /// Each registration method overwrites its field, so only the latest delegate of each kind
        /// stays referenced.
        /// </summary>
        static GetSavingBufferCallback savingBufferCallback;
        static GetScanSectorCallback sectorCallback;
        static GetScanSectorCallbackQS sectorCallbackQS;

        /* Quick Scan Method of Dll call back */
        public static void QuickScanCallBackUpdate()
        {
            try
            {
                // On each call, GotNodeQS(false) is sent first. A node that is not null and
                // differs from the previous one is read as an EvmeraNODE, and its name decides
                // whether it is a real node or a progress marker.
                ProgressCallbackQS progressCallback = (strNode) =>
                {
                    GotNodeQS(false);

                    /* Check for duplicate nodes */
                    if (strNode != IntPtr.Zero && tempNode != strNode)
                    {
                        tempNode = strNode;
                        try
                        {
                            EvmeraNODE PtrNode = (EvmeraNODE)Marshal.PtrToStructure(tempNode, typeof(EvmeraNODE));
                            // PtrToStringAuto reads the name as a Unicode string on Windows.
                            string StrNode = Marshal.PtrToStringAuto(PtrNode.pwcName);
                            // Nodes named "EVMERA-WAIT" carry only a sector progress update.
                            // They are acknowledged but neither counted nor added to the tree.
                            if (StrNode != "EVMERA-WAIT")
                            {
                                if (!QuickScanFullSize)
                                {
                                    QuickScanFullSize = true;
                                }

                                // The count includes only real nodes; markers and duplicate
                                // pointers are not counted.
                                QuickScanFilecount++;
                                /* Send Received Node for Converting into Preson */
                                EvmeraGlobal.TreePagexaml.NodetoPersonQuickScan(PtrNode, StrNode, strNode);
                                // The node is handed on and then GotNodeQS(true) signals that this
                                // node has been taken.
                                PtrNode = new EvmeraNODE();
                                GotNodeQS(true);
                            }

                            if (StrNode == "EVMERA-WAIT")
                            {
                                /* Received Node is Sector update node */
                                GotNodeQS(true);
                            }
                        }
                        catch (Exception cbEx)
                        {
                        }
                    }
                };
                GetFilesFoldersQS(progressCallback);
            }
            catch (Exception CassbackEx)
            {
            }
        }
        /*Node vector process */
        public static void ProcessNodeVector(IntPtr strNode)
        {
            if (strNode != IntPtr.Zero)
            {
                try
                {
                    EvmeraGlobal.PNV_PtrNode = (EvmeraNODE)Marshal.PtrToStructure(strNode, typeof(EvmeraNODE));
                    // While GotLostPartitionStatictree is set, the node is read but not added to
                    // the tree.
                    if (!EvmeraGlobal.GotLostPartitionStatictree)
                    {
                        EvmeraGlobal.PNV_StrNode = Marshal.PtrToStringAuto(EvmeraGlobal.PNV_PtrNode.pwcName);
                        // A node whose name pointer yields null is skipped.
                        if (EvmeraGlobal.PNV_StrNode != null) EvmeraGlobal.TreePagexaml.NodetoPerson(EvmeraGlobal.PNV_PtrNode, EvmeraGlobal.PNV_StrNode, strNode);
                        EvmeraGlobal.PNV_PtrNode = new EvmeraNODE();
                    }
                }
                catch (Exception) { }
            }
        }
        /* Deep Scan Method of Dll call back */
        public static void DeepScanCallBackUpdate()
        {
            // Clears any queue left from an earlier scan, starts the worker that drains it, and
            // then registers the node callback. The callback only queues pointers, so the engine's
            // thread is not held while the tree is built.
            try
            {
                /* Clear List of Node Vector if nodes not processed */
                if (pListOfNodeVectors.Count > 0)
                    pListOfNodeVectors.RemoveRange(0, pListOfNodeVectors.Count);
                // Starts a new worker on each call; its loop ends only when bAbortScan or
                // bDeepCompleted is set.
                Thread nodeVectorThread = new Thread(new ThreadStart(StartProcessingListOfNodeVector));
                nodeVectorThread.Start();
                ProgressCallback progressCallback = (strNode, cb_LPStaticTree) =>
                {
                    try
                    {
                        // While paused, the callback sleeps in 50 ms steps on the engine's thread.
                        // It leaves the loop on resume, or on abort or completion, in which case
                        // the queue is emptied first.
                        while (EvmeraGlobal.PauseClick)
                        {
                            if (EvmeraGlobal.bAbortScan || EvmeraGlobal.bDeepCompleted)
                            {
                                lock (pListOfNodeVectors) pListOfNodeVectors.RemoveRange(0, pListOfNodeVectors.Count);
                                break;
                            }
                            Thread.Sleep(50);
                        }
                        /* Check for duplicate nodes */
                        if (tempNode != strNode)
                        {
                            // Only a new, non-null pointer is queued; a repeat of the last pointer
                            // is dropped, but GotNode(true) is still sent.
                            tempNode = strNode;
                            if (tempNode != IntPtr.Zero)
                            {
                                // The consumer thread reads and removes entries at the same time,
                                // so every use of the list while both run takes its lock.
                                lock (pListOfNodeVectors) pListOfNodeVectors.Add(strNode);
                            }
                        }
                        GotNode(true);
                    }
                    catch (Exception CassbackEx)
                    {
                        GotNode(true);
                    }
                };
                GetFilesFolders(progressCallback);
            }
            catch (Exception CassbackEx)
            {
                GotNode(true);
            }
        }

        /// <summary>
        /// Drains the queue in batches of at most 5000 nodes. A batch is taken only when more than
        /// two nodes are waiting, so one or two stragglers wait until more arrive. Processed
        /// entries are removed from the front after each batch.
        /// </summary>
        private static void StartProcessingListOfNodeVector()
        {
            int Count = 0;
            uint batchCount = 0;
            bool bFirstBatch = true;
            while (true)
            {
                try
                {
                    // Same pause wait as the callback: it sleeps while paused and empties the
                    // queue if an abort or completion arrives during the pause.
                    while (EvmeraGlobal.PauseClick)
                    {
                        if (EvmeraGlobal.bAbortScan || EvmeraGlobal.bDeepCompleted)
                        {
                            lock (pListOfNodeVectors) pListOfNodeVectors.RemoveRange(0, pListOfNodeVectors.Count);
                            break;
                        }
                        Thread.Sleep(50);
                    }
                    if (EvmeraGlobal.bAbortScan || EvmeraGlobal.bDeepCompleted)
                    {
                        break;
                    }
                    // For example, 12000 queued nodes give a batch of 5000 on this pass, while 7
                    // queued nodes give a batch of 7.
                    if (pListOfNodeVectors.Count >= 5000)
                    {
                        batchCount = 5000;
                    }
                    else
                    {
                        batchCount = (uint)pListOfNodeVectors.Count;
                    }
                    if (bNodeVectorProcessCompleted == true)
                    {
                        // Clearing bNodeVectorProcessCompleted marks a batch in progress; it is
                        // set back to true after the batch, and also after an exception.
                        if (batchCount > 2)
                        {
                            bNodeVectorProcessCompleted = false;
                            for (int i = 0; i < (int)batchCount; i++)
                            {
                                IntPtr queued;
                                // Entries are read by index from the front and removed together
                                // after the loop, so nodes the callback appends at the end do not
                                // shift the indexes in use.
                                lock (pListOfNodeVectors) queued = pListOfNodeVectors[i];
                                ProcessNodeVector(queued);
                                Count++;
                                // When paused mid-batch the loop stops early; Count then holds
                                // only the nodes done, so RemoveRange removes exactly those and
                                // the rest stay queued.
                                if (EvmeraGlobal.PauseClick)
                                {
                                    break;
                                }
                            }
                            if (Count != 0)
                            {
                                lock (pListOfNodeVectors) pListOfNodeVectors.RemoveRange(0, Count);
                                // bFirstBatch makes this block run once, after the first batch. It
                                // resets the abort, pause and home state and starts the deep-scan
                                // percentage timer with a 10 s tick.
                                if (bFirstBatch == true)
                                {
                                    bFirstBatch = false;
                                    g_bCloseWindow = false;
                                    EvmeraGlobal.HomeButtonClicked = false;
                                    EvmeraGlobal.bAbortScan = false;
                                    EvmeraGlobal.PauseClick = false;
                                    // The handler is attached only once per worker because this
                                    // block runs only on its first batch.
                                    EvmeraGlobal.TreePagexaml.PercentageDeepTimer.Interval = TimeSpan.FromSeconds(10);
                                    EvmeraGlobal.TreePagexaml.PercentageDeepTimer.Tick += EvmeraGlobal.TreePagexaml.percentageshowingDeepScan;
                                    EvmeraGlobal.TreePagexaml.PercentageDeepTimer.Start();
                                }
                                Count = 0;
                            }
                        }
                    }
                    bNodeVectorProcessCompleted = true;
                }
                catch (Exception) { bNodeVectorProcessCompleted = true; }
            }
        }

        /// <summary>
        /// Queue of raw node pointers: the deep-scan callback appends them and the worker thread
        /// reads and removes them. Shown accesses that change entries take the list's lock.
        /// </summary>
        public static List<IntPtr> pListOfNodeVectors = new List<IntPtr>();
        public static bool bNodeVectorProcessCompleted = true;
        public static Thread threadNodeVector = null;
        public static int threadNodeVectorCount = 0;

        public static void check()
        {
            EvmeraGlobal.TreePagexaml.stopgiff();
        }

        /// <summary>
        /// Runs the quick, deleted-file scan and, if the engine reports a sector size above zero,
        /// stores the root and deleted roots in EvmeraGlobal, with nQSCount taken from the root's
        /// file count. Exceptions are swallowed, leaving the globals unchanged.
        /// </summary>
        public static void QuicKScan(string tempdriveName)
        {
            EvmeraNODE RootNode;
            EvmeraNODE DeletedNode;
            RootNode = new EvmeraNODE();
            DeletedNode = new EvmeraNODE();
            try
            {
                GetDLLObject();
                GetPDObject();
                ds_Pipe = true;
                if (EvmeraGlobal.SelectedSpecialFolder == "Recycle Bin")
                {
                    string s = "";
                    // Scans drive items up to Count minus 4 and stops at the first with no drive
                    // type. For example, with 6 items only indices 0 and 1 are looked at, and each
                    // gets its drive name plus \$Recycle.Bin as the custom path before
                    // DeletedRecovery.
                    for (int i=0; i < EvmeraGlobal.mainWindow.DriveListItems.Count - 4;i++)
                    {
                        if (EvmeraGlobal.mainWindow.DriveListItems[i].Drivetype == null || EvmeraGlobal.mainWindow.DriveListItems[i].Drivetype == "")
                        {
                            break;
                        }
                        s = EvmeraGlobal.mainWindow.DriveListItems[i].DriveName + @"\$Recycle.Bin";
                        SetCustomPath(s);
                        DeletedRecovery(s);
                }
            }
                else
                {
                    if (EvmeraGlobal.SelectedSpecialFolder.Length > 0)
                        SetCustomPath(tempdriveName);
                    DeletedRecovery(tempdriveName);
                }
                // Cleared after the engine call returns, before the results are read.
                ds_Pipe = false;
                int SectorSize = GetSectorSize();

                if (SectorSize > 0)
                {
                    GetDeletedRootNode(ref DeletedNode);
                    GetRootNode(ref RootNode);
                    EvmeraGlobal.nQSCount = RootNode.ullFilesCount;
                    EvmeraGlobal.Commontree = RootNode;
                    EvmeraGlobal.DeletedTree = DeletedNode;
                    RootNode = new EvmeraNODE();
                    DeletedNode= new EvmeraNODE();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// DeepScan starts this on its own thread. It closes any rename dialog, then shows either
        /// the aborted dialog or the completed state. Each Invoke blocks this thread until its
        /// dialog is closed, because ShowDialog is modal.
        /// </summary>
        public static void CallOrgGif()
        {
            if (EvmeraGlobal.BorderLogoDB != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    EvmeraGlobal.BorderLogoDB.Close();
                    EvmeraGlobal.BorderLogoDB = null;
                }));
            }
            if (EvmeraGlobal.bAbortScan)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    EvmeraGlobal.pleasewaitDialog = new PleaseWait("Scan_Aborted");
                    EvmeraGlobal.pleasewaitDialog.Owner = EvmeraGlobal.mainWindow;
                    EvmeraGlobal.pleasewaitDialog.ShowDialog();
                }));
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    EvmeraGlobal.TreePagexaml.percentageLabel.Visibility = Visibility.Hidden;
                    EvmeraGlobal.TreePagexaml.percentageLabel1.Visibility = Visibility.Hidden;
                    BitmapImage bitmappercentage = new BitmapImage();
                    bitmappercentage.BeginInit();
                    bitmappercentage.UriSource = new Uri("pack://application:,,,/Images/Scan Completed.png");
                    bitmappercentage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmappercentage.EndInit();
                    EvmeraGlobal.TreePagexaml.ScanAborted.Source = bitmappercentage;
                    EvmeraGlobal.TreePagexaml.ScanAborted.Visibility = Visibility.Visible;
                    EvmeraGlobal.TreePagexaml.OuterEllipse.Visibility = Visibility.Hidden;
                    EvmeraGlobal.TreePagexaml.TreePageProgress.Visibility = Visibility.Hidden;
                    EvmeraGlobal.pleasewaitDialog = new PleaseWait("Scan_Completed");
                    EvmeraGlobal.pleasewaitDialog.Owner = EvmeraGlobal.mainWindow;
                    EvmeraGlobal.pleasewaitDialog.ShowDialog();
                }));
            }
        }
        
        
        public static bool DeepScan(string tempdriveName)
        {
            // A stop request before starting marks the scan as aborted and returns at once without
            // calling the engine.
            if (EvmeraGlobal.StopClick)
            {
                EvmeraGlobal.bAbortScan = true;
                return true;
            }
            // Runs the deep scan and returns true on every path, including when an exception is
            // swallowed.
            EvmeraNODE RootNode = new EvmeraNODE();
            try
            {
                if (EvmeraGlobal.PhysicalDriveScan)
                {
                    Thread.Sleep(500);
                }
                GetDLLObject();
                GetPDObject();
                ds_Pipe = true;
                // Validation uses at most the first two characters: "C:\" becomes "C:" and "C"
                // stays "C". An empty name throws in Substring, which the catch below absorbs.
                int tDrivelength = 1;
                if (tempdriveName.Length >= 2)
                    tDrivelength = 2;
                else
                    tDrivelength = 1;
                Thread.Sleep(10);
                if (ValidateEldos(tempdriveName.Substring(0, tDrivelength)))
                {
                    Thread.Sleep(10);
                    b_TotalSectorSize = GetTotalSectors();
                    if (EvmeraGlobal.Scanningbufferthread != null)
                    {
                        // Any earlier sector thread is aborted and replaced, so one registration
                        // thread is started per scan.
                        EvmeraGlobal.Scanningbufferthread.Abort();
                        EvmeraGlobal.Scanningbufferthread = null;
                    }
                    EvmeraGlobal.Scanningbufferthread = new Thread(() => ScanningbufferCallback());
                    EvmeraGlobal.Scanningbufferthread.Start();
                    GotNode(true);
                    // The remaining-time timer ticks every 10 s while the engine scans, and it is
                    // stopped once the scan call returns.
                    EvmeraGlobal.TreePagexaml.dtRemaining.Interval = TimeSpan.FromSeconds(10);
                    EvmeraGlobal.TreePagexaml.dtRemaining.Tick += EvmeraGlobal.TreePagexaml.dtTickerRemaining;
                    EvmeraGlobal.TreePagexaml.dtRemaining.Start();
                    if (EvmeraGlobal.SelectedSpecialFolder.Length > 0)
                        SetCustomPath(tempdriveName);
                    StartDeepScanOnLogicalDisk(tempdriveName);
                }
                // This also runs when validation fails, so the UI shows zero time remaining and
                // 100% either way.
                EvmeraGlobal.TreePagexaml.dtRemaining.Stop();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    EvmeraGlobal.TreePagexaml.RemainingTime.Text = "00:00:00";
                    if (EvmeraGlobal.ScanningPageObj != null)
                        EvmeraGlobal.ScanningPageObj.ScanningRemainingTime.Text = "00:00:00";
                }));
                ds_Pipe = false;
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (EvmeraGlobal.TreePagexaml != null)
                    {
                        EvmeraGlobal.TreePagexaml.percentage.Text = "100%";
                        EvmeraGlobal.TreePagexaml.percentageTB.Margin = new Thickness(-3, 0, 0, 0);
                        EvmeraGlobal.TreePagexaml.percentageTB1.Margin = new Thickness(18, 0, 0, 0);
                        if (EvmeraGlobal.ScanningPageObj != null)
                        {
                            EvmeraGlobal.ScanningPageObj.Scanpercentage.Text = "100";
                            EvmeraGlobal.ScanningPageObj.ScanpercentageTB.Margin = new Thickness(0);
                            EvmeraGlobal.ScanningPageObj.ScanpercentageTB1.Margin = new Thickness(11, 0, 0, 0);
                        }
                    }
                }));
                int SectorSize = GetSectorSize();
                if (SectorSize > 0)
                {
                    GetRootNode(ref RootNode);
                    GetDeepScanCompleted();
                    // The organizing dialog is started at most once, and only when no please-wait
                    // dialog is open and the engine reports it is organizing files.
                    if (GetOrganizingFilesFolders() && EvmeraGlobal.pleasewaitDialog == null && !EvmeraGlobal.bOrgShow)
                    {
                        EvmeraGlobal.bOrgShow = true;
                        new Thread(CallOrgGif).Start();
                    }
                    EvmeraGlobal.Commontree = RootNode;
                    unsafe
                    {
                        // When the root has a next node, that node replaces the root as the common
                        // tree.
                        IntPtr Next = (IntPtr)RootNode.pNext;
                        if (Next != IntPtr.Zero)
                        {
                            EvmeraNODE NextNode = (EvmeraNODE)Marshal.PtrToStructure(Next, typeof(EvmeraNODE));
                            EvmeraGlobal.Commontree = NextNode;
                        }
                    }
                    Thread.Sleep(2000);
                }
            }
            catch (Exception) { }
            return true;
        }

        /// <summary>
        /// Returns null for null, empty or undecodable data. OnLoad decodes during EndInit, so the
        /// stream can be disposed right after, and Freeze makes the image usable from other
        /// threads.
        /// </summary>
        public static BitmapImage LoadImage(byte[] imageData)
        {
            if (imageData == null || imageData.Length == 0)
                return null;
            BitmapImage image = new BitmapImage();
            try
            {
                using (MemoryStream mem = new MemoryStream(imageData))
                {
                    mem.Position = 0;
                    image.BeginInit();
                    image.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.UriSource = null;
                    image.StreamSource = mem;
                    image.EndInit();
                }
                image.Freeze();
                // Large images are shrunk to fit while small ones show at their own size. For
                // example, 800 x 300 is wider than 650 and gets Uniform, while 400 x 300 gets
                // None. Setting Stretch on the preview control needs the UI thread.
                if (image.Height > 320 || image.Width > 650)
                {
                    EvmeraGlobal.Preview_Window.SelectedImage.Stretch = Stretch.Uniform;
                }
                else
                {
                    EvmeraGlobal.Preview_Window.SelectedImage.Stretch = Stretch.None;
                }
            }
            catch (Exception)
            {
                return null;
            }
            return image;
        }

        /// <summary>
        /// Connects to a local inbound pipe, reads a 4-char chunk count, then reads the data in
        /// 16384-char chunks. Afterwards it takes a thumbnail from the engine, scales it to 200 x
        /// 200 and shows it in the preview window. Errors end the method silently.
        /// </summary>
        public static void receivemessage(string FileType)
        { 
            try
            {   
                ImageBufferState bufferState = new ImageBufferState();

                char[] noOfBuffers = new char[4];
                byte[] copy = new byte[4];
                NamedPipeClientStream pipeClient =
                        new NamedPipeClientStream(".", "ysrs-2021-HyperPipe", PipeDirection.In);
                pipeClient.Connect();

                int iOffset = 0;
                using (StreamReader sr = new StreamReader(pipeClient, System.Text.Encoding.Default))
                {

                sr.Read(noOfBuffers, 0, 4);
                // The four chars are turned back into bytes with the default encoding and read as
                // a 32-bit integer in the machine's byte order.
                copy = Encoding.Default.GetBytes(noOfBuffers);
                int no = BitConverter.ToInt32(copy, 0);
                // Counts from -1 up to int.MaxValue / 16384 are accepted, so multiplying by 16384
                // cannot overflow an int.
                if (no < -1 || no > int.MaxValue / 16384)
                    return;
                // A count of 0 is treated like 1, so 0 gives 16384 and 3 gives 49152, while -1
                // gives 0 and no chunk is read.
                int bufferLength = (no > 0 ? no : no + 1) * 16384;
                // The buffer starts at one chunk at most and grows as chunks arrive.
                bufferState.ImageBuffer = new char[Math.Min(bufferLength, 16384)];
                for (int i = 0; i < bufferLength / 16384; i++)
                {
                    // Growth doubles the buffer but never past bufferLength. For example, with
                    // 49152 it goes from 16384 to 32768, then to 49152 rather than 65536.
                    if (iOffset + 16384 > bufferState.ImageBuffer.Length && bufferState.ImageBuffer.Length < bufferLength)
                    {
                        long grown = Math.Max((long)bufferState.ImageBuffer.Length * 2, (long)iOffset + 16384);
                        Array.Resize(ref bufferState.ImageBuffer, (int)Math.Min(grown, (long)bufferLength));
                    }
                    int read = sr.Read(bufferState.ImageBuffer, iOffset, 16384);
                    if (read == 0)
                        break;
                    // A chunk that begins with REMO-END ends the transfer early; a read returning
                    // zero also ends it.
                    if (bufferState.ImageBuffer[iOffset] == 'R' && bufferState.ImageBuffer[(iOffset) + 1] == 'E' && bufferState.ImageBuffer[(iOffset) + 2] == 'M' && bufferState.ImageBuffer[(iOffset) + 3] == 'O' && bufferState.ImageBuffer[(iOffset) + 4] == '-' && bufferState.ImageBuffer[(iOffset) + 5] == 'E' && bufferState.ImageBuffer[(iOffset) + 6] == 'N' && bufferState.ImageBuffer[(iOffset) + 7] == 'D')
                    {
                        //interrupted buffer sent
                        break;
                    }
                        iOffset += 16384;
                    }

                    byte[] imageBytes;
                    RawImage Thumbnail ;
                    Thumbnail = new RawImage();
                    GetThumbnail(ref Thumbnail);
                    // The bytes are copied out of the engine's buffer before DeleteThumbnail frees
                    // it.
                    imageBytes = new byte[Thumbnail.nsize];
                    Marshal.Copy(Thumbnail.pBitmap, imageBytes, 0, (int)Thumbnail.nsize);
                    DeleteThumbnail(ref Thumbnail);
                    byte[] thumbnailBytes = MakeThumbnail(imageBytes, 200, 200);

                    // BeginInvoke queues the update on the UI thread without waiting for it.
                    Application.Current.Dispatcher.BeginInvoke((Action)(()=> {
                        EvmeraGlobal.Preview_Window.SelectedImage.Source = ImageFromBuffer(thumbnailBytes); 
                    })); 
                }
            }
            catch (Exception ex)
            {
                
            }
        }

        public static System.Drawing.Image byteArrayToImage(byte[] bytesArr)
        {
            // GDI+ reads the stream for the image's whole life, so it is not disposed here.
            MemoryStream memstr = new MemoryStream(bytesArr);
            System.Drawing.Image img = System.Drawing.Image.FromStream(memstr);
            return img;
        }

        /// <summary>
        /// Returns the image scaled to fit width x height with its proportions kept, encoded as
        /// PNG. Bytes that are not an image give null.
        /// </summary>
        public static byte[] MakeThumbnail(byte[] image, int width, int height)
        {
            // Any image GDI+ can read is accepted; the result is always PNG, whatever the input
            // format.
            try
            {
                using (MemoryStream input = new MemoryStream(image))
                using (System.Drawing.Image source = System.Drawing.Image.FromStream(input))
                {
                    // The smaller ratio keeps the proportions, and small images are enlarged as
                    // well. For example, 800 x 600 into 200 x 200 gives scale 0.25 and 200 x 150,
                    // while 50 x 40 gives scale 4 and 200 x 160.
                    double scale = Math.Min((double)width / source.Width, (double)height / source.Height);
                    // The minimum of 1 keeps very thin images valid; for example, 2000 x 1 scales
                    // to 200 x 0.1, which becomes 200 x 1.
                    int thumbWidth = Math.Max(1, (int)(source.Width * scale));
                    int thumbHeight = Math.Max(1, (int)(source.Height * scale));
                    using (Bitmap thumb = new Bitmap(thumbWidth, thumbHeight))
                    {
                        using (Graphics graphics = Graphics.FromImage(thumb))
                        {
                            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            graphics.DrawImage(source, 0, 0, thumbWidth, thumbHeight);
                        }
                        using (MemoryStream output = new MemoryStream())
                        {
                            thumb.Save(output, ImageFormat.Png);
                            return output.ToArray();
                        }
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static BitmapImage ImageFromBuffer(Byte[] bytes)
        {
            // The stream is not disposed because, without OnLoad, the image can still read from it
            // after EndInit.
            MemoryStream stream = new MemoryStream(bytes);
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = stream;
            image.EndInit();
            return image;
        }

        public static BitmapImage BitmapToImageSource(Bitmap bitmap)
        {
            // Round-trips through BMP in memory. OnLoad makes EndInit decode everything, so the
            // stream can be disposed when the using block ends.
            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, ImageFormat.Bmp);
                memory.Position = 0;
                BitmapImage bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();
                
                return bitmapimage;
            }
        }

        /// <summary>
        /// Index i of a suffix stands for a size of 1024 to the power i bytes.
        /// </summary>
        public static readonly string[] SizeSuffixes = { "Bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

        /**
        * Display as Human Readable format
        **/
        public static string SizeSuffix(Int64 value, int decimalPlaces = 1)
        {
            if (decimalPlaces < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(decimalPlaces));
            }

            if (value < 0)
            {
                return "-" + SizeSuffix(-value, decimalPlaces);
            }

            if (value == 0)
            {
                return string.Format("{0:n" + decimalPlaces + "} bytes", 0);
            }

            // The truncated base-1024 logarithm picks the unit. For example, 1536 gives i = 1 and
            // 1.5, formatted as "1.5 KB", and 1000000 gives 976.5625, formatted as "976.6 KB".
            int i = (int)Math.Log(value, 1024);
            decimal adjustedSize = (decimal)value / (1L << (i * 10));

            // Values that would show four digits move up one unit. For example, 1048552 bytes is
            // 1023.98 KB, which rounds to at least 1000, so it is divided again and shown as "1.0
            // MB".
            if (Math.Round(adjustedSize, decimalPlaces) >= 1000)
            {
                i += 1;
                adjustedSize /= 1024;
            }

            return string.Format("{0:n" + decimalPlaces + "} {1}",
                adjustedSize,
                SizeSuffixes[i]);
        }
    }
}
