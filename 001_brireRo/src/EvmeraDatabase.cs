/*
 * Converts a native tree of EvmeraNODE records into managed EvmeraPerson or DeepScanNodes trees,
 * keeping running counts and sizes in EvmeraGlobal and Scan. The records are reached through raw
 * child, next and parent pointers and copied out with Marshal.PtrToStructure. Each walker loops
 * over siblings through pNext and recurses into any entry whose pChild is set, re-reading that
 * entry from native memory. A null parent argument starts a walk. The quick walkers reuse the
 * static root and append to it, so initialize or Deinitialize must run first for a fresh tree,
 * while the deep walker replaces ds_root itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Linq;
using System.Management;

namespace brireRo
{
    /// <summary>
    /// Static state here is shared by every instance, so scans on separate EvmeraDatabase objects
    /// still build into the same root, ds_root and index. Only SystemIcon and ds_SystemIcon belong
    /// to an instance.
    /// </summary>
    public class EvmeraDatabase
    {
        public static string rootpathtemp = "";
        /// <summary>
        /// Position counter advanced by GetQuickScan and GetQuickScanOnlyFolders; each of their
        /// calls, recursive ones included, sets it back to 0 first.
        /// </summary>
        public static int index = 0;
        public static bool parentbool = false;
        /// <summary>
        /// Tree head returned by every quick walker and by TestingQuickScan. The walkers rename it
        /// "." and add children to it rather than replacing it, so its contents pile up until
        /// initialize or Deinitialize swaps in a new object.
        /// </summary>
        public static EvmeraPerson root = new EvmeraPerson();
        public static string ScannedDriveNameLRS = "";
        /// <summary>
        /// Replaced together with root by initialize and Deinitialize.
        /// </summary>
        public static EvmeraPerson parent = new EvmeraPerson();
        public static string ds_rootpathtemp = "";
        public static int ds_index = 0;
        /// <summary>
        /// Head of the deep-scan tree. GetDeepScanTree throws it away and builds a new one at the
        /// start of each top-level walk, so references kept from an earlier walk still point at the
        /// old tree.
        /// </summary>
        public static DeepScanNodes ds_root = new DeepScanNodes();
        public static int i = 0;
        public static string CurrentPath = "";
        public static string ParentPath = ".\\";
        public static string TempPath = "";
        public static String Rootname1;
        public static String RootPath;
        public static String currentparent1;
        public static string strPtr3;
        public static ulong TullSector;
        public static ulong TullSize;
        public static IntPtr TpNext;
        public static IntPtr TpChild;
        public static IntPtr TpParent;
        public static UInt32 TdwID;
        public static UInt32 TdwSelfNum;
        public static UInt32 TdwParentNum;
        public static IntPtr TpwcName;
        public static UInt16 TwCT;
        public static UInt16 TwAT;
        public static byte TbStatus;
        public static byte TbMarked;
        public static byte TbNameLength;
        public static String strParenttemp;
        public static String strChildren;
        public static String Name;
        public static string strPtr2;
        public static string strParent;
        public static String ds_Rootname1;
        public static String ds_RootPath;
        public static String ds_currentparent1;
        public static string ds_strPtr3;
        public static ulong ds_TullSector;
        public static ulong ds_TullSize;
        public static IntPtr ds_TpNext;
        public static IntPtr ds_TpChild;
        public static IntPtr ds_TpParent;
        public static UInt32 ds_TdwID;
        public static UInt32 ds_TdwSelfNum;
        public static UInt32 ds_TdwParentNum;
        public static IntPtr ds_TpwcName;
        public static UInt16 ds_TwCT;
        public static UInt16 ds_TwAT;
        public static byte ds_TbStatus;
        public static byte ds_TbMarked;
        public static byte ds_TbNameLength;
        public static String ds_strParenttemp;
        public static String ds_strChildren;
        public static String ds_Name;
        public static string ds_strPtr2;
        public static string ds_strParent;

        public static Visibility Isvisibility;
        public ImageSource SystemIcon;
        public ImageSource ds_SystemIcon;
        public static IntPtr CurrentAddress;
        public static IntPtr ParrentAddress;
        public static IntPtr TempAddress;

        /// <summary>
        /// Loads the folder picture from the Images folder under the application base directory as
        /// an absolute URI, so the image is found no matter what the current working directory is.
        /// A new bitmap object is created on every call.
        /// </summary>
        public static ImageSource ListImage()
        {
            string spath = System.AppDomain.CurrentDomain.BaseDirectory;
            string spath1 = "Images";
            string combindePath = System.IO.Path.Combine(spath, spath1);


            ImageSource smallImage = new BitmapImage(new Uri(combindePath + "//Folder_87x87.png", UriKind.Absolute));
            // Freezing makes the image read-only, which lets WPF share one instance across threads
            // and across every node that shows it.
            smallImage.Freeze();
            return smallImage;
        }
        /// <summary>
        /// Same pattern as ListImage for the lost-partition picture; the file name contains a
        /// space, which the Uri constructor accepts and escapes.
        /// </summary>
        public static ImageSource LostPartiton()
        {
            string spath = System.AppDomain.CurrentDomain.BaseDirectory;
            string spath1 = "Images";
            string combindePath = System.IO.Path.Combine(spath, spath1);


            ImageSource smallImage = new BitmapImage(new Uri(combindePath + "//Small_Lost Partition Disk.png", UriKind.Absolute));
            smallImage.Freeze();
            return smallImage;
        }

        /// <summary>
        /// The Unix epoch is pinned as UTC so FromUnixTime results carry DateTimeKind.Utc.
        /// </summary>
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Adds the seconds to the epoch: 86400 gives 1970-01-02 00:00 UTC, negative values land
        /// before 1970, and results outside DateTime's range throw ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime FromUnixTime(long unixTime)
        {
            return epoch.AddSeconds(unixTime);
        }

        /// <summary>
        /// Same seconds-since-1970 sum as FromUnixTime, but from an unsigned 32-bit value and with
        /// an unspecified DateTimeKind; the largest input, 4294967295, lands in 2106.
        /// </summary>
        public static DateTime FromCtmToDateTime(uint dateTime)
        {
            DateTime dt_1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return dt_1970.AddSeconds(Convert.ToDouble(dateTime));

        }

        /// <summary>
        /// Returns the whole seconds between dateTime and 1970-01-01, ignoring direction: both
        /// 1970-01-02 and 1969-12-31 give 86400. The subtraction ignores Kind, so local and UTC
        /// values with the same clock reading give the same number. Convert.ToUInt32 rounds
        /// fractional seconds to the nearest integer, ties to even, and throws OverflowException
        /// past 4294967295.
        /// </summary>
        public static UInt32 ToDosDateTime(DateTime dateTime)
        {
            DateTime dt_1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            var diff = dateTime - dt_1970;

            return Convert.ToUInt32(Math.Abs(diff.TotalSeconds));
        }

        /// <summary>
        /// Turns a 16-bit date word into a dd-MM-yyyy string through Scan.DosDateTimeToFileTime
        /// with a time word of 0, then reads the resulting 64-bit file time as UTC. Any exception
        /// is swallowed, so an empty string is the failure result callers receive.
        /// </summary>
        public static string setdatetime(UInt16 ct)
        {
            string time1 = "";

            try
            {
                Scan.UFILETIME CTime;
                CTime = new Scan.UFILETIME();
                Scan.DosDateTimeToFileTime(ct, 0, out CTime);
                long highLong = CTime.dwHighDateTime;
                // The file time arrives as two 32-bit halves; shifting the high half left by 32
                // and adding the low half rebuilds the 64-bit tick count, e.g. high 1 and low 5
                // give 4294967301.
                highLong <<= 32;
                long long1 = highLong + CTime.dwLowDateTime;

                // FromFileTimeUtc throws for a value outside its range; the catch below turns that
                // into the empty string.
                time1 = DateTime.FromFileTimeUtc(long1).ToString("dd-MM-yyyy");


            }
            catch (Exception ex)
            {
                ;
            }


            return time1;

        }

        /// <summary>
        /// Same conversion as setdatetime, but nothing is caught here, so a failure reaches the
        /// caller. Callers call it even when the date word is 0.
        /// </summary>
        public static DateTime setActualdatetime(UInt16 ct)
        {
            Scan.UFILETIME CTime;
            CTime = new Scan.UFILETIME();
            Scan.DosDateTimeToFileTime(ct, 0, out CTime);
            long highLong = CTime.dwHighDateTime;
            highLong <<= 32;
            long long1 = highLong + CTime.dwLowDateTime;
            // The DateTime is returned as is, with DateTimeKind.Utc and its time of day kept,
            // instead of the formatted string setdatetime gives.
            return DateTime.FromFileTimeUtc(long1);

        }

        /// <summary>
        /// Builds a plain copy of the native tree: every entry gets its name, parent pointer, size
        /// and both numbers, with no status, icon or date handling. It always returns the static
        /// root, not the node passed in. An exception ends the current level's loop silently, while
        /// outer levels carry on with their next sibling.
        /// </summary>
        public unsafe EvmeraPerson TestingQuickScan(EvmeraNODE pRootNode, EvmeraPerson tempPerson)
        {
            try
            {
                EvmeraPerson root11 = new EvmeraPerson();

                // A null parent marks the top-level call: the static root becomes the target and
                // the EvmeraPerson made just above is dropped.
                if (tempPerson == null)
                {
                    root11 = root;
                    root11.Name = ".";
                    root11.IsChecked = false;
                    tempPerson = root11;
                }

                // The walk starts at the first child and follows pNext, so a node with no children
                // produces no entries.
                IntPtr CurrentRNODE = (IntPtr)pRootNode.pChild;

                while (CurrentRNODE != IntPtr.Zero)
                {
                    // PtrToStructure copies the native record, but the pointers inside the copy
                    // still refer to native memory, which has to stay valid for the whole walk.
                    EvmeraNODE SystemEvmeraTreeDetails = (EvmeraNODE)System.Runtime.InteropServices.Marshal.PtrToStructure(CurrentRNODE, typeof(EvmeraNODE));
                    // pNext is saved before any other work so the sibling loop can move on from it
                    // after the nested call below.
                    IntPtr pnext = (IntPtr)SystemEvmeraTreeDetails.pNext;

                    if (CurrentRNODE != IntPtr.Zero)
                    {
                        String name = Marshal.PtrToStringAuto(SystemEvmeraTreeDetails.pwcName);
                        IntPtr TpParent = (IntPtr)SystemEvmeraTreeDetails.pParent;

                        if ((IntPtr)SystemEvmeraTreeDetails.pChild == IntPtr.Zero)
                        {
                            EvmeraPerson tempPerson_ala = new EvmeraPerson();
                            tempPerson_ala.Name = name;
                            tempPerson_ala.pParent = TpParent;
                            tempPerson_ala.ullSize = SystemEvmeraTreeDetails.ullSize;
                            tempPerson_ala.IsChecked = false;

                            


                            tempPerson_ala.dwSelfNum = SystemEvmeraTreeDetails.dwSelfNum;
                            tempPerson_ala.dwParentNum = SystemEvmeraTreeDetails.dwParentNum;

                           
                            tempPerson.Children.Add(tempPerson_ala);
                        }
                        else
                        {
                            EvmeraPerson tempPerson_ala = new EvmeraPerson();
                            tempPerson_ala.Name = name;
                            tempPerson_ala.pParent = TpParent;
                            tempPerson_ala.IsChecked = false;
                            tempPerson_ala.ullSize = SystemEvmeraTreeDetails.ullSize;


                            tempPerson_ala.dwSelfNum = SystemEvmeraTreeDetails.dwSelfNum;
                            tempPerson_ala.dwParentNum = SystemEvmeraTreeDetails.dwParentNum;


                            tempPerson.Children.Add(tempPerson_ala);

                            // The entry is re-read from native memory and passed in, so the nested
                            // call starts from that entry's own pChild.
                            TestingQuickScan((EvmeraNODE)System.Runtime.InteropServices.Marshal.PtrToStructure(CurrentRNODE, typeof(EvmeraNODE)), tempPerson_ala);
                        }



                    }
                    CurrentRNODE = pnext;
                }

            }
            catch (Exception ex)
            {
                ;
            }

            // Nested calls also return the static root, and their return values are ignored; only
            // the top-level caller uses the result.
            return root;
        }

        /// <summary>
        /// Builds the quick-scan tree under the static root. Each native status is mapped: 7
        /// becomes 3, 4 and 5 become 0, and other values are kept. Entries ending at 2 or 3 get
        /// size 0 and the shared folder image. Entries at 0 or 1 get the icon IconManager gives for
        /// their name. Every entry is added whatever its status, entries at 0 feed the deleted
        /// totals, and the static root is returned.
        /// </summary>
        public unsafe EvmeraPerson GetQuickDeleted(EvmeraNODE pRootNode, EvmeraPerson tempPerson)
        {
            try
            {
                IntPtr CurrentRNODE; IntPtr pnext; string name;

                // Top-level call: the deleted totals are zeroed before the walk, while nested
                // calls keep adding to them.
                if (tempPerson == null)
                {
                    EvmeraGlobal.nDeletedCount = 0;
                    EvmeraGlobal.nDeletedSize = 0;
                    EvmeraPerson root1 = root;
                    root1.Name = ".";
                    root1.IsChecked = false;
                    tempPerson = root1;
                }

                CurrentRNODE = (IntPtr)pRootNode.pChild;
                pnext = IntPtr.Zero;
                name = "";

                while (CurrentRNODE != IntPtr.Zero)
                {
                    name = "";
                    EvmeraNODE SystemEvmeraTreeDetails = new EvmeraNODE();
                    SystemEvmeraTreeDetails = (EvmeraNODE)System.Runtime.InteropServices.Marshal.PtrToStructure(CurrentRNODE, typeof(EvmeraNODE));

                    // pNext is saved first so the sibling walk continues from it once the nested
                    // call for this entry returns.
                    pnext = (IntPtr)SystemEvmeraTreeDetails.pNext;
                    IntPtr ptrFore = CurrentRNODE;

                    if (CurrentRNODE != IntPtr.Zero)
                    {
                        name = Marshal.PtrToStringAuto(SystemEvmeraTreeDetails.pwcName);
                        IntPtr TpParent = (IntPtr)SystemEvmeraTreeDetails.pParent;

                        if ((IntPtr)SystemEvmeraTreeDetails.pChild == IntPtr.Zero)
                        {
                            EvmeraPerson tempPerson_diff = new EvmeraPerson();

                            // Mapping example: a native 5 becomes 0 and is counted as deleted
                            // below, while a native 7 becomes 3, which zeroes the size and picks
                            // the folder image.
                            if (
                                (SystemEvmeraTreeDetails.bStatus == 7)
                               )
                            {
                                tempPerson_diff.bStatus =  (byte)3;
                            }
                            else if (SystemEvmeraTreeDetails.bStatus == 5 || SystemEvmeraTreeDetails.bStatus == 4)
                            {
                                tempPerson_diff.bStatus = (byte)0;
                            }
                            else
                            {
                                tempPerson_diff.bStatus = SystemEvmeraTreeDetails.bStatus;
                              
                            }

                            tempPerson_diff.Name = name;
                            tempPerson_diff.CurrentAddress = ptrFore;

                            tempPerson_diff.pParent = TpParent;

                            // The size test uses the mapped status, so a native 7 (now 3) reports
                            // 0 while a native 4 (now 0) keeps its size.
                            if ((tempPerson_diff.bStatus == 2) || (tempPerson_diff.bStatus == 3))
                                tempPerson_diff.ullSize = 0;
                            else
                                tempPerson_diff.ullSize = SystemEvmeraTreeDetails.ullSize;

                            tempPerson_diff.IsChecked = false;

                            tempPerson_diff.dwSelfNum = SystemEvmeraTreeDetails.dwSelfNum;
                            tempPerson_diff.dwParentNum = SystemEvmeraTreeDetails.dwParentNum;

                            tempPerson_diff.identity = 1;
                            tempPerson_diff.wAT = SystemEvmeraTreeDetails.wAT;

                            // Convert.ToInt32 throws OverflowException for counts above
                            // int.MaxValue; the method-wide catch then ends this level's loop
                            // before the entry is added.
                            tempPerson_diff.Count = Convert.ToInt32(SystemEvmeraTreeDetails.ullFilesCount);

                            if ((tempPerson_diff.bStatus == 0) || (tempPerson_diff.bStatus == 1))
                            {
                                tempPerson_diff.SystemIcon
                                    = IconManager.GetLargeIcon(name, false, false);
                            }
                            else
                                tempPerson_diff.SystemIcon = EvmeraGlobal.CommonFolderImage;

                            // Zero-size entries whose native status is 2 or 3 take their date from
                            // wCT, and every other entry takes it from wAT. In both cases a chosen
                            // word of 0 makes ModifiedDate today's date, but ActualDate is still
                            // computed from that word.
                            if (SystemEvmeraTreeDetails.ullSize == 0 && (SystemEvmeraTreeDetails.bStatus == 2 || SystemEvmeraTreeDetails.bStatus == 3))
                            {
                                if (SystemEvmeraTreeDetails.wCT == 0)
                                {
                                    tempPerson_diff.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    tempPerson_diff.ModifiedDate = setdatetime(SystemEvmeraTreeDetails.wCT);
                                tempPerson_diff.ActualDate = setActualdatetime(SystemEvmeraTreeDetails.wCT);
                            }
                            else
                            {
                                if (SystemEvmeraTreeDetails.wAT == 0)
                                {
                                    tempPerson_diff.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    tempPerson_diff.ModifiedDate = setdatetime(SystemEvmeraTreeDetails.wAT);
                                tempPerson_diff.ActualDate = setActualdatetime(SystemEvmeraTreeDetails.wAT);
                            }
                            // The entry is added only after every field, dates included, is set.
                            // If setActualdatetime throws above, this entry and all later siblings
                            // at this level are absent from the tree, while the caller's level
                            // goes on.
                            tempPerson.Children.Add(tempPerson_diff);

                            // Leaf entries with final status 0 add to both the deleted count and
                            // the deleted size; the folder branch below adds only to the count.
                            if (tempPerson_diff.bStatus == 0)
                            {
                                EvmeraGlobal.nDeletedCount += 1;
                                EvmeraGlobal.nDeletedSize += tempPerson_diff.ullSize;
                            }

                            tempPerson_diff = null;
                        }
                        else
                        {
                            // Folders get the same mapping and dates as leaves and are added
                            // before their children are walked, so a failure inside the nested
                            // call leaves the folder in place with the children added up to that
                            // point.
                            EvmeraPerson tempPerson_diff = new EvmeraPerson();
                            tempPerson_diff.Name = name;

                            tempPerson_diff.pParent = TpParent;


                            tempPerson_diff.IsChecked = false;

                            tempPerson_diff.CurrentAddress = ptrFore;
                            if (
                                (SystemEvmeraTreeDetails.bStatus == 7)
                               )
                            {
                                tempPerson_diff.bStatus = 3;
                            }
                            else if (SystemEvmeraTreeDetails.bStatus == 5 || SystemEvmeraTreeDetails.bStatus == 4)
                            {
                                tempPerson_diff.bStatus = (byte)0;
                               
                               
                            }
                            else
                            {
                                tempPerson_diff.bStatus = SystemEvmeraTreeDetails.bStatus;
                              
                            }



                            if ((tempPerson_diff.bStatus == 2) || (tempPerson_diff.bStatus == 3))
                                tempPerson_diff.ullSize = 0;
                            else
                                tempPerson_diff.ullSize = SystemEvmeraTreeDetails.ullSize;

                            tempPerson_diff.identity = 1;

                            tempPerson_diff.dwSelfNum = SystemEvmeraTreeDetails.dwSelfNum;
                            tempPerson_diff.dwParentNum = SystemEvmeraTreeDetails.dwParentNum;

                            if ((tempPerson_diff.bStatus == 0) || (tempPerson_diff.bStatus == 1))
                            {
                                tempPerson_diff.SystemIcon
                                         = IconManager.GetLargeIcon(name, false, false);
                            }
                            else
                                tempPerson_diff.SystemIcon = EvmeraGlobal.CommonFolderImage;

                            tempPerson_diff.Count = Convert.ToInt32(SystemEvmeraTreeDetails.ullFilesCount);
                            tempPerson_diff.wAT = SystemEvmeraTreeDetails.wAT;
                            if (SystemEvmeraTreeDetails.ullSize == 0 && (SystemEvmeraTreeDetails.bStatus == 2 || SystemEvmeraTreeDetails.bStatus == 3))
                            {
                                if (SystemEvmeraTreeDetails.wCT == 0)
                                {
                                    tempPerson_diff.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    tempPerson_diff.ModifiedDate = setdatetime(SystemEvmeraTreeDetails.wCT);
                                tempPerson_diff.ActualDate = setActualdatetime(SystemEvmeraTreeDetails.wCT);
                            }
                            else
                            {
                                if (SystemEvmeraTreeDetails.wAT == 0)
                                {
                                    tempPerson_diff.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    tempPerson_diff.ModifiedDate = setdatetime(SystemEvmeraTreeDetails.wAT);
                                tempPerson_diff.ActualDate = setActualdatetime(SystemEvmeraTreeDetails.wAT);
                            }

                            tempPerson.Children.Add(tempPerson_diff);

                            if (tempPerson_diff.bStatus == 0)
                            {
                                EvmeraGlobal.nDeletedCount += 1;
                            }
                            // Recursion happens whatever the folder's status, so folders of every
                            // status are walked.
                            GetQuickDeleted((EvmeraNODE)System.Runtime.InteropServices.Marshal.PtrToStructure(CurrentRNODE, typeof(EvmeraNODE)), tempPerson_diff);
                            tempPerson_diff = null;
                        }

                    }
                    CurrentRNODE = pnext;
                }
            }
            catch (Exception exxx)
            {
                ;
            }
            return root;
        }

        /// <summary>
        /// Same walk, status mapping and deleted totals as GetQuickDeleted, but leaf entries are
        /// kept minimal. They get status, size, addresses and numbers and are counted, yet receive
        /// no name, icon, date or file count. Folders get the full set of fields and are walked
        /// recursively.
        /// </summary>
        public unsafe EvmeraPerson GetQuickDeletedOnlyFolders(EvmeraNODE pRootNode, EvmeraPerson tempPerson)
        {
            try
            {
                IntPtr CurrentRNODE; IntPtr pnext;

                // Top-level call zeroes the deleted totals, as in GetQuickDeleted.
                if (tempPerson == null)
                {
                    EvmeraGlobal.nDeletedCount = 0;
                    EvmeraGlobal.nDeletedSize = 0;
                    EvmeraPerson root1 = root;
                    root1.Name = ".";
                    root1.IsChecked = false;
                    tempPerson = root1;
                }
                CurrentRNODE = (IntPtr)pRootNode.pChild;
                pnext = IntPtr.Zero;

                while (CurrentRNODE != IntPtr.Zero)
                {

                    EvmeraNODE SystemEvmeraTreeDetails = new EvmeraNODE();
                    SystemEvmeraTreeDetails = (EvmeraNODE)System.Runtime.InteropServices.Marshal.PtrToStructure(CurrentRNODE, typeof(EvmeraNODE));

                    pnext = (IntPtr)SystemEvmeraTreeDetails.pNext;
                    IntPtr ptrFore = CurrentRNODE;

                    if (CurrentRNODE != IntPtr.Zero)
                    {
                        IntPtr TpParent = (IntPtr)SystemEvmeraTreeDetails.pParent;

                        if ((IntPtr)SystemEvmeraTreeDetails.pChild == IntPtr.Zero)
                        {
                            EvmeraPerson tempPerson_diff = new EvmeraPerson();

                            if (SystemEvmeraTreeDetails.bStatus == 7)
                                tempPerson_diff.bStatus = 3;
                            else if (SystemEvmeraTreeDetails.bStatus == 5 || SystemEvmeraTreeDetails.bStatus == 4)
                                tempPerson_diff.bStatus = (byte)0;
                            else
                                tempPerson_diff.bStatus = SystemEvmeraTreeDetails.bStatus;

                            tempPerson_diff.CurrentAddress = ptrFore;

                            tempPerson_diff.pParent = TpParent;

                            if ((tempPerson_diff.bStatus == 2) || (tempPerson_diff.bStatus == 3))
                                tempPerson_diff.ullSize = 0;
                            else
                                tempPerson_diff.ullSize = SystemEvmeraTreeDetails.ullSize;

                            tempPerson_diff.IsChecked = false;

                            tempPerson_diff.dwSelfNum = SystemEvmeraTreeDetails.dwSelfNum;
                            tempPerson_diff.dwParentNum = SystemEvmeraTreeDetails.dwParentNum;

                            tempPerson.Children.Add(tempPerson_diff);

                            if (tempPerson_diff.bStatus == 0)
                            {
                                EvmeraGlobal.nDeletedCount += 1;
                                EvmeraGlobal.nDeletedSize += tempPerson_diff.ullSize;
                            }

                            tempPerson_diff = null;
                        }
                        else
                        {
                            EvmeraPerson tempPerson_diff = new EvmeraPerson();
                            // In this method only folders read their name from native memory.
                            tempPerson_diff.Name = Marshal.PtrToStringAuto(SystemEvmeraTreeDetails.pwcName);

                            tempPerson_diff.pParent = TpParent;


                            tempPerson_diff.IsChecked = false;

                            tempPerson_diff.CurrentAddress = ptrFore;
                            if (
                                (SystemEvmeraTreeDetails.bStatus == 7)
                               )
                            {
                                tempPerson_diff.bStatus = 3;
                            }
                            else if (SystemEvmeraTreeDetails.bStatus == 5 || SystemEvmeraTreeDetails.bStatus == 4)
                            {
                                tempPerson_diff.bStatus = (byte)0;
                            }
                            else
                            {
                                tempPerson_diff.bStatus = SystemEvmeraTreeDetails.bStatus;

                            }



                            if ((tempPerson_diff.bStatus == 2) || (tempPerson_diff.bStatus == 3))
                                tempPerson_diff.ullSize = 0;
                            else
                                tempPerson_diff.ullSize = SystemEvmeraTreeDetails.ullSize;

                            tempPerson_diff.identity = 1;

                            tempPerson_diff.dwSelfNum = SystemEvmeraTreeDetails.dwSelfNum;
                            tempPerson_diff.dwParentNum = SystemEvmeraTreeDetails.dwParentNum;

                            if ((tempPerson_diff.bStatus == 0) || (tempPerson_diff.bStatus == 1))
                            {
                                tempPerson_diff.SystemIcon
                                         = IconManager.GetLargeIcon(tempPerson_diff.Name, false, false);
                            }
                            else
                                tempPerson_diff.SystemIcon = EvmeraGlobal.CommonFolderImage;

                            tempPerson_diff.Count = Convert.ToInt32(SystemEvmeraTreeDetails.ullFilesCount);
                            tempPerson_diff.wAT = SystemEvmeraTreeDetails.wAT;
                            if (SystemEvmeraTreeDetails.ullSize == 0 && (SystemEvmeraTreeDetails.bStatus == 2 || SystemEvmeraTreeDetails.bStatus == 3))
                            {
                                if (SystemEvmeraTreeDetails.wCT == 0)
                                {
                                    tempPerson_diff.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    tempPerson_diff.ModifiedDate = setdatetime(SystemEvmeraTreeDetails.wCT);
                                tempPerson_diff.ActualDate = setActualdatetime(SystemEvmeraTreeDetails.wCT);
                            }
                            else
                            {
                                if (SystemEvmeraTreeDetails.wAT == 0)
                                {
                                    tempPerson_diff.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    tempPerson_diff.ModifiedDate = setdatetime(SystemEvmeraTreeDetails.wAT);
                                tempPerson_diff.ActualDate = setActualdatetime(SystemEvmeraTreeDetails.wAT);
                            }

                            tempPerson.Children.Add(tempPerson_diff);

                            if (tempPerson_diff.bStatus == 0)
                            {
                                EvmeraGlobal.nDeletedCount += 1;
                            }
                            GetQuickDeletedOnlyFolders((EvmeraNODE)System.Runtime.InteropServices.Marshal.PtrToStructure(CurrentRNODE, typeof(EvmeraNODE)), tempPerson_diff);
                            tempPerson_diff = null;
                        }

                    }
                    CurrentRNODE = pnext;
                }
            }
            catch (Exception exxx)
            {
                ;
            }
            return root;
        }
        //GROUP CLASSIFIACTION
          public unsafe EvmeraPerson GetQuickScan(EvmeraNODE pRootNode, EvmeraPerson tempPerson)
        {
            // Builds the quick-scan tree of kept entries under an "Existing Files" group in the
            // static root. Native 7 becomes 3, 4 and 5 become 1, and other values are kept.
            // Entries whose final status is 0 or 2 are left out, and status 1 entries feed the
            // existing count and size. A "Deleted Files" group is also created at the top level;
            // this method adds nothing to it.
            try
            {
                // Every call, nested ones included, resets index. After a nested call that counted
                // 2 entries returns, the outer loop's next increment gives 3, whatever that loop
                // had counted before.
                index = 0;

                IntPtr CurrentRNODE; IntPtr pnext;

                // Top-level setup: two bold group nodes, both with status 3 and the folder image,
                // are added to the static root. Apart from the name, only their self numbers, 4
                // and 5, tell them apart.
                if (tempPerson == null)
                {
                    EvmeraPerson Deleted, Exist;
                    Deleted = new EvmeraPerson();
                    Exist = new EvmeraPerson();

                    EvmeraPerson root11 = root;
                    root11.Name = ".";
                    root11.IsChecked = false;

                    Deleted.Name = "Deleted Files";
                    Deleted.IsChecked = false;
                    Deleted.dwSelfNum =4;
                    Deleted.bStatus = 3;
                    Deleted.SystemIcon = EvmeraGlobal.CommonFolderImage;
                    Deleted.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                    Deleted.Fontweight = FontWeights.Bold;

                    Exist.Name = "Existing Files";
                    Exist.Fontweight = FontWeights.Bold;
                    Exist.IsChecked = false;
                    Exist.dwSelfNum = 5;
                    Exist.bStatus = 3;
                    Exist.SystemIcon = EvmeraGlobal.CommonFolderImage;
                    Exist.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");

                    root11.Children.Add(Deleted);
                    root11.Children.Add(Exist);



                    // The view flags and the DriveSelectionview call run on every top-level walk,
                    // before any entry is read and even when the tree turns out empty.
                    EvmeraGlobal.DriveView = true;
                    EvmeraGlobal.DeepScanView = false;
                    EvmeraGlobal.QuickScanView = false;
                    EvmeraGlobal.TreePagexaml.DriveSelectionview();

                      // Existing totals start from zero only here; nested calls keep adding to
                      // them.
                      EvmeraGlobal.nExistingCount = 0;
                    EvmeraGlobal.nExistingSize = 0;

                    // When the native root has no children, the root is returned with both groups
                    // empty; otherwise the walk fills Existing Files.
                    if ((IntPtr)pRootNode.pChild == IntPtr.Zero)
                    {
                        return root11;
                    }
                    else
                    {
                        tempPerson = Exist;
                    }

                }

                CurrentRNODE = (IntPtr)pRootNode.pChild;
                pnext = IntPtr.Zero;

                while (CurrentRNODE != IntPtr.Zero)
                {
                    if (tempPerson != null)
                    {
                        // A parent whose status is 0 or 2 stops the walk at once: index is bumped
                        // once, and because pnext still holds IntPtr.Zero at that point, the loop
                        // exits. Nested calls reach this for folders that were left out of the
                        // tree, so their contents are never read.
                        if (tempPerson.bStatus == 0 || tempPerson.bStatus == 2)
                        {
                            if (CurrentRNODE != IntPtr.Zero)
                                index++;
                            CurrentRNODE = pnext;
                            continue;
                        }
                    }
                    // The entry is copied into the shared EvmeraGlobal.CurrentNode rather than
                    // into a local, so nested calls overwrite it. Every field this level needs is
                    // read before its own nested call.
                    EvmeraGlobal.CurrentNode = (EvmeraNODE)System.Runtime.InteropServices.Marshal.PtrToStructure(CurrentRNODE, typeof(EvmeraNODE));

                    IntPtr ptrFore = CurrentRNODE;
                    pnext = (IntPtr)EvmeraGlobal.CurrentNode.pNext;

                    if (CurrentRNODE != IntPtr.Zero)
                    {
                        IntPtr TpParent = (IntPtr)EvmeraGlobal.CurrentNode.pParent;

                        if ((IntPtr)EvmeraGlobal.CurrentNode.pChild == IntPtr.Zero)
                        {
                            EvmeraPerson tempPerson_diff = new EvmeraPerson();
                            tempPerson_diff.Name = Marshal.PtrToStringAuto(EvmeraGlobal.CurrentNode.pwcName);
                            // Unlike GetQuickDeleted, 4 and 5 map to 1 here, so those entries are
                            // kept and counted as existing.
                            if(
                                (EvmeraGlobal.CurrentNode.bStatus == 7)
                               )
                            {
                                tempPerson_diff.bStatus = (byte)3;
                            }
                            else if (EvmeraGlobal.CurrentNode.bStatus == 5 || EvmeraGlobal.CurrentNode.bStatus == 4)
                            {
                                tempPerson_diff.bStatus = (byte)1;
                            }
                            else
                            {
                                tempPerson_diff.bStatus = EvmeraGlobal.CurrentNode.bStatus;
                            }
                            

                            tempPerson_diff.CurrentAddress = ptrFore;
                            tempPerson_diff.pParent = TpParent;

                            if ((tempPerson_diff.bStatus == 2) || (tempPerson_diff.bStatus == 3))
                                tempPerson_diff.ullSize = 0;
                            else
                                tempPerson_diff.ullSize = EvmeraGlobal.CurrentNode.ullSize;
                            tempPerson_diff.IsChecked = false;

                            tempPerson_diff.dwSelfNum = EvmeraGlobal.CurrentNode.dwSelfNum;
                            tempPerson_diff.dwParentNum = EvmeraGlobal.CurrentNode.dwParentNum;


                           
                            tempPerson_diff.identity = 1;
                            tempPerson_diff.wAT = EvmeraGlobal.CurrentNode.wAT;
                            tempPerson_diff.Count = Convert.ToInt32(EvmeraGlobal.CurrentNode.ullFilesCount);
                            if ((tempPerson_diff.bStatus == 0) || (tempPerson_diff.bStatus == 1))
                            {
                                tempPerson_diff.SystemIcon = IconManager.GetLargeIcon(tempPerson_diff.Name, false, false);
                            }
                            else
                            {
                                tempPerson_diff.SystemIcon = EvmeraGlobal.CommonFolderImage;
                            }

                            // The date choice tests the raw native status and size, not the mapped
                            // ones: a native 7 with size 0 is mapped to 3 but still takes its date
                            // from wAT.
                            if (EvmeraGlobal.CurrentNode.ullSize == 0 && (EvmeraGlobal.CurrentNode.bStatus == 2 || EvmeraGlobal.CurrentNode.bStatus == 3))
                            {
                                if (EvmeraGlobal.CurrentNode.wCT == 0)
                                {
                                    tempPerson_diff.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    tempPerson_diff.ModifiedDate = setdatetime(EvmeraGlobal.CurrentNode.wCT);
                                tempPerson_diff.ActualDate = setActualdatetime(EvmeraGlobal.CurrentNode.wCT);
                            }
                            else
                            {
                                if (EvmeraGlobal.CurrentNode.wAT == 0)
                                {
                                    tempPerson_diff.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    tempPerson_diff.ModifiedDate = setdatetime(EvmeraGlobal.CurrentNode.wAT);
                                tempPerson_diff.ActualDate = setActualdatetime(EvmeraGlobal.CurrentNode.wAT);
                            }
                            //Deleted & Existing group

                            if (tempPerson_diff.bStatus == 0 || tempPerson_diff.bStatus == 2)
                            {
                            }
                            else
                            {
                                // Only final statuses 1, 3 and other kept values reach this point,
                                // and only 1 adds to the existing totals. A native 4 entry of 500
                                // bytes becomes 1, is added, and raises nExistingCount by 1 and
                                // nExistingSize by 500.
                                tempPerson.Children.Add(tempPerson_diff);
                                if (tempPerson_diff.bStatus == 1)
                                {
                                    EvmeraGlobal.nExistingCount += 1;
                                    EvmeraGlobal.nExistingSize += tempPerson_diff.ullSize;
                                }

                                // CurrentNode is a shared static buffer and is cleared only after a node
                                // is added. Anything reading it later sees either an empty node or
                                // the last node that was skipped.
                                EvmeraGlobal.CurrentNode = new EvmeraNODE();
                                tempPerson_diff = null;
                            }
                            
                        }
                        else
                        {
                            EvmeraPerson tempPerson_diff = new EvmeraPerson();
                            tempPerson_diff.Name = Marshal.PtrToStringAuto(EvmeraGlobal.CurrentNode.pwcName);

                          
                            tempPerson_diff.pParent = TpParent;


                            tempPerson_diff.IsChecked = false;

                            tempPerson_diff.CurrentAddress = ptrFore;
                            if (
                                (EvmeraGlobal.CurrentNode.bStatus == 7)
                               )
                            {
                                tempPerson_diff.bStatus = (byte)3;
                            }
                            else if (EvmeraGlobal.CurrentNode.bStatus == 5 || EvmeraGlobal.CurrentNode.bStatus == 4)
                            {
                                tempPerson_diff.bStatus = (byte)1;
                            }
                            else
                            {
                                tempPerson_diff.bStatus = EvmeraGlobal.CurrentNode.bStatus;

                            }



                            if ((tempPerson_diff.bStatus == 2) || (tempPerson_diff.bStatus == 3))
                                tempPerson_diff.ullSize = 0;
                            else
                                tempPerson_diff.ullSize = EvmeraGlobal.CurrentNode.ullSize;


                            tempPerson_diff.identity = 1;

                            tempPerson_diff.dwSelfNum = EvmeraGlobal.CurrentNode.dwSelfNum;
                            tempPerson_diff.dwParentNum = EvmeraGlobal.CurrentNode.dwParentNum;

                            if ((tempPerson_diff.bStatus == 0) || (tempPerson_diff.bStatus == 1))
                            {
                                tempPerson_diff.SystemIcon = IconManager.GetLargeIcon(tempPerson_diff.Name, false, false);
                            }
                            else
                                tempPerson_diff.SystemIcon = EvmeraGlobal.CommonFolderImage;

                            tempPerson_diff.Count = Convert.ToInt32(EvmeraGlobal.CurrentNode.ullFilesCount);
                            tempPerson_diff.wAT = EvmeraGlobal.CurrentNode.wAT;

                            if (EvmeraGlobal.CurrentNode.ullSize == 0 && (EvmeraGlobal.CurrentNode.bStatus == 2 || EvmeraGlobal.CurrentNode.bStatus == 3))
                            {
                                if (EvmeraGlobal.CurrentNode.wCT == 0)
                                {
                                    tempPerson_diff.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    tempPerson_diff.ModifiedDate = setdatetime(EvmeraGlobal.CurrentNode.wCT);
                                tempPerson_diff.ActualDate = setActualdatetime(EvmeraGlobal.CurrentNode.wCT);
                            }
                            else
                            {
                                if (EvmeraGlobal.CurrentNode.wAT == 0)
                                {
                                    tempPerson_diff.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    tempPerson_diff.ModifiedDate = setdatetime(EvmeraGlobal.CurrentNode.wAT);
                                tempPerson_diff.ActualDate = setActualdatetime(EvmeraGlobal.CurrentNode.wAT);
                            }


                            //Deleted & Existing group

                            if (tempPerson_diff.bStatus == 0 || tempPerson_diff.bStatus == 2)
                            {
                            }
                            else
                            {
                                tempPerson.Children.Add(tempPerson_diff);
                                if (tempPerson_diff.bStatus == 1)
                                {
                                    EvmeraGlobal.nExistingCount += 1;
                                    EvmeraGlobal.nExistingSize += tempPerson_diff.ullSize;
                                }

                                EvmeraGlobal.CurrentNode = new EvmeraNODE();
                            }
                            // The nested call runs even for folders left out above. It receives a
                            // node that is not in the tree and returns at once through the
                            // parent-status check.
                            GetQuickScan((EvmeraNODE)System.Runtime.InteropServices.Marshal.PtrToStructure(CurrentRNODE, typeof(EvmeraNODE)), tempPerson_diff);
                            tempPerson_diff = null;
                        }

                        // index counts every entry this level processes, whether it was added or
                        // not.
                        index++;
                    }
                    CurrentRNODE = pnext;
                }
            }
            catch (Exception exxx)
            {
                ;
            }
            return root;
        }

        /// <summary>
        /// Variant of GetQuickScan with the same top-level groups and setup. Leaves are considered
        /// only when their raw status is 0 or 1, and only those at 1 are added and counted; they
        /// get no name, icon, date or file count. Folders skip the 4 and 5 rule, so a native 4
        /// folder keeps 4, is added, and is not counted as existing.
        /// </summary>
        public unsafe EvmeraPerson GetQuickScanOnlyFolders(EvmeraNODE pRootNode, EvmeraPerson tempPerson)
        {
            try
            {
                index = 0;

                IntPtr CurrentRNODE; IntPtr pnext;

                if (tempPerson == null)
                {
                    EvmeraPerson Deleted, Exist;
                    Deleted = new EvmeraPerson();
                    Exist = new EvmeraPerson();

                    EvmeraPerson root11 = root;
                    root11.Name = ".";
                    root11.IsChecked = false;

                    Deleted.Name = "Deleted Files";
                    Deleted.IsChecked = false;
                    Deleted.dwSelfNum = 4;
                    Deleted.bStatus = 3;
                    Deleted.SystemIcon = EvmeraGlobal.CommonFolderImage;
                    Deleted.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                    Deleted.Fontweight = FontWeights.Bold;

                    Exist.Name = "Existing Files";
                    Exist.Fontweight = FontWeights.Bold;
                    Exist.IsChecked = false;
                    Exist.dwSelfNum = 5;
                    Exist.bStatus = 3;
                    Exist.SystemIcon = EvmeraGlobal.CommonFolderImage;
                    Exist.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");

                    root11.Children.Add(Deleted);
                    root11.Children.Add(Exist);



                    EvmeraGlobal.DriveView = true;
                    EvmeraGlobal.DeepScanView = false;
                    EvmeraGlobal.QuickScanView = false;
                    EvmeraGlobal.TreePagexaml.DriveSelectionview();

                    EvmeraGlobal.nExistingCount = 0;
                    EvmeraGlobal.nExistingSize = 0;

                    if ((IntPtr)pRootNode.pChild == IntPtr.Zero)
                    {
                        return root11;
                    }
                    else
                    {
                        tempPerson = Exist;
                    }

                }

                CurrentRNODE = (IntPtr)pRootNode.pChild;
                pnext = IntPtr.Zero;

                while (CurrentRNODE != IntPtr.Zero)
                {
                    if (tempPerson != null)
                    {
                        // Same early stop as in GetQuickScan for parents that were left out of the
                        // tree.
                        if (tempPerson.bStatus == 0 || tempPerson.bStatus == 2)
                        {
                            if (CurrentRNODE != IntPtr.Zero)
                                index++;
                            CurrentRNODE = pnext;
                            continue;
                        }
                    }
                    EvmeraGlobal.CurrentNode = (EvmeraNODE)System.Runtime.InteropServices.Marshal.PtrToStructure(CurrentRNODE, typeof(EvmeraNODE));

                    IntPtr ptrFore = CurrentRNODE;
                    pnext = (IntPtr)EvmeraGlobal.CurrentNode.pNext;

                    if (CurrentRNODE != IntPtr.Zero)
                    {
                        IntPtr TpParent = (IntPtr)EvmeraGlobal.CurrentNode.pParent;

                        if ((IntPtr)EvmeraGlobal.CurrentNode.pChild == IntPtr.Zero)
                        {
                            // Raw-status filter: a leaf with 4, 5 or 7 is dropped here entirely,
                            // while GetQuickScan would map it and keep it.
                            if ((EvmeraGlobal.CurrentNode.bStatus == 0) || (EvmeraGlobal.CurrentNode.bStatus == 1))
                            {
                                EvmeraPerson tempPerson_diff = new EvmeraPerson();

                                if (
                                    (EvmeraGlobal.CurrentNode.bStatus == 7)
                                   )
                                {
                                    tempPerson_diff.bStatus = (byte)3;
                                }                             
                                else
                                {
                                    tempPerson_diff.bStatus = EvmeraGlobal.CurrentNode.bStatus;
                                }


                                tempPerson_diff.CurrentAddress = ptrFore;
                                tempPerson_diff.pParent = TpParent;

                                if ((tempPerson_diff.bStatus == 2) || (tempPerson_diff.bStatus == 3))
                                    tempPerson_diff.ullSize = 0;
                                else
                                    tempPerson_diff.ullSize = EvmeraGlobal.CurrentNode.ullSize;
                                tempPerson_diff.IsChecked = false;

                                tempPerson_diff.dwSelfNum = EvmeraGlobal.CurrentNode.dwSelfNum;
                                tempPerson_diff.dwParentNum = EvmeraGlobal.CurrentNode.dwParentNum;

                                //Deleted & Existing group

                                if (EvmeraGlobal.CurrentNode.bStatus == 0 || EvmeraGlobal.CurrentNode.bStatus == 2)
                                {
                                  
                                }
                                else
                                {
                                    tempPerson.Children.Add(tempPerson_diff);
                                    if (EvmeraGlobal.CurrentNode.bStatus == 1)
                                    {
                                        EvmeraGlobal.nExistingCount += 1;
                                        // The size comes straight from the shared node; for a
                                        // status 1 leaf it equals the size stored on the new
                                        // entry.
                                        EvmeraGlobal.nExistingSize  += EvmeraGlobal.CurrentNode.ullSize;
                                    }

                                    EvmeraGlobal.CurrentNode = new EvmeraNODE();
                                    tempPerson_diff = null;
                                }
                            }
                        }
                        else
                        {
                            EvmeraPerson tempPerson_diff = new EvmeraPerson();
                            tempPerson_diff.Name = Marshal.PtrToStringAuto(EvmeraGlobal.CurrentNode.pwcName);


                            tempPerson_diff.pParent = TpParent;


                            tempPerson_diff.IsChecked = false;

                            tempPerson_diff.CurrentAddress = ptrFore;
                            if (
                                (EvmeraGlobal.CurrentNode.bStatus == 7)
                               )
                            {
                                tempPerson_diff.bStatus = (byte)3;
                            }
                            else
                            {
                                tempPerson_diff.bStatus = EvmeraGlobal.CurrentNode.bStatus; 
                            }



                            if ((tempPerson_diff.bStatus == 2) || (tempPerson_diff.bStatus == 3))
                                tempPerson_diff.ullSize = 0;
                            else
                                tempPerson_diff.ullSize = EvmeraGlobal.CurrentNode.ullSize;


                            tempPerson_diff.identity = 1;

                            tempPerson_diff.dwSelfNum = EvmeraGlobal.CurrentNode.dwSelfNum;
                            tempPerson_diff.dwParentNum = EvmeraGlobal.CurrentNode.dwParentNum;

                            if ((tempPerson_diff.bStatus == 0) || (tempPerson_diff.bStatus == 1))
                            {
                                tempPerson_diff.SystemIcon = IconManager.GetLargeIcon(tempPerson_diff.Name, false, false);
                            }
                            else
                                tempPerson_diff.SystemIcon = EvmeraGlobal.CommonFolderImage;

                            tempPerson_diff.Count = Convert.ToInt32(EvmeraGlobal.CurrentNode.ullFilesCount);
                            tempPerson_diff.wAT = EvmeraGlobal.CurrentNode.wAT;

                            if (EvmeraGlobal.CurrentNode.ullSize == 0 && (EvmeraGlobal.CurrentNode.bStatus == 2 || EvmeraGlobal.CurrentNode.bStatus == 3))
                            {
                                if (EvmeraGlobal.CurrentNode.wCT == 0)
                                {
                                    tempPerson_diff.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    tempPerson_diff.ModifiedDate = setdatetime(EvmeraGlobal.CurrentNode.wCT);
                                tempPerson_diff.ActualDate = setActualdatetime(EvmeraGlobal.CurrentNode.wCT);
                            }
                            else
                            {
                                if (EvmeraGlobal.CurrentNode.wAT == 0)
                                {
                                    tempPerson_diff.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    tempPerson_diff.ModifiedDate = setdatetime(EvmeraGlobal.CurrentNode.wAT);
                                tempPerson_diff.ActualDate = setActualdatetime(EvmeraGlobal.CurrentNode.wAT);
                            }


                            //Deleted & Existing group

                            if (tempPerson_diff.bStatus == 0 || tempPerson_diff.bStatus == 2)
                            {
                            }
                            else
                            {
                                tempPerson.Children.Add(tempPerson_diff);
                                if (tempPerson_diff.bStatus == 1)
                                {
                                    EvmeraGlobal.nExistingCount += 1;
                                    EvmeraGlobal.nExistingSize += tempPerson_diff.ullSize;
                                }

                                EvmeraGlobal.CurrentNode = new EvmeraNODE();
                            }
                            GetQuickScanOnlyFolders((EvmeraNODE)System.Runtime.InteropServices.Marshal.PtrToStructure(CurrentRNODE, typeof(EvmeraNODE)), tempPerson_diff);
                            tempPerson_diff = null;
                        }

                        index++;
                    }
                    CurrentRNODE = pnext;
                }
            }
            catch (Exception exxx)
            {
                ;
            }
            return root;
        }

        /// <summary>
        /// Builds the deep-scan tree under ds_root and returns ds_root. Statuses map as in
        /// GetQuickScan (7 to 3, 4 and 5 to 1), but every entry is kept and sizes are never zeroed.
        /// Each entry is handled in its own try. Leaves with final status 0 or 1 add their size to
        /// Scan.DeepScanFileSize, which is added to here but not reset.
        /// </summary>
        public unsafe DeepScanNodes GetDeepScanTree(EvmeraNODE ds_pRootNode, DeepScanNodes ds_tempPerson)
        {
            try
            {
                IntPtr CurrentRNODE; IntPtr pnext;

                if (ds_tempPerson == null)
                {
                    DeepScanNodes root1 = new DeepScanNodes();

                    // Top-level call throws away the previous deep tree; the DeepScanNodes made
                    // just above is replaced by the new ds_root.
                    ds_root = null;
                    ds_root = new DeepScanNodes();
                    root1 = ds_root;
                    root1.Name = "Deep Scan";
                    root1.IsChecked = false;

                    // With no children, the fresh root, named "Deep Scan", comes back empty.
                    if ((IntPtr)ds_pRootNode.pChild == IntPtr.Zero)
                    {
                        return ds_root;
                    }
                    else
                        ds_tempPerson = root1;

                }
                CurrentRNODE = (IntPtr)ds_pRootNode.pChild;
                pnext = IntPtr.Zero;


                while (CurrentRNODE != IntPtr.Zero)
                {

                    // ds_CurrentNode is a static buffer shared by all levels of the recursion. Each
                    // level's fields are read before the nested call overwrites it.
                    EvmeraGlobal.ds_CurrentNode = (EvmeraNODE)System.Runtime.InteropServices.Marshal.PtrToStructure(CurrentRNODE, typeof(EvmeraNODE));


                    // pnext is read outside the per-entry try, so even when handling an entry
                    // throws, the walk still moves on to its sibling.
                    pnext = (IntPtr)EvmeraGlobal.ds_CurrentNode.pNext;


                    if (CurrentRNODE != IntPtr.Zero)
                    {
                        try
                        {
                            if ((IntPtr)EvmeraGlobal.ds_CurrentNode.pChild == IntPtr.Zero)
                            {

                                DeepScanNodes tempPerson_diff = new DeepScanNodes();



                                tempPerson_diff.Name = Marshal.PtrToStringAuto(EvmeraGlobal.ds_CurrentNode.pwcName);

                                tempPerson_diff.pParent = (IntPtr)EvmeraGlobal.ds_CurrentNode.pParent;
                                tempPerson_diff.ullSize = EvmeraGlobal.ds_CurrentNode.ullSize;
                                tempPerson_diff.IsChecked = false;
                                tempPerson_diff.dwSelfNum = EvmeraGlobal.ds_CurrentNode.dwSelfNum;
                                tempPerson_diff.dwParentNum = EvmeraGlobal.ds_CurrentNode.dwParentNum;


                                if (
                                     (EvmeraGlobal.ds_CurrentNode.bStatus == 7)
                                    )
                                {
                                    tempPerson_diff.bStatus = (byte)3;
                                }
                                else if (EvmeraGlobal.ds_CurrentNode.bStatus == 5 || EvmeraGlobal.ds_CurrentNode.bStatus == 4)
                                {
                                    tempPerson_diff.bStatus = (byte)1;
                                }
                                else
                                {
                                    tempPerson_diff.bStatus = EvmeraGlobal.ds_CurrentNode.bStatus;
                                }

                                // A file count above int.MaxValue throws here; the per-entry catch
                                // then drops only this entry.
                                tempPerson_diff.Count = Convert.ToInt32(EvmeraGlobal.ds_CurrentNode.ullFilesCount);

                                if ((tempPerson_diff.bStatus == 0) || (tempPerson_diff.bStatus == 1))
                                {
                                    tempPerson_diff.SystemIcon = IconManager.GetLargeIcon(tempPerson_diff.Name, false, false);
                                }
                                else
                                {
                                    // Entries with a final status other than 0 or 1 get the
                                    // lost-partition image when their name contains "Lost
                                    // Partition" (case-sensitive), and the folder image otherwise.
                                    if (tempPerson_diff.Name.Contains("Lost Partition"))
                                        tempPerson_diff.SystemIcon = EvmeraGlobal.CommonLostParitionImage;
                                    else
                                        tempPerson_diff.SystemIcon = EvmeraGlobal.CommonFolderImage;
                                }


                                if (EvmeraGlobal.ds_CurrentNode.ullSize == 0 && (EvmeraGlobal.ds_CurrentNode.bStatus == 2 || EvmeraGlobal.ds_CurrentNode.bStatus == 3))
                                {
                                    if (EvmeraGlobal.ds_CurrentNode.wCT == 0)
                                    {
                                        tempPerson_diff.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                    }
                                    else
                                        tempPerson_diff.ModifiedDate = setdatetime(EvmeraGlobal.ds_CurrentNode.wCT);
                                    tempPerson_diff.ActualDate = setActualdatetime(EvmeraGlobal.ds_CurrentNode.wCT);


                                }
                                else
                                {
                                    if (EvmeraGlobal.ds_CurrentNode.wAT == 0)
                                    {
                                        tempPerson_diff.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                    }
                                    else
                                        tempPerson_diff.ModifiedDate = setdatetime(EvmeraGlobal.ds_CurrentNode.wAT);
                                    tempPerson_diff.ActualDate = setActualdatetime(EvmeraGlobal.ds_CurrentNode.wAT);

                                }

                                // CurrentAddress keeps the native address of this entry's record
                                // on the managed node, alongside the parent pointer.
                                tempPerson_diff.CurrentAddress = CurrentRNODE;

                                ds_tempPerson.ChildrenDeep.Add(tempPerson_diff);

                                // Only leaves add to DeepScanFileSize; a native 4 or 5 leaf counts
                                // because it was mapped to 1, and folder sizes are never added.
                                if (tempPerson_diff.bStatus == 0 || tempPerson_diff.bStatus == 1)
                                Scan.DeepScanFileSize += tempPerson_diff.ullSize;
                            }
                            else
                            {
                                DeepScanNodes tempPerson_diff = new DeepScanNodes();

                                tempPerson_diff.Name = Marshal.PtrToStringAuto(EvmeraGlobal.ds_CurrentNode.pwcName);

                                tempPerson_diff.pParent = (IntPtr)EvmeraGlobal.ds_CurrentNode.pParent;
                                tempPerson_diff.IsChecked = false;
                                tempPerson_diff.ullSize = EvmeraGlobal.ds_CurrentNode.ullSize;

                                tempPerson_diff.dwSelfNum = EvmeraGlobal.ds_CurrentNode.dwSelfNum;
                                tempPerson_diff.dwParentNum = EvmeraGlobal.ds_CurrentNode.dwParentNum;


                                if (
                                   (EvmeraGlobal.ds_CurrentNode.bStatus == 7)
                                  )
                                {
                                    tempPerson_diff.bStatus = (byte)3;
                                }
                                else if (EvmeraGlobal.ds_CurrentNode.bStatus == 5 || EvmeraGlobal.ds_CurrentNode.bStatus == 4)
                                {
                                    tempPerson_diff.bStatus = (byte)1;
                                }
                                else
                                {
                                    tempPerson_diff.bStatus = EvmeraGlobal.ds_CurrentNode.bStatus;
                                }
                                // The comparison is by reference, so it holds only for folders
                                // created by the top-level call.
                                if (ds_tempPerson == ds_root)//Apply boldfont only in DeepScan Root Node
                                    tempPerson_diff.Fontweight = FontWeights.Bold;

                                if ((tempPerson_diff.bStatus == 0) || (tempPerson_diff.bStatus == 1))
                                {
                                    tempPerson_diff.SystemIcon = IconManager.GetLargeIcon(tempPerson_diff.Name, false, false);
                                }
                                else
                                {
                                    if (tempPerson_diff.Name.Contains("Lost Partition"))
                                        tempPerson_diff.SystemIcon = EvmeraGlobal.CommonLostParitionImage;
                                    else
                                        tempPerson_diff.SystemIcon = EvmeraGlobal.CommonFolderImage;
                                }

                                if (EvmeraGlobal.ds_CurrentNode.ullSize == 0 && (EvmeraGlobal.ds_CurrentNode.bStatus == 2 || EvmeraGlobal.ds_CurrentNode.bStatus == 3))
                                {
                                    if (EvmeraGlobal.ds_CurrentNode.wCT == 0)
                                    {
                                        tempPerson_diff.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                    }
                                    else
                                        tempPerson_diff.ModifiedDate = setdatetime(EvmeraGlobal.ds_CurrentNode.wCT);
                                    tempPerson_diff.ActualDate = setActualdatetime(EvmeraGlobal.ds_CurrentNode.wCT);


                                }
                                else
                                {
                                    if (EvmeraGlobal.ds_CurrentNode.wAT == 0)
                                    {
                                        tempPerson_diff.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                    }
                                    else
                                        tempPerson_diff.ModifiedDate = setdatetime(EvmeraGlobal.ds_CurrentNode.wAT);
                                    tempPerson_diff.ActualDate = setActualdatetime(EvmeraGlobal.ds_CurrentNode.wAT);

                                }

                                tempPerson_diff.Count = Convert.ToInt32(EvmeraGlobal.ds_CurrentNode.ullFilesCount);
                                tempPerson_diff.CurrentAddress = CurrentRNODE;

                                // The folder is added before its nested walk, so it stays in the
                                // tree even if entries inside it fail.
                                ds_tempPerson.ChildrenDeep.Add(tempPerson_diff);
                                GetDeepScanTree((EvmeraNODE)System.Runtime.InteropServices.Marshal.PtrToStructure(CurrentRNODE, typeof(EvmeraNODE)), tempPerson_diff);
                            }
                        }
                        catch (Exception exxx)
                        {
                            // On failure the entry is not added, and the file count of the node
                            // value this call received as its parameter is lowered by 1.
                            ds_pRootNode.ullFilesCount -= 1;
                        }
                    }
                    CurrentRNODE = pnext;
                }
            }
            catch (Exception exxx)
            { ;}

            // The outer catch covers failures outside the per-entry try; either way the current
            // ds_root is returned.
            return ds_root;
        }

        /// <summary>
        /// Returns a type label. Size 0 always gives "Folder", whatever the name. Otherwise the
        /// extension loses its dot and any character that is not a letter, digit or white space:
        /// "photo.JPG" gives "JPG", "archive.tar.gz" gives "gz", "file.c++" gives "c", and a name
        /// without an extension gives "".
        /// </summary>
        public string FileType(ulong TullSize, string Tname)
        {
            var exten = Path.GetExtension(Tname);
            if (TullSize == 0)
            {
                exten = "Folder";
            }
            else
            {
                exten = new String(exten.Where(c => Char.IsWhiteSpace(c) || Char.IsLetterOrDigit(c)).ToArray());
            }
            return exten;
        }

        /// <summary>
        /// Wraps the list in a new EvmeraPerson whose Children are the same objects, in order. The
        /// objects are not copied, so edits through either side show in both. An empty list gives
        /// an empty container.
        /// </summary>
        public EvmeraPerson RightTree(List<EvmeraPerson> GnodeDetails)

        {
            EvmeraPerson ss = new EvmeraPerson();
            int count = GnodeDetails.Count;
            for (int i = 0; i < count; i++)
            {
                ss.Children.Add(GnodeDetails[i]);
            }
            return ss;
        }

        /// <summary>
        /// Same wrapping as RightTree for path entries, as a static method.
        /// </summary>
        public static EvmeraPathPerson TopPath(List<EvmeraPathPerson> CurrentItemPth)

        {
            EvmeraPathPerson ss = new EvmeraPathPerson();
            int count = CurrentItemPth.Count;
            for (int i = 0; i < count; i++)
            {
                ss.Children.Add(CurrentItemPth[i]);
            }
            return ss;
        }

        /// <summary>
        /// Groups settings entries into twelve fixed categories, in the listed order, by exact
        /// case-sensitive match on FileTitle. Each category's IsChecked is set from its members:
        /// all checked gives true, none gives false, and a mix gives null. Entries whose FileTitle
        /// matches no category are left out, though they still count toward SettingTotalItem.
        /// </summary>
        public EvmeraSettingsNode SettingsList(List<EvmeraSettingsNode> GnodeDetails)

        {
            EvmeraSettingsNode SettingsListss = new EvmeraSettingsNode();
            EvmeraSettingsNode SettingsNodes = new EvmeraSettingsNode();
            List<string> FileTitle = new List<string>();
            FileTitle.Add("Animation");
            FileTitle.Add("Application");
            FileTitle.Add("Archives");
            FileTitle.Add("Database");
            FileTitle.Add("Digital RAW Picture");
            FileTitle.Add("Disk Images");
            FileTitle.Add("Documents and Spreadsheets");
            FileTitle.Add("Email");
            FileTitle.Add("Music and Video");
            FileTitle.Add("Picture");
            FileTitle.Add("Programming");
            FileTitle.Add("Windows");
            string CommTitle = "";
            int icount = 0;
            int totalcount = GnodeDetails.Count;
            EvmeraGlobal.SettingTotalItem = totalcount;

            for (int k = 0, j = 0; j < FileTitle.Count; j++)
            {
                SettingsNodes = new EvmeraSettingsNode();
                SettingsNodes.FileName = FileTitle[j];
                SettingsNodes.IsCheck = false;
                CommTitle = FileTitle[j];
                SettingsListss.Children.Add(SettingsNodes);
                // Each category scans the whole list, so the work is twelve passes over it, and an
                // entry appears once for each category its title matches.
                for (icount = 0; icount < totalcount; icount++)
                {
                    if (CommTitle == GnodeDetails[icount].FileTitle)
                    {
                        SettingsNodes.Children.Add(GnodeDetails[icount]);
                        if (GnodeDetails[icount].IsChecked == true)
                        {
                            k++;
                        }

                    }
                }
                // Worked example: 3 members with 2 checked give k = 2, so IsChecked becomes null.
                // A category with no members has k = 0 and Count 0, which passes this first test,
                // so an empty category shows as checked.
                if (k == SettingsNodes.Children.Count)
                {
                    SettingsNodes.IsChecked = true;
                }
                else if (k == 0)
                {
                    SettingsNodes.IsChecked = false;
                }
                else
                {
                    SettingsNodes.IsChecked = null;
                }
                // k is reset for the next category; it is declared in the for header so it lives
                // across all categories.
                k = 0;
            }

            return SettingsListss;
        }


        /// <summary>
        /// Wraps the list into _ChildrenDeep of a new EvmeraSearchNodes, keeping order and the same
        /// objects.
        /// </summary>
        public EvmeraSearchNodes SearchTree(List<EvmeraSearchNodes> GnodeDetails)

        {
            EvmeraSearchNodes root1 = new EvmeraSearchNodes();

            int count = GnodeDetails.Count;
            for (int i = 0; i < count; i++)
            {
                root1._ChildrenDeep.Add(GnodeDetails[i]);
            }
  
            return root1;
        }


        /// <summary>
        /// Same wrapping as RightTree for deep-scan nodes, filling ChildrenDeep.
        /// </summary>
        public DeepScanNodes RightTreeDeep(List<DeepScanNodes> GnodeDetails)

        {
            DeepScanNodes ss = new DeepScanNodes();
            int count = GnodeDetails.Count;
            for (int i = 0; i < count; i++)
            {
                ss.ChildrenDeep.Add(GnodeDetails[i]);
            }
            return ss;
        }
        /// <summary>
        /// Replaces root and parent with new empty objects so the next quick walk starts a fresh
        /// tree, then requests a full collection to reclaim the old one. In Optimized mode the
        /// runtime may decide not to collect. The method always returns true.
        /// </summary>
        public bool Deinitialize()
        {
            root = null;
            parent = null;
            root = new EvmeraPerson();
            parent = new EvmeraPerson();
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Optimized);
            return true;
        }
        /// <summary>
        /// Same replacement as Deinitialize without the forced collection; it also always returns
        /// true.
        /// </summary>
        public bool initialize()
        {
            root = new EvmeraPerson();

            parent = new EvmeraPerson();

            return true;
        }
    }
}
