/*
 * Loads and saves the program's file-type signature table as static lists, using a binary format
 * that starts with the ASCII tag WDR3 and a 32-bit record count. ReadFileFromCltDat fills the
 * parallel category lists FileTypes and FileTypesSerial and the Catagories map. ReadFileFromSltDat
 * fills tagFTNList with full tagFTN records, and WriteSltDat writes tagFTNList back in the same
 * record layout, followed by the trailer 3RDW. ReadSelectedFile builds a new user record from the
 * first four bytes of a chosen file. The readers append to the static collections without clearing
 * them, so a second ReadFileFromSltDat doubles tagFTNList, and a second ReadFileFromCltDat throws
 * on repeated category keys.
 */
using System;
using System.Windows;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using System.Data.SQLite;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Reflection;
using System.Text;
namespace brireRo
{
    //You Cannot Write UNICODE Text. Please use ASCII for Text Values.
    public class EvmeraFileReading
    {
        /// <summary>
        /// One file-type record. ReadFileFromSltDat and WriteSltDat handle its fields in this
        /// order: signature, extension, offset, category, minimum size, description, scanner, user
        /// type, falls-in-category and selection. Sno and IsChecked are never stored in the file.
        /// The m_NfBytes counts, not the array or string lengths, decide how many bytes WriteSltDat
        /// writes.
        /// </summary>
        public struct tagFTN
        {
            public string m_szExtension;	    // Extension for the File Type
            public int m_nSigOffset;                // The Signature Offset from beginning of File
            public int m_nCategory;		        // Category Index by which this is grouped in 'bagCat'
            public UInt64 m_ullFileSize_DFL;	    // Some possible default values of minimum File Size that must be there in the file
            public string m_szFileTypeDescription;  // File Type Description
            public uint m_dwScanner;		        // Scanners to be invoked.
            public int m_bIsUserType;		        // If this is an User Type. If user type, needs scanning only with Plain Text File.
            public int m_blFallsInCat;		        // Can fall in several categories sometimes
            public int m_bIsSelected;		        // Is this Selected for Scanning
            public int m_NfBytesFileSign;	        //Length of File Signature
            public int m_NfBytesFileExtension;	    //Length of File Extension
            public byte[] m_FileSign;		        //File Signature : array of null terminated chars
            public int m_NfBytesFileDescription;    //Length of File Description
            public int Sno;                         //Just a serial Number
            public int IsChecked;                   //Represents if sco_HighlightedLines is checked
        };
        //Public Parameters to hold fileType and Catagory Lists
        public static List<tagFTN> tagFTNList = new List<tagFTN>();
        /// <summary>
        /// FileTypes and FileTypesSerial are parallel lists: index k of each holds the name and the
        /// serial number of the same category entry read by ReadFileFromCltDat.
        /// </summary>
        public static List<string> FileTypes = new List<string>();
        public static List<int> FileTypesSerial = new List<int>();
        /// <summary>
        /// Category names keyed by serial number, kept in ascending serial order by
        /// SortedDictionary. Add throws ArgumentException if the file repeats a serial.
        /// </summary>
        public static SortedDictionary<int, string> Catagories = new SortedDictionary<int, string>();
        /// <summary>
        /// Set true after each record that ReadFileFromSltDat accepts and false when it stops on
        /// bad input. A missing header or a zero count leaves the previous value in place.
        /// </summary>
        public static Boolean FileReadingSuccess = false;
        /// <summary>
        /// ReadFileFromCltDat: Reads the File Types and Catagories from clt.dat file which is the signature file
        /// and populate the tagFTNList
        /// </summary>
        /// <exception cref="System.Exception">An error occurred.</exception>
        /// <parameter">Filename: string : The File Type Signature File defaulted to clt.dat or the File Specified On Command Line</parameter>
        public static void ReadFileFromCltDat(String Filename)
        {
            String m_Filename;
            m_Filename = Filename;
            // The open is not wrapped in try, so any exception from opening the file reaches the
            // caller.
            WinApiFile file = new WinApiFile(m_Filename, WinApiFile.DesiredAccess.GENERIC_READ);
            byte[] bufWDR3 = new byte[4];
            byte[] b8 = new byte[8];
            byte[] bufString = new byte[1000];
            uint m_dwBytesIfRead = file.Read(bufWDR3, 4);
            String Header = System.Text.Encoding.UTF8.GetString(bufWDR3);
            // Any file that does not begin with the four ASCII bytes WDR3 is ignored, and the
            // lists stay as they were.
            if (Header != "WDR3")
            {
                file.Close();
                return;
            }
            m_dwBytesIfRead = file.Read(bufWDR3, 4);
            // The record count is a 4-byte int in machine byte order. A zero or negative count
            // skips the loop.
            int nFileTypes = BitConverter.ToInt32(bufWDR3, 0);
            int Length = 0;
            int i = 0;
            while (i < nFileTypes)
            {
                b8 = new byte[8];
                m_dwBytesIfRead = file.Read(b8, 8);
                // The length field is eight bytes wide, but only its low four bytes are used. A
                // length outside 0 to 1000 ends the loop, and the entries already read are kept.
                Length = BitConverter.ToInt32(b8, 0);
                bufString = new byte[1000];
                if (Length < 0 || Length > bufString.Length)
                {
                    break;
                }
                m_dwBytesIfRead = file.Read(bufString, Convert.ToUInt32(Length));
                Header = System.Text.Encoding.UTF8.GetString(bufString);
                // The whole 1000-byte buffer is decoded, and everything from the bytes-read count
                // onward is removed. This leaves only the name while each byte decodes to one
                // character, as with ASCII. For example, reading the 5 bytes of Video gives a
                // 1000-character string trimmed to Video.
                Header = Header.Remove(Convert.ToInt32(m_dwBytesIfRead), 1000 - Convert.ToInt32(m_dwBytesIfRead));
                FileTypes.Add(Header);
                bufWDR3 = new byte[4];
                m_dwBytesIfRead = file.Read(bufWDR3, 4);
                // These four bytes hold the category serial number. It becomes both the
                // FileTypesSerial entry and the Catagories key for this name.
                Length = BitConverter.ToInt32(bufWDR3, 0);
                FileTypesSerial.Add(Length);
                bufWDR3 = new byte[4];
                m_dwBytesIfRead = file.Read(bufWDR3, 4);
                Catagories.Add(Length, Header);
                i++;
            }
            file.Close();
            return;
        }
        /// <summary>
        /// ReadSelectedFile: Gets a Tag Structure of the Elements from the File Selected
        /// </summary>
        /// <exception cref="System.Exception">An error occurred.</exception>
        /// <parameter">FilePath: string : The Complete File Path of the Selected File</parameter>
        public static tagFTN ReadSelectedFile(String FilePath)
        {
            tagFTN tagFTNob = new tagFTN();
            uint m_dwBytesIfRead;
            byte[] bufWDR3 = new byte[4];
            WinApiFile file = new WinApiFile(FilePath, WinApiFile.DesiredAccess.GENERIC_READ);
            m_dwBytesIfRead = file.Read(bufWDR3, 4);
            // The first four bytes of the chosen file become the signature, so m_NfBytesFileSign
            // is always 4 and the offset is 0.
            tagFTNob.m_FileSign = bufWDR3;
            // GetExtension keeps the leading dot, so report.pdf gives .pdf and an extension length
            // of 4. A file without an extension gives an empty extension, and ReadFileFromSltDat
            // stops at such a record on the next load.
            tagFTNob.m_szExtension = System.IO.Path.GetExtension(FilePath);
            tagFTNob.m_nSigOffset = 0;
            // The default minimum size is 0x00200000, that is 2,097,152 bytes.
            tagFTNob.m_ullFileSize_DFL = 0x00200000;
            tagFTNob.m_szFileTypeDescription = "Type Here for Description";
            tagFTNob.m_NfBytesFileExtension = tagFTNob.m_szExtension.Length;
            tagFTNob.m_NfBytesFileSign = tagFTNob.m_FileSign.Length;
            tagFTNob.m_NfBytesFileDescription = tagFTNob.m_szFileTypeDescription.Length;
            // The record is marked as a user type that can fall into several categories, is placed
            // in category 1 with no scanners, and starts unselected.
            tagFTNob.m_blFallsInCat = 1;
            tagFTNob.m_bIsUserType = 1;
            tagFTNob.m_bIsSelected = 0;
            tagFTNob.m_dwScanner = 0;
            tagFTNob.m_nCategory = 1;
            // Sno is one more than the current list size. ReadFileFromSltDat numbers from 0, so
            // after three loaded records (Sno 0 to 2) this gives 4. The record is returned and not
            // added to tagFTNList here.
            tagFTNob.Sno = tagFTNList.Count() + 1;
            return tagFTNob;
        }
        /// <summary>
        /// ReadFileFromSltDat: Reads the HighLighted File Types and Catagories from slt.dat file which 
        /// gets our changes saved the previous time and populate the tagFTNList
        /// </summary>
        /// <exception cref="System.Exception">An error occurred.</exception>
        /// <parameter">Filename: string : The Highlighted File Type File defaulted to slt.dat or the File Specified On Command Line</parameter>
        public static void ReadFileFromSltDat(String Filename)
        {
            String m_Filename = Filename;
            WinApiFile file = null;
            // If the named file cannot be opened, ~st.cfg in the executable's folder is used
            // instead and created empty when absent. An empty file fails the header check below,
            // so nothing is loaded.
            try
            {
                file = new WinApiFile(m_Filename, WinApiFile.DesiredAccess.GENERIC_READ);
            }
            catch (Exception e)
            {
                // Combining the assembly file path with ../ and normalizing gives its folder. For
                // example, C:\App\x.exe becomes C:\App\, so the path used is C:\App\~st.cfg.
                m_Filename = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.Reflection.Assembly.GetExecutingAssembly().Location, @"../")) + "~st.cfg";
                if (!System.IO.File.Exists(m_Filename))
                {
                    System.IO.FileStream fs = System.IO.File.Create(m_Filename);
                    fs.Close();
                }
                file = new WinApiFile(m_Filename, WinApiFile.DesiredAccess.GENERIC_READ);
            }
            byte[] bufWDR3 = new byte[4];
            byte[] b8 = new byte[8];
            byte[] bufString = new byte[1000];
            byte[] bufSub = new byte[3];
            // The total file size is the upper bound allowed for a signature length below.
            long FileBytes = new System.IO.FileInfo(m_Filename).Length;
            uint m_dwBytesIfRead = file.Read(bufWDR3, 4);
            String Header = System.Text.Encoding.UTF8.GetString(bufWDR3);
            if (Header != "WDR3")
            {
                file.Close();
                return;
            }
            m_dwBytesIfRead = file.Read(bufWDR3, 4);
            int nFileTypes = BitConverter.ToInt32(bufWDR3, 0);
            int Length = 0;
            int i = 0;
            tagFTN tagFTNob;
            while (i < nFileTypes)
            {
                tagFTNob = new tagFTN();
                b8 = new byte[8];
                m_dwBytesIfRead = file.Read(b8, 8);
                // This is the low four bytes of the eight-byte signature length. A negative
                // length, or one larger than the whole file, sets FileReadingSuccess false and
                // stops, keeping the records already added.
                Length = BitConverter.ToInt32(b8, 0);
                tagFTNob.m_NfBytesFileSign = Length;
                if (Length < 0 || Length > FileBytes)
                {
                    FileReadingSuccess = false;
                    break;
                }
                // The buffer is sized exactly to the stored length, so m_FileSign.Length equals
                // m_NfBytesFileSign after the read.
                bufString = new byte[Length];
                m_dwBytesIfRead = file.Read(bufString, Convert.ToUInt32(Length));
                tagFTNob.m_FileSign = bufString;
                b8 = new byte[8];
                m_dwBytesIfRead = file.Read(b8, 8);
                Length = BitConverter.ToInt32(b8, 0);
                tagFTNob.m_NfBytesFileExtension = Length;
                bufString = new byte[1000];
                // An extension is limited to 1000 bytes, the size of the decode buffer.
                if (Length < 0 || Length > bufString.Length)
                {
                    FileReadingSuccess = false;
                    break;
                }
                m_dwBytesIfRead = file.Read(bufString, Convert.ToUInt32(Length));
                Header = System.Text.Encoding.UTF8.GetString(bufString);
                // The same trim as in ReadFileFromCltDat cuts the padded 1000-character decode
                // down to the bytes actually read.
                Header = Header.Remove(Convert.ToInt32(m_dwBytesIfRead), 1000 - Convert.ToInt32(m_dwBytesIfRead));
                tagFTNob.m_szExtension = Header;
                bufWDR3 = new byte[4];
                m_dwBytesIfRead = file.Read(bufWDR3, 4);
                Length = BitConverter.ToInt32(bufWDR3, 0);
                // The signature offset and then the category index follow, each as a 4-byte int.
                tagFTNob.m_nSigOffset = Length;
                bufWDR3 = new byte[4];
                m_dwBytesIfRead = file.Read(bufWDR3, 4);
                Length = BitConverter.ToInt32(bufWDR3, 0);
                tagFTNob.m_nCategory = Length;
                b8 = new byte[8];
                m_dwBytesIfRead = file.Read(b8, 8);
                // The size field occupies eight bytes, but only its low 32 bits are converted.
                UInt64 Size = BitConverter.ToUInt32(b8, 0);
                tagFTNob.m_ullFileSize_DFL = Size;
                b8 = new byte[8];
                m_dwBytesIfRead = file.Read(b8, 8);
                Length = BitConverter.ToInt32(b8, 0);
                tagFTNob.m_NfBytesFileDescription = Length;
                bufString = new byte[1000];
                // A description length outside 0 to 1000 stops loading, like the extension check.
                if (Length < 0 || Length > bufString.Length)
                {
                    FileReadingSuccess = false;
                    break;
                }
                m_dwBytesIfRead = file.Read(bufString, Convert.ToUInt32(Length));
                Header = System.Text.Encoding.UTF8.GetString(bufString);
                Header = Header.Remove(Convert.ToInt32(m_dwBytesIfRead), 1000 - Convert.ToInt32(m_dwBytesIfRead));
                tagFTNob.m_szFileTypeDescription = Header;
                bufWDR3 = new byte[4];
                m_dwBytesIfRead = file.Read(bufWDR3, 4);
                Length = BitConverter.ToInt32(bufWDR3, 0);
                // Convert.ToUInt32 throws OverflowException if the stored int is negative.
                tagFTNob.m_dwScanner = Convert.ToUInt32(Length);
                m_dwBytesIfRead = file.Read(bufWDR3, 4);
                Length = BitConverter.ToInt32(bufWDR3, 0);
                tagFTNob.m_bIsUserType = Length;
                bufSub = new byte[1];
                // A single byte holds the falls-in-category flag, so its range is 0 to 255.
                m_dwBytesIfRead = file.Read(bufSub, 1);
                Length = bufSub[0];
                tagFTNob.m_blFallsInCat = Convert.ToByte(Length);
                // Sno is the zero-based position within this file's records, not within
                // tagFTNList. Records appended to an already filled list therefore repeat earlier
                // numbers.
                tagFTNob.Sno = i;
                String ExtensionHere = tagFTNob.m_szExtension;
                // The four-byte selection field is read only when EvmeraGlobal.AppDataSlt is set.
                // Otherwise a record is selected when its extension is in
                // EvmeraGlobal.FileTypeDefault. WriteSltDat always writes this field, so the flag
                // has to agree with the file's contents or every later field is read from the
                // wrong offset.
                if(EvmeraGlobal.AppDataSlt)
                {
                    bufWDR3 = new byte[4];
                    m_dwBytesIfRead = file.Read(bufWDR3, 4);
                    Length = BitConverter.ToInt32(bufWDR3, 0);
                    tagFTNob.m_bIsSelected = Length;
                }
                else
                {
                    if (EvmeraGlobal.FileTypeDefault.Contains(ExtensionHere))
                    {
                        tagFTNob.m_bIsSelected = 1;
                    }
                    else
                        tagFTNob.m_bIsSelected = 0;
                }
                // A record with an empty description or extension is not added, and loading ends
                // with FileReadingSuccess false.
                if (tagFTNob.m_szFileTypeDescription == "" || tagFTNob.m_szExtension == "")
                {
                    FileReadingSuccess = false;
                    break;
                }
                tagFTNList.Add(tagFTNob);
                // Success is set per accepted record, so the flag ends true only when the loop
                // finishes on an accepted record.
                FileReadingSuccess = true;
                i++;
            }
            file.Close();
            return;
        }
        /// <summary>
        /// WriteSltDat: Writes the tagFTNList to sltDat file
        /// </summary>
        /// <exception cref="System.Exception">An error occurred.</exception>
        /// <parameter">FileName: String : slt.dat file</parameter>
        public static void WriteSltDat(String FileName)
        {
            byte[] bufWDR3 = new byte[4];
            byte[] b8 = new byte[8];
            byte[] bufString = new byte[1000];
            if (System.IO.File.Exists(FileName))//We delete it because the file size can differ should we choose slt.dat instead of evmera.dat
            {
                System.IO.File.Delete(FileName);
            }
            // The target is recreated empty, so no bytes from an older, longer file remain after
            // the new records.
            System.IO.FileStream fs = System.IO.File.Create(FileName);
            fs.Close();
            WinApiFile file = null;
            // If the file cannot be opened for reading, the same ~st.cfg fallback as in
            // ReadFileFromSltDat applies. FileName then names the fallback, and that is the file
            // written.
            try
            {
                file = new WinApiFile(FileName, WinApiFile.DesiredAccess.GENERIC_READ);
            }
            catch (Exception e)
            {
                FileName = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.Reflection.Assembly.GetExecutingAssembly().Location, @"../")) + "~st.cfg";
                if (!System.IO.File.Exists(FileName))
                {
                    System.IO.FileStream fs1 = System.IO.File.Create(FileName);
                    fs1.Close();
                }
                file = new WinApiFile(FileName, WinApiFile.DesiredAccess.GENERIC_READ);
            }
            bufString = new byte[1000];
            uint m_dwBytesIfRead = file.Read(bufString, 1000);
            file.Close();
            // The same WinApiFile is reopened with write access before any record is written.
            file.Open(WinApiFile.DesiredAccess.GENERIC_WRITE);
            bufWDR3 = Encoding.ASCII.GetBytes("WDR3");
            m_dwBytesIfRead = file.Write(bufWDR3, 4);
            int nFileTypes = tagFTNList.Count();
            // The record count is written as a 4-byte int, the width both readers expect.
            bufWDR3 = System.BitConverter.GetBytes(nFileTypes);
            m_dwBytesIfRead = file.Write(bufWDR3, 4);
            int i = 0;
            while (i < nFileTypes)
            {
                int x = tagFTNList[i].m_NfBytesFileSign;
                // Lengths are written as 8-byte longs. The readers take only the low four bytes,
                // which hold the value in the little-endian order BitConverter uses on common
                // platforms.
                b8 = System.BitConverter.GetBytes((long)x);
                m_dwBytesIfRead = file.Write(b8, 8);
                bufString = new byte[x];
                bufString = tagFTNList[i].m_FileSign;
                // Exactly m_NfBytesFileSign bytes of m_FileSign are written, so the count and the
                // array must agree.
                m_dwBytesIfRead = file.Write(bufString, Convert.ToUInt32(x));
                x = tagFTNList[i].m_NfBytesFileExtension;
                b8 = System.BitConverter.GetBytes((long)x);
                m_dwBytesIfRead = file.Write(b8, 8);
                bufString = new byte[x];
                // The extension is ASCII-encoded, and Encoding.ASCII turns any non-ASCII character
                // into a question mark. The count written is m_NfBytesFileExtension, not the
                // encoded length.
                bufString = Encoding.ASCII.GetBytes(tagFTNList[i].m_szExtension);
                m_dwBytesIfRead = file.Write(bufString, Convert.ToUInt32(x));
                int w = tagFTNList[i].m_nSigOffset;
                bufWDR3 = System.BitConverter.GetBytes(w);
                m_dwBytesIfRead = file.Write(bufWDR3, 4);
                w = tagFTNList[i].m_nCategory;
                bufWDR3 = System.BitConverter.GetBytes(w);
                m_dwBytesIfRead = file.Write(bufWDR3, 4);
                UInt64 l = tagFTNList[i].m_ullFileSize_DFL;
                b8 = System.BitConverter.GetBytes(l);
                // All eight bytes of the minimum size are written.
                m_dwBytesIfRead = file.Write(b8, 8);
                w = tagFTNList[i].m_NfBytesFileDescription;
                b8 = System.BitConverter.GetBytes((long)w);
                m_dwBytesIfRead = file.Write(b8, 8);
                bufString = Encoding.ASCII.GetBytes(tagFTNList[i].m_szFileTypeDescription);
                // The description is written with the stored byte count w, the same pattern used
                // for the extension.
                m_dwBytesIfRead = file.Write(bufString, Convert.ToUInt32(w));
                bufWDR3 = System.BitConverter.GetBytes(tagFTNList[i].m_dwScanner);
                m_dwBytesIfRead = file.Write(bufWDR3, 4);
                bufWDR3 = System.BitConverter.GetBytes(tagFTNList[i].m_bIsUserType);
                m_dwBytesIfRead = file.Write(bufWDR3, 4);
                bufString = new byte[1];
                // Convert.ToByte throws OverflowException if m_blFallsInCat is outside 0 to 255.
                bufString[0] = Convert.ToByte(tagFTNList[i].m_blFallsInCat);
                m_dwBytesIfRead = file.Write(bufString, 1);
                String ExtensionHere = tagFTNList[i].m_szExtension;
                // The record's own selection is kept when EvmeraGlobal.AppDataSlt or
                // EvmeraGlobal.Useredited is set. Otherwise it is recomputed from
                // EvmeraGlobal.FileTypeDefault. Both branches write four bytes, so every record
                // has the same layout.
                if (EvmeraGlobal.AppDataSlt || EvmeraGlobal.Useredited)
                {
                    w = tagFTNList[i].m_bIsSelected;
                    bufWDR3 = System.BitConverter.GetBytes(w);
                    m_dwBytesIfRead = file.Write(bufWDR3, 4);
                }
                else
                {
                    if (EvmeraGlobal.FileTypeDefault.Contains(ExtensionHere))
                        w = 1;
                    else
                        w = 0;
                    bufWDR3 = System.BitConverter.GetBytes(w);
                    m_dwBytesIfRead = file.Write(bufWDR3, 4);
                }
                i++;
            }
            // The closing tag 3RDW is the header reversed and marks the end of the records.
            bufWDR3 = Encoding.ASCII.GetBytes("3RDW");
            m_dwBytesIfRead = file.Write(bufWDR3, 4);
            file.Close();
        }
    }
}
