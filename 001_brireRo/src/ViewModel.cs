using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace brireRo
{
    /// <summary>
    /// One row of the quick-scan file list. It is the quick-scan twin of ViewModelDeep and shows
    /// the same properties, read from the wrapped EvmeraPerson.
    /// </summary>
    public class ViewModel : INotifyPropertyChanged
    {
        public EvmeraPerson _person;
        private ObservableCollection<ViewModel> _ChildrenList;

        public IntPtr CurrentAddress
        {
            get
            {
                return _person.CurrentAddress;
            }
        }

        public bool? IsChecked
        {
            get { return _person.IsChecked; }
            set
            {
                _person.IsChecked = value;
                NotifyPropertyChanged("IsChecked");

                // As in ViewModelDeep, only a definite true or false is pushed to the matching
                // node of the folder shown in the tree, whose pass then brings the header box and
                // an open preview window.
                if (_person.IsChecked == true || _person.IsChecked == false)
                {
                    EvmeraGlobal.TreePagexaml.GotNode = false;
                    EvmeraGlobal.TreePagexaml.QuickScanCheckBox(EvmeraGlobal.TreePagexaml.q_ChildrenDeep, _person);
                }
            }
        }

        /// <summary>
        /// Same filters as the deep-scan list. They read only the name, size, status and date, so
        /// a deep-scan node carrying those four values gives the same answer.
        /// </summary>
        public Visibility IsVisibility
        {
            get
            {
                DeepScanNodes filterNode = new DeepScanNodes { Name = _person.Name, ullSize = _person.ullSize, bStatus = _person.bStatus, ModifiedDate = _person.ModifiedDate };
                return new ViewModelDeep(filterNode).IsVisibility;
            }
        }

        public string ModifiedDate
        {
            get
            {
                return _person.ModifiedDate;
            }
        }

        public bool IsSelected
        {
            get { return _person.IsSelected; }
            set
            {
                if (value != _person.IsSelected)
                {
                    _person.IsSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
                // The inline preview follows the selection while the separate preview window is
                // not open.
                if (_person.IsSelected == true && EvmeraGlobal.PreviewLaunched == false && EvmeraGlobal.PreviewView == true)
                    EvmeraGlobal.TreePagexaml.PreviewUpdateQuick(_person);

                // An open preview window follows the selection instead of opening a new one.
                if (_person.IsSelected == true && EvmeraGlobal.PreviewLaunched == true)
                {
                    try
                    {
                        EvmeraGlobal.QS_PreviewLaunched = true;
                        EvmeraGlobal.DS_PreviewLaunched = false;
                        EvmeraGlobal.Preview_Window.CurrentFileName.Content = _person.Name;
                        PreviewContent(_person);
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
        }

        public string Name
        {
            get
            {
                return _person.Name;
            }
        }

        /// <summary>
        /// Folder entries (status 2 or 3) show an empty cell; files show their size, "0.00 bytes"
        /// when empty.
        /// </summary>
        public string Size
        {
            get { return SizeText(_person.bStatus, _person.ullSize); }
        }

        // The size cell of a list row, shared by the quick, search and drive-selection rows.
        internal static string SizeText(byte bStatus, ulong ullSize)
        {
            if (bStatus == 2 || bStatus == 3)
                return "";
            else
                return Scan.SizeSuffix((long)ullSize, 2);
        }

        /// <summary>
        /// Scan status of the entry: 0 and 1 are files, 2 and 3 folders.
        /// </summary>
        public byte Status
        {
            get
            {
                return _person.bStatus;
            }
        }

        /// <summary>
        /// Files show their extension without the dot; folders show "Folder".
        /// </summary>
        public string Type
        {
            get { return TypeText(_person.bStatus, _person.Name); }
        }

        // The type cell of a list row, shared by the quick, search and drive-selection rows.
        internal static string TypeText(byte bStatus, string Name)
        {
            string type = "";
            if (bStatus == 0 || bStatus == 1)
            {
                try
                {
                    if (Name.Contains("."))
                        type = System.IO.Path.GetExtension(Name);
                    if (type.Length > 1)
                        type = type.Remove(0, 1);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                type = "Folder";
            }
            return type;
        }

        public ImageSource ListIconTemp
        {
            get
            {
                return _person.SystemIcon;
            }
            set
            {
                if (value != _person.SystemIcon)
                {
                    _person.SystemIcon = value;
                    NotifyPropertyChanged("ListIconTemp");
                }
            }
        }

        /// <summary>
        /// Built on first use, so a folder's whole subtree is not wrapped when only its files are
        /// listed.
        /// </summary>
        public ObservableCollection<ViewModel> ChildrenList
        {
            get
            {
                if (_ChildrenList == null)
                {
                    _ChildrenList = new ObservableCollection<ViewModel>(
                                    (from child in _person.Children
                                     select new ViewModel(child))
                    .ToList());
                }
                return _ChildrenList;
            }
        }

        public ViewModel(EvmeraPerson person)
        {
            _person = person;
        }

        public void DoubleClickMethod()
        {
            if (EvmeraGlobal.bSkipDoubleClick == true)
            {
                EvmeraGlobal.bSkipDoubleClick = false;
            }
            else
            {
                // Folder entries (status 2 or 3) are browsed into; every other entry opens the
                // previewer.
                switch (_person.bStatus)
                {
                    case 2:
                    case 3:
                        FolderTraverse(_person);
                        break;
                    default:
                        LaunchPreviewer(_person);
                        break;
                }
            }
        }

        /// <summary>
        /// Selects the folder in the quick-scan tree, which then lists its files.
        /// </summary>
        public void FolderTraverse(EvmeraPerson _person)
        {
            EvmeraGlobal.GnodeDetails.Clear();
            EvmeraGlobal.TreePagexaml.GotNode = false;
            EvmeraGlobal.TreePagexaml.IsselectedFromIndex(EvmeraGlobal.TreePagexaml._familyTree._quickscan[0]._children, _person);
        }

        /// <summary>
        /// Opens the preview dialog for a quick-scan file, as ViewModelDeep.LaunchPreviewer does for
        /// deep-scan files. ShowDialog blocks until the dialog closes.
        /// </summary>
        public void LaunchPreviewer(EvmeraPerson _person)
        {
            try
            {
                EvmeraGlobal.PreviewLaunched = true;
                EvmeraGlobal.QS_PreviewLaunched = true;
                EvmeraGlobal.DS_PreviewLaunched = false;
                EvmeraGlobal.Preview_Window = new brireRo.Dialogs.Previewer();
                EvmeraGlobal.Preview_Window.Owner = EvmeraGlobal.mainWindow;
                EvmeraGlobal.Preview_Window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                if (SystemParameters.PrimaryScreenHeight - 37 < 731)
                {
                    EvmeraGlobal.Preview_Window.Height = SystemParameters.PrimaryScreenHeight - 37;
                }
                else
                {
                    EvmeraGlobal.Preview_Window.Height = 630;
                }
                EvmeraGlobal.Preview_Window.PreviewerGif.Visibility = Visibility.Visible;
                PreviewContent(_person);
                EvmeraGlobal.Preview_Window.CurrentFileName.Content = _person.Name;
                EvmeraGlobal.TreePagexaml.PreviewUpdate(_person.CurrentAddress);
                EvmeraGlobal.Preview_Window.ShowDialog();
            }
            catch (Exception excLaunchPreviewS)
            {

            }
        }

        /// <summary>
        /// Routes the file to the previewer's image, media, office, PDF or text view by extension;
        /// anything else gets the unsupported panel with the file's details.
        /// </summary>
        private void PreviewContent(EvmeraPerson person)
        {
            bool b_is_contained = false;
            string extension = System.IO.Path.GetExtension(person.Name.ToLower());

            b_is_contained = (EvmeraGlobal.ImagesFilterSupported.Any(x => (extension.Contains(x) && extension != ".arw")));

            if (b_is_contained)
            {
                EvmeraGlobal.TreePagexaml.ImageUpdate("Images", extension, person.CurrentAddress, person.Name, person.ullSize);
            }
            else if (person.ullSize <= (30 * 1048576) && ((b_is_contained = EvmeraGlobal.VideoFilter.Any(x => extension == x)) || (b_is_contained = EvmeraGlobal.AudioFilter.Any(x => extension == x)))) //31457280 bytes
            {
                EvmeraGlobal.TreePagexaml.ImageUpdate("Media", extension, person.CurrentAddress, person.Name, person.ullSize);
            }
            else if ((b_is_contained = EvmeraGlobal.DocumentFilter.Any(x => extension.Contains(x))) && (!extension.Equals(".dbf")))
            {
                if (extension.Equals(".doc") || extension.Equals(".docx") || extension.Equals(".rtf")
                    || extension.Equals(".ppt") || extension.Equals(".pptx")
                    || extension.Equals(".xls") || extension.Equals(".xlsx") || extension.Equals(".csv"))
                {
                    EvmeraGlobal.TreePagexaml.ImageUpdate("OfficeFiles", extension, person.CurrentAddress, person.Name, person.ullSize);
                }
                else if (extension.Equals(".pdf"))
                {
                    EvmeraGlobal.TreePagexaml.ImageUpdate("PDF", extension, person.CurrentAddress, person.Name, person.ullSize);
                }
                else
                {
                    EvmeraGlobal.TreePagexaml.ImageUpdate("Documents", extension, person.CurrentAddress, person.Name, person.ullSize);
                }
            }
            else
            {
                if (EvmeraGlobal.Preview_Window.MediaElement_Stack.Visibility == Visibility.Visible)
                {
                    EvmeraGlobal.Preview_Window.Stop_Media.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                }
                EvmeraGlobal.Preview_Window.UnsuportedStack.Visibility = Visibility.Collapsed;
                EvmeraGlobal.Preview_Window.CorruptedStack.Visibility = Visibility.Collapsed;
                EvmeraGlobal.Preview_Window.SelectedImage.Visibility = Visibility.Collapsed;
                EvmeraGlobal.Preview_Window.TextPreviewScroll.Visibility = Visibility.Collapsed;
                EvmeraGlobal.Preview_Window.DocumentPreview.Visibility = Visibility.Collapsed;
                EvmeraGlobal.Preview_Window.PDFPreviewer.Visibility = Visibility.Collapsed;
                EvmeraGlobal.Preview_Window.PreviewerGif.Visibility = Visibility.Collapsed;
                EvmeraGlobal.Preview_Window.MediaElement_Stack.Visibility = Visibility.Collapsed;

                // Matching media here is over 30 MiB, since smaller files went to the player.
                if (
                    (person.ullSize >= (20 * 1048576))
                    && (
                    (b_is_contained = EvmeraGlobal.VideoFilter.Any(x => extension == x))
                    || (b_is_contained = EvmeraGlobal.AudioFilter.Any(x => extension == x))
                    )
                    )
                {
                    EvmeraGlobal.Preview_Window.UnsuportedStack1.Visibility = Visibility.Collapsed;
                    EvmeraGlobal.Preview_Window.TooLargePreview.Visibility = Visibility.Visible;
                }
                else
                {
                    EvmeraGlobal.Preview_Window.UnsuportedStack1.Visibility = Visibility.Visible;
                    EvmeraGlobal.Preview_Window.TooLargePreview.Visibility = Visibility.Collapsed;
                }

                ImageSource icon = null;
                if (person.bStatus == 0 || person.bStatus == 1)
                    icon = IconManager.GetLargeIcon(person.Name, false, false);
                else
                    icon = EvmeraGlobal.CommonFolderImage;
                EvmeraGlobal.Preview_Window.UnsupImage.Source = icon;
                EvmeraGlobal.Preview_Window.UnsupName.Content = (person.Name);
                EvmeraGlobal.Preview_Window.UnsupSize.Content = (Scan.SizeSuffix(((long)(person.ullSize)), 2));
                EvmeraGlobal.Preview_Window.UnsupDM.Content = (person.ModifiedDate);
                // The type label keeps the name's case and drops the dot; no extension reads
                // "Folder".
                extension = System.IO.Path.GetExtension(person.Name);

                if (extension != "")
                {
                    extension = extension.Remove(0, 1);
                }
                else
                {
                    extension = "Folder";
                }

                EvmeraGlobal.Preview_Window.UnsupType.Content = (extension);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
