/*
 * Loads a saved recovery session into the tree page. LoadSessionTreePage runs off the UI thread
 * and sends each UI step through Dispatcher.Invoke. loadingsessions shows a please-wait dialog,
 * disables the main window and collapses ListviewPath. Either the no-disk path
 * (loadingsessionspleasewaitclose) or the ready path (loadingsessionsloadingready) closes that
 * dialog and restores the window and ListviewPath. Both share the dialog through
 * EvmeraGlobal.pleasewaitDialog.
 */
using System;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using brireRo.Dialogs;
using System.Windows.Interop;
using Microsoft.Expression.Shapes;
using Microsoft.Win32;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Menu = System.Windows.Controls.Menu;
using MenuItem = System.Windows.Controls.MenuItem;
using Image = System.Windows.Controls.Image;
using RadioButton = System.Windows.Controls.RadioButton;
using MessageBox = System.Windows.MessageBox;
using Label = System.Windows.Controls.Label;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
namespace brireRo
{
	/// <summary>
	/// Interaction logic for TreePagexaml.xaml
	/// </summary>
	public partial class TreePagexaml : Page
	{
		
		/// <summary>
		/// The dialog is modeless, so this returns at once; ListviewPath stays at zero width until
		/// a later step sets it back to NaN, meaning auto size.
		/// </summary>
		private void loadingsessions()
		{
			EvmeraGlobal.pleasewaitDialog = new PleaseWait("Loading_Recovery_Session");
			EvmeraGlobal.pleasewaitDialog.Owner = EvmeraGlobal.mainWindow;
			EvmeraGlobal.pleasewaitDialog.Show();
			EvmeraGlobal.mainWindow.IsEnabled = false;
			ListviewPath.Width = 0;
		}
		private void loadingsessionsui()
		{
			ScanName.Visibility = Visibility.Visible;
			ScanName.Text = "Loading recovery session...";
			FilesFoundStack.Visibility = Visibility.Visible;
		}

		private void loadingPathText()
		{
			PathDriveName.Text = TreeViewD.DriveNameText.Text;
		}

		private void loadingsessionspleasewaitclose()
		{
			if (EvmeraGlobal.pleasewaitDialog != null)
			{
				EvmeraGlobal.pleasewaitDialog.Close();
				EvmeraGlobal.pleasewaitDialog = null;
			}
			// Closes any earlier BorderLogo before the global reference is replaced, so only one
			// is held there.
			if(EvmeraGlobal.BorderLogoDB!=null)EvmeraGlobal.BorderLogoDB.Close();
			EvmeraGlobal.mainWindow.IsEnabled = true;
			ListviewPath.Width = Double.NaN;
			EvmeraGlobal.BorderLogoDB = new BorderLogo("Load_Session_No_Disk");
			EvmeraGlobal.BorderLogoDB.Owner = EvmeraGlobal.mainWindow;
			// ShowDialog blocks until the user dismisses the no-disk message, so the thread below
			// starts only after that.
			EvmeraGlobal.BorderLogoDB.ShowDialog();

			Thread callreturninggif = new Thread(()=>MainWindow.CallReturningGif());
			callreturninggif.Start();
		}

		/// <summary>
		/// Runs on its own thread once StartTreepage sees a loaded recovery session: the engine
		/// already holds the session that Scan.ReadRecoverySession read, so the quick-scan tree is
		/// built from its quick and deleted roots and the deep-scan tree from its deep root. A
		/// session with no scanned disk gives the no-disk message and returns home.
		/// </summary>
		public void LoadSessionTreePage()
		{
			try
			{
				// Dispatcher.Invoke is synchronous, so each UI step finishes before this
				// background thread goes on.
				System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => loadingsessionsui()));
				// An empty scanned path marks a session with no disk; this path also closes the
				// wait dialog and re-enables the window.
				if (Scan.GetScannedPath() == "")
				{
					System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => loadingsessionspleasewaitclose()));
					return;
				}
				EvmeraNODE QuickRoot = new EvmeraNODE();
				EvmeraNODE DeletedRoot = new EvmeraNODE();
				EvmeraNODE DeepRoot = new EvmeraNODE();
				// The roots are filled through ref parameters and stored in EvmeraGlobal before
				// setQuickscanStaticTree runs.
				Scan.GetQuickRootNode(ref QuickRoot);
				Scan.GetDeletedRootNode(ref DeletedRoot);
				EvmeraGlobal.Commontree = QuickRoot;
				EvmeraGlobal.DeletedTree = DeletedRoot;
				setQuickscanStaticTree();

				Scan.GetDeepRootNode(ref DeepRoot);
				// db is initialized only around building the deep-scan tree, and the temporary
				// root is cleared once it is wrapped in the DeepScanFamilyModel.
				db.initialize();
				ds_TemprootPerson = db.GetDeepScanTree(DeepRoot, null);
				db.Deinitialize();
				EvmeraGlobal.TreePagexaml._familyTreeDeepSCan = new DeepScanFamilyModel(ds_TemprootPerson);
				ds_TemprootPerson = null;
				CallFileCalculation();
				// One dispatcher call keeps the order: the drive view model is created before
				// loadingsessionsloadingready binds it to ListViewDriveSelection.
				System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
				{
					loadingPathText();
					// As ProcessStart does for a scan: all files shown, and the drive list's model.
					AllFiles.IsChecked = true;
					_driveSelectionViewModel = new DriveSelectionViewModel(new DriveSelectionNodes());
					loadingsessionsloadingready();
					// Only the drive view flag is set, so DriveSelectionview opens with the drive
					// list shown.
					EvmeraGlobal.DriveView = true;
					EvmeraGlobal.DeepScanView = false;
					EvmeraGlobal.QuickScanView = false;
					DriveSelectionview();
				}));
			}
			catch (Exception)
			{
			}
		}

		private void QuitScan()
		{
			StopScan();
		}
		/// <summary>
		/// Binds the second tree to the deep-scan model's _quickscan, closes the wait dialog, and
		/// replaces the progress visuals with the completed-scan image.
		/// </summary>
		private void loadingsessionsloadingready()
		{
			TreeViewD.Secondtree.Visibility = System.Windows.Visibility.Visible;
			TreeViewD.Secondtree.DataContext = EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan;

			if (EvmeraGlobal.pleasewaitDialog != null)
			{
				EvmeraGlobal.pleasewaitDialog.Close();
				EvmeraGlobal.pleasewaitDialog = null;
			}
			EvmeraGlobal.TreePagexaml.ScanName.Visibility = Visibility.Visible;
			EvmeraGlobal.TreePagexaml.ScanName.Text = "Recovery session loaded";
			percentageLabel.Visibility = System.Windows.Visibility.Hidden;
			percentageLabel1.Visibility = System.Windows.Visibility.Hidden;
			BitmapImage img = new BitmapImage();
			img.BeginInit();
			img.UriSource = new Uri("pack://application:,,,/Images/Scan Completed.png", UriKind.RelativeOrAbsolute);
			// OnLoad reads the whole image at EndInit, so the bitmap does not keep its source open
			// afterward.
			img.CacheOption = BitmapCacheOption.OnLoad;
			img.EndInit();
			ScanAborted.Source = img;
			ScanAborted.Visibility = Visibility.Visible;
			GiffStackPanel.Visibility = Visibility.Visible;
			EvmeraGlobal.TreePagexaml.OuterEllipse.Visibility = System.Windows.Visibility.Hidden;
			EvmeraGlobal.TreePagexaml.TreePageProgress.Visibility = System.Windows.Visibility.Hidden;
			ListViewDriveSelection.DataContext = _driveSelectionViewModel;
			// The window and ListviewPath are restored here only when b_LoadingSession is set.
			if (EvmeraGlobal.b_LoadingSession)
			{
				EvmeraGlobal.mainWindow.IsEnabled = true;
				ListviewPath.Width = Double.NaN;
			}
			
		}
	}

}
