/*
 * Tests brireRo code that loads without WPF: reading the categories file into EvmeraFileReading's
 * static lists, Scan.SizeSuffix's size text, the 84-byte layout of EvmeraNODE, and a
 * case-insensitive substring match. The category tests go through ReadCategories, which empties
 * all three static lists before each read, so entries left by one test cannot show up in the next.
 * Files are taken from the test assembly's base directory, and any file a test writes goes to a
 * temporary path that is deleted in a finally block.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using brireRo;
using Xunit;

namespace Security.Tests
{
    // Only evmera.exe's classes that touch no WPF type load under Mono. EvmeraFileReading's lists are
    // static, so every test that fills them lies in this one class (xunit runs a class's tests one by one).
    public class BrireRoTests
    {
        /// <summary>
        /// Resolves a name against the directory the tests run from, where the shipped ct.cfg is
        /// expected to be copied.
        /// </summary>
        static string Cfg(string name) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name); }

        static void ReadCategories(string path)
        {
            EvmeraFileReading.FileTypes.Clear();
            EvmeraFileReading.FileTypesSerial.Clear();
            EvmeraFileReading.Catagories.Clear();
            EvmeraFileReading.ReadFileFromCltDat(path);
        }

        [Fact]
        public void ShippedCategoriesFile_GivesTheTwelveCategoriesBySerial()
        {
            ReadCategories(Cfg("ct.cfg"));
            string[] names = { "Animation", "Application", "Archives", "Database", "Digital RAW Picture", "Disk Images",
                "Documents and Spreadsheets", "Email", "Music and Video", "Picture", "Programming", "Windows" };
            // Keys are the serials 1 to 12 in file order, not sorted names.
            Assert.Equal(Enumerable.Range(1, 12), EvmeraFileReading.Catagories.Keys);
            // Joined: under Mono, xunit's collection compare lets NUL-padded names pass.
            Assert.Equal(string.Join("|", names), string.Join("|", EvmeraFileReading.Catagories.Values));
            // FileTypes and FileTypesSerial run in parallel, so index i in one belongs to index i
            // in the other.
            Assert.Equal(string.Join("|", names), string.Join("|", EvmeraFileReading.FileTypes));
            Assert.Equal(Enumerable.Range(1, 12), EvmeraFileReading.FileTypesSerial);
        }

        [Fact]
        public void CategoriesFile_WithoutHeaderGivesNothing_AndANameLengthPast1000StopsAfterTheRecordsRead()
        {
            byte[] shipped = File.ReadAllBytes(Cfg("ct.cfg"));
            string path = Path.GetTempFileName();
            try
            {
                byte[] bytes = (byte[])shipped.Clone();
                // A wrong first header byte is enough for the reader to keep no category at all.
                bytes[0] = (byte)'X';
                File.WriteAllBytes(path, bytes);
                ReadCategories(path);
                Assert.Empty(EvmeraFileReading.Catagories);

                // Records: 8-byte length, name, 4-byte serial, 4-byte field; the third starts after
                // the header (8) and "Animation" (25) and "Application" (27).
                bytes = (byte[])shipped.Clone();
                // Offset 8 + 25 + 27 = 60 is the third record's length field. "Animation" takes 8
                // + 9 + 4 + 4 = 25 bytes and "Application" takes 8 + 11 + 4 + 4 = 27, so each name
                // char is one byte. GetBytes(int) writes only the low four bytes of the 8-byte
                // length.
                BitConverter.GetBytes(1001).CopyTo(bytes, 8 + 25 + 27);
                File.WriteAllBytes(path, bytes);
                ReadCategories(path);
                // The two records read before the bad length are kept; nothing after it is.
                Assert.Equal("Animation|Application", string.Join("|", EvmeraFileReading.Catagories.Values));
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void SizeSuffix_ShowsSizesInUnitsOf1024_WithoutFourDigitFigures()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // The invariant culture fixes '.' as the decimal separator, and the finally block
            // restores the caller's culture.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // Zero is spelled "bytes" in lower case while 999 gives "Bytes", and both
                // spellings are pinned here.
                Assert.Equal("0.00 bytes", Scan.SizeSuffix(0, 2));
                Assert.Equal("999.00 Bytes", Scan.SizeSuffix(999, 2));
                // 1000 is below 1024, yet it moves up a unit to avoid a four-digit figure: 1000 /
                // 1024 = 0.9766, which shows as 0.98 KB.
                Assert.Equal("0.98 KB", Scan.SizeSuffix(1000, 2));
                Assert.Equal("1.50 KB", Scan.SizeSuffix(1536, 2));
                // 5000000 / 1048576 = 4.768, which rounds to 4.77.
                Assert.Equal("4.77 MB", Scan.SizeSuffix(5000000, 2));
                Assert.Equal("1.00 GB", Scan.SizeSuffix(1L << 30, 2));
                // With the default of one decimal place, 1048000 bytes is 1023.4 KB, still four
                // digits, so it moves to MB: 0.9995 rounds to 1.0.
                Assert.Equal("1.0 MB", Scan.SizeSuffix(1048000));
                // A negative size keeps its sign and uses the same unit as its magnitude.
                Assert.Equal("-1.50 KB", Scan.SizeSuffix(-1536, 2));
                Assert.Throws<ArgumentOutOfRangeException>(() => Scan.SizeSuffix(1, -1));
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void EngineNode_Is84Bytes_AndReadsEachFieldFromItsOffset()
        {
            Assert.Equal(84, Marshal.SizeOf(typeof(EvmeraNODE)));
            IntPtr p = Marshal.AllocHGlobal(84);
            try
            {
                // The block is zeroed first so that the fields not set below read as zero.
                for (int i = 0; i < 84; i++) Marshal.WriteByte(p, i, 0);
                // Each field gets a distinct value at one offset (size 8, parent 32, wAT 38,
                // status 40, pointers 44, 68 and 76), so a mismatch shows which offset maps to
                // which field.
                Marshal.WriteInt64(p, 8, 123456789012);
                Marshal.WriteInt32(p, 32, 77);
                Marshal.WriteInt16(p, 38, 5);
                Marshal.WriteByte(p, 40, 2);
                Marshal.WriteInt64(p, 44, 0x1111);
                Marshal.WriteInt64(p, 68, 0x2222);
                Marshal.WriteInt64(p, 76, 0x3333);
                EvmeraNODE node = (EvmeraNODE)Marshal.PtrToStructure(p, typeof(EvmeraNODE));
                Assert.Equal(123456789012UL, node.ullSize);
                Assert.Equal(77U, node.dwParentNum);
                Assert.Equal((ushort)5, node.wAT);
                Assert.Equal((byte)2, node.bStatus);
                // pNext is a pointer type, so it can only be cast in an unsafe block.
                unsafe { Assert.Equal((IntPtr)0x1111, (IntPtr)node.pNext); }
                Assert.Equal((IntPtr)0x2222, node.pwcName);
                Assert.Equal((IntPtr)0x3333, node.pPartInfo);
            }
            finally { Marshal.FreeHGlobal(p); }
        }

        [Fact]
        public void Search_MatchesNamesIgnoringCase()
        {
            // Search_Click turns "*.JPG" into ".JPG".
            Assert.True("Holiday.jpg".CaseInsensitiveContains(".JPG", StringComparison.CurrentCultureIgnoreCase));
            // The match is a plain substring test, so ".jpe" in ".jpeg" does not match ".JPG".
            Assert.False("Holiday.jpeg".CaseInsensitiveContains(".JPG", StringComparison.CurrentCultureIgnoreCase));
        }
    }
}
