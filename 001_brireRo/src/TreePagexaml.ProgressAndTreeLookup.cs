/*
 * Shows deep-scan progress and remaining-time estimates, and finds and updates nodes in the
 * quick-scan and deep-scan trees. A timer handler reads the shared Scan sector counters and turns
 * them into a percentage, a ring angle, taskbar progress and margins on this page and on the
 * scanning page. Two worker loops wait on the global flags bCurSecequal and bCurSecequalSave, time
 * each step between them and multiply that time by the work left. The tree helpers search
 * recursively by dwSelfNum and use the GotNode field as a shared found-signal, so a caller has to
 * clear it before a search. The refer methods keep at most one current node, either deep or quick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using brireRo.Dialogs;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Management;

namespace brireRo
{
	public partial class TreePagexaml
	{
		#region other component
        /// <summary>
        /// Timer tick for the deep scan. It stops both timers when the scan closes, aborts or
        /// finishes, or when the last tick already reached 100. Otherwise it works out the
        /// percentage of sectors done and, only when that percentage has risen, redraws every
        /// progress display. Any exception is swallowed, so a failing tick leaves the displays as
        /// they were.
        /// </summary>
        public void percentageshowingDeepScan(object sender, EventArgs e)
		{
			try
			{
				// Closing the window or pressing Home stops both timers and sets bStopDAT before
				// any counter is read. The abort/completed check below does the same.
				if (Scan.g_bCloseWindow || EvmeraGlobal.HomeButtonClicked)
				{
					bStopDAT = true;
					dt.Stop();
					PercentageDeepTimer.Stop();
					return;
				}
				if (EvmeraGlobal.bAbortScan || EvmeraGlobal.bDeepCompleted)
				{
					bStopDAT = true;
					dt.Stop();
                    PercentageDeepTimer.Stop();
					return;
				}
				// perdeep still holds the value from the previous tick. A rounded 100 from that
				// tick fills the ring and taskbar and ends the timers here.
				if (perdeep >= 100)
				{
                    if (EvmeraGlobal.ScanningPageObj != null)
                    {
                        EvmeraGlobal.ScanningPageObj.ScanningPageProgress.EndAngle = 360;
                    }
                    TreePageProgress.EndAngle = 360;
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        EvmeraGlobal.mainWindow.TaskBarProgress.ProgressValue = 1;
                    });
                    bStopDAT = true;
					dt.Stop();
                    PercentageDeepTimer.Stop();
					return;
				}
				// The total is fetched lazily. If GetTotalSectors still returns zero, no
				// percentage is computed and perdeep keeps its earlier value.
				if (Scan.b_TotalSectorSize == 0)
				{
					Scan.b_TotalSectorSize = Scan.GetTotalSectors();
				}
				if (Scan.b_TotalSectorSize != 0)
				{
					// The buffer thread is restarted on every tick while no sector has been
					// counted. Any thread already running is aborted first, so only one runs at a
					// time.
					if (Scan.b_CurrentSecotrsize == 0)
					{
						if (EvmeraGlobal.Scanningbufferthread != null)
						{
							EvmeraGlobal.Scanningbufferthread.Abort();
							EvmeraGlobal.Scanningbufferthread = null;
						}
						EvmeraGlobal.Scanningbufferthread = new Thread(() => Scan.ScanningbufferCallback());
						EvmeraGlobal.Scanningbufferthread.Start();
					}
					// Example: 3,000,000 of 12,000,000 sectors gives 25.0, so perdeep is 25.
					// Convert.ToInt16 rounds to the nearest integer and sends halves to even, so
					// 24.5 becomes 24 and 25.5 becomes 26.
					percentageVdeep = ((double)Scan.b_CurrentSecotrsize / (double)Scan.b_TotalSectorSize) * 100;
					perdeep = Convert.ToInt16(percentageVdeep);
				}
				// Displays are touched only when the whole percentage goes up. A tick that repeats
				// or lowers the value changes nothing on screen.
				if (perdeep != oldPerdeep && perdeep > oldPerdeep)
				{
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (EvmeraGlobal.ScanningPageObj != null)
                        {
                            EvmeraGlobal.ScanningPageObj.Scan_in_Progress_Text.Content = "Scanning in progress, please wait...";
                        }
                        ScanNameLabel.Visibility = Visibility.Visible;
						WaitLabel.Visibility = Visibility.Hidden;
						if (!EvmeraGlobal.bAbortScan && !EvmeraGlobal.bDeepCompleted)
						{
							// The handler is removed before it is added, so the timer keeps one
							// ChangeProgressText handler however many percentage steps there are.
							EvmeraGlobal.TreePagexaml.ChangeText.Interval = TimeSpan.FromMinutes(5);
							EvmeraGlobal.TreePagexaml.ChangeText.Tick -= new EventHandler(EvmeraGlobal.TreePagexaml.ChangeProgressText);
							EvmeraGlobal.TreePagexaml.ChangeText.Tick += new EventHandler(EvmeraGlobal.TreePagexaml.ChangeProgressText);
							EvmeraGlobal.TreePagexaml.ChangeText.Start();
						}
						// With no sector count yet, a placeholder is shown: 0% for a
						// physical-drive scan, and 20% otherwise. That 20 matches the start of the
						// 20–99 range used below.
						if (Scan.b_TotalSectorSize == 0 || Scan.b_CurrentSecotrsize == 0)
						{
							oldPerdeep = perdeep;
							if (EvmeraGlobal.PhysicalDriveScan)
							{
								percentage.Text = "0%";
								percentageTB.Margin = new Thickness(10, 0, 0, 0);
								percentageTB1.Margin = new Thickness(10, 0, 0, 0);
                                if (EvmeraGlobal.ScanningPageObj != null)
                                {
                                    EvmeraGlobal.ScanningPageObj.Scanpercentage.Text = "0";
                                    EvmeraGlobal.ScanningPageObj.ScanpercentageTB.Margin = new Thickness(10, 0, 0, 0);
                                }
                            }
							else
							{
								percentage.Text = "20%";
                                if (EvmeraGlobal.ScanningPageObj != null)
                                    EvmeraGlobal.ScanningPageObj.Scanpercentage.Text = "20";
								percentageTB.Margin = new Thickness(5, 0, 0, 0);
								percentageTB1.Margin = new Thickness(16, 0, 0, 0);
							}
                            if (EvmeraGlobal.ScanningPageObj != null)
                            {
                                EvmeraGlobal.ScanningPageObj.Scanpercentage.FontWeight = FontWeights.Regular;
                                EvmeraGlobal.ScanningPageObj.Scanpercentage.FontSize = 20;
                                EvmeraGlobal.ScanningPageObj.Scanpercentage.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#c6c6c6");
                                // Margins depend on the digit count of the text so the number
                                // stays centred. Here the text can only be "0" or "20", so the
                                // "100" branch is not reached from this block.
                                if (EvmeraGlobal.ScanningPageObj.Scanpercentage.Text == "0")
                                {
                                    EvmeraGlobal.ScanningPageObj.ScanpercentageTB.Margin = new Thickness(10, 0, 0, 0);
                                    EvmeraGlobal.ScanningPageObj.ScanpercentageTB1.Margin = new Thickness(0, 0, 0, 0);
                                }
                                else if (EvmeraGlobal.ScanningPageObj.Scanpercentage.Text == "100")
                                {
                                    EvmeraGlobal.ScanningPageObj.ScanpercentageTB.Margin = new Thickness(0, 0, 0, 0);
                                    EvmeraGlobal.ScanningPageObj.ScanpercentageTB1.Margin = new Thickness(11, 0, 0, 0);
                                }
                                else
                                {
                                    EvmeraGlobal.ScanningPageObj.ScanpercentageTB.Margin = new Thickness(7, 0, 0, 0);
                                    EvmeraGlobal.ScanningPageObj.ScanpercentageTB1.Margin = new Thickness(8, 0, 0, 0);
                                }
                            }
                        }
						if (Scan.b_TotalSectorSize != 0 && percentageVdeep <= 100)
						{
							oldPerdeep = perdeep;
							if (EvmeraGlobal.PhysicalDriveScan)
							{
								tempperdeep = perdeep;
							}
							else
							{
								// When the scan is not of a physical drive, sector progress is
								// mapped onto 20–99. Example: perdeep 50 gives 50*80/100+20 = 60,
								// and perdeep 100 gives 100, which is capped to 99.
								tempperdeep = perdeep * 80 / 100 + 20;
								if (tempperdeep >= 100)
									tempperdeep = 99;
							}
							// The footprint is trimmed at every multiple of 5 below 85, then at
							// every whole step from 85 upward. Because this block runs only on a
							// rise, a jump past a multiple of 5 skips that trim.
							if (tempperdeep % 5 == 0 && tempperdeep < 85)
								Scan.MinimizeFootprint();
							else if (tempperdeep % 1 == 0 && tempperdeep >= 85)
								Scan.MinimizeFootprint();
                            if (EvmeraGlobal.ScanningPageObj != null)
                            {
                                // One percent is 3.6 degrees of the ring. Example: 60 gives an
                                // EndAngle of 216.
                                EvmeraGlobal.ScanningPageObj.ScanningPageProgress.EndAngle = tempperdeep * 3.6;
                            }
                            TreePageProgress.EndAngle = tempperdeep * 3.6;
                            // The taskbar progress is a fraction from 0 to 1.
                            EvmeraGlobal.mainWindow.TaskBarProgress.ProgressValue = tempperdeep / 100d;
							percentage.Text = tempperdeep.ToString() + "%";

							// Only a physical-drive scan can reach "100%" here, because the other
							// mapping stops at 99.
							if (percentage.Text == "100%")
							{
                                if (EvmeraGlobal.ScanningPageObj != null)
                                {
                                    EvmeraGlobal.ScanningPageObj.ScanningPageProgress.EndAngle = 360;
                                }
                                TreePageProgress.EndAngle = 360;
                                EvmeraGlobal.mainWindow.TaskBarProgress.ProgressValue = 1;
                            }
							if (EvmeraGlobal.ScanningPageObj != null)
							{
								EvmeraGlobal.ScanningPageObj.Scanpercentage.Text = tempperdeep.ToString();
								EvmeraGlobal.ScanningPageObj.Scanpercentage.FontWeight = FontWeights.Regular;
								EvmeraGlobal.ScanningPageObj.Scanpercentage.FontSize = 20;
								EvmeraGlobal.ScanningPageObj.Scanpercentage.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#c6c6c6");
							}
							// Single digits, 100, and everything between each get their own
							// margins, keeping the number centred on both pages.
							if (tempperdeep < 10)
							{
								percentageTB.Margin = new Thickness(10, 0, 0, 0);
								percentageTB1.Margin = new Thickness(10, 0, 0, 0);
								if (EvmeraGlobal.ScanningPageObj != null)
								{
									EvmeraGlobal.ScanningPageObj.ScanpercentageTB.Margin = new Thickness(10, 0, 0, 0);
									EvmeraGlobal.ScanningPageObj.ScanpercentageTB1.Margin = new Thickness(0, 0, 0, 0);
								}
							}
							else if (percentage.Text == "100%")
							{
                                if (EvmeraGlobal.ScanningPageObj != null)
                                {
                                    EvmeraGlobal.ScanningPageObj.ScanningPageProgress.EndAngle = 360;
                                }
                                TreePageProgress.EndAngle = 360;
                                EvmeraGlobal.mainWindow.TaskBarProgress.ProgressValue = 1;
                                percentageTB.Margin = new Thickness(-3, 0, 0, 0);
								percentageTB1.Margin = new Thickness(18, 0, 0, 0);
								if (EvmeraGlobal.ScanningPageObj != null)
								{
									EvmeraGlobal.ScanningPageObj.ScanpercentageTB.Margin = new Thickness(0, 0, 0, 0);
									EvmeraGlobal.ScanningPageObj.ScanpercentageTB1.Margin = new Thickness(11, 0, 0, 0);
								}
							}
							else
							{
								percentageTB.Margin = new Thickness(5, 0, 0, 0);
								percentageTB1.Margin = new Thickness(16, 0, 0, 0);
								if (EvmeraGlobal.ScanningPageObj != null)
								{
									EvmeraGlobal.ScanningPageObj.ScanpercentageTB.Margin = new Thickness(7, 0, 0, 0);
									EvmeraGlobal.ScanningPageObj.ScanpercentageTB1.Margin = new Thickness(8, 0, 0, 0);
								}
							}
						}
                    });
                }
				// A raw ratio of 100 or more finishes the progress on this same tick, without
				// waiting for the perdeep check at the top of the next tick.
				if (percentageVdeep >= 100)
				{
                    if (EvmeraGlobal.ScanningPageObj != null)
                    {
                        EvmeraGlobal.ScanningPageObj.ScanningPageProgress.EndAngle = 360;
                    }
                    TreePageProgress.EndAngle = 360;
                    EvmeraGlobal.mainWindow.TaskBarProgress.ProgressValue = 1;
                    bStopDAT = true;
					dt.Stop();
                    PercentageDeepTimer.Stop();
				}
			}
			catch (Exception)
			{
			}
		}
        /// <summary>
        /// Raises bCurSecequal each time the sector count has grown by one whole unit since the
        /// last raise. TimeshowingRemaining uses that flag to time one step. Counts of 500 or less
        /// never raise it.
        /// </summary>
        public void CalculationRemaining()
		{
			if (Scan.b_CurrentSecotrsize > 500UL)
			{
				try
				{
					// Up to 9999 sectors, the unit is one sector. From 10000 upward, the unit is a
					// block of 200000 sectors. Example: 400000 sectors gives 2.0.
					if (Convert.ToDouble(Scan.b_CurrentSecotrsize) < 10000.0)
						EvmeraGlobal.nTempCalculate = Convert.ToDouble(Scan.b_CurrentSecotrsize);
					else
						EvmeraGlobal.nTempCalculate = Convert.ToDouble(Scan.b_CurrentSecotrsize) / 200000.0;
					// The unit value drops when the raw count gives way to blocks past 10000, so
					// the steps are then counted from the lower value.
					if (EvmeraGlobal.nTempOldCalculate > EvmeraGlobal.nTempCalculate)
						EvmeraGlobal.nTempOldCalculate = EvmeraGlobal.nTempCalculate;
					// Example: old 1.0 and current 2.0 gives 1.0 + 1.0 <= 2.0, so old becomes 2.0
					// and the flag is raised. With 600 sectors against an old value of 0, the flag
					// is also raised.
					if (EvmeraGlobal.nTempOldCalculate + 1.0 <= EvmeraGlobal.nTempCalculate)
					{
						EvmeraGlobal.nTempOldCalculate = EvmeraGlobal.nTempCalculate;
						EvmeraGlobal.bCurSecequal = true;
					}
				}
				catch (Exception)
				{
				}
			}
		}

        /// <summary>
        /// This runs on a worker thread and loops once per measured step until the scan ends. It
        /// times how long one 200000-sector step takes and multiplies that by the number of steps
        /// left.
        /// </summary>
        public void TimeshowingRemaining()
		{
			try
			{
				// Runs until the sector count reaches the total (or one short of it), or until the
				// scan is aborted or completed. While the total is zero, it only sleeps 10 ms and
				// rechecks those exits.
				for (; ; )
				{
					Thread.Sleep(10);
					if (Scan.b_TotalSectorSize != 0)
					{
						// SectorStarttime and SectorEndtime are fields. TimeshowingRemainingSave
						// also reads them.
						SectorStarttime = DateTime.Now;
						// Polls CalculationRemaining once a second until a step completes. The
						// poll also ends when the scan stops or the count reaches the total.
						while (!EvmeraGlobal.bCurSecequal)
						{
							CalculationRemaining();
							if (EvmeraGlobal.bCurSecequal)
							{
								break;
							}
							if (EvmeraGlobal.bAbortScan || EvmeraGlobal.bDeepCompleted)
							{
								break;
							}
							// The count may end equal to the total or one below it. Both count as
							// finished here and in the exit check below.
							if ((Scan.b_TotalSectorSize == Scan.b_CurrentSecotrsize || Scan.b_TotalSectorSize == Scan.b_CurrentSecotrsize + 1UL) 
								&& Scan.b_TotalSectorSize != 0)
							{
								break;
							}
							Thread.Sleep(1000);
						}
						// The flag is cleared so the next pass times a fresh step.
						EvmeraGlobal.bCurSecequal = false;
						SectorEndtime = DateTime.Now;
						Sectortimegap = (SectorEndtime - SectorStarttime);
						// The gap is taken in whole seconds of its total length. A gap under one
						// second, or one more than a second longer than the last gap, is replaced
						// with the previous gap so the estimate does not jump.
						if ((int)Sectortimegap.TotalSeconds < 1 || ((int)OldSectortimegap.TotalSeconds != 0 && (int)Sectortimegap.TotalSeconds > (int)OldSectortimegap.TotalSeconds + 1))
						{
							temprtRemain = OldSectortimegap;
							Sectortimegap = OldSectortimegap;
						}
						// With no sector counted, totSecRemain keeps its previous value, and
						// OldSectortimegap is not updated.
						if (Scan.b_CurrentSecotrsize != 0UL)
						{
							if ((int)Sectortimegap.TotalSeconds != 0)
							{
                                // Remaining time is the steps left times seconds per step.
                                // Example: total 10,000,000, current 2,000,000 and a 3 s gap give
                                // 8,000,000/200000 = 40 steps, times 3, which is 120 s and shows
                                // 00:02:00.
                                totSecRemain = (Convert.ToDouble(Scan.b_TotalSectorSize) - Convert.ToDouble(Scan.b_CurrentSecotrsize)) / 200000.0 * (int)Sectortimegap.TotalSeconds;
                            }
							else
							{
                                // A zero-second gap falls back to one second per step, and the gap
                                // is set back to the value saved by the smoothing check.
                                totSecRemain = (Convert.ToDouble(Scan.b_TotalSectorSize) - Convert.ToDouble(Scan.b_CurrentSecotrsize)) / 200000.0 * 1;
                                Sectortimegap = temprtRemain;
							}
							OldSectortimegap = Sectortimegap;
						}
						timertRemain = TimeSpan.FromSeconds(totSecRemain);
						System.Windows.Application.Current.Dispatcher.Invoke(() =>
						{
							// The hours are the total hours, so an estimate of a day or more keeps
							// its days, e.g. 26:00:00.
							RemainingTime.Text = ((int)timertRemain.TotalHours).ToString("00") + timertRemain.ToString("\\:mm\\:ss");
                            if (EvmeraGlobal.ScanningPageObj != null)
                                EvmeraGlobal.ScanningPageObj.ScanningRemainingTime.Text = ((int)timertRemain.TotalHours).ToString("00") + timertRemain.ToString("\\:mm\\:ss");
                        });
					}
					// Completion writes 00:00:00 to both pages and ends the thread.
					if ((Scan.b_TotalSectorSize == Scan.b_CurrentSecotrsize || 
						 Scan.b_TotalSectorSize == Scan.b_CurrentSecotrsize + 1UL) && Scan.b_TotalSectorSize != 0)
					{
						System.Windows.Application.Current.Dispatcher.Invoke(() =>
						{
							RemainingTime.Text = "00:00:00";
                            if (EvmeraGlobal.ScanningPageObj != null)
                                EvmeraGlobal.ScanningPageObj.ScanningRemainingTime.Text = "00:00:00";
                        });
						return;
					}
					// An aborted or completed scan also shows 00:00:00 and ends the thread.
					if (EvmeraGlobal.bAbortScan || EvmeraGlobal.bDeepCompleted)
					{
						System.Windows.Application.Current.Dispatcher.Invoke(() =>
						{
							RemainingTime.Text = "00:00:00";
                            if (EvmeraGlobal.ScanningPageObj != null)
                                EvmeraGlobal.ScanningPageObj.ScanningRemainingTime.Text = "00:00:00";
                        });
						return;
					}
				}
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Worker loop for the time left while saving. Each time bCurSecequalSave is raised, it
		/// times the step from SectorStarttime to SectorEndtime and multiplies it by the mebibytes
		/// still to save. The result goes to the save dialog. The loop ends only when
		/// SelectedFilesSize reads zero.
		/// </summary>
		public void TimeshowingRemainingSave()
		{
			try
			{
				double reming = 0.0;
				TimeSpan timerrt = new TimeSpan(0, 0, 0);
				TimeSpan temprt = new TimeSpan(0, 0, 0);
				string strrt = "";
				// The initial 100 ms pause is the only delay before SelectedFilesSize is first
				// read.
				Thread.Sleep(100);
				for (; ; )
				{
					if (Scan.SelectedFilesSize != 0UL)
					{
						// Polls every 50 ms. The timestamps must already be stored when the flag
						// is raised, because they are read right after this wait.
						while (!EvmeraGlobal.bCurSecequalSave)
						{
							Thread.Sleep(50);
						}
						EvmeraGlobal.bCurSecequalSave = false;
						// This uses the same smoothing as the scan estimate: a gap under one
						// second, or one more than a second above the last gap, is replaced by the
						// last gap.
						SectortimegapSave = (SectorEndtime - SectorStarttime);
						if ((int)SectortimegapSave.TotalSeconds < 1 || ((int)OldSectortimegapSave.TotalSeconds != 0 && (int)SectortimegapSave.TotalSeconds > (int)OldSectortimegapSave.TotalSeconds + 1))
						{
							temprt = OldSectortimegapSave;
							SectortimegapSave = OldSectortimegapSave;
						}
						if (EvmeraGlobal.CurrentSaveSize != 0UL)
						{
							// Each step stands for one MiB (1048576 bytes). Example: 100 MiB left
							// and a 2 s gap give 200 s, which shows 00:03:20. While
							// CurrentSaveSize is zero, reming keeps its last value, which starts
							// at 0.
							if ((int)SectortimegapSave.TotalSeconds != 0)
								reming = (Convert.ToDouble(Scan.SelectedFilesSize) - Convert.ToDouble(EvmeraGlobal.CurrentSaveSize)) / 1048576.0 * (int)SectortimegapSave.TotalSeconds;
							else
							{
								reming = (Convert.ToDouble(Scan.SelectedFilesSize) - Convert.ToDouble(EvmeraGlobal.CurrentSaveSize)) / 1048576.0 * 1;
								SectortimegapSave = temprt;
							}
							OldSectortimegapSave = SectortimegapSave;
						}
						// Total hours are used so an estimate of a day or more keeps its days,
						// e.g. 26:00:00.
						timerrt = TimeSpan.FromSeconds(reming);
						strrt = ((int)timerrt.TotalHours).ToString("00") + timerrt.ToString("\\:mm\\:ss");
						System.Windows.Application.Current.Dispatcher.Invoke(() =>
						{
							// The text is pushed only while the save dialog is flagged as running.
							// Otherwise the estimate is computed and dropped.
							if (EvmeraGlobal.bSaveDialogRunning)
							{
								EvmeraGlobal.BorderLogoDBSaving.SaveRemainingTextChange(strrt);
							}
						});
					}
					else
					{
						// Both paths break, so a zero SelectedFilesSize always ends the loop.
						if (Scan.SelectedFilesSize == EvmeraGlobal.CurrentSaveSize)
						{
							break;
						}
						break;
					}
				}
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Shows the selected count and formatted size, e.g. "12 files (3.4MB)" in whatever form
		/// FormatBytes returns. A zero count shows "0 files (0B)" whatever the size reads, though
		/// FormatBytes is still called first.
		/// </summary>
		public void SelectedFilesize()
		{
			try
			{
				string localsF = Scan.SelectedFileCount.ToString() + " files (" + FormatBytes(Scan.SelectedFilesSize) + ")";
				if (Scan.SelectedFileCount != 0UL)
				{
					SelectedFiles.Text = localsF;
				}
				else
				{
					SelectedFiles.Text = "0 files (0B)";
				}
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Switches the page to its final state on the UI thread. A stop by the user shows the
		/// aborted image. A normal end shows the completed image and, once, the completion dialog.
		/// When Back or Close was used, neither branch runs and the page is left unchanged.
		/// </summary>
		public void stopgiff()
		{
			try
			{
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    // A user stop counts only when Back and Close were not used. The return leaves
                    // the lambda and skips the completed branch.
                    if (EvmeraGlobal.StopClick == true && EvmeraGlobal.BackClick == false && EvmeraGlobal.CloseApplication == false)
                    {
                        this.Tree_Tooltip.Visibility = Visibility.Hidden;
                        ScanName.Text = "Deep Scan aborted";
                        Play.Visibility = Visibility.Collapsed;
                        Pause.Visibility = Visibility.Collapsed;
                        Stop.Visibility = Visibility.Collapsed;
                        percentageLabel.Visibility = Visibility.Hidden;
                        percentageLabel1.Visibility = Visibility.Hidden;
                        BitmapImage bi = new BitmapImage();
                        bi.BeginInit();
                        bi.UriSource = new Uri("pack://application:,,,/Images/Scan aborted.png");
                        // OnLoad reads the image fully during EndInit, so the bitmap keeps no hold
                        // on the resource stream afterwards.
                        bi.CacheOption = BitmapCacheOption.OnLoad;
                        bi.EndInit();
                        ScanAborted.Source = bi;
                        ScanAborted.Visibility = Visibility.Visible;
                        EvmeraGlobal.TreePagexaml.OuterEllipse.Visibility = Visibility.Hidden;
                        EvmeraGlobal.TreePagexaml.TreePageProgress.Visibility = Visibility.Hidden;
                        return;
                    }
                    // Completion requires no stop, no abort, and neither Back nor Close.
                    if (!EvmeraGlobal.StopClick && !EvmeraGlobal.bAbortScan && EvmeraGlobal.BackClick == false && EvmeraGlobal.CloseApplication == false)
                    {
                        this.Tree_Tooltip.Visibility = Visibility.Hidden;
                        if (ScanName.Text != "Deep Scan completed")
                        {
                            ScanName.Text = "Deep Scan completed";
                        }
                        EvmeraGlobal.TreeViewPageVisible = true;
                        Play.Visibility = Visibility.Collapsed;
                        Pause.Visibility = Visibility.Collapsed;
                        Stop.Visibility = Visibility.Collapsed;
                        TreeViewD.DeepClock.Visibility = Visibility.Hidden;
                        TreeViewD.DeepTick.Visibility = Visibility.Visible;
                        percentageLabel.Visibility = Visibility.Hidden;
                        percentageLabel1.Visibility = Visibility.Hidden;
                        BitmapImage bi = new BitmapImage();
                        bi.BeginInit();
                        bi.UriSource = new Uri("pack://application:,,,/Images/Scan Completed.png");
                        bi.CacheOption = BitmapCacheOption.OnLoad;
                        bi.EndInit();
                        ScanAborted.Source = bi;
                        ScanAborted.Visibility = Visibility.Visible;
                        EvmeraGlobal.TreePagexaml.OuterEllipse.Visibility = Visibility.Hidden;
                        EvmeraGlobal.TreePagexaml.TreePageProgress.Visibility = Visibility.Hidden;
                        // The dialog is skipped if the completion message is already showing.
                        // ShowDialog is modal, so the thread that called stopgiff waits inside
                        // Invoke until the dialog closes.
                        if (EvmeraGlobal.szMessage != "Deep_Completed")
                        {
                            EvmeraGlobal.BorderLogoDB = new BorderLogo("Deep_Completed");
                            EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                            EvmeraGlobal.BorderLogoDB.ShowDialog();
                        }
                    }
                });
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Passes each top-level quick-scan node to DriveQuickscanNodeAdding in index order. An
		/// empty collection adds nothing.
		/// </summary>
		public void DriveListQuickScanNodes(ObservableCollection<EvmeraPersonViewModel> QuickScanNodes)
		{
			try
			{
				int total = QuickScanNodes.Count<EvmeraPersonViewModel>();
				if (total > 0)
				{
					for (int i = 0; i < total; i++)
					{
						DriveQuickscanNodeAdding(QuickScanNodes[i]);
					}
				}
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Rebuilds people as flat copies of Temp's direct children. No await is present, so the
		/// whole body runs synchronously on the calling thread. The list is locked while it is
		/// cleared and refilled.
		/// </summary>
		public async void addingQuickScanchildren(EvmeraPersonViewModel Temp, List<EvmeraPerson> people)
		{
			try
			{
				lock (people)
				{
					int length = Temp._children.Count;
					people.Clear();
					// An empty child list leaves people cleared.
					if (length <= 0)
					{
						return;
					}
					for (int i = 0; i <= length - 1; i++)
					{
						EvmeraPerson peopletemp = new EvmeraPerson();
						peopletemp.Name = Temp._children[i].Name;
						peopletemp.IsChecked = Temp._children[i].IsChecked;
						peopletemp.ullSize = Temp._children[i].ullSize;
						peopletemp.dwSelfNum = Temp._children[i].dwSelfNum;
						peopletemp.dwParentNum = Temp._children[i].dwParentNum;
						peopletemp.ModifiedDate = Temp._children[i].ModifiedDate;
						// Identity 1 marks these copies as quick-scan entries; addingchildren uses
						// 2 for deep-scan ones.
						peopletemp.identity = 1;
						peopletemp.path = Temp._children[i].path;
						people.Add(peopletemp);
						// A child of size zero with status 2 or 3 sets the GlobalFiles flag.
						// Nothing here sets it back to false.
						if (Temp._children[i].ullSize == 0UL && (Temp._children[i].bStatus == 2 || Temp._children[i].bStatus == 3))
						{
							EvmeraGlobal.GlobalFiles = true;
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Deep-scan form of addingQuickScanchildren. It also copies Count and SystemIcon and
		/// stamps Identity 2.
		/// </summary>
		public async void addingchildren(DeepScanViewModel Temp, List<DeepScanNodes> people)
		{
			try
			{
				lock (people)
				{
					int length = Temp._ChildrenDeep.Count;
					people.Clear();
					if (length > 0)
					{
						for (int i = 0; i <= length - 1; i++)
						{
							DeepScanNodes peopletemp = new DeepScanNodes();
							peopletemp.Name = Temp._ChildrenDeep[i].Name;
							peopletemp.IsChecked = Temp._ChildrenDeep[i].IsChecked;
							peopletemp.ullSize = Temp._ChildrenDeep[i].ullSize;
							peopletemp.dwSelfNum = Temp._ChildrenDeep[i].dwSelfNum;
							peopletemp.dwParentNum = Temp._ChildrenDeep[i].dwParentNum;
							peopletemp.Count = Temp._ChildrenDeep[i].Count;
							peopletemp.Identity = 2;
							peopletemp.ModifiedDate = Temp._ChildrenDeep[i].ModifiedDate;
							peopletemp.path = Temp._ChildrenDeep[i].path;
							peopletemp.SystemIcon = Temp._ChildrenDeep[i].SystemIcon;
							// Each Add is sent to the UI thread, and the calling thread waits for
							// it while still holding the lock on people.
							System.Windows.Application.Current.Dispatcher.Invoke(() =>
							{
								people.Add(peopletemp);
							});
							if (Temp._ChildrenDeep[i].ullSize == 0UL && (Temp._ChildrenDeep[i].bStatus == 2 || Temp._ChildrenDeep[i].bStatus == 3))
							{
								EvmeraGlobal.GlobalFiles = true;
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Depth-first search by dwSelfNum that copies person.IsChecked onto the matching node.
		/// Success is reported only through GotNode, which the caller must clear beforehand. The
		/// return value is always false.
		/// </summary>
		public bool CheckfromIndex(ObservableCollection<EvmeraPersonViewModel> Temp, EvmeraPerson person)
		{
			try
			{
				foreach (EvmeraPersonViewModel rikvrdatatree2 in Temp)
				{
					if (rikvrdatatree2.dwSelfNum == person.dwSelfNum)
					{
						rikvrdatatree2.IsChecked = person.IsChecked;
						GotNode = true;
						break;
					}
					// GotNode is tested after the match test. After a match deeper down, the next
					// sibling is still compared once before the loop breaks.
					if (GotNode)
					{
						break;
					}
					if (rikvrdatatree2._children != null)
					{
						// The recursive result is ignored. A match inside this subtree stops the
						// loop through GotNode on the next iteration.
						CheckfromIndex(rikvrdatatree2._children, person);
					}
				}
			}
			catch (Exception)
			{
			}
			return false;
		}
		/// <summary>
		/// Finds the node with the same dwSelfNum and CurrentAddress, then selects and expands it.
		/// It returns true only when the match is in Temp itself; a match deeper down returns false
		/// at this level and shows only through GotNode.
		/// </summary>
		public bool IsselectedFromIndex(ObservableCollection<EvmeraPersonViewModel> Temp, EvmeraPerson person)
		{
			try
			{
				lock (Temp)
				{
					{
						// Each level locks its own collection and walks a snapshot copy, so
						// changes to the collection during the walk do not break the enumeration.
						// Monitor locks are reentrant, so nested calls on the same thread do not
						// block.
						foreach (EvmeraPersonViewModel rikvrdatatree2 in Temp.ToList<EvmeraPersonViewModel>())
						{
							if ((rikvrdatatree2.dwSelfNum == person.dwSelfNum) && (rikvrdatatree2.CurrentAddress == person.CurrentAddress))
							{
								rikvrdatatree2.IsSelected = true;
								rikvrdatatree2.IsExpanded = true;
								GotNode = true;
								return true;
							}
							if (GotNode)
							{
								break;
							}
							if (rikvrdatatree2._children != null)
							{
								IsselectedFromIndex(rikvrdatatree2._children, person);
							}
						}
						return false;
					}
				}
			}
			catch (Exception)
			{
			}
			return false;
		}
		/// <summary>
		/// Like IsselectedFromIndex, but the match is expanded only if no node from it up to the
		/// root holds more than 9999 items.
		/// </summary>
		public bool IsselectedFromIndexLocate(ObservableCollection<EvmeraPersonViewModel> Temp, EvmeraPerson person)
		{
			try
			{
                bool folderTrue = false;
				lock (Temp)
				{
					{
						foreach (EvmeraPersonViewModel rikvrdatatree2 in Temp.ToList<EvmeraPersonViewModel>())
						{
							if ((rikvrdatatree2.dwSelfNum == person.dwSelfNum) && (rikvrdatatree2.CurrentAddress == person.CurrentAddress))
							{
								rikvrdatatree2.IsSelected = true;
								EvmeraPersonViewModel temprikvrtreeFolder = rikvrdatatree2;
								// The walk starts at the match itself and climbs Parent links
								// until a node whose CurrentAddress is IntPtr.Zero. That node ends
								// the walk and is not tested.
								while (temprikvrtreeFolder.CurrentAddress != IntPtr.Zero)
								{
									if (temprikvrtreeFolder.Count > 9999)
									{
										folderTrue = true;
										break;
									}
									temprikvrtreeFolder = temprikvrtreeFolder.Parent;
								}
								// Example: a match inside a folder whose Count is 12000 is
								// selected but stays collapsed.
								if (!folderTrue)
									rikvrdatatree2.IsExpanded = true;
								GotNode = true;
								return true;
							}
							if (GotNode)
							{
								break;
							}
							if (rikvrdatatree2._children != null)
							{
								IsselectedFromIndexLocate(rikvrdatatree2._children, person);
							}
						}
						return false;
					}
				}
			}
			catch (Exception)
			{
			}
			return false;
		}
		/// <summary>
		/// Deep-tree form of CheckfromIndex. It matches on dwSelfNum alone, signals only through
		/// GotNode and always returns false.
		/// </summary>
		public bool CheckfromIndexDeep(ObservableCollection<DeepScanViewModel> Temp, DeepScanNodes person)
		{
			try
			{
				foreach (DeepScanViewModel rikvrrProtemp in Temp)
				{
					if (rikvrrProtemp.dwSelfNum == person.dwSelfNum)
					{
						rikvrrProtemp.IsChecked = person.IsChecked;
						GotNode = true;
						break;
					}
					if (GotNode)
					{
						break;
					}
					if (rikvrrProtemp._ChildrenDeep != null)
					{
						CheckfromIndexDeep(rikvrrProtemp._ChildrenDeep, person);
					}
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// Deep-tree form of IsselectedFromIndex, without a lock or snapshot. It stops with break
		/// rather than return, so it returns false even on a direct match, and GotNode is the only
		/// result.
		/// </summary>
		public bool IsselectedFromIndexDeep(ObservableCollection<DeepScanViewModel> Temp, DeepScanNodes person)
		{
			try
			{
                foreach (DeepScanViewModel rikvrrProtemp in Temp)
				{
					if ((rikvrrProtemp.dwSelfNum == person.dwSelfNum) && (rikvrrProtemp.CurrentAddress == person.CurrentAddress))
					{
						rikvrrProtemp.IsSelected = true;
						rikvrrProtemp.IsExpanded = true;
						GotNode = true;
						break;
					}
					if (GotNode)
					{
						break;
					}
					if (rikvrrProtemp._ChildrenDeep != null)
					{
						IsselectedFromIndexDeep(rikvrrProtemp._ChildrenDeep, person);
					}
				}
			}
			catch (Exception)
			{
			}
			return false;
		}
		/// <summary>
		/// Deep-tree form of IsselectedFromIndexLocate. It has no lock or snapshot, always returns
		/// false and reports a match through GotNode.
		/// </summary>
		public bool IsselectedFromIndexLocateDeep(ObservableCollection<DeepScanViewModel> Temp, DeepScanNodes person)
		{
			try
			{
                bool folderTrue = false;
				foreach (DeepScanViewModel node in Temp)
				{
					if ((node.dwSelfNum == person.dwSelfNum) && (node.CurrentAddress == person.CurrentAddress))
					{
						node.IsSelected = true;
						DeepScanViewModel ancestor = node;
						// The same climb as the quick version: any ancestor, or the node itself,
						// with Count above 9999 keeps the match collapsed.
						while (ancestor.CurrentAddress != IntPtr.Zero)
						{
							if (ancestor.Count > 9999)
							{
								folderTrue = true;
								break;
							}
							ancestor = ancestor.Parent;
						}
						if (!folderTrue)
							node.IsExpanded = true;
						GotNode = true;
						break;
					}
					if (GotNode)
					{
						break;
					}
					if (node._ChildrenDeep != null)
					{
						IsselectedFromIndexLocateDeep(node._ChildrenDeep, person);
					}
				}
			}
			catch (Exception)
			{
			}
			return false;
		}
		/// <summary>
		/// Makes a deep-scan node the current reference and clears the quick-scan node. q_parent
		/// and q_ChildrenDeep keep their earlier values.
		/// </summary>
		public void Deeprefer(DeepScanNodes DeepScanNodesT, DeepScanViewModel parentT, ObservableCollection<DeepScanViewModel> _ChildrenDeepT)
		{
			try
			{
				q_DeepScanNodes = null;
				DeepScanNodes = DeepScanNodesT;
				parent = parentT;
				_ChildrenDeep = _ChildrenDeepT;
            }
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Makes a quick-scan node the current reference and clears the deep-scan node. parent and
		/// _ChildrenDeep keep their earlier values.
		/// </summary>
		public void Quickrefer(EvmeraPerson DeepScanNodesT, EvmeraPersonViewModel parentT, ObservableCollection<EvmeraPersonViewModel> _ChildrenDeepT)
		{
			try
			{
				DeepScanNodes = null;
				q_DeepScanNodes = DeepScanNodesT;
				q_parent = parentT;
				q_ChildrenDeep = _ChildrenDeepT;
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Selects the first node in the given collection whose dwSelfNum and Name both match. Only
		/// that one level is searched, with no recursion into children, and no match leaves every
		/// node unchanged.
		/// </summary>
		public void updateIsselectedQuick(EvmeraPerson DeepScanNodesT, ObservableCollection<EvmeraPersonViewModel> _ChildrenDeepT)
		{
			try
			{
				bool folderTrue = false;
				foreach (EvmeraPersonViewModel node in _ChildrenDeepT)
				{
					if ((node.dwSelfNum == DeepScanNodesT.dwSelfNum) && (node.Name == DeepScanNodesT.Name))
					{
						node.IsSelected = true;
						folderTrue = true;
						break;
					}
					if (folderTrue)
					{
						break;
					}
				}
			}
			catch (Exception)
			{
			}
		}
		#endregion
	}
}
