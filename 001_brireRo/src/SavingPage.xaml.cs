/*
 * Handles the cancel button on the saving page through EvmeraGlobal state and TreePagexaml. When
 * bSaveStop is set it shows a modal "Abort_Saving" dialog; otherwise the cancel counts as
 * confirmed. A confirmed cancel either finishes the save on a worker thread or swaps the main
 * window to NoTreePage, then resets the saving view. A declined cancel resumes saving on a worker
 * thread.
 */
using brireRo.Dialogs;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace brireRo
{
    /// <summary>
    /// Interaction logic for SavingPage.xaml
    /// </summary>
    public partial class SavingPage : Page
    {
        public SavingPage()
        {
            InitializeComponent();
        }

        //Saving Page cancel button click event to show confirmation message
        private void SavingCancel_Click(object sender, RoutedEventArgs e)
        {

            if (EvmeraGlobal.bSaveStop)
            {
                EvmeraGlobal.BorderLogoDB = new brireRo.Dialogs.BorderLogo("Abort_Saving");
                EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
                // This method sets bMessageresult only in the else branch, so after this dialog it
                // is read as the dialog left it.
                EvmeraGlobal.BorderLogoDB.ShowDialog();
            }
            else
            {
                EvmeraGlobal.bMessageresult = true;
            }

            if (EvmeraGlobal.bMessageresult == true)
            {
                EvmeraGlobal.TreePagexaml.b_SavingCancel = true;

                // True when the scan-aborted banner is hidden or a save dialog is running.
                if (EvmeraGlobal.TreePagexaml.ScanAborted.Visibility != Visibility.Visible || EvmeraGlobal.bSaveDialogRunning)
                {
                    if (EvmeraGlobal.BorderLogoDB != null)
                    {
                        EvmeraGlobal.BorderLogoDB.Close();
                    }
                    // The worker thread keeps the UI thread responsive; a new Thread is a
                    // foreground thread by default.
                    Thread SaveCancelWorker = new Thread(() => EvmeraGlobal.TreePagexaml.CallSaveCompletedDB());
                    SaveCancelWorker.Start();
                }
                else
                {
                    EvmeraGlobal.mainWindow.TreePageFrame.Visibility = System.Windows.Visibility.Collapsed;
                    EvmeraGlobal.mainWindow.NoTreePage.Visibility = System.Windows.Visibility.Visible;
                }

                // The first part is the negation of the test above, so savingsucessfull runs on
                // the frame-swap branch, and also on the worker branch when LoadRecoverySession is
                // set.
                if (!(EvmeraGlobal.TreePagexaml.ScanAborted.Visibility != Visibility.Visible || EvmeraGlobal.bSaveDialogRunning) || EvmeraGlobal.LoadRecoverySession)
                {
                    EvmeraGlobal.TreePagexaml.savingsucessfull();
                }
                EvmeraGlobal.TreePagexaml.resetSavingView();
            }
            else
            {
                // Unlike the confirmed path, bSaveDialogRunning is not consulted here, so with
                // ScanAborted visible nothing resumes.
                if (EvmeraGlobal.TreePagexaml.ScanAborted.Visibility != Visibility.Visible)
                {
                    if (EvmeraGlobal.BorderLogoDB != null)
                    {
                        EvmeraGlobal.BorderLogoDB.Close();
                    }
                    Thread SaveCancelWorker = new Thread(() => EvmeraGlobal.TreePagexaml.CallSaveDB());
                    SaveCancelWorker.Start();
                }
            }
        }


    }
}
