using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace brireRo
{
	public partial class AdvancedFilter : Window
	{
		public bool b_DeletedFIles_checked;

		public bool b_ExistingFiles_checked;

		public bool b_Word_checked;

		public bool b_Excel_checked;

		public bool b_PPT_checked;

		public bool b_PDF_checked;

		public bool b_Images_checked;

		public bool b_Audio_checked;

		public bool b_Video_checked;

		public bool b_Email_checked;

		public bool b_Others_checked;

		public bool b_Today_checked;

		public bool b_Yesterday_checked;

		public bool b_Onemnth_checked;

		public bool b_LastSvnDays_checked;

		public bool b_CustomDays_checked;

		public bool b_Onemb_checked;

		public bool b_HundrMb_checked;

		public bool b_OneGb_checked;

		public bool b_Range_checked;

		public bool b_Document_checked;

		public DateTime FromDays;

		public DateTime ToDays;

		public AdvancedFilter()
		{
			InitializeComponent();
			ListAdd();
			FromDate.SelectedDate = DateTime.Today;
			ToDate.SelectedDate = DateTime.Today;
		}

		/// <summary>
		/// Rejects typed text that contains any non-digit. Setting Handled to true stops the input.
		/// Only text that comes through this composition event is checked.
		/// </summary>
		private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
		{
			Regex regex = new Regex("[^0-9]+");
			e.Handled = regex.IsMatch(e.Text);
		}

		/// <summary>
		/// Appends the ten type lists in the same order that FilterBoolValue is filled below
		/// (images, audio, video, other, Word, Excel, PPT, PDF, document, email), so entries at the
		/// same index belong together. Nothing here clears FilterLists, so each window that is
		/// built adds ten more entries.
		/// </summary>
		public void ListAdd()
		{
			try
			{
				EvmeraGlobal.FilterLists.Add(EvmeraGlobal.ImagesFilter);
				EvmeraGlobal.FilterLists.Add(EvmeraGlobal.AudioFilter);
				EvmeraGlobal.FilterLists.Add(EvmeraGlobal.VideoFilter);
				EvmeraGlobal.FilterLists.Add(EvmeraGlobal.OtherFilter);
				EvmeraGlobal.FilterLists.Add(EvmeraGlobal.Word);
				EvmeraGlobal.FilterLists.Add(EvmeraGlobal.Excel);
				EvmeraGlobal.FilterLists.Add(EvmeraGlobal.PPT);
				EvmeraGlobal.FilterLists.Add(EvmeraGlobal.PDF);
				EvmeraGlobal.FilterLists.Add(EvmeraGlobal.DocumentFilter);
				EvmeraGlobal.FilterLists.Add(EvmeraGlobal.EmailFilter);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Takes a snapshot of the current choices into the shared lists and into OldBoolValue,
		/// which AF_Close later restores from by index. OldBoolValue holds 21 entries: 0–11 type
		/// and deleted/existing, 12–16 date, 17–20 size. Changing the order of any Add breaks that
		/// mapping.
		/// </summary>
		public void filterboolvalueUpdate()
		{
			try
			{
				// OldBoolValue is cleared first because the three loops below only append to it.
				EvmeraGlobal.OldBoolValue.Clear();
				if (EvmeraGlobal.FilterBoolValue.Count() > 0)
				{
					EvmeraGlobal.FilterBoolValue.Clear();
				}
				EvmeraGlobal.FilterBoolValue.Add(b_Images_checked);
				EvmeraGlobal.FilterBoolValue.Add(b_Audio_checked);
				EvmeraGlobal.FilterBoolValue.Add(b_Video_checked);
				EvmeraGlobal.FilterBoolValue.Add(b_Others_checked);
				EvmeraGlobal.FilterBoolValue.Add(b_Word_checked);
				EvmeraGlobal.FilterBoolValue.Add(b_Excel_checked);
				EvmeraGlobal.FilterBoolValue.Add(b_PPT_checked);
				EvmeraGlobal.FilterBoolValue.Add(b_PDF_checked);
				EvmeraGlobal.FilterBoolValue.Add(b_Document_checked);
				EvmeraGlobal.FilterBoolValue.Add(b_Email_checked);
				EvmeraGlobal.FilterBoolValue.Add(b_DeletedFIles_checked);
				EvmeraGlobal.FilterBoolValue.Add(b_ExistingFiles_checked);
				for (int i = 0; i < EvmeraGlobal.FilterBoolValue.Count(); i++)
				{
					EvmeraGlobal.OldBoolValue.Add(EvmeraGlobal.FilterBoolValue[i]);
				}
				if (EvmeraGlobal.DateFilters.Count > 0)
				{
					EvmeraGlobal.DateFilters.Clear();
				}
				EvmeraGlobal.DateFilters.Add(b_Today_checked);
				EvmeraGlobal.DateFilters.Add(b_Yesterday_checked);
				EvmeraGlobal.DateFilters.Add(b_Onemnth_checked);
				EvmeraGlobal.DateFilters.Add(b_LastSvnDays_checked);
				EvmeraGlobal.DateFilters.Add(b_CustomDays_checked);
				for (int j = 0; j < EvmeraGlobal.DateFilters.Count(); j++)
				{
					EvmeraGlobal.OldBoolValue.Add(EvmeraGlobal.DateFilters[j]);
				}
				if (EvmeraGlobal.FilesizeFilter.Count > 0)
				{
					EvmeraGlobal.FilesizeFilter.Clear();
				}
				EvmeraGlobal.FilesizeFilter.Add(b_Onemb_checked);
				EvmeraGlobal.FilesizeFilter.Add(b_HundrMb_checked);
				EvmeraGlobal.FilesizeFilter.Add(b_OneGb_checked);
				EvmeraGlobal.FilesizeFilter.Add(b_Range_checked);
				for (int k = 0; k < EvmeraGlobal.FilesizeFilter.Count(); k++)
				{
					EvmeraGlobal.OldBoolValue.Add(EvmeraGlobal.FilesizeFilter[k]);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Applies the current choices. It fixes the AllFiles box on the tree page, rebuilds the
		/// shared lists and the OldBoolValue snapshot, refreshes the tree and hides the window.
		/// </summary>
		private void apply_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// AllFiles is turned off as soon as any type is picked, whether on the tree page
				// or in this window.
				if (EvmeraGlobal.TreePagexaml.Audio.IsChecked || EvmeraGlobal.TreePagexaml.Video.IsChecked || EvmeraGlobal.TreePagexaml.Documents.IsChecked || EvmeraGlobal.TreePagexaml.Email.IsChecked || EvmeraGlobal.TreePagexaml.Images.IsChecked || EvmeraGlobal.TreePagexaml.Other.IsChecked || Word.IsChecked == true || Audio.IsChecked == true || Video.IsChecked == true || Excel.IsChecked == true || Ppt.IsChecked == true || PDF.IsChecked == true || Images.IsChecked == true || Email.IsChecked == true || Others.IsChecked == true)
				{
					EvmeraGlobal.TreePagexaml.AllFiles.IsChecked = false;
				}
				// AllFiles is turned back on only when no type is picked in either place.
				if (!EvmeraGlobal.TreePagexaml.Audio.IsChecked && !EvmeraGlobal.TreePagexaml.Video.IsChecked && !EvmeraGlobal.TreePagexaml.Documents.IsChecked && !EvmeraGlobal.TreePagexaml.Email.IsChecked && !EvmeraGlobal.TreePagexaml.Images.IsChecked && !EvmeraGlobal.TreePagexaml.Other.IsChecked && Word.IsChecked == false && Audio.IsChecked == false && Video.IsChecked == false && Excel.IsChecked == false && Ppt.IsChecked == false && PDF.IsChecked == false && Images.IsChecked == false && Email.IsChecked == false && Others.IsChecked == false)
				{
					EvmeraGlobal.TreePagexaml.AllFiles.IsChecked = true;
				}
				// Having both deleted and existing files off is not kept. Both boxes are checked
				// again before the values are read below.
				if (!EvmeraGlobal.ShowDeletedFiles && !EvmeraGlobal.ShowExistingFiles)
				{
					ExistingFiels.IsChecked = true;
					DeletedFiles.IsChecked = true;
				}
				EvmeraGlobal.OldBoolValue.Clear();
				if (EvmeraGlobal.FilterBoolValue.Count() > 0)
				{
					EvmeraGlobal.FilterBoolValue.Clear();
				}
				// An empty date picker gives DateTime.MinValue here, because a null value converts
				// to that.
				FromDays = Convert.ToDateTime(FromDate.SelectedDate);
				ToDays = Convert.ToDateTime(ToDate.SelectedDate);
				EvmeraGlobal.FilterBoolValue.Add(b_Images_checked);
				EvmeraGlobal.FilterBoolValue.Add(b_Audio_checked);
				EvmeraGlobal.FilterBoolValue.Add(b_Video_checked);
				EvmeraGlobal.FilterBoolValue.Add(b_Others_checked);
				EvmeraGlobal.FilterBoolValue.Add(b_Word_checked);
				EvmeraGlobal.FilterBoolValue.Add(b_Excel_checked);
				EvmeraGlobal.FilterBoolValue.Add(b_PPT_checked);
				EvmeraGlobal.FilterBoolValue.Add(b_PDF_checked);
				EvmeraGlobal.FilterBoolValue.Add(b_Document_checked);
				EvmeraGlobal.FilterBoolValue.Add(b_Email_checked);
				EvmeraGlobal.FilterBoolValue.Add(b_DeletedFIles_checked);
				EvmeraGlobal.FilterBoolValue.Add(b_ExistingFiles_checked);
				for (int i = 0; i < EvmeraGlobal.FilterBoolValue.Count(); i++)
				{
					EvmeraGlobal.OldBoolValue.Add(EvmeraGlobal.FilterBoolValue[i]);
				}
				if (EvmeraGlobal.DateFilters.Count > 0)
				{
					EvmeraGlobal.DateFilters.Clear();
				}
				EvmeraGlobal.DateFilters.Add(b_Today_checked);
				EvmeraGlobal.DateFilters.Add(b_Yesterday_checked);
				EvmeraGlobal.DateFilters.Add(b_Onemnth_checked);
				EvmeraGlobal.DateFilters.Add(b_LastSvnDays_checked);
				EvmeraGlobal.DateFilters.Add(b_CustomDays_checked);
				for (int j = 0; j < EvmeraGlobal.DateFilters.Count(); j++)
				{
					EvmeraGlobal.OldBoolValue.Add(EvmeraGlobal.DateFilters[j]);
				}
				if (EvmeraGlobal.FilesizeFilter.Count > 0)
				{
					EvmeraGlobal.FilesizeFilter.Clear();
				}
				EvmeraGlobal.FilesizeFilter.Add(b_Onemb_checked);
				EvmeraGlobal.FilesizeFilter.Add(b_HundrMb_checked);
				EvmeraGlobal.FilesizeFilter.Add(b_OneGb_checked);
				EvmeraGlobal.FilesizeFilter.Add(b_Range_checked);
				for (int k = 0; k < EvmeraGlobal.FilesizeFilter.Count(); k++)
				{
					EvmeraGlobal.OldBoolValue.Add(EvmeraGlobal.FilesizeFilter[k]);
				}
				// Only date and size options set nAdvanceApply. A filter on types alone leaves it
				// false.
				EvmeraGlobal.nAdvanceApply = false;
				for (int l = 0; l < EvmeraGlobal.DateFilters.Count(); l++)
				{
					if (EvmeraGlobal.DateFilters[l])
					{
						EvmeraGlobal.nAdvanceApply = true;
						break;
					}
				}
				if (!EvmeraGlobal.nAdvanceApply)
				{
					for (int m = 0; m < EvmeraGlobal.FilesizeFilter.Count(); m++)
					{
						if (EvmeraGlobal.FilesizeFilter[m])
						{
							EvmeraGlobal.nAdvanceApply = true;
							break;
						}
					}
				}
				// The quick-scan tree takes precedence. The deep-scan tree is refreshed only when
				// no quick-scan node is set.
				if (EvmeraGlobal.TreePagexaml.q_DeepScanNodes != null)
				{
					EvmeraGlobal.TreePagexaml.updateIsselectedQuick(EvmeraGlobal.TreePagexaml.q_DeepScanNodes, EvmeraGlobal.TreePagexaml.q_parent.Children);
				}
				else if (EvmeraGlobal.TreePagexaml.DeepScanNodes != null)
				{
					EvmeraGlobal.TreePagexaml.updateIsselectedDeep(EvmeraGlobal.TreePagexaml.parent.ChildrenDeep, EvmeraGlobal.TreePagexaml.DeepScanNodes);
					// The selection is set again after the refresh.
					EvmeraGlobal.TreePagexaml.DeepScanNodes.IsSelected = true;
				}
				// Hide keeps this instance and its fields alive, so the next opening shows the
				// same choices.
				EvmeraGlobal.advancefiltertab.Hide();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Copies the box into its field. The else branch covers both false and null. The handlers
		/// below follow the same pattern. The shared lists change only on Apply.
		/// </summary>
		private void Word_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				if (Word.IsChecked == true)
				{
					b_Word_checked = true;
				}
				else
				{
					b_Word_checked = false;
				}
			}
			catch
			{
			}
		}

		private void Excel_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				if (Excel.IsChecked == true)
				{
					b_Excel_checked = true;
				}
				else
				{
					b_Excel_checked = false;
				}
			}
			catch
			{
			}
		}

		private void Ppt_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				if (Ppt.IsChecked == true)
				{
					b_PPT_checked = true;
				}
				else
				{
					b_PPT_checked = false;
				}
			}
			catch
			{
			}
		}

		private void PDF_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				if (PDF.IsChecked == true)
				{
					b_PDF_checked = true;
				}
				else
				{
					b_PDF_checked = false;
				}
			}
			catch
			{
			}
		}

		private void Images_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				if (Images.IsChecked == true)
				{
					b_Images_checked = true;
				}
				else
				{
					b_Images_checked = false;
				}
			}
			catch
			{
			}
		}

		private void Audio_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				if (Audio.IsChecked == true)
				{
					b_Audio_checked = true;
				}
				else
				{
					b_Audio_checked = false;
				}
			}
			catch
			{
			}
		}

		private void Video_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				if (Video.IsChecked == true)
				{
					b_Video_checked = true;
				}
				else
				{
					b_Video_checked = false;
				}
			}
			catch
			{
			}
		}

		private void Email_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				if (Email.IsChecked == true)
				{
					b_Email_checked = true;
				}
				else
				{
					b_Email_checked = false;
					// Unchecking Email here also unchecks Email on the tree page.
					EvmeraGlobal.TreePagexaml.Email.IsChecked = false;
				}
			}
			catch
			{
			}
		}

		private void Others_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				if (Others.IsChecked == true)
				{
					b_Others_checked = true;
				}
				else
				{
					b_Others_checked = false;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// An indeterminate (null) box leaves both the range panel and the flag as they were.
		/// </summary>
		private void Range_Selected(object sender, RoutedEventArgs e)
		{
			try
			{
				if (RangeCheck.IsChecked == true)
				{
					StackRange.Visibility = Visibility.Visible;
					b_Range_checked = true;
				}
				else if (RangeCheck.IsChecked == false)
				{
					StackRange.Visibility = Visibility.Collapsed;
					b_Range_checked = false;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// As with the range box, a null state changes neither the panel nor the flag.
		/// </summary>
		private void CustomCheck_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				if (CustomCheck.IsChecked == true)
				{
					StackRangeOne.Visibility = Visibility.Visible;
					b_CustomDays_checked = true;
				}
				else if (CustomCheck.IsChecked == false)
				{
					StackRangeOne.Visibility = Visibility.Collapsed;
					b_CustomDays_checked = false;
				}
			}
			catch
			{
			}
		}

		private void OneGB_Checked_1(object sender, RoutedEventArgs e)
		{
			try
			{
				if (OneGB.IsChecked == true)
				{
					b_OneGb_checked = true;
				}
				else
				{
					b_OneGb_checked = false;
				}
			}
			catch
			{
			}
		}

		private void Today_Checked_1(object sender, RoutedEventArgs e)
		{
			try
			{
				if (Today.IsChecked == true)
				{
					b_Today_checked = true;
				}
				else
				{
					b_Today_checked = false;
				}
			}
			catch
			{
			}
		}

		private void Yesterday_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				if (Yesterday.IsChecked == true)
				{
					b_Yesterday_checked = true;
				}
				else
				{
					b_Yesterday_checked = false;
				}
			}
			catch
			{
			}
		}

		private void LastSvnDays_Checked_1(object sender, RoutedEventArgs e)
		{
			try
			{
				if (LastSvnDays.IsChecked == true)
				{
					b_LastSvnDays_checked = true;
				}
				else
				{
					b_LastSvnDays_checked = false;
				}
			}
			catch
			{
			}
		}

		private void LastOneMnth_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				if (LastOneMnth.IsChecked == true)
				{
					b_Onemnth_checked = true;
				}
				else
				{
					b_Onemnth_checked = false;
				}
			}
			catch
			{
			}
		}

		private void OneMb_Checked_1(object sender, RoutedEventArgs e)
		{
			try
			{
				if (OneMb.IsChecked == true)
				{
					b_Onemb_checked = true;
				}
				else
				{
					b_Onemb_checked = false;
				}
			}
			catch
			{
			}
		}

		private void HundMB_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				if (HundMB.IsChecked == true)
				{
					b_HundrMb_checked = true;
				}
				else
				{
					b_HundrMb_checked = false;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Resets the boxes and the fields. Fields are also set directly, because setting a box to
		/// the value it already has raises no Checked or Unchecked event. The shared lists are
		/// untouched until Apply.
		/// </summary>
		private void clear_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Word.IsChecked = false;
				Audio.IsChecked = false;
				Video.IsChecked = false;
				Excel.IsChecked = false;
				Ppt.IsChecked = false;
				PDF.IsChecked = false;
				Images.IsChecked = false;
				Email.IsChecked = false;
				Others.IsChecked = false;
				Today.IsChecked = false;
				Yesterday.IsChecked = false;
				LastSvnDays.IsChecked = false;
				LastOneMnth.IsChecked = false;
				CustomCheck.IsChecked = false;
				OneMb.IsChecked = false;
				HundMB.IsChecked = false;
				OneGB.IsChecked = false;
				RangeCheck.IsChecked = false;
				// After a clear, deleted and existing files are both shown.
				DeletedFiles.IsChecked = true;
				ExistingFiels.IsChecked = true;
				b_DeletedFIles_checked = true;
				b_ExistingFiles_checked = true;
				b_Word_checked = false;
				b_Excel_checked = false;
				b_PPT_checked = false;
				b_PDF_checked = false;
				b_Images_checked = false;
				b_Audio_checked = false;
				b_Video_checked = false;
				b_Email_checked = false;
				b_Others_checked = false;
				b_Today_checked = false;
				b_Yesterday_checked = false;
				b_LastSvnDays_checked = false;
				b_Onemnth_checked = false;
				b_CustomDays_checked = false;
				b_Onemb_checked = false;
				b_HundrMb_checked = false;
				b_OneGb_checked = false;
				b_Range_checked = false;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Unlike the other boxes, this one writes EvmeraGlobal.ShowDeletedFiles straight away,
		/// without waiting for Apply.
		/// </summary>
		private void DeletedFiles_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				if (DeletedFiles.IsChecked == true)
				{
					b_DeletedFIles_checked = true;
					EvmeraGlobal.ShowDeletedFiles = true;
				}
				else
				{
					b_DeletedFIles_checked = false;
					EvmeraGlobal.ShowDeletedFiles = false;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Writes EvmeraGlobal.ShowExistingFiles straight away, like the deleted-files box.
		/// </summary>
		private void ExistingFiels_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				if (ExistingFiels.IsChecked == true)
				{
					b_ExistingFiles_checked = true;
					EvmeraGlobal.ShowExistingFiles = true;
				}
				else
				{
					b_ExistingFiles_checked = false;
					EvmeraGlobal.ShowExistingFiles = false;
				}
			}
			catch
			{
			}
		}

		private void FromSize_Selected(object sender, RoutedEventArgs e)
		{
		}

		private void ToSize_Selected(object sender, RoutedEventArgs e)
		{
		}

		private void FromSize_Selected_1(object sender, RoutedEventArgs e)
		{
		}

		private void ToSize_Selected_1(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Discards unapplied changes by restoring the last snapshot. OldBoolValue must already
		/// hold 21 entries. This method has no catch, so a shorter list throws from the indexer.
		/// </summary>
		private void AF_Close(object sender, RoutedEventArgs e)
		{
			b_Images_checked = EvmeraGlobal.OldBoolValue[0];
			b_Audio_checked = EvmeraGlobal.OldBoolValue[1];
			b_Video_checked = EvmeraGlobal.OldBoolValue[2];
			b_Others_checked = EvmeraGlobal.OldBoolValue[3];
			b_Word_checked = EvmeraGlobal.OldBoolValue[4];
			b_Excel_checked = EvmeraGlobal.OldBoolValue[5];
			b_PPT_checked = EvmeraGlobal.OldBoolValue[6];
			b_PDF_checked = EvmeraGlobal.OldBoolValue[7];
			b_Document_checked = EvmeraGlobal.OldBoolValue[8];
			b_Email_checked = EvmeraGlobal.OldBoolValue[9];
			b_DeletedFIles_checked = EvmeraGlobal.OldBoolValue[10];
			b_ExistingFiles_checked = EvmeraGlobal.OldBoolValue[11];
			b_Today_checked = EvmeraGlobal.OldBoolValue[12];
			b_Yesterday_checked = EvmeraGlobal.OldBoolValue[13];
			b_Onemnth_checked = EvmeraGlobal.OldBoolValue[14];
			b_LastSvnDays_checked = EvmeraGlobal.OldBoolValue[15];
			b_CustomDays_checked = EvmeraGlobal.OldBoolValue[16];
			b_Onemb_checked = EvmeraGlobal.OldBoolValue[17];
			b_HundrMb_checked = EvmeraGlobal.OldBoolValue[18];
			b_OneGb_checked = EvmeraGlobal.OldBoolValue[19];
			b_Range_checked = EvmeraGlobal.OldBoolValue[20];
			// The shared lists are rebuilt in the same order that filterboolvalueUpdate and
			// apply_Click use.
			EvmeraGlobal.FilterBoolValue.Clear();
			EvmeraGlobal.FilterBoolValue.Add(b_Images_checked);
			EvmeraGlobal.FilterBoolValue.Add(b_Audio_checked);
			EvmeraGlobal.FilterBoolValue.Add(b_Video_checked);
			EvmeraGlobal.FilterBoolValue.Add(b_Others_checked);
			EvmeraGlobal.FilterBoolValue.Add(b_Word_checked);
			EvmeraGlobal.FilterBoolValue.Add(b_Excel_checked);
			EvmeraGlobal.FilterBoolValue.Add(b_PPT_checked);
			EvmeraGlobal.FilterBoolValue.Add(b_PDF_checked);
			EvmeraGlobal.FilterBoolValue.Add(b_Document_checked);
			EvmeraGlobal.FilterBoolValue.Add(b_Email_checked);
			EvmeraGlobal.FilterBoolValue.Add(b_DeletedFIles_checked);
			EvmeraGlobal.FilterBoolValue.Add(b_ExistingFiles_checked);
			EvmeraGlobal.DateFilters.Clear();
			EvmeraGlobal.DateFilters.Add(b_Today_checked);
			EvmeraGlobal.DateFilters.Add(b_Yesterday_checked);
			EvmeraGlobal.DateFilters.Add(b_Onemnth_checked);
			EvmeraGlobal.DateFilters.Add(b_LastSvnDays_checked);
			EvmeraGlobal.DateFilters.Add(b_CustomDays_checked);
			EvmeraGlobal.FilesizeFilter.Clear();
			EvmeraGlobal.FilesizeFilter.Add(b_Onemb_checked);
			EvmeraGlobal.FilesizeFilter.Add(b_HundrMb_checked);
			EvmeraGlobal.FilesizeFilter.Add(b_OneGb_checked);
			EvmeraGlobal.FilesizeFilter.Add(b_Range_checked);
			// The boxes are set after the fields. Any handler that fires writes back the same
			// value it receives.
			Word.IsChecked = b_Word_checked;
			Audio.IsChecked = b_Audio_checked;
			Video.IsChecked = b_Video_checked;
			Excel.IsChecked = b_Excel_checked;
			Ppt.IsChecked = b_PPT_checked;
			PDF.IsChecked = b_PDF_checked;
			Images.IsChecked = b_Images_checked;
			Email.IsChecked = b_Email_checked;
			Others.IsChecked = b_Others_checked;
			Today.IsChecked = b_Today_checked;
			Yesterday.IsChecked = b_Yesterday_checked;
			LastSvnDays.IsChecked = b_LastSvnDays_checked;
			LastOneMnth.IsChecked = b_Onemnth_checked;
			CustomCheck.IsChecked = b_CustomDays_checked;
			OneMb.IsChecked = b_Onemb_checked;
			HundMB.IsChecked = b_HundrMb_checked;
			OneGB.IsChecked = b_OneGb_checked;
			RangeCheck.IsChecked = b_Range_checked;
			DeletedFiles.IsChecked = b_DeletedFIles_checked;
			ExistingFiels.IsChecked = b_ExistingFiles_checked;
			Hide();
		}
	}
}
