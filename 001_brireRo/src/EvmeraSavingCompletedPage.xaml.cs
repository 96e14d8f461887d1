/*
 * Shows the page reached once saving ends and handles its three buttons, with all shared state
 * kept in static EvmeraGlobal fields. Going back clears the saving state, swaps the main window's
 * frames and drops this page object. The support button reads a link from the "SUP" registry
 * value, trying the WOW6432Node key only when the first key is missing and falling back to
 * EvmeraGlobal.OpenLink. Opening the file first checks that the drive of SavingPath still exists
 * and shows a modal warning instead of launching when it does not.
 */
using brireRo.Dialogs;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Windows;
using System.Windows.Controls;


namespace brireRo
{
    /// <summary>
    /// Interaction logic for EvmeraSavingCompletedPage.xaml
    /// </summary>
    public partial class EvmeraSavingCompletedPage : Page
    {
        

        //Constructor
        public EvmeraSavingCompletedPage()
        {
            InitializeComponent();
        }


        //Event to go back from the saving completed page to the start view
        private void Go_Back_Click(object sender, RoutedEventArgs e)
        {
            // SavingPath is emptied so OpenFile_Click skips its drive check on a later click.
            EvmeraGlobal.SavingPath = "";
            EvmeraGlobal.bSaveTwo = false;
            // OpenRecoverySession is re-enabled only outside a loaded recovery session.
            if (!EvmeraGlobal.LoadRecoverySession)
                EvmeraGlobal.mainWindow.OpenRecoverySession.IsEnabled = true;

            EvmeraGlobal.mainWindow.NoTreePage.Visibility = System.Windows.Visibility.Collapsed;
            EvmeraGlobal.mainWindow.TreePageFrame.Visibility = System.Windows.Visibility.Visible;
            // Dropping the global reference lets this page be collected; the first Collect queues
            // finalizers, WaitForPendingFinalizers runs them, and the second Collect reclaims what
            // they released.
            EvmeraGlobal.SavingCompletedPageObj = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }


        private void Contact_Support_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // OpenSubKey returns null when the key is absent, which sends control to the
                // WOW6432Node path below.
                using ( RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Evmera Software\\Evmera Data Recovery Software [Windows]\\303") )
                {
                    if (key != null)
                    {
                        // Check if SUP key exist in Registry
                        {
                            // Get Value of support link
                            Object o = key.GetValue("SUP");
                            // GetValue returns null when "SUP" is absent, so the link from
                            // OpenLink is used instead.
                            if (o != null)
                            {
                                // Open support link
                                Process.Start(o as string);
                            }
                            else
                            {
                                EvmeraGlobal.OpenLink("IDS_SUPPORT");
                            }
                        }
                    }
                    else
                    {
                        // This key is tried only after the first lookup found nothing, and
                        // OpenLink covers the case where neither key exists.
                        using ( RegistryKey in32key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Evmera Software\\Evmera Data Recovery Software [Windows]\\303") )
                        {
                            if (in32key != null)
                            {
                                // Check if SUP key exist in Registry
                                {
                                    // Get Value of support link
                                    Object o = in32key.GetValue("SUP");
                                    if (o != null)
                                    {
                                        // Open support link
                                        Process.Start(o as string);
                                    }
                                    else
                                    {
                                        EvmeraGlobal.OpenLink("IDS_SUPPORT");
                                    }
                                }
                            }
                            else
                            {
                                EvmeraGlobal.OpenLink("IDS_SUPPORT");
                            }

                        }
                    }
                }
                
            }
            catch (Exception)
            {
                // Any exception from reading the registry or starting the process ends here, so
                // the button still falls back to OpenLink.
                EvmeraGlobal.OpenLink("IDS_SUPPORT");
            }
        }

        //Event to Open Saving Path
        private void OpenFile_Click(object sender, RoutedEventArgs e)
        {
            if (EvmeraGlobal.SavingPath != "")
            {
                // Substring(0, 2) keeps the drive part, so "E:\Recovered" is checked as "E:"; the
                // check is skipped when TreePagexaml is null.
                if (!Directory.Exists(EvmeraGlobal.SavingPath.Substring(0, 2)) && EvmeraGlobal.TreePagexaml != null)
                {
                    // Any BorderLogo or please-wait dialog still open is closed before the new
                    // modal one is shown, and pleasewaitDialog is nulled so no later code reuses
                    // the closed window.
                    if (EvmeraGlobal.BorderLogoDB != null)
                        EvmeraGlobal.BorderLogoDB.Close();
                    if (EvmeraGlobal.pleasewaitDialog != null)
                    {
                        EvmeraGlobal.pleasewaitDialog.Close();
                        EvmeraGlobal.pleasewaitDialog = null;
                    }
                    EvmeraGlobal.BorderLogoDB = new brireRo.Dialogs.BorderLogo("Not_Accessible_Destination");
                    EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                    // ShowDialog blocks until the warning closes, and the return keeps the missing
                    // path from being launched.
                    EvmeraGlobal.BorderLogoDB.ShowDialog();
                    return;
                }
            }

            // Reached when the drive exists, when SavingPath is empty, or when TreePagexaml is
            // null.
            Process.Start(EvmeraGlobal.SavingPath ); 
        }
    }
}
