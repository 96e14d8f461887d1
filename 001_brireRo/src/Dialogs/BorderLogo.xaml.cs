/*
 * Modal message dialog. The constructor takes a key, writes the matching text and makes the
 * matching buttons visible. Each button's click handler switches on the same key, sets the global
 * flags that the caller reads once ShowDialog returns, and then closes the dialog. The exceptions
 * are Open Folder, which leaves the dialog open, and the progress Cancel, which hands off to the
 * tree page. During saving, code outside the dialog updates the progress texts through the four
 * Save…TextChange methods. An unknown key becomes the message text itself, with a single OK
 * button.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace brireRo.Dialogs
{
    /// <summary>
    /// Interaction logic for BorderLogo.xaml
    /// </summary>
    public partial class BorderLogo : Window
    {
        /// <summary>
        /// Kept so that every click handler branches on the same key that the constructor used.
        /// </summary>
        private string szKey = "";
        /// <summary>
        /// The name given to Nameupdation, kept apart from the text box so that Replace All returns
        /// it even after the user has edited the box.
        /// </summary>
        private string szFileName = "";

        /// <summary>
        /// Message dialog. The key picks the message and the buttons; the answer goes back through
        /// the EvmeraGlobal (or Scan) flags that the caller reads after ShowDialog. The key is
        /// kept in szMessage, which callers read to know which dialog is up.
        /// </summary>
        public BorderLogo(string key)
        {
            InitializeComponent();

            szKey = key;
            // Set before ShowDialog, so the key can be read while the dialog is open.
            EvmeraGlobal.szMessage = key;
            // Only the buttons passed to SetButton are made visible here.
            switch (key)
            {
                case "Save_Same_Drive":
                    MessageText.Text = "The selected destination is on the drive being recovered. Saving there can overwrite the files you want to recover.\nDo you want to save there anyway?";
                    SetButton(Skltn_Border_Logo_Btn1, "Yes");
                    SetButton(Skltn_Border_Logo_Btn2, "No");
                    break;
                case "Abort_Saving":
                    MessageText.Text = "Do you want to stop saving the recovered files?";
                    SetButton(Skltn_Border_Logo_Btn1, "Yes");
                    SetButton(Skltn_Border_Logo_Btn2, "No");
                    break;
                case "Abort_Scanning":
                    MessageText.Text = "Do you want to abort the scan?\nThe files found so far stay available for recovery.";
                    SetButton(Skltn_Border_Logo_Btn1, "Yes");
                    SetButton(Skltn_Border_Logo_Btn2, "No");
                    break;
                case "Save_Recovery_Session":
                    MessageText.Text = "Do you want to save this scan as a recovery session?\nYou can open it later and recover files without scanning again.";
                    SetButton(Skltn_Border_Logo_Btn1, "Yes");
                    SetButton(Skltn_Border_Logo_Btn2, "No");
                    SetButton(Skltn_Border_Logo_Btn3, "Cancel");
                    break;
                case "File_Rename":
                    RenameTextBox.Visibility = Visibility.Visible;
                    SetButton(Skltn_Border_Logo_Btn1, "Rename");
                    SetButton(Skltn_Border_Logo_Btn2, "Replace All");
                    // Starts with an empty name; a later Nameupdation call replaces both the
                    // message and the text box contents.
                    Nameupdation("");
                    break;
                case "Bad_Sector":
                    MessageText.Text = "Some sectors of the drive could not be read.\nRetry continues the scan, Stop ends it, and Ignore continues without asking again.";
                    SetButton(Skltn_Border_Logo_Btn1, "Retry");
                    SetButton(Skltn_Border_Logo_Btn2, "Stop");
                    SetButton(Skltn_Border_Logo_Btn3, "Ignore");
                    break;
                case "Saving_Recovery_Files":
                    MessageText.Text = "Saving the recovered files, please wait...";
                    SaveProgressGrid.Visibility = Visibility.Visible;
                    SaveElapsedTB.Visibility = Visibility.Visible;
                    SaveRemainingTB.Visibility = Visibility.Visible;
                    SaveSavedTB.Visibility = Visibility.Visible;
                    // Cancel is the only button here, and its handler sets no flag; it hands off
                    // to the tree page instead.
                    SetButton(Skltn_Border_Logo_Btn5, "Cancel");
                    break;
                case "Saving_Recovery_Files_Completed":
                    MessageText.Text = "Saving completed.";
                    SaveElapsedTB.Visibility = Visibility.Visible;
                    SaveSavedTB.Visibility = Visibility.Visible;
                    SetButton(Skltn_Border_Logo_Btn1, "OK");
                    SetButton(Skltn_Border_Logo_Btn4, "Open Folder");
                    break;
                case "Saving_Completed":
                    // szRSCurrentFile is read when the dialog is built, so it must already hold
                    // the saved file's path.
                    MessageText.Text = "The recovery session was saved:\n" + EvmeraGlobal.szRSCurrentFile;
                    SetButton(Skltn_Border_Logo_Btn1, "OK");
                    break;
                case "Quick_Completed":
                    MessageText.Text = "Quick scan completed.\nThe deep scan is now searching the drive for more files.";
                    SetButton(Skltn_Border_Logo_Btn1, "OK");
                    break;
                case "Quick_Aborted":
                    MessageText.Text = "Quick scan aborted.\nYou can recover the files found so far.";
                    SetButton(Skltn_Border_Logo_Btn1, "OK");
                    break;
                case "Deep_Completed":
                    MessageText.Text = "Deep scan completed.\nSelect the files you want and click Recover to save them.";
                    SetButton(Skltn_Border_Logo_Btn1, "OK");
                    break;
                case "Deep_Aborted":
                    MessageText.Text = "Deep scan aborted.\nYou can recover the files found so far.";
                    SetButton(Skltn_Border_Logo_Btn1, "OK");
                    break;
                case "Scanning_In_Progress":
                    MessageText.Text = "Scanning is in progress.\nStop the scan before going back.";
                    SetButton(Skltn_Border_Logo_Btn1, "OK");
                    break;
                case "Select_Scan_Physical":
                    MessageText.Text = "Select a disk to scan.";
                    SetButton(Skltn_Border_Logo_Btn1, "OK");
                    break;
                case "Not_Accessible_Source":
                    MessageText.Text = "The scanned drive is not accessible.\nConnect it again and retry.";
                    SetButton(Skltn_Border_Logo_Btn1, "OK");
                    break;
                case "Not_Accessible_Destination":
                    MessageText.Text = "The destination drive is not accessible.";
                    SetButton(Skltn_Border_Logo_Btn1, "OK");
                    break;
                case "Insufficient_Memory_Save":
                    MessageText.Text = "The destination does not have enough free space for the selected files.\nChoose another destination.";
                    SetButton(Skltn_Border_Logo_Btn1, "OK");
                    break;
                case "Load_Session_No_Disk":
                    MessageText.Text = "The disk of this recovery session was not found.\nConnect the disk and open the session again.";
                    SetButton(Skltn_Border_Logo_Btn1, "OK");
                    break;
                default:
                    // Any free text can be shown this way, but no click handler has a case for it,
                    // so OK simply closes the dialog.
                    MessageText.Text = key;
                    SetButton(Skltn_Border_Logo_Btn1, "OK");
                    break;
            }
        }

        /// <summary>
        /// Sets the caption and makes the button visible.
        /// </summary>
        private void SetButton(Button button, string text)
        {
            button.Content = text;
            button.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// File_Rename: the name the engine reports as already existing. It is offered as the
        /// starting text of the new name.
        /// </summary>
        public void Nameupdation(string filename)
        {
            // Kept separately so that Replace All is not affected by later edits in the text box.
            szFileName = filename;
            RenameTextBox.Text = filename;
            MessageText.Text = "A file with this name already exists in the destination:\n" + filename + "\nEnter a new name and click Rename, or click Replace All to overwrite the existing files.";
        }

        /// <summary>
        /// The four setters touch WPF elements, so they must run on the dialog's UI thread.
        /// </summary>
        public void SaveElapsedTextChange(string text)
        {
            SaveElapsedText.Text = text;
        }

        public void SavePercentageTextChange(string text)
        {
            SavePercentageText.Text = text;
        }

        public void SaveRemainingTextChange(string text)
        {
            SaveRemainingText.Text = text;
        }

        public void SaveSavedTextChange(string text)
        {
            SaveSavedText.Text = text;
        }

        /// <summary>
        /// Yes, Rename, Retry or OK.
        /// </summary>
        private void Skltn_Border_Logo_Btn1_Click(object sender, RoutedEventArgs e)
        {
            // Keys with no case here, such as the OK-only messages, set nothing and just close.
            switch (szKey)
            {
                case "Save_Same_Drive":
                    // Save_Same_Drive uses its own flag, while Abort_Saving and
                    // Save_Recovery_Session share bMessageresult.
                    EvmeraGlobal.bSaveConfirm = true;
                    break;
                case "Abort_Saving":
                case "Save_Recovery_Session":
                    EvmeraGlobal.bMessageresult = true;
                    break;
                case "Abort_Scanning":
                    EvmeraGlobal.bAbortScan = true;
                    break;
                case "File_Rename":
                    // Option 1 keeps the engine asking for every existing file.
                    Scan.renamedfile = RenameTextBox.Text;
                    Scan.n_renamedialog = 1;
                    break;
                case "Bad_Sector":
                    EvmeraGlobal.bRetryBorder = true;
                    break;
            }
            // The flags are written before Close, so they are already set when ShowDialog returns
            // to the caller.
            Close();
        }

        /// <summary>
        /// No, Replace All or Stop.
        /// </summary>
        private void Skltn_Border_Logo_Btn2_Click(object sender, RoutedEventArgs e)
        {
            // Each case writes the negative value into the same flag that Btn1 sets.
            switch (szKey)
            {
                case "Save_Same_Drive":
                    EvmeraGlobal.bSaveConfirm = false;
                    break;
                case "Abort_Saving":
                case "Save_Recovery_Session":
                    EvmeraGlobal.bMessageresult = false;
                    break;
                case "Abort_Scanning":
                    EvmeraGlobal.bAbortScan = false;
                    break;
                case "File_Rename":
                    // Option 2, the one preview saving uses, overwrites without asking for the
                    // rest of this save.
                    Scan.renamedfile = szFileName;
                    Scan.n_renamedialog = 2;
                    break;
                case "Bad_Sector":
                    EvmeraGlobal.bRetryBorder = false;
                    break;
            }
            Close();
        }

        /// <summary>
        /// Cancel of Save_Recovery_Session keeps the tree page open; Ignore of Bad_Sector resumes
        /// and stops asking.
        /// </summary>
        private void Skltn_Border_Logo_Btn3_Click(object sender, RoutedEventArgs e)
        {
            // Save_Recovery_Session's Cancel sets bCommonClose and leaves bMessageresult
            // untouched.
            switch (szKey)
            {
                case "Save_Recovery_Session":
                    EvmeraGlobal.bCommonClose = true;
                    break;
                case "Bad_Sector":
                    EvmeraGlobal.bRetryBorder = true;
                    // Ignore also sets bRetryBorder true, so the scan resumes just as it does with
                    // Retry.
                    EvmeraGlobal.bDoNotBorder = true;
                    break;
            }
            Close();
        }

        /// <summary>
        /// Open Folder of Saving_Recovery_Files_Completed: the caller clears SavingPath only after
        /// this dialog closes.
        /// </summary>
        private void Skltn_Border_Logo_Btn4_Click(object sender, RoutedEventArgs e)
        {
            // This handler never calls Close, so the dialog stays open after the folder opens.
            try
            {
                if (EvmeraGlobal.SavingPath != "")
                {
                    // Checks only the first two characters, for example "E:" from "E:\Recovered".
                    // A path shorter than two characters throws ArgumentOutOfRangeException, which
                    // the catch absorbs.
                    if (!Directory.Exists(EvmeraGlobal.SavingPath.Substring(0, 2)))
                    {
                        // The nested dialog is owned by this one, and the method returns without
                        // opening the folder.
                        BorderLogo NotAccessible = new BorderLogo("Not_Accessible_Destination");
                        NotAccessible.Owner = this;
                        NotAccessible.ShowDialog();
                        return;
                    }
                    // Starting a folder path opens it through the shell.
                    Process.Start(EvmeraGlobal.SavingPath);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Cancel of Saving_Recovery_Files: the progress dialog closes and the tree page asks
        /// Abort_Saving; if the user declines, it opens the progress dialog again.
        /// </summary>
        private void Skltn_Border_Logo_Btn5_Click(object sender, RoutedEventArgs e)
        {
            // Closes first, so the progress dialog is gone before the tree page shows its
            // question. Without a tree page, nothing more happens.
            Close();
            if (EvmeraGlobal.TreePagexaml != null)
                EvmeraGlobal.TreePagexaml.SavingCancel_Click();
        }
    }
}
