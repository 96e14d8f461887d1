/*
 * A WPF dialog that builds one file-type signature entry (hex signature text, extension, offset,
 * size, description, category), appends it to the shared EvmeraFileReading.tagFTNList and saves
 * that list. The fields can be typed in, or filled from a file chosen with Browse or dropped on
 * the dialog, which EvmeraFileReading.ReadSelectedFile turns into an entry. The OK button stays
 * grey and disabled until AllDataFilled finds all five text boxes non-empty, and the input
 * handlers call it to refresh that state. On OK, datafillstructure parses and copies the fields
 * into a tagFTN, writes the list to EvmeraGlobal.sltWritePath, refreshes the settings window's
 * signature list and closes the dialog.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Data.SqlTypes;
using System.Text.RegularExpressions;

namespace brireRo.Dialogs
{
    /// <summary>
    /// Interaction logic for AddFileType.xaml
    /// </summary>
    public partial class AddFileType : Window
    {
        public string filesignature = null;
        public string fileExtension = null;
        public string fileOffset = null;
        public string fileSizedescription = null;
        public string catagory = null;
        /// <summary>
        /// Holds the path from the last Browse; it is an empty string when the file dialog is
        /// cancelled.
        /// </summary>
        public string SelectedFilePath = null;

        public AddFileType()
        {
            InitializeComponent();

            System.Windows.Media.BrushConverter bc = new System.Windows.Media.BrushConverter();
            // Starts in the same grey, disabled state that AllDataFilled sets while any box is
            // empty.
            OK.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#8E8E8E");
            OK.IsEnabled = false;
            
            ComboboxAdding();
        }

        public void ComboboxAdding()
        {
            foreach (KeyValuePair<int, string> citem in EvmeraFileReading.Catagories)
            {
                Category.Items.Add(citem.Value);
            }
            // The combo index is stored as category index plus one (index 1 becomes m_nCategory
            // 2), so the combo order has to follow the enumeration order of Catagories.
            Category.SelectedIndex = 1;
        }

        private void close_Click(object sender, RoutedEventArgs e) { this.Close(); }

        /// <summary>
        /// One handler serves several boxes and picks its rules by the sender's Name. Setting
        /// e.Handled to true rejects the text in e.Text. The character range '0'–'F' admits digits
        /// and uppercase A–F, so lowercase hex digits are refused.
        /// </summary>
        private void FileSiganture_GotFocus(object sender, TextCompositionEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb.Name == "FileSiganture")
            {
                Regex regex = new Regex("[^0-F]+");
                e.Handled = regex.IsMatch(e.Text);

                tb.MaxLength = 25;
                AllDataFilled();
            }
            else if (tb.Name == "FileExtension")
            {
                tb.MaxLength = 10;
                AllDataFilled();
            }
            else if (tb.Name == "FileOffset")
            {
                Regex regex = new Regex("[^0-9]+");
                e.Handled = regex.IsMatch(e.Text);

                tb.MaxLength = 3;
                AllDataFilled();
            }
            else if (tb.Name == "Category")
            {
                AllDataFilled();
            }
            else if (tb.Name == "FileSize")
            {
                Regex regex = new Regex("[^0-9]+");
                e.Handled = regex.IsMatch(e.Text);

                AllDataFilled();
            }
            else if (tb.Name == "Description")
            {
                AllDataFilled();
            }
        }

        public void AllDataFilled()
        {
            System.Windows.Media.BrushConverter bc = new System.Windows.Media.BrushConverter();
            // Category is not checked because the constructor always preselects an item.
            if (FileSiganture.Text != "" && FileExtension.Text != "" && FileOffset.Text != "" && FileSize.Text != "" && Description.Text != "")
            {
                OK.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#0098FD");
                OK.IsEnabled = true;
            }
            else
            {
                OK.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#8E8E8E");
                OK.IsEnabled = false;
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            datafillstructure();
        }

        public void datafillstructure()
        {
            EvmeraFileReading.tagFTN st = new EvmeraFileReading.tagFTN();
            int nOffset;
            UInt64 nSize;
            // Pasted text skips the digit filter, so a box that holds no number in range keeps
            // the dialog open without adding anything.
            if (!Int32.TryParse(FileOffset.Text, out nOffset) || !UInt64.TryParse(FileSize.Text, out nSize))
                return;
            
            // The stored lengths are character counts of the box text.
            st.m_NfBytesFileExtension = FileExtension.Text.Length;
            st.m_szExtension = FileExtension.Text;

            st.m_NfBytesFileSign = FileSiganture.Text.Length;
            // The signature is stored as the ASCII bytes of the hex text, not the decoded values,
            // so "FFD8" becomes 4 bytes, not 2.
            st.m_FileSign = System.Text.Encoding.ASCII.GetBytes(FileSiganture.Text);
            
            st.m_nSigOffset = nOffset;
            st.m_nCategory = Category.SelectedIndex + 1;
            
            st.m_ullFileSize_DFL = nSize;
            
            st.m_NfBytesFileDescription = Description.Text.Length;
            st.m_szFileTypeDescription = Description.Text;
            
            st.m_bIsUserType = 1;
            st.m_blFallsInCat = 1;
            st.m_bIsSelected = 1;
            st.m_dwScanner = 0;
            // The new entry's Sno is one past the highest in the list, so it stays unique after
            // entries have been deleted.
            st.Sno = EvmeraFileReading.tagFTNList.Select(S => S.Sno + 1).DefaultIfEmpty(0).Max();
            // The entry is added to the list before the list is written, and the file is written
            // before the settings window is refreshed.
            EvmeraFileReading.tagFTNList.Add(st);
            EvmeraFileReading.WriteSltDat(EvmeraGlobal.sltWritePath);
            EvmeraGlobal.settingsWindow.SignatureAdding();
            Close();
        }

        private void FileSiganture_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            AllDataFilled();
        }

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openDialog = new System.Windows.Forms.OpenFileDialog();
            // The dialog result is ignored, so a cancelled dialog is detected through the empty
            // FileName checked below.
            openDialog.ShowDialog();
            SelectedFilePath = openDialog.FileName;
            if (SelectedFilePath != "")
            {
                SelectedFileReading(SelectedFilePath);
            }
        }

        public void SelectedFileReading(string TemPath)
        {
            EvmeraFileReading.tagFTN st = EvmeraFileReading.ReadSelectedFile(TemPath);

            // This reverses the ASCII encoding used in datafillstructure, so the bytes are shown
            // again as signature text.
            FileSiganture.Text = System.Text.Encoding.ASCII.GetString(st.m_FileSign);
            FileExtension.Text = st.m_szExtension;
            FileOffset.Text = st.m_nSigOffset.ToString();
            FileSize.Text = st.m_ullFileSize_DFL.ToString();
            Description.Text = st.m_szFileTypeDescription;

            // Text set from code does not pass through the typing handler, so the OK state is
            // refreshed here.
            AllDataFilled();
        }

        private void DragStack_Drop(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                // Only the first dropped file is read, and any others are ignored.
                if (files[0] != "")
                {
                    SelectedFileReading(files[0]);                   
                }
            }
        }

       
    }
}
