/*
 * Code-behind for the tree page that sorts the quick-scan and deep-scan result lists and runs the
 * page's timers while a scan is active. Name and Type sorting hand a SortDescription to the
 * visible list's view. Size and Date sorting instead rebuild the bound ChildrenList in sorted
 * order. All four handlers share one current sort column and its arrow adorner, so a click removes
 * the previous arrow before drawing a new one. The timer handlers update the elapsed time (less
 * paused time) and the found-file totals, react to read failures, widen the tree column to fit its
 * labels, and force garbage collections.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using brireRo.Dialogs;

namespace brireRo {
    public partial class TreePagexaml : Page, IComponentConnector, IStyleConnector {
        /// <summary>
        /// Only the list that is currently visible is sorted, and Quick is checked first. The
        /// header's Tag is used as the property path for the SortDescription. Any exception, such
        /// as a null Tag, is caught and discarded.
        /// </summary>
        private void ListViewSort(object sender, RoutedEventArgs e) {
            try {
                if (ListViewQuick.Visibility == Visibility.Visible) {
                    var column = HeaderNameGridView;
                    string sortBy = column.Tag.ToString();
                    // listViewSortCol is shared by every header in both lists, so the arrow
                    // removed here may belong to a header in the other list. The old descriptions
                    // are cleared so that only the new key applies.
                    if (this.listViewSortCol != null) {
                        AdornerLayer.GetAdornerLayer(this.listViewSortCol).Remove(this.listViewSortAdorner);
                        ListViewQuick.Items.SortDescriptions.Clear();
                    }

                    // Direction toggles per column. The first click on a column is ascending. A
                    // second click on the same column, while its arrow shows ascending, gives
                    // descending. A third click gives ascending again, because the arrow now shows
                    // descending.
                    ListSortDirection newDir = ListSortDirection.Ascending;
                    if (this.listViewSortCol == column && this.listViewSortAdorner.Direction == newDir)
                        newDir = ListSortDirection.Descending;

                    // The new column and a new adorner are stored before they are attached. The
                    // next click on any header reads these fields to remove the arrow and to
                    // decide the direction.
                    this.listViewSortCol = column;
                    this.listViewSortAdorner = new EvmeraSortAdorner(this.listViewSortCol, newDir);
                    AdornerLayer.GetAdornerLayer(this.listViewSortCol).Add(this.listViewSortAdorner);
                    ListViewQuick.Items.SortDescriptions.Add(new SortDescription(sortBy, newDir));
                } else if (ListViewDeep.Visibility == Visibility.Visible) {
                    // This is the same toggle logic as above, applied to the deep-scan list and
                    // its own name header.
                    var column = HeaderNameGridViewDS;
                    string sortBy = column.Tag.ToString();
                    if (this.listViewSortCol != null) {
                        AdornerLayer.GetAdornerLayer(this.listViewSortCol).Remove(this.listViewSortAdorner);
                        ListViewDeep.Items.SortDescriptions.Clear();
                    }

                    ListSortDirection newDir = ListSortDirection.Ascending;
                    if (this.listViewSortCol == column && this.listViewSortAdorner.Direction == newDir)
                        newDir = ListSortDirection.Descending;

                    this.listViewSortCol = column;
                    this.listViewSortAdorner = new EvmeraSortAdorner(this.listViewSortCol, newDir);
                    AdornerLayer.GetAdornerLayer(this.listViewSortCol).Add(this.listViewSortAdorner);
                    ListViewDeep.Items.SortDescriptions.Add(new SortDescription(sortBy, newDir));
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Size is sorted by reordering the backing collection rather than the view. Items are
        /// copied out, ordered by _person.ullSize (or _DeepScanNodes.ullSize), and then re-added to
        /// ChildrenList. This handler has no try/catch.
        /// </summary>
        private void ListViewSize_Sort(object sender, RoutedEventArgs e) {
            if (ListViewQuick.Visibility == Visibility.Visible) {
                var column = HeaderSizeDataGridView;
                // Clearing the view's SortDescriptions matters here. A leftover Name or Type
                // description would otherwise override the order written into ChildrenList.
                if (this.listViewSortCol != null) {
                    AdornerLayer.GetAdornerLayer(this.listViewSortCol).Remove(this.listViewSortAdorner);
                    ListViewQuick.Items.SortDescriptions.Clear();
                }

                ListSortDirection newDir = ListSortDirection.Ascending;
                // The same toggle rule applies as in ListViewSort, but the reordering happens
                // inside each branch. The descending branch runs only when this column was last
                // sorted ascending.
                if (this.listViewSortCol == column && this.listViewSortAdorner.Direction == newDir) {
                    newDir = ListSortDirection.Descending;

                    // Items are copied from ListViewQuick.Items, which is the view's current
                    // order. The copy is needed because ChildrenList is about to be cleared. The
                    // cast requires every item to be a ViewModel.
                    var temp = new ObservableCollection<ViewModel>();
                    for (int i = 0; i < ListViewQuick.Items.Count; i++) {
                        temp.Add((ViewModel)ListViewQuick.Items[i]);
                    }
                    var res = temp.OrderByDescending(V => V._person.ullSize);
                    var ordered = new ObservableCollection<ViewModel>(res);
                    // Clear followed by Add one at a time raises a change notification for each
                    // item. The DataContext is then set again to the same list object.
                    this._familyTreeList.ChildrenList.Clear();
                    for (int i = 0; i < ordered.Count; i++) {
                        this._familyTreeList.ChildrenList.Add(ordered[i]);
                    }
                    ListViewQuick.DataContext = this._familyTreeList;
                } else {
                    var temp = new ObservableCollection<ViewModel>();
                    for (int i = 0; i < ListViewQuick.Items.Count; i++) {
                        temp.Add((ViewModel)ListViewQuick.Items[i]);
                    }
                    var res = temp.OrderBy(V => V._person.ullSize);
                    var ordered = new ObservableCollection<ViewModel>(res);
                    this._familyTreeList.ChildrenList.Clear();
                    for (int i = 0; i < ordered.Count; i++) {
                        this._familyTreeList.ChildrenList.Add(ordered[i]);
                    }
                    ListViewQuick.DataContext = this._familyTreeList;
                }

                // The arrow is updated after the data is reordered. This keeps the adorner's
                // Direction matching the order that was actually applied, and the next click
                // relies on that.
                this.listViewSortCol = column;
                this.listViewSortAdorner = new EvmeraSortAdorner(this.listViewSortCol, newDir);
                AdornerLayer.GetAdornerLayer(this.listViewSortCol).Add(this.listViewSortAdorner);
            } else if (ListViewDeep.Visibility == Visibility.Visible) {
                // The deep-scan branch mirrors the quick-scan one. It uses ViewModelDeep items,
                // _DeepScanNodes.ullSize and _dsfamilyTreeList.
                var column = HeaderSizeGridViewDS;
                if (this.listViewSortCol != null) {
                    AdornerLayer.GetAdornerLayer(this.listViewSortCol).Remove(this.listViewSortAdorner);
                    ListViewDeep.Items.SortDescriptions.Clear();
                }

                ListSortDirection newDir = ListSortDirection.Ascending;
                if (this.listViewSortCol == column && this.listViewSortAdorner.Direction == newDir) {
                    newDir = ListSortDirection.Descending;

                    var temp = new ObservableCollection<ViewModelDeep>();
                    for (int i = 0; i < ListViewDeep.Items.Count; i++) {
                        temp.Add((ViewModelDeep)ListViewDeep.Items[i]);
                    }
                    var res = temp.OrderByDescending(V => V._DeepScanNodes.ullSize);
                    var ordered = new ObservableCollection<ViewModelDeep>(res);
                    this._dsfamilyTreeList.ChildrenList.Clear();
                    for (int i = 0; i < ordered.Count; i++) {
                        this._dsfamilyTreeList.ChildrenList.Add(ordered[i]);
                    }
                    ListViewDeep.DataContext = this._dsfamilyTreeList;
                } else {
                    var temp = new ObservableCollection<ViewModelDeep>();
                    for (int i = 0; i < ListViewDeep.Items.Count; i++) {
                        temp.Add((ViewModelDeep)ListViewDeep.Items[i]);
                    }
                    var res = temp.OrderBy(V => V._DeepScanNodes.ullSize);
                    var ordered = new ObservableCollection<ViewModelDeep>(res);
                    this._dsfamilyTreeList.ChildrenList.Clear();
                    for (int i = 0; i < ordered.Count; i++) {
                        this._dsfamilyTreeList.ChildrenList.Add(ordered[i]);
                    }
                    ListViewDeep.DataContext = this._dsfamilyTreeList;
                }

                this.listViewSortCol = column;
                this.listViewSortAdorner = new EvmeraSortAdorner(this.listViewSortCol, newDir);
                AdornerLayer.GetAdornerLayer(this.listViewSortCol).Add(this.listViewSortAdorner);
            }
        }

        /// <summary>
        /// This works like ListViewSize_Sort but orders by ModifiedDate, a string that is parsed to
        /// DateTime for every comparison key. Each ModifiedDate must be parseable, because
        /// Convert.ToDateTime throws otherwise and this handler has no catch.
        /// </summary>
        private void ListViewDate_Sort(object sender, RoutedEventArgs e) {
            if (ListViewQuick.Visibility == Visibility.Visible) {
                var column = HeaderDateGridviewQS;
                if (this.listViewSortCol != null) {
                    AdornerLayer.GetAdornerLayer(this.listViewSortCol).Remove(this.listViewSortAdorner);
                    ListViewQuick.Items.SortDescriptions.Clear();
                }

                ListSortDirection newDir = ListSortDirection.Ascending;
                if (this.listViewSortCol == column && this.listViewSortAdorner.Direction == newDir) {
                    newDir = ListSortDirection.Descending;

                    var temp = new ObservableCollection<ViewModel>();
                    for (int i = 0; i < ListViewQuick.Items.Count; i++) {
                        temp.Add((ViewModel)ListViewQuick.Items[i]);
                    }

                    // The date is parsed with the fixed "en-IN" culture instead of the current
                    // one. The same string therefore always gives the same DateTime, whatever the
                    // user's regional settings.
                    System.Globalization.CultureInfo culturesDesc = new System.Globalization.CultureInfo("en-IN");
                    var res = temp.OrderByDescending(V => System.Convert.ToDateTime(V._person.ModifiedDate, culturesDesc));
                    var ordered = new ObservableCollection<ViewModel>(res);
                    this._familyTreeList.ChildrenList.Clear();
                    for (int i = 0; i < ordered.Count; i++) {
                        this._familyTreeList.ChildrenList.Add(ordered[i]);
                    }
                    ListViewQuick.DataContext = this._familyTreeList;
                } else {
                    var temp = new ObservableCollection<ViewModel>();
                    for (int i = 0; i < ListViewQuick.Items.Count; i++) {
                        temp.Add((ViewModel)ListViewQuick.Items[i]);
                    }
                    System.Globalization.CultureInfo cultures = new System.Globalization.CultureInfo("en-IN");
                    var res = temp.OrderBy(V => System.Convert.ToDateTime(V._person.ModifiedDate, cultures));
                    var ordered = new ObservableCollection<ViewModel>(res);
                    this._familyTreeList.ChildrenList.Clear();
                    for (int i = 0; i < ordered.Count; i++) {
                        this._familyTreeList.ChildrenList.Add(ordered[i]);
                    }
                    ListViewQuick.DataContext = this._familyTreeList;
                }

                this.listViewSortCol = column;
                this.listViewSortAdorner = new EvmeraSortAdorner(this.listViewSortCol, newDir);
                AdornerLayer.GetAdornerLayer(this.listViewSortCol).Add(this.listViewSortAdorner);
            } else if (ListViewDeep.Visibility == Visibility.Visible) {
                // The deep-scan branch mirrors the quick-scan one. It uses
                // _DeepScanNodes.ModifiedDate and _dsfamilyTreeList.
                var column = HeaderDateGridviewDS;
                if (this.listViewSortCol != null) {
                    AdornerLayer.GetAdornerLayer(this.listViewSortCol).Remove(this.listViewSortAdorner);
                    ListViewDeep.Items.SortDescriptions.Clear();
                }

                ListSortDirection newDir = ListSortDirection.Ascending;
                if (this.listViewSortCol == column && this.listViewSortAdorner.Direction == newDir) {
                    newDir = ListSortDirection.Descending;

                    var temp = new ObservableCollection<ViewModelDeep>();
                    for (int i = 0; i < ListViewDeep.Items.Count; i++) {
                        temp.Add((ViewModelDeep)ListViewDeep.Items[i]);
                    }

                    System.Globalization.CultureInfo culturesDesc = new System.Globalization.CultureInfo("en-IN");
                    var res = temp.OrderByDescending(V => System.Convert.ToDateTime(V._DeepScanNodes.ModifiedDate, culturesDesc));
                    var ordered = new ObservableCollection<ViewModelDeep>(res);
                    this._dsfamilyTreeList.ChildrenList.Clear();
                    for (int i = 0; i < ordered.Count; i++) {
                        this._dsfamilyTreeList.ChildrenList.Add(ordered[i]);
                    }
                    ListViewDeep.DataContext = this._dsfamilyTreeList;
                } else {
                    var temp = new ObservableCollection<ViewModelDeep>();
                    for (int i = 0; i < ListViewDeep.Items.Count; i++) {
                        temp.Add((ViewModelDeep)ListViewDeep.Items[i]);
                    }
                    System.Globalization.CultureInfo cultures = new System.Globalization.CultureInfo("en-IN");
                    var res = temp.OrderBy(V => System.Convert.ToDateTime(V._DeepScanNodes.ModifiedDate, cultures));
                    var ordered = new ObservableCollection<ViewModelDeep>(res);
                    this._dsfamilyTreeList.ChildrenList.Clear();
                    for (int i = 0; i < ordered.Count; i++) {
                        this._dsfamilyTreeList.ChildrenList.Add(ordered[i]);
                    }
                    ListViewDeep.DataContext = this._dsfamilyTreeList;
                }

                this.listViewSortCol = column;
                this.listViewSortAdorner = new EvmeraSortAdorner(this.listViewSortCol, newDir);
                AdornerLayer.GetAdornerLayer(this.listViewSortCol).Add(this.listViewSortAdorner);
            }
        }

        /// <summary>
        /// This is the same view-based SortDescription approach as ListViewSort, keyed on the Type
        /// header's Tag. It has its own catch-all.
        /// </summary>
        private void ListviewType_Sort(object sender, RoutedEventArgs e) {
            try {
                if (ListViewQuick.Visibility == Visibility.Visible) {
                    var column = HeaderTypeGridview;
                    string sortBy = column.Tag.ToString();
                    if (this.listViewSortCol != null) {
                        AdornerLayer.GetAdornerLayer(this.listViewSortCol).Remove(this.listViewSortAdorner);
                        ListViewQuick.Items.SortDescriptions.Clear();
                    }

                    ListSortDirection newDir = ListSortDirection.Ascending;
                    if (this.listViewSortCol == column && this.listViewSortAdorner.Direction == newDir)
                        newDir = ListSortDirection.Descending;

                    this.listViewSortCol = column;
                    this.listViewSortAdorner = new EvmeraSortAdorner(this.listViewSortCol, newDir);
                    AdornerLayer.GetAdornerLayer(this.listViewSortCol).Add(this.listViewSortAdorner);
                    ListViewQuick.Items.SortDescriptions.Add(new SortDescription(sortBy, newDir));
                } else if (ListViewDeep.Visibility == Visibility.Visible) {
                    var column = HeaderTypeGridviewDS;
                    string sortBy = column.Tag.ToString();
                    if (this.listViewSortCol != null) {
                        AdornerLayer.GetAdornerLayer(this.listViewSortCol).Remove(this.listViewSortAdorner);
                        ListViewDeep.Items.SortDescriptions.Clear();
                    }

                    ListSortDirection newDir = ListSortDirection.Ascending;
                    if (this.listViewSortCol == column && this.listViewSortAdorner.Direction == newDir)
                        newDir = ListSortDirection.Descending;

                    this.listViewSortCol = column;
                    this.listViewSortAdorner = new EvmeraSortAdorner(this.listViewSortCol, newDir);
                    AdornerLayer.GetAdornerLayer(this.listViewSortCol).Add(this.listViewSortAdorner);
                    ListViewDeep.Items.SortDescriptions.Add(new SortDescription(sortBy, newDir));
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// This is the per-tick handler that keeps the elapsed-time clock and the file totals
        /// current. While paused it only measures the length of the pause. On resume it folds that
        /// pause into the running total that is subtracted from wall-clock time.
        /// </summary>
        private void dtTicker(object sender, EventArgs e) {
            tickCount++;
            if (EvmeraGlobal.PauseClick) {
                // emptytime acts as the "not paused" marker for pausetime. The pause start is
                // therefore stamped only on the first paused tick, and later paused ticks just
                // extend pauseElapsedTime.
                if (this.pausetime == this.emptytime) {
                    this.pausetime = DateTime.Now;
                }
                this.pauseElapsedTime = DateTime.Now - this.pausetime;
            } else {
                // On the first tick after resuming, the finished pause is added to
                // temppauseElapsedTime and the marker is reset. This happens once per pause, so no
                // pause is counted twice.
                if (this.pausetime != this.emptytime) {
                    this.pausetime = this.emptytime;
                    this.temppauseElapsedTime += this.pauseElapsedTime;
                }
                // Example: the scan starts at 10:00:00 and is paused from 10:01:00 to 10:01:30. At
                // 10:02:00 the elapsed time is 2:00 minus 0:30, shown as 00:01:30. The "hh"
                // specifier shows only the hours part of the TimeSpan, so whole days are not
                // displayed.
                this.elapsedTime = (DateTime.Now - this.startTime) - this.temppauseElapsedTime;
                ElapsedTime.Text = this.elapsedTime.ToString("hh\\:mm\\:ss");
                if (EvmeraGlobal.ScanningPageObj != null)
                    EvmeraGlobal.ScanningPageObj.ScanningElapsedTime.Text = ElapsedTime.Text;
                // Read-failure checks run only while the scan is not paused. The prompt appears
                // only when bRetryBorder is set and bDoNotBorder is not.
                if (Scan.GetReadFailureIssues()) {
                    if (EvmeraGlobal.bRetryBorder && !EvmeraGlobal.bDoNotBorder) {
                        // A click on the Pause button is simulated so the scan is paused while the
                        // modal prompt is open. bDoNotBorder is checked again after that click has
                        // been handled.
                        EvmeraGlobal.TreePagexaml.Pause.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                        if (!EvmeraGlobal.bDoNotBorder) {
                            EvmeraGlobal.BorderLogoDB = new BorderLogo("Bad_Sector") {
                                Owner = EvmeraGlobal.mainWindow
                            };
                            // ShowDialog blocks this tick until the dialog closes. The value of
                            // bRetryBorder afterwards decides the outcome: when it is false, Stop
                            // is clicked; when it is true, Play is clicked and the failure state
                            // is reset so the prompt does not appear again on the next tick.
                            EvmeraGlobal.BorderLogoDB.ShowDialog();
                            if (!EvmeraGlobal.bRetryBorder) {
                                EvmeraGlobal.TreePagexaml.Stop.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                            } else {
                                EvmeraGlobal.TreePagexaml.Play.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                                Scan.ResetReadFailureIssues();
                            }
                        }
                    }
                }
            }
            // The totals are recomputed whenever the sum of existing, deleted and deep-scan counts
            // differs from nTotCalculateCount, whether or not the scan is paused. The size shown
            // combines the deep-scan size with the existing and deleted sizes.
            if (EvmeraGlobal.nTotCalculateCount != (EvmeraGlobal.nExistingCount + EvmeraGlobal.nDeletedCount + Scan.DeepScanFilecount)) {
                Scan.TotalScanFilecount = EvmeraGlobal.nExistingCount + EvmeraGlobal.nDeletedCount + Scan.DeepScanFilecount;
                string filesize = FormatBytes(Scan.DeepScanFileSize + EvmeraGlobal.nExistingSize + EvmeraGlobal.nDeletedSize);
                string fileCount = (EvmeraGlobal.nExistingCount + EvmeraGlobal.nDeletedCount + Scan.DeepScanFilecount).ToString() + " files ";
                // The text controls are written through the application dispatcher. The count
                // shown in TreeViewD is summed again inside the delegate.
                System.Windows.Application.Current.Dispatcher.Invoke(() => {
                    ulong _value = EvmeraGlobal.nExistingCount + EvmeraGlobal.nDeletedCount + Scan.DeepScanFilecount;
                    TreeViewD.TotalFileCount.Text = "(" + _value + ")";
                    this.FilesSize.Text = fileCount + "(" + filesize + ")";
                    if (EvmeraGlobal.ScanningPageObj != null) EvmeraGlobal.ScanningPageObj.ScanningFoundFiles.Content = FilesSize.Text;
                });
            }
        }

        /// <summary>
        /// This forces full blocking collections in the order generation 2, then 0, then 1. A
        /// generation 2 collection already includes the younger generations, so the later two calls
        /// only collect what was allocated in between.
        /// </summary>
        public void CollectingGCFunc(object sender, EventArgs e) {
            System.GC.Collect(2, GCCollectionMode.Forced);
            System.GC.Collect(0, GCCollectionMode.Forced);
            System.GC.Collect(1, GCCollectionMode.Forced);
        }

        /// <summary>
        /// This is a one-shot handler. It stops the ChangeText timer at the end of its first tick
        /// in every case. The labels are swapped to the waiting message only if the scan has not
        /// been aborted and the deep scan has not completed.
        /// </summary>
        public void ChangeProgressText(object sender, EventArgs e) {
            if (EvmeraGlobal.bAbortScan == false && !EvmeraGlobal.bDeepCompleted) {
                System.Windows.Application.Current.Dispatcher.Invoke(() => {
                    if (EvmeraGlobal.ScanningPageObj != null) {
                        EvmeraGlobal.ScanningPageObj.Scan_in_Progress_Text.Content = "Be patience, we are still scanning...";
                    }
                    ScanNameLabel.Visibility = Visibility.Collapsed;
                    WaitLabel.Visibility = Visibility.Visible;
                });
            }
            ChangeText.Stop();
        }

        /// <summary>
        /// This handler sizes the tree column to fit its widest "Name (Count)" label. Each label is
        /// measured with a 14-pixel bold GDI+ font using graphicsK and ff. It stops its own timer
        /// once bStopDAT is set.
        /// </summary>
        public void DynamicAlignTicker(object sender, EventArgs e) {
            if (bStopDAT) {
                DynamicAlignTimer.Stop();
            } else {
                if (EvmeraGlobal.TreePagexaml != null) {
                    if (EvmeraGlobal.TreePagexaml._familyTreeDeepSCan != null) {
                        // The children are read through EvmeraGlobal.TreePagexaml, not through
                        // this. The _quickscan list must contain at least one element.
                        if (EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0] != null) {
                            for (int i = 0; i < EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0].ChildrenDeep.Count; i++) {
                                this.tmpcheck = EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0].ChildrenDeep[i].Name + " (" + EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0].ChildrenDeep[i].Count.ToString() + ")";
                                using (System.Drawing.Font font = new System.Drawing.Font(this.ff, 14, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel))
                                    this.NewSize = this.graphicsK.MeasureString(this.tmpcheck, font);
                                // OldBigsize only ever grows, so the column keeps the widest label
                                // seen so far even after that entry shrinks or disappears.
                                if (this.NewSize.Width > this.OldBigsize.Width)
                                    this.OldBigsize = this.NewSize;
                            }
                            // A widest label of 140 pixels or less gives a fixed width of 245.
                            // Wider labels give the width plus 90.
                            if (this.OldBigsize.Width <= 140) {
                                TreeColumn.Width = new GridLength(245);
                            } else {
                                // Both sides are rounded before comparing, so a width is not set
                                // again every tick. Example: a widest label of 200.4 sets 290.4.
                                // On the next tick, 200 + 90 equals the rounded 290, so nothing
                                // changes.
                                if (Convert.ToInt32(this.OldBigsize.Width) + 90 != Convert.ToInt32(TreeColumn.Width.Value)) {

                                    this.Lastsize = this.OldBigsize;
                                    TreeColumn.Width = new GridLength(this.OldBigsize.Width + 90);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The shared advanced-filter window is shown modally, owned by the main window. Any
        /// exception from ShowDialog, for example when that window has already been closed, is
        /// discarded.
        /// </summary>
        private void AdvancedFilter_Click(object sender, RoutedEventArgs e) {
            try {
                EvmeraGlobal.advancefiltertab.Owner = EvmeraGlobal.mainWindow;
                EvmeraGlobal.advancefiltertab.ShowDialog();
            } catch (Exception) {
            }
        }

        /// <summary>
        /// The order of steps matters. PauseClick is set so that dtTicker starts timing the pause
        /// on its next tick. The scan is told to pause, and the button is disabled and swapped for
        /// Play.
        /// </summary>
        private void Pause_Click(object sender, RoutedEventArgs e) {
            try {
                Scan.MinimizeFootprint();
                EvmeraGlobal.PauseClick = true;
                Pause.IsEnabled = false;
                Scan.PauseResumeScanning(true);
                this.Pause.Visibility = Visibility.Hidden;
                this.Play.Visibility = Visibility.Visible;
                // The current taskbar progress value is saved in TBPer before the taskbar state is
                // set to Paused.
                EvmeraGlobal.TBPer = EvmeraGlobal.mainWindow.TaskBarProgress.ProgressValue;
                EvmeraGlobal.mainWindow.TaskBarProgress.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Paused;
                // Stopping ChangeText means the waiting message cannot replace the scan label
                // while paused. The label swap below restores the scan name if the message was
                // already showing.
                this.ChangeText.Stop();
                if (EvmeraGlobal.ScanningPageObj != null) {
                    EvmeraGlobal.ScanningPageObj.Scan_in_Progress_Text.Content = "Scanning in progress, please wait...";
                    EvmeraGlobal.ScanningPageObj.ScanningPageProgress.Fill = (System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#f98600"));
                }
                TreePageProgress.Fill = (System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#f98600"));
                this.ScanNameLabel.Visibility = Visibility.Visible;
                this.WaitLabel.Visibility = Visibility.Collapsed;
                // The paused label is chosen by an exact text match. Any ScanName text other than
                // "Deep Scan in progress..." is shown as a paused Quick Scan.
                if (this.ScanName.Text.Equals("Deep Scan in progress...")) {
                    this.ScanName.Text = "Deep Scan paused";
                } else {
                    this.ScanName.Text = "Quick Scan paused";
                }
            } catch (Exception) {
            }
        }
    }
}
