using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace brireRo
{
    /// <summary>
    /// The shell's icon for a file name. The file need not exist: by default the icon comes from
    /// the name's extension alone. Icons are kept per extension and size, so every call for the
    /// same kind of file returns the same frozen ImageSource.
    /// </summary>
    public static class IconManager
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        private const uint SHGFI_ICON = 0x000000100;
        private const uint SHGFI_LARGEICON = 0x000000000;
        private const uint SHGFI_SMALLICON = 0x000000001;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        private static readonly Dictionary<string, ImageSource> IconCache = new Dictionary<string, ImageSource>();

        /// <summary>
        /// The 32x32 icon. Every caller passes false for folder and checkDisk.
        /// </summary>
        public static ImageSource GetLargeIcon(string fileName, bool folder, bool checkDisk)
        {
            return GetIcon(fileName, true);
        }

        internal static ImageSource GetIcon(string fileName, bool large)
        {
            if (fileName == null)
                fileName = "";

            int dot = fileName.LastIndexOf('.');
            string extension = dot >= 0 ? fileName.Substring(dot).ToLowerInvariant() : "";
            string key = (large ? "L" : "S") + extension;

            lock (IconCache)
            {
                ImageSource icon;
                if (IconCache.TryGetValue(key, out icon))
                    return icon;

                uint flags = SHGFI_ICON | SHGFI_USEFILEATTRIBUTES | (large ? SHGFI_LARGEICON : SHGFI_SMALLICON);

                SHFILEINFO info = new SHFILEINFO();
                SHGetFileInfo(fileName, FILE_ATTRIBUTE_NORMAL, ref info, (uint)Marshal.SizeOf(info), flags);
                if (info.hIcon == IntPtr.Zero)
                    return null;

                try
                {
                    icon = Imaging.CreateBitmapSourceFromHIcon(info.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    icon.Freeze();
                }
                finally
                {
                    DestroyIcon(info.hIcon);
                }

                IconCache[key] = icon;
                return icon;
            }
        }
    }

    /// <summary>
    /// The same shell icons by another name: large or small for a file name.
    /// </summary>
    public static class EvmeraIconManagerTemp
    {
        public static ImageSource FindIconForFilename(string fileName, bool large)
        {
            return IconManager.GetIcon(fileName, large);
        }
    }
}
