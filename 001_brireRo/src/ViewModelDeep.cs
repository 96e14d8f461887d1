/*
 * Wraps one node of a deep-scan result tree as a WPF view model and builds child wrappers
 * recursively, so a whole subtree is mirrored when the root is created. Most properties read or
 * write straight through to the wrapped DeepScanNodes, so the node keeps the state and the view
 * model adds notifications and decisions. IsVisibility decides whether a row shows by combining
 * global filter state kept in EvmeraGlobal: extension lists, size and date options, and the
 * deleted/existing toggles. IsChecked hands check changes to the tree page and keeps the header
 * check box in step. Selection and double-click drive the previewer: double-click either opens a
 * folder entry or opens a modal preview window, and while that window is open each newly selected
 * node is routed into it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace brireRo
{
    /// <summary>
    /// bStatus 0 and 1 mark file entries and 2 and 3 mark folder entries: Type returns "Folder" for
    /// 2 and 3, and double-click traverses them instead of previewing.
    /// </summary>
    public class ViewModelDeep : INotifyPropertyChanged
    {

        /// <summary>
        /// Filled once in the constructor with one wrapper for each entry of the node's
        /// ChildrenDeep.
        /// </summary>
        public ObservableCollection<ViewModelDeep> _ChildrenDeepList;
        /// <summary>
        /// Holds the wrapper that created this one; it is null for a root built through the public
        /// constructor.
        /// </summary>
        private readonly ViewModelDeep _parent;
        /// <summary>
        /// The wrapped node. Checked, selected and icon state are stored here, so two wrappers over
        /// the same node see the same values.
        /// </summary>
        public DeepScanNodes _DeepScanNodes;

        public ImageSource TempSysIcon;
        /// <summary>
        /// Created on first read of SubmitCommand and then reused.
        /// </summary>
        private ICommand _SubmitCommand; 
        public IntPtr CurrentAddress
        {
            get
            {
                return _DeepScanNodes.CurrentAddress;
            }
        }

        /// <summary>
        /// Only true and false are passed on to DeepScanCheckBox; a null (indeterminate) value is
        /// stored and notified but not propagated. The header sync that follows runs in every case.
        /// </summary>
        public bool? IsChecked
        {
            get { return _DeepScanNodes.IsChecked; }
            set
            {
                _DeepScanNodes.IsChecked = value;
                NotifyPropertyChanged("IsChecked");

                if (_DeepScanNodes.IsChecked == true)
                {
                    // GotNode is reset before each DeepScanCheckBox call, which searches from the
                    // tree page's root list for this node.
                    EvmeraGlobal.TreePagexaml.GotNode = false;
                    EvmeraGlobal.TreePagexaml.DeepScanCheckBox(EvmeraGlobal.TreePagexaml._ChildrenDeep, _DeepScanNodes);
                }
                else if ( _DeepScanNodes.IsChecked == false)
                {
                    EvmeraGlobal.TreePagexaml.GotNode = false;
                    EvmeraGlobal.TreePagexaml.DeepScanCheckBox(EvmeraGlobal.TreePagexaml._ChildrenDeep, _DeepScanNodes);
                }

                // Looks up the "CheckallName" check box inside the header template and mirrors the
                // check state of the parent of the first root entry. This needs _ChildrenDeep to
                // have at least one entry. The header is assigned only when its value differs.
                CheckBox HeaderNameCheckBoxDS = (CheckBox)EvmeraGlobal.TreePagexaml.HeaderNameGridViewDS.Template.FindName("CheckallName", EvmeraGlobal.TreePagexaml.HeaderNameGridViewDS);
                if(HeaderNameCheckBoxDS.IsChecked != EvmeraGlobal.TreePagexaml._ChildrenDeep[0].Parent.IsChecked)
                    HeaderNameCheckBoxDS.IsChecked = EvmeraGlobal.TreePagexaml._ChildrenDeep[0].Parent.IsChecked;
            }
        }

        /// <summary>
        /// If AllFiles is checked and no advanced filter is applied, every row is visible. If
        /// advanced filters are applied, file rows go through AllfilesChecked and folder rows stay
        /// visible. If AllFiles is not checked, the extension filters in FiltersCheck decide.
        /// </summary>
        public Visibility IsVisibility
        {
            get
            {
                if (EvmeraGlobal.TreePagexaml.AllFiles.IsChecked == true)
                {
                    if (EvmeraGlobal.nAdvanceApply == false)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        if (_DeepScanNodes.bStatus == 0 || _DeepScanNodes.bStatus == 1)
                        {
                            return AllfilesChecked(_DeepScanNodes);
                        }
                        else
                        {
                            return Visibility.Visible;
                        }
                    }

                }

                return FiltersCheck(_DeepScanNodes);
            }
        }



        /// <summary>
        /// Runs the size test and then the date test. The date test only narrows a size pass and
        /// never turns a size failure into a pass. Folder entries return Visible before the result
        /// is used.
        /// </summary>
        public Visibility AllfilesChecked(DeepScanNodes person)
        {
            bool b_is_contained = true;
            {
                b_is_contained = SizeUpdate(person);
                b_is_contained = DateboolUpdate(person, b_is_contained);

                if (person.bStatus == 2 || person.bStatus == 3)
                    return Visibility.Visible;
                else if (b_is_contained)
                {
                    // The deleted/existing toggles then split file rows: ShowExistingFiles alone
                    // keeps bStatus 1, ShowDeletedFiles alone keeps bStatus 0, and both off hides
                    // every file row. For example, with only existing files shown, a bStatus 0
                    // file that passes size and date is still Collapsed.
                    if (EvmeraGlobal.ShowDeletedFiles && EvmeraGlobal.ShowExistingFiles)
                    {
                        return Visibility.Visible;
                    }
                    else if (EvmeraGlobal.ShowDeletedFiles == false && EvmeraGlobal.ShowExistingFiles == true)
                    {
                        if (person.bStatus == 1)
                            return Visibility.Visible;
                        else
                            return Visibility.Collapsed;
                    }
                    else if (EvmeraGlobal.ShowDeletedFiles == true && EvmeraGlobal.ShowExistingFiles == false)
                    {
                        if (person.bStatus == 0)
                            return Visibility.Visible;
                        else
                            return Visibility.Collapsed;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
                else
                {

                    return Visibility.Collapsed;
                }
            }
        }


        /// <summary>
        /// Finds the first enabled filter list that holds the file's extension and whose size and
        /// date tests also pass. If no filter flags exist at all, the row is visible.
        /// </summary>
        public Visibility FiltersCheck(DeepScanNodes person)
        {
            try
            {
                int i_count = EvmeraGlobal.FilterLists.Count(); //Global filter lists
                int j_count = EvmeraGlobal.FilterBoolValue.Count();//global boolean list for each filter
                if (j_count > 0)
                {
                    string person_name = person.Name;
                    // The name is lowercased before its extension is taken, so filter entries
                    // match only when they are lowercase too. A null name throws here and ends in
                    // the catch.
                    string extension = System.IO.Path.GetExtension(person_name.ToLower());

                    bool b_is_contained = false;

                    // Loops over FilterLists but indexes FilterBoolValue with the same i, so that
                    // list needs at least as many entries. A shorter list throws, and the catch
                    // then shows the row.
                    for (int i = 0; i < i_count; i++)
                    {
                        if (EvmeraGlobal.FilterBoolValue[i])
                        {
                            // Matching is by substring, not equality. A list holding ".doc" also
                            // matches ".docx", because ".docx".Contains(".doc") is true.
                            b_is_contained = EvmeraGlobal.FilterLists[i].Any(x => extension.Contains(x));
                            if (b_is_contained)
                            {
                                // An extension hit is replaced by the size and date result. A list
                                // whose extension matches but whose size or date fails does not
                                // stop the loop, so later lists still get their turn.
                                b_is_contained = SizeUpdate(person);
                                b_is_contained = DateboolUpdate(person, b_is_contained);
                            }
                        }
                        if (b_is_contained == true)
                        {
                            break; // break if it is conatined no need to check in every extension 
                        }

                    }// for ends here

                    // Folder entries are visible whatever the filters matched, so the tree stays
                    // navigable.
                    if (person.bStatus == 2 || person.bStatus == 3)
                        return Visibility.Visible;
                    else if (b_is_contained == true)
                    {
                        // Same deleted/existing split as in AllfilesChecked, applied to file rows
                        // that passed a filter.
                        if (EvmeraGlobal.ShowDeletedFiles && EvmeraGlobal.ShowExistingFiles) // check deleted and existing
                        {
                            return Visibility.Visible;
                        }
                        else if (EvmeraGlobal.ShowDeletedFiles == false && EvmeraGlobal.ShowExistingFiles == true)
                        {
                            if (person.bStatus == 1)
                                return Visibility.Visible;
                            else
                                return Visibility.Collapsed;

                        }
                        else if (EvmeraGlobal.ShowDeletedFiles == true && EvmeraGlobal.ShowExistingFiles == false)
                        {
                            if (person.bStatus == 0)
                                return Visibility.Visible;
                            else
                                return Visibility.Collapsed;
                        }
                        else
                        {
                            return Visibility.Collapsed;
                        }
                    }
                    else
                    {

                        return Visibility.Collapsed;
                    }

                }
                else
                {
                    return Visibility.Visible;
                }

            }

            catch (Exception e)
            {
                // Any failure in filtering, such as unparsable size text or a bad date string,
                // leaves the row visible rather than hiding it.
                return Visibility.Visible;
            }
        }
        /// <summary>
        /// Returns true if nothing is checked. Each checked preset returns true as soon as the size
        /// is under its limit, so presets act as an OR: with 1 MB and 100 MB both checked, a 50 MB
        /// file fails the first but returns true at the second. 1048576 bytes is one MiB.
        /// </summary>
        public bool SizeUpdate(DeepScanNodes person)
        {
            bool b_is_contained = true;
            if (EvmeraGlobal.advancefiltertab.b_Onemb_checked)
            {
                if (person.ullSize < (1 * 1048576))
                {
                    return b_is_contained = true;
                }
                else
                {
                    b_is_contained = false;
                }
            }
            if (EvmeraGlobal.advancefiltertab.b_HundrMb_checked)
            {
                if (person.ullSize < (100 * 1048576))
                {
                    return b_is_contained = true;
                }
                else
                {
                    b_is_contained = false;
                }
            }
            if (EvmeraGlobal.advancefiltertab.b_OneGb_checked)
            {
                if (person.ullSize < (1024 * 1048576))
                {
                    return b_is_contained = true;
                }
                else
                {
                    b_is_contained = false;
                }
            }
            // The range test starts again from the preset result. It sets its own value from the
            // lower bound and returns true only when the upper bound also holds.
            if (EvmeraGlobal.advancefiltertab.b_Range_checked)
            {
                int fromSizesel = EvmeraGlobal.advancefiltertab.FromSize.SelectedIndex;
                int ToSizesel = EvmeraGlobal.advancefiltertab.ToSize.SelectedIndex;

                // Convert.ToUInt64 throws on empty or non-numeric text. Through FiltersCheck that
                // is caught and the row is shown; through AllfilesChecked it is not caught here.
                ulong fromSizeText = Convert.ToUInt64(EvmeraGlobal.advancefiltertab.SizeTextF.Text);
                ulong ToSizeText = Convert.ToUInt64(EvmeraGlobal.advancefiltertab.SizeTextT.Text);


                ulong psize = person.ullSize;

                // The unit index scales the typed number by powers of 1024: 0 bytes, 1 KB, 2 MB, 3
                // GB. For example, index 2 with text "5" gives a lower bound of 5 × 1024 × 1024 =
                // 5242880 bytes, and the bound is inclusive. An index outside 0–3 leaves the
                // earlier value unchanged.
                switch (fromSizesel)
                {
                    case 0:
                        if (psize >= fromSizeText)
                        {
                            b_is_contained = true;
                        }
                        else
                            b_is_contained = false;
                        break;

                    case 1:
                        if (psize >= (fromSizeText * 1024))
                        {
                            b_is_contained = true;
                        }
                        else
                            b_is_contained = false;
                        break;

                    case 2:
                        if (psize >= (fromSizeText * 1024 * 1024))
                        {
                            b_is_contained = true;
                        }
                        else
                            b_is_contained = false;
                        break;

                    case 3:
                        if (psize >= (fromSizeText * 1024 * 1024 * 1024))
                        {
                            b_is_contained = true;
                        }
                        else
                            b_is_contained = false;
                        break;
                }

                if (b_is_contained)
                {
                    // The upper bound is inclusive and uses the same unit scaling. A size above it
                    // leaves false.
                    switch (ToSizesel)
                    {
                        case 0:
                            if (psize <= ToSizeText)
                            {
                                return b_is_contained = true;
                            }
                            else
                                b_is_contained = false;
                            break;

                        case 1:
                            if (psize <= (ToSizeText * 1024))
                            {
                                return b_is_contained = true;
                            }
                            else
                                b_is_contained = false;
                            break;

                        case 2:
                            if (psize <= (ToSizeText * 1024 * 1024))
                            {
                                return b_is_contained = true;
                            }
                            else
                                b_is_contained = false;
                            break;

                        case 3:
                            if (psize <= (ToSizeText * 1024 * 1024 * 1024))
                            {
                                return b_is_contained = true;
                            }
                            else
                                b_is_contained = false;
                            break;
                    }
                }

            }
            // Reached with true when no size option is checked. It is reached with false when
            // every checked preset failed, or with the range result when a range is checked.
            return b_is_contained;
        }

        public Visibility FolderVisibilty
        {
            get
            {
                return _DeepScanNodes.FolderVisibilty;
            }
        }

        /// <summary>
        /// Does nothing unless the size test passed; a false input comes back unchanged. Like the
        /// size presets, each checked date option returns true on a match, so several options act
        /// as an OR and a failed option can be overridden by a later one.
        /// </summary>
        public bool DateboolUpdate(DeepScanNodes person, bool temp_isContained)
        {
            bool b_is_contained = temp_isContained;
            if (b_is_contained)
            {
                if (EvmeraGlobal.advancefiltertab.b_Today_checked)
                {
                    // Today is a plain string comparison, so ModifiedDate must hold exactly the
                    // "dd-MM-yyyy" text for the match to work.
                    if (System.DateTime.Now.ToString("dd-MM-yyyy") == person.ModifiedDate)
                    {
                        return b_is_contained = true;
                    }
                    else
                        b_is_contained = false;
                }

                if (EvmeraGlobal.advancefiltertab.b_Yesterday_checked)
                {
                    DateTime dya = DateTime.Today.AddDays(-1);
                    if (dya.ToString("dd-MM-yyyy") == person.ModifiedDate)
                    {
                        return b_is_contained = true;
                    }
                    else
                        b_is_contained = false;
                }

                if (EvmeraGlobal.advancefiltertab.b_Onemnth_checked)
                {
                    // ParseExact gives midnight of the file's day. The window runs from midnight
                    // one month ago up to the current moment, so a file dated today passes because
                    // its midnight is not after Now.
                    DateTime till_date = DateTime.Today.AddMonths(-1);
                    DateTime now = DateTime.Now;
                    // ModifiedDate is read in the same "dd-MM-yyyy" form it is written in, whatever
                    // the culture's day and month order. A date it cannot parse throws.
                    DateTime fileDate = DateTime.ParseExact(person.ModifiedDate, "dd-MM-yyyy", null);
                    if (fileDate <= now && fileDate >= till_date)
                    {
                        return b_is_contained = true;
                    }
                    else
                        b_is_contained = false;
                }

                if (EvmeraGlobal.advancefiltertab.b_LastSvnDays_checked)
                {
                    // The lower bound is midnight seven days ago and is inclusive, so a file dated
                    // exactly seven days back passes.
                    DateTime till_date = DateTime.Today.AddDays(-7);
                    DateTime now = DateTime.Now;
                    DateTime fileDate = DateTime.ParseExact(person.ModifiedDate, "dd-MM-yyyy", null);
                    if (fileDate <= now && fileDate >= till_date)
                    {
                        return b_is_contained = true;
                    }
                    else
                        b_is_contained = false;
                }

                if (EvmeraGlobal.advancefiltertab.b_CustomDays_checked)
                {
                    // Both ends are inclusive. If ToDays holds midnight of the last day, a file on
                    // that day still passes, because the parsed file date is also midnight.
                    DateTime filedt = DateTime.ParseExact(person.ModifiedDate, "dd-MM-yyyy", null);
                    if (EvmeraGlobal.advancefiltertab.FromDays <= filedt && EvmeraGlobal.advancefiltertab.ToDays >= filedt)
                    {
                        return b_is_contained = true;
                    }
                    else
                        b_is_contained = false;
                }
            }

            return b_is_contained;
        }


        /// <summary>
        /// This string is the one the date filters parse and compare as "dd-MM-yyyy".
        /// </summary>
        public string ModifiedDate
        {
            get
            {
                return _DeepScanNodes.ModifiedDate;
            }
        }

        public DateTime ActualDate {
            get
            {
                return _DeepScanNodes.ActualDate;
            }

        }

        /// <summary>
        /// Stores and notifies only a real change, then refreshes the preview. With the inline
        /// preview on and no preview window open, PreviewUpdateDeep shows the node in the page.
        /// </summary>
        public bool IsSelected
        {
            get { return _DeepScanNodes.IsSelected; }
            set
            {

                if (value != _DeepScanNodes.IsSelected)
                {
                    _DeepScanNodes.IsSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
                if (value == _DeepScanNodes.IsSelected)
                {
                    // _previewPerson is cleared on every set before any preview refresh.
                    EvmeraGlobal.TreePagexaml._previewPerson = null;

                    if (EvmeraGlobal.PreviewLaunched == false && EvmeraGlobal.PreviewView == true)
                        EvmeraGlobal.TreePagexaml.PreviewUpdateDeep(_DeepScanNodes);
                }

                // While the preview window is open, each newly selected node is routed into it,
                // using the same classification as LaunchPreviewer.
                if (_DeepScanNodes.IsSelected == true && EvmeraGlobal.PreviewLaunched == true)
                {
                    try
                    {
                        EvmeraGlobal.DS_PreviewLaunched = true;
                        EvmeraGlobal.QS_PreviewLaunched = false;
                        EvmeraGlobal.Preview_Window.CurrentFileName.Content = _DeepScanNodes.Name;

                        bool b_is_contained = false;
                        string extension = System.IO.Path.GetExtension(_DeepScanNodes.Name.ToLower());

                        // Images are tried first, with ".arw" excluded, and matching is by
                        // substring of the lowercased extension.
                        b_is_contained = (EvmeraGlobal.ImagesFilterSupported.Any(x => (extension.Contains(x) && extension != ".arw")));

                        if (b_is_contained)
                        {
                            EvmeraGlobal.TreePagexaml.ImageUpdate("Images", extension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                        }
                        else if (_DeepScanNodes.ullSize <= (30 * 1048576) && ((b_is_contained = EvmeraGlobal.VideoFilter.Any(x => extension.Contains(x))) || (b_is_contained = EvmeraGlobal.AudioFilter.Any(x => extension.Contains(x)))))
                        {  //31457280 bytes

                            EvmeraGlobal.TreePagexaml.ImageUpdate("Media", extension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                        }
                        else if ((b_is_contained = EvmeraGlobal.DocumentFilter.Any(x => extension.Contains(x))) && (!extension.Equals(".dbf")))
                        {
                            if (extension.Equals(".doc") || extension.Equals(".docx") || extension.Equals(".rtf"))
                            {
                                EvmeraGlobal.TreePagexaml.ImageUpdate("OfficeFiles", extension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                            }
                            else if (extension.Equals(".ppt") || extension.Equals(".pptx"))
                            {
                                EvmeraGlobal.TreePagexaml.ImageUpdate("OfficeFiles", extension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                            }
                            else if (extension.Equals(".xls") || extension.Equals(".xlsx") || extension.Equals(".csv"))
                            {
                                EvmeraGlobal.TreePagexaml.ImageUpdate("OfficeFiles", extension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                            }
                            else if (extension.Equals(".pdf"))
                            {
                                EvmeraGlobal.TreePagexaml.ImageUpdate("PDF", extension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);

                            }
                            else
                            {
                                EvmeraGlobal.TreePagexaml.ImageUpdate("Documents", extension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                            }

                        }
                        else
                        {
                            // Anything else gets the unsupported panel. Playing media is stopped
                            // first by raising a click on Stop_Media, and every preview panel is
                            // then hidden.
                            if (EvmeraGlobal.Preview_Window.MediaElement_Stack.Visibility == Visibility.Visible)
                            {
                                EvmeraGlobal.Preview_Window.Stop_Media.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                            }

                            EvmeraGlobal.Preview_Window.MediaElement_Stack.Visibility = Visibility.Collapsed;
                            EvmeraGlobal.Preview_Window.UnsuportedStack.Visibility = Visibility.Collapsed;
                            EvmeraGlobal.Preview_Window.CorruptedStack.Visibility = Visibility.Collapsed;
                            EvmeraGlobal.Preview_Window.SelectedImage.Visibility = Visibility.Collapsed;
                            EvmeraGlobal.Preview_Window.TextPreviewScroll.Visibility = Visibility.Collapsed;
                            EvmeraGlobal.Preview_Window.DocumentPreview.Visibility = Visibility.Collapsed;
                            EvmeraGlobal.Preview_Window.PDFPreviewer.Visibility = Visibility.Collapsed;
                            EvmeraGlobal.Preview_Window.PreviewerGif.Visibility = Visibility.Collapsed;
                            EvmeraGlobal.Preview_Window.UnsuportedStack1.Visibility = Visibility.Collapsed;
                            EvmeraGlobal.Preview_Window.TooLargePreview.Visibility = Visibility.Collapsed;

                            // Video or audio of 20 MiB or more shows the too-large panel. Because
                            // the media branch above takes everything up to 30 MiB, a 25 MiB video
                            // plays and a 40 MiB video lands here.
                            if (
                                (_DeepScanNodes.ullSize >= (20 * 1048576))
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

                            // File entries get their shell icon and folder entries get the shared
                            // folder image.
                            if (_DeepScanNodes.bStatus == 0 || _DeepScanNodes.bStatus == 1)
                                icon = IconManager.GetLargeIcon(_DeepScanNodes.Name, false, false);
                            else
                                icon = EvmeraGlobal.CommonFolderImage;
                            EvmeraGlobal.Preview_Window.UnsupImage.Source = icon;
                            EvmeraGlobal.Preview_Window.UnsupName.Content = (_DeepScanNodes.Name);
                            EvmeraGlobal.Preview_Window.UnsupSize.Content = (Scan.SizeSuffix(((long)(_DeepScanNodes.ullSize)), 2));
                            EvmeraGlobal.Preview_Window.UnsupDM.Content = (_DeepScanNodes.ModifiedDate);
                            // The type label uses the original-case extension without its dot. A
                            // name with no extension, file or not, is labelled "Folder".
                            extension = System.IO.Path.GetExtension(_DeepScanNodes.Name);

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
                return _DeepScanNodes.Name;
            }
        }

        public uint SelfNum
        {
            get
            {
                return _DeepScanNodes.dwSelfNum;
            }
        }

        /// <summary>
        /// A folder entry with size 0 shows a blank size; everything else is formatted by
        /// Scan.SizeSuffix.
        /// </summary>
        public string Size
        {
            get
            {
                long tsize = ((long)(_DeepScanNodes.ullSize));

                if (_DeepScanNodes.ullSize == 0 && (_DeepScanNodes.bStatus == 2 || _DeepScanNodes.bStatus == 3))
                    return "";
                else
                    return Scan.SizeSuffix(tsize, 2);
            }
        }

        public ushort DateModified
        {
            get
            {
                return _DeepScanNodes.wAT;
            }
        }

        /// <summary>
        /// For files, returns the extension without its dot, and only when the name contains a dot;
        /// for example "photo.JPG" gives "JPG". Folder entries return "Folder".
        /// </summary>
        public string Type
        {
            get
            {
                string type = "";
                if (_DeepScanNodes.bStatus == 0 || _DeepScanNodes.bStatus == 1)
                {
                    try
                    {
                        if (_DeepScanNodes.Name.Contains("."))
                            type = System.IO.Path.GetExtension(_DeepScanNodes.Name);
                        // Strips the dot only when there is more than one character, so a lone "."
                        // is left as it is.
                        if (type.Length > 1)
                            if (type != "" || type != null)
                                type = type.Remove(0, 1);
                    }
                    catch (Exception temp)
                    {

                    }
                }
                else
                {
                    // Reading Type zeroes the folder's stored size, and Size returns a blank for a
                    // folder only once ullSize is 0.
                    _DeepScanNodes.ullSize = 0;
                    type = "Folder";
                }

                return type;

            }
        }

        public string Path
        {
            get
            {
                return _DeepScanNodes.path;
            }
        }

        /// <summary>
        /// Raises a change notification only when a different icon is assigned.
        /// </summary>
        public ImageSource ListIconTemp
        {
            get
            {
                return _DeepScanNodes.SystemIcon;
            }
            set
            {
                if (value != _DeepScanNodes.SystemIcon)
                {
                    _DeepScanNodes.SystemIcon = value;
                    NotifyPropertyChanged("ListIconTemp");
                }
            }
        }


        /// <summary>
        /// Any zero-byte entry, file or folder, gets the folder image from the Images folder beside
        /// the executable; other entries get an icon looked up by file name.
        /// </summary>
        public ImageSource ListImage(ulong TullSize,string Tname)
        {
            ImageSource icon = null;
            if (TullSize == 0)
            {
                String Curr_UI_Dir = AppDomain.CurrentDomain.BaseDirectory;
                String folder_Name = @"Images";
                String imagesPath1 = System.IO.Path.Combine(Curr_UI_Dir, folder_Name);
                icon = new BitmapImage(new Uri(imagesPath1 + @"//Folder_87x87.png"));
                // Freezing makes the image read-only, so WPF can use it from threads other than
                // the one that created it.
                icon.Freeze();

            }
            else
            {

                icon = EvmeraIconManagerTemp.FindIconForFilename(Tname, false);
                icon.Freeze();
            }
            return icon;
        }
        /// <summary>
        /// Binding source for the child rows: the list built once at construction.
        /// </summary>
        public ObservableCollection<ViewModelDeep> ChildrenList
        {
            get { return _ChildrenDeepList; }
        }

        /// <summary>
        /// Creates a root wrapper with no parent; the private constructor does the recursive work.
        /// </summary>
        public ViewModelDeep(DeepScanNodes DeepScanNodes)
            : this(DeepScanNodes, null)
        {
        }

        /// <summary>
        /// Recursion wraps the whole subtree at once, so the cost grows with the number of nodes
        /// below. A null ChildrenDeep throws from the LINQ query.
        /// </summary>
        private ViewModelDeep(DeepScanNodes DeepScanNodes, ViewModelDeep parent)
        {
            _DeepScanNodes = DeepScanNodes;
            _parent = parent;
            _ChildrenDeepList = new ObservableCollection<ViewModelDeep>(
                                (from child in _DeepScanNodes.ChildrenDeep
                                select new ViewModelDeep(child, this))
            .ToList());

        }

        /// <summary>
        /// Raises a "Students" change notification whenever a collection-changed event it is
        /// attached to fires.
        /// </summary>
        public void Students_CollectionChanged(
    object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("Students");
        }
        /// <summary>
        /// A set bSkipDoubleClick swallows exactly one double-click and clears itself. Otherwise
        /// folder entries (2, 3) open in the tree, and every other status opens the previewer.
        /// </summary>
        public void DoubleClickMethod()
        {

            if (EvmeraGlobal.bSkipDoubleClick == true)
            {
                EvmeraGlobal.bSkipDoubleClick = false;
            }
            else
            {


                switch (_DeepScanNodes.bStatus)
                {

                    case 2:

                    case 3:

                        FolderTraverse(_DeepScanNodes);
                        break;
                    default:
                        {
                            LaunchPreviewer(_DeepScanNodes);
                        }
                        break;

                }




            }

        }

        /// <summary>
        /// The parameter hides the field of the same name. The search starts from the children of
        /// the first entry of _quickscan, so that list must not be empty. GotNode and
        /// ds_GnodeDetails are reset first so that a new search starts clean.
        /// </summary>
        public void FolderTraverse(DeepScanNodes _DeepScanNodes)
        {
            EvmeraGlobal.ds_GnodeDetails.Clear();
            EvmeraGlobal.TreePagexaml.GotNode = false;
            EvmeraGlobal.TreePagexaml.IsselectedFromIndexDeep(EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0]._ChildrenDeep, _DeepScanNodes);
        }


        /// <summary>
        /// Builds a new preview window on each call, owned by the main window and centred on it.
        /// The flags set first are what make IsSelected route later selections into this window.
        /// Any exception is swallowed, and the window is then not shown.
        /// </summary>
        public void LaunchPreviewer(DeepScanNodes _DeepScanNodes)
        {
            try
            {
                EvmeraGlobal.PreviewLaunched = true;
                EvmeraGlobal.DS_PreviewLaunched = true;
                EvmeraGlobal.QS_PreviewLaunched = false;
                EvmeraGlobal.Preview_Window = new brireRo.Dialogs.Previewer();
                EvmeraGlobal.Preview_Window.Owner = EvmeraGlobal.mainWindow;
                EvmeraGlobal.Preview_Window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // Fits the window to the screen minus 37 pixels when that is under 731, and
                // otherwise uses 630. For example, a 720-pixel screen gives 683, while a 768-pixel
                // screen gives 731, which is not under 731, so the height is 630.
                if (SystemParameters.PrimaryScreenHeight - 37 < 731)
                {
                    EvmeraGlobal.Preview_Window.Height = SystemParameters.PrimaryScreenHeight - 37;
                }
                else
                {
                    EvmeraGlobal.Preview_Window.Height = 630;
                }
                // The loading animation is shown first; the unsupported branch hides it again.
                EvmeraGlobal.Preview_Window.PreviewerGif.Visibility = Visibility.Visible;
                bool b_is_contained = false;
                string extension = System.IO.Path.GetExtension(_DeepScanNodes.Name.ToLower());

                b_is_contained = (EvmeraGlobal.ImagesFilterSupported.Any(x => (extension.Contains(x) && extension != ".arw")));

                if (b_is_contained)
                {
                    EvmeraGlobal.TreePagexaml.ImageUpdate("Images", extension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                }
                else if (_DeepScanNodes.ullSize <= (30 * 1048576) && ((b_is_contained = EvmeraGlobal.VideoFilter.Any(x => extension == x)) || (b_is_contained = EvmeraGlobal.AudioFilter.Any(x => extension == x)))) //31457280 bytes
                {
                    EvmeraGlobal.TreePagexaml.ImageUpdate("Media", extension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                }
                else if( (b_is_contained = EvmeraGlobal.DocumentFilter.Any(x => extension.Contains(x))) && (!extension.Equals(".dbf")))
                {
                    if (extension.Equals(".doc") || extension.Equals(".docx") || extension.Equals(".rtf"))
                    {
                        EvmeraGlobal.TreePagexaml.ImageUpdate("OfficeFiles", extension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                    }
                    else if (extension.Equals(".ppt") || extension.Equals(".pptx"))
                    {
                        EvmeraGlobal.TreePagexaml.ImageUpdate("OfficeFiles", extension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                    }
                    else if (extension.Equals(".xls") || extension.Equals(".xlsx") || extension.Equals(".csv"))
                    {
                        EvmeraGlobal.TreePagexaml.ImageUpdate("OfficeFiles", extension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                    }

                    else if (extension.Equals(".pdf"))
                    {
                        EvmeraGlobal.TreePagexaml.ImageUpdate("PDF", extension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);

                    }
                    else
                    {
                        EvmeraGlobal.TreePagexaml.ImageUpdate("Documents", extension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                    }

                }
                else
                {

                    // Playing media is stopped before its panel is hidden, so audio does not keep
                    // running behind the unsupported panel.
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

                    if (
                        ( _DeepScanNodes.ullSize >= (20 * 1048576) )
                        &&  (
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

                    if (_DeepScanNodes.bStatus == 0 || _DeepScanNodes.bStatus == 1)
                        icon = IconManager.GetLargeIcon(_DeepScanNodes.Name, false, false);
                    else
                        icon = EvmeraGlobal.CommonFolderImage;
                    EvmeraGlobal.Preview_Window.UnsupImage.Source = icon;
                    EvmeraGlobal.Preview_Window.UnsupName.Content = (_DeepScanNodes.Name);
                    EvmeraGlobal.Preview_Window.UnsupSize.Content = (Scan.SizeSuffix(((long)(_DeepScanNodes.ullSize)), 2));
                    EvmeraGlobal.Preview_Window.UnsupDM.Content = (_DeepScanNodes.ModifiedDate);
                    extension = System.IO.Path.GetExtension(_DeepScanNodes.Name);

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
                // The name and PreviewUpdate are set before ShowDialog, because ShowDialog blocks
                // until the window is closed.
                EvmeraGlobal.Preview_Window.CurrentFileName.Content = _DeepScanNodes.Name;
                EvmeraGlobal.TreePagexaml.PreviewUpdate(_DeepScanNodes.CurrentAddress);
                EvmeraGlobal.Preview_Window.ShowDialog();
            }
            catch (Exception excLaunchPreviewS)
            {

            }
        }

        public void Submit()
        {

        }

        /// <summary>
        /// Created on first read and cached, so every binding gets the same command instance.
        /// </summary>
        public ICommand SubmitCommand
        {
            get
            {
                if (_SubmitCommand == null)
                {
                    _SubmitCommand = new RelayCommand(param => Submit());
                }
                return _SubmitCommand;
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises nothing when no handler is attached.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
