/*
 * Prepares startup data: fills the default file-type list and the category filter lists in
 * EvmeraGlobal, sets the paths next to the executable and under AppData, makes sure the AppData
 * DRS folder exists, loads ct.cfg and st.cfg, and creates the Settings window. It then chooses one
 * user review to show and cycles through user-reviews.txt across launches by keeping the keys not
 * yet shown in Temp.txt. All of this runs from the constructor in a fixed order, and most results
 * are written to shared EvmeraGlobal state rather than returned.
 */
using brireRo.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace brireRo
{
    public partial class EvmeraSplashScreen : Window
    {
        string reviewPathtemp = "";
        /// <summary>
        /// Order matters: EvmeraSltDataRead creates the DRS folder and EvmeraAppdataPath sets
        /// reviewPathtemp, both before EvmeraReviewReadng writes Temp.txt there.
        /// </summary>
        public EvmeraSplashScreen()
        {
            InitializeComponent();
            // Filling the lists does not depend on the paths or config files, so these two calls
            // only have to come before anything that reads the lists.
            EvmeraDefaultfiletypeadd();
            EvmeraSltDataRead();
            EvmeraFilterListAdd();
            EvmeraAppdataPath();
            EvmeraReviewReadng();

        }
        /// <summary>
        /// Each line appends exactly one extension; the method checks nothing, so calling it again
        /// would add every entry a second time if FileTypeDefault keeps duplicates.
        /// </summary>
        public void EvmeraDefaultfiletypeadd()
        {
            EvmeraGlobal.FileTypeDefault.Add(".arj");
            EvmeraGlobal.FileTypeDefault.Add(".mdb");
            EvmeraGlobal.FileTypeDefault.Add(".dbf");
            EvmeraGlobal.FileTypeDefault.Add(".mpg");
            EvmeraGlobal.FileTypeDefault.Add(".mrw");
            EvmeraGlobal.FileTypeDefault.Add(".arw");
            EvmeraGlobal.FileTypeDefault.Add(".doc");
            EvmeraGlobal.FileTypeDefault.Add(".m3d");
            EvmeraGlobal.FileTypeDefault.Add(".sr2");
            EvmeraGlobal.FileTypeDefault.Add(".bmp");
            EvmeraGlobal.FileTypeDefault.Add(".mid");
            EvmeraGlobal.FileTypeDefault.Add(".pst");
            EvmeraGlobal.FileTypeDefault.Add(".x3f");
            EvmeraGlobal.FileTypeDefault.Add(".midi");
            EvmeraGlobal.FileTypeDefault.Add(".orf");
            EvmeraGlobal.FileTypeDefault.Add(".ram");
            EvmeraGlobal.FileTypeDefault.Add(".zip");
            EvmeraGlobal.FileTypeDefault.Add(".amr");
            EvmeraGlobal.FileTypeDefault.Add(".mny");
            EvmeraGlobal.FileTypeDefault.Add(".pdf");
            EvmeraGlobal.FileTypeDefault.Add(".pef");
            EvmeraGlobal.FileTypeDefault.Add(".7z");
            EvmeraGlobal.FileTypeDefault.Add(".asf");
            EvmeraGlobal.FileTypeDefault.Add(".nef");
            EvmeraGlobal.FileTypeDefault.Add(".gif");
            EvmeraGlobal.FileTypeDefault.Add(".wmv");
            EvmeraGlobal.FileTypeDefault.Add(".nrw");
            EvmeraGlobal.FileTypeDefault.Add(".wma");
            EvmeraGlobal.FileTypeDefault.Add(".jpg");
            EvmeraGlobal.FileTypeDefault.Add(".avi");
            EvmeraGlobal.FileTypeDefault.Add(".k2g");
            EvmeraGlobal.FileTypeDefault.Add(".kdc");
            EvmeraGlobal.FileTypeDefault.Add(".mov");
            EvmeraGlobal.FileTypeDefault.Add(".cr2");
            EvmeraGlobal.FileTypeDefault.Add(".xls");
            EvmeraGlobal.FileTypeDefault.Add(".crw");
            EvmeraGlobal.FileTypeDefault.Add(".docx");
            EvmeraGlobal.FileTypeDefault.Add(".qt");
            EvmeraGlobal.FileTypeDefault.Add(".xlsx");
            EvmeraGlobal.FileTypeDefault.Add(".mp3");
            EvmeraGlobal.FileTypeDefault.Add(".pptx");
            EvmeraGlobal.FileTypeDefault.Add(".raf");
            EvmeraGlobal.FileTypeDefault.Add(".dcr");
            EvmeraGlobal.FileTypeDefault.Add(".dng");
            EvmeraGlobal.FileTypeDefault.Add(".mp4");
            EvmeraGlobal.FileTypeDefault.Add(".psd");
            EvmeraGlobal.FileTypeDefault.Add(".raw");
            EvmeraGlobal.FileTypeDefault.Add(".rm");
            EvmeraGlobal.FileTypeDefault.Add(".ra");
            EvmeraGlobal.FileTypeDefault.Add(".srf");
            EvmeraGlobal.FileTypeDefault.Add(".wav");
            EvmeraGlobal.FileTypeDefault.Add(".m4a");
            EvmeraGlobal.FileTypeDefault.Add(".ppt");
            EvmeraGlobal.FileTypeDefault.Add(".jpeg");
            EvmeraGlobal.FileTypeDefault.Add(".m4b");
            EvmeraGlobal.FileTypeDefault.Add(".m4v");
            EvmeraGlobal.FileTypeDefault.Add(".3gp");
            EvmeraGlobal.FileTypeDefault.Add(".aiff");
            EvmeraGlobal.FileTypeDefault.Add(".divx");
            EvmeraGlobal.FileTypeDefault.Add(".xvid");
            EvmeraGlobal.FileTypeDefault.Add(".cr3");
        }
        /// <summary>
        /// The extensions behind the file-type filters, the Office and PDF previews and the
        /// thumbnails (the images WPF decodes), and the shared folder images of the trees. The
        /// filters match by substring, so no entry is part of another list's extension.
        /// </summary>
        public void EvmeraFilterListAdd()
        {
            // Each category list is filled by one AddRange call, so the order inside a list is the
            // order written here.
            EvmeraGlobal.ImagesFilter.AddRange(new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tif", ".psd", ".ico",
                ".arw", ".sr2", ".srf", ".cr2", ".cr3", ".crw", ".nef", ".nrw", ".orf", ".pef", ".mrw", ".x3f", ".raf", ".kdc", ".dcr", ".dng", ".raw", ".k2g" });
            EvmeraGlobal.AudioFilter.AddRange(new[] { ".mp3", ".wav", ".wma", ".m4a", ".m4b", ".aiff", ".amr", ".mid", ".midi", ".ram", ".flac", ".ogg" });
            EvmeraGlobal.VideoFilter.AddRange(new[] { ".avi", ".divx", ".xvid", ".asf", ".wmv", ".mov", ".qt", ".mp4", ".m4v", ".3gp", ".mpg", ".mpeg", ".mkv", ".flv", ".rm" });
            EvmeraGlobal.DocumentFilter.AddRange(new[] { ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".pdf", ".rtf", ".odt", ".wpd", ".txt" });
            EvmeraGlobal.EmailFilter.AddRange(new[] { ".pst", ".ost", ".msg", ".dbx", ".eml" });
            EvmeraGlobal.OtherFilter.AddRange(new[] { ".swf", ".fli", ".flc", ".ani", ".exe", ".dll", ".msi", ".mny", ".zip", ".7z", ".arj", ".rar", ".gz",
                ".cab", ".bz2", ".tar", ".mdb", ".accdb", ".dbf", ".sqlite", ".iso", ".vhd", ".vhdx", ".vmdk", ".vdi", ".class", ".jar", ".xml", ".php",
                ".lnk", ".chm", ".hlp", ".sys", ".wmf", ".dmp", ".evtx", ".m3d" });
            // Word, Excel, PPT and PDF pick out the Office and PDF extensions that are already in
            // DocumentFilter.
            EvmeraGlobal.Word.AddRange(new[] { ".doc", ".docx", ".rtf" });
            EvmeraGlobal.Excel.AddRange(new[] { ".xls", ".xlsx" });
            EvmeraGlobal.PPT.AddRange(new[] { ".ppt", ".pptx" });
            EvmeraGlobal.PDF.Add(".pdf");
            // A subset of ImagesFilter: every entry here also appears in the list above, while raw
            // camera formats and .tif, .psd appear only there.
            EvmeraGlobal.ImagesFilterSupported.AddRange(new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".ico" });

            // Both images are built once here and shared through EvmeraGlobal rather than created
            // per tree node.
            EvmeraGlobal.CommonFolderImage = EvmeraDatabase.ListImage();
            EvmeraGlobal.CommonLostParitionImage = EvmeraDatabase.LostPartiton();
        }
        /// <summary>
        /// Same DRS folder as in EvmeraSltDataRead. The trailing backslash lets file names be
        /// appended directly.
        /// </summary>
        public void EvmeraAppdataPath()
        {
            string appdataPathtemp = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            // This only builds the path string; the folder itself is created in EvmeraSltDataRead,
            // which the constructor calls first.
            reviewPathtemp = appdataPathtemp + "\\Evmera\\DRS\\";
        }
        public void EvmeraSltDataRead()
        {
            // Combining the assembly path with "../" and then resolving it yields the executable's
            // own folder with a trailing separator, for example C:\App\brireRo.exe becomes
            // C:\App\, so file names can be appended directly.
            EvmeraGlobal.filePathNearExe = System.IO.Path.GetFullPath(System.IO.Path.Combine(Assembly.GetExecutingAssembly().Location, "../"));
            EvmeraGlobal.cltPath = EvmeraGlobal.filePathNearExe + "ct.cfg";
            EvmeraGlobal.sltPath = EvmeraGlobal.filePathNearExe + "st.cfg";
            //Reading if Clt and slt dat exist in Appdata Folder
            EvmeraGlobal.appdataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            // Check if folder exists if not create it

            string reviewFolderPath = EvmeraGlobal.appdataPath + "\\Evmera";
            string reviewFolderPath1 = EvmeraGlobal.appdataPath + "\\Evmera\\DRS\\";
            // After this block the DRS folder always exists, whether Evmera was missing, DRS was
            // missing, or both were present.
            if (!System.IO.Directory.Exists(reviewFolderPath))
            {
                System.IO.Directory.CreateDirectory(reviewFolderPath);
                System.IO.Directory.CreateDirectory(reviewFolderPath1);
            }
            else if (!System.IO.Directory.Exists(reviewFolderPath1))
            {
                System.IO.Directory.CreateDirectory(reviewFolderPath1);
            }

            // From here on appdataPath points at the DRS folder itself, with a trailing backslash,
            // not at the AppData root.
            EvmeraGlobal.appdataPath += "\\Evmera\\DRS\\";
            EvmeraGlobal.sltWritePath = EvmeraGlobal.appdataPath + "~st.cfg";
            //Reading CltDat
            EvmeraFileReading.ReadFileFromCltDat(EvmeraGlobal.cltPath);

            // AppDataSlt ends up true only when the AppData copy exists and reads successfully. If
            // that copy is missing or fails to read, the shipped st.cfg is read instead and
            // written over the AppData copy, so the next launch finds one.
            if (System.IO.File.Exists(EvmeraGlobal.sltWritePath))
            {
                EvmeraGlobal.AppDataSlt = true;
                EvmeraFileReading.ReadFileFromSltDat(EvmeraGlobal.sltWritePath);
                if (!EvmeraFileReading.FileReadingSuccess)
                {

                    EvmeraGlobal.AppDataSlt = false;
                    EvmeraFileReading.ReadFileFromSltDat(EvmeraGlobal.sltPath);
                    EvmeraFileReading.WriteSltDat(EvmeraGlobal.sltWritePath);
                }
            }
            else
            {
                EvmeraGlobal.AppDataSlt = false;
                EvmeraFileReading.ReadFileFromSltDat(EvmeraGlobal.sltPath);
                EvmeraFileReading.WriteSltDat(EvmeraGlobal.sltWritePath);
            }
            //Setting windows intialize
            EvmeraGlobal.settingsWindow = new Settings();
        }

        public void EvmeraReviewReadng()
        {

            // Any failure, such as a missing file, a line without '=' or a duplicate key, is
            // swallowed. The splash then opens with an empty ReviewBlock.
            try
            {
                // Maps each review key to its text, as read from user-reviews.txt in the
                // executable's folder.
                Dictionary<string, string> d = new Dictionary<string, string>();
                List<string> ToWriteString = new List<string>();

                string NearExepath = System.IO.Path.GetFullPath(System.IO.Path.Combine(Assembly.GetExecutingAssembly().Location, "../"));
                string appPath = NearExepath + "user-reviews.txt";
                string path1 = reviewPathtemp + "Temp.txt";
                var lines = System.IO.File.ReadAllLines(appPath);
                foreach (var line in lines)
                {
                    // Only the text between the first and the second '=' is kept. For example,
                    // "k1=Great" gives key "k1" and text "Great", while "k2=a=b" gives text "a".
                    var parts = line.Split('=');
                    d.Add(parts[0], parts[1]);
                }

                //Create file
                if (!File.Exists(path1))
                {
                    // On first use, or after the file has been deleted, Temp.txt is seeded with
                    // every key so a new round of reviews begins.
                    using (StreamWriter outputFile = File.CreateText(path1))
                    {
                        foreach (var pair in d)
                        {
                            outputFile.WriteLine(pair.Key);
                        }
                    }
                }

                //Reading Text from Review Datpath
                var temp = System.IO.File.ReadAllLines(path1);
                //Write new FilePath
                int PassCount = 0;
                // Example: if Temp.txt holds k1, k2 and k3, all with text, then k1 is shown and
                // k2, k3 are written back. The next launch shows k2, and the one after shows k3
                // and deletes the file.
                foreach (var t in temp)
                {

                    // Keys whose text is empty, or that user-reviews.txt no longer holds, are
                    // never shown and are dropped from the file. Only the first usable key in the
                    // pass is consumed.
                    if (!d.ContainsKey(t) || d[t].Length == 0)
                        continue;
                    if (PassCount == 0)
                    {
                        ReviewBlock.Text = d[t];
                        PassCount++;
                    }
                    else
                        ToWriteString.Add(t);


                }
                // Once no keys remain, the file is deleted so the next launch reseeds it with all
                // keys and the cycle starts again.
                if (ToWriteString.Count() == 0)
                {
                    System.IO.File.Delete(path1);
                }
                if (ToWriteString.Count() != 0)
                {
                    // Passing false overwrites the file, so it holds only the keys that were not
                    // shown.
                    using (StreamWriter outputFile = new StreamWriter(path1, false))
                    {
                        foreach (string line in ToWriteString)
                            outputFile.WriteLine(line);
                    }
                }




            }
            catch (Exception)
            {
            }



        }
    }
}
