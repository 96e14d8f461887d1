/*
 * Declares the callback signatures and data shapes used to exchange scan progress, sector
 * positions, save results and tree nodes with unmanaged code through P/Invoke. Native code passes
 * node names and tree pointers to the callbacks as raw IntPtr values. EvmeraNODE mirrors a native
 * node record whose pointer fields link nodes to one another.
 */
using System;
using System.Runtime.InteropServices;

namespace brireRo
{
    public delegate void ProgressCallback(IntPtr strNode, IntPtr cb_LPStaticTree);
    public delegate void ProgressCallbackQS(IntPtr strNode);
    public delegate void GetScanSectorCallbackQS(UInt64 ullScannedCurrentLocation, UInt64 ullTotalSectors);
    public delegate void GetScanSectorCallback(UInt64 ullScannedCurrentLocation);
    /// <summary>
    /// Both bools are marshaled as single bytes (I1) rather than the default 4-byte Win32 BOOL. The
    /// file name arrives as a null-terminated UTF-16 string.
    /// </summary>
    public delegate void GetSavingBufferCallback(UInt64 sectorno, UInt64 nFilecount, [MarshalAs(UnmanagedType.I1)] bool nrenameDialog,
        [MarshalAs(UnmanagedType.LPWStr)] string nfilename, [MarshalAs(UnmanagedType.I1)] bool dll_NodeSaved);

    /// <summary>
    /// Explicit offsets with Pack=1 fix every field's byte position so that no padding is inserted.
    /// The pointer fields take 8-byte slots, so the record spans 84 bytes, from 0 up to pPartInfo's
    /// end at 76+8.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1, CharSet = CharSet.Unicode)]
    public unsafe struct EvmeraNODE
    {
        [FieldOffset(0), MarshalAs(UnmanagedType.U8)]
        public UInt64 ullSector;
        [FieldOffset(8), MarshalAs(UnmanagedType.U8)]
        public UInt64 ullSize;
        [FieldOffset(16), MarshalAs(UnmanagedType.U8)]
        public UInt64 ullFilesCount;
        [FieldOffset(24), MarshalAs(UnmanagedType.U4)]
        public UInt32 dwID;
        [FieldOffset(28), MarshalAs(UnmanagedType.U4)]
        public UInt32 dwSelfNum;  
        [FieldOffset(32), MarshalAs(UnmanagedType.U4)]
        public UInt32 dwParentNum;
        [FieldOffset(36), MarshalAs(UnmanagedType.U2)]
        public UInt16 wCT;
        [FieldOffset(38), MarshalAs(UnmanagedType.U2)]
        public UInt16 wAT;
        [FieldOffset(40), MarshalAs(UnmanagedType.U1)]
        public byte bStatus;
        [FieldOffset(41), MarshalAs(UnmanagedType.U1)]
        public byte bMarked;
        [FieldOffset(42), MarshalAs(UnmanagedType.U1)]
        public byte bNameLength;
        [FieldOffset(43), MarshalAs(UnmanagedType.U1)]
        public byte bIsThisRAWFolderFile;
        [FieldOffset(44)]
        public EvmeraNODE* pNext;
        [FieldOffset(52)]
        public EvmeraNODE* pChild;
        [FieldOffset(60)]
        public EvmeraNODE* pParent;
        [FieldOffset(68)]
        public IntPtr pwcName;
        [FieldOffset(76)]
        public IntPtr pPartInfo;
    }  

    /// <summary>
    /// It uses default sequential layout. Because of its string field it is a managed type, so
    /// unlike EvmeraNODE it cannot be used through pointers.
    /// </summary>
    public struct tagCN
    {
        public int m_nCategory;
        public string m_szCategory;
    }
}
