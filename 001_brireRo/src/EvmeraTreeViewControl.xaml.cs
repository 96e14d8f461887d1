using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using brireRo;
using Microsoft.Win32.SafeHandles;
using System.Media;
using System.Windows.Threading;

namespace brireRo
{
    /// <summary>   Interaction logic for EvmeraTreeViewControl.xaml. </summary>
    ///
    /// <seealso cref="T:System.Windows.Controls.UserControl"/>
    ///

    public partial class EvmeraTreeViewControl : UserControl
    {
        /// <summary>   Initializes a new instance of the <see cref="EvmeraTreeViewControl"/> class. </summary>
        ///
        ///
        public EvmeraTreeViewControl()
        {
            InitializeComponent();
        }

      private void searchTextBox_KeyDown(object sender, KeyEventArgs e)
        {

        }

        private void TreeView_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
            
      
        

        }

        /// <summary>   Check box click. </summary>
        ///
        ///
        ///
        /// <param name="sender">   Source of the event. This is the current checkbox. </param>
        /// <param name="e">        Event information this is left button click at on the header. </param>

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox chk = sender as CheckBox;
                // IsChecked is nullable; an indeterminate tick is passed on as null, not as false.
                EvmeraGlobal.TreePagexaml.DriveCheckBox(chk.IsChecked);

            }
            catch(Exception)
            {

            }
        }

        


        /// <summary>   Stack panel mouse left button down. </summary>
        ///
       
        /// <param name="sender">   Source of the event. This will the panel of a header.</param>
        /// <param name="e">        Event information. Left click.</param>

        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }


        /// <summary>   Drive name click. </summary>
        ///
       
        /// <param name="sender">   Source of the event. This will the text button.</param>
        /// <param name="e">        Event information. </param>

        private void DriveName_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EvmeraGlobal.TreePagexaml.ListviewPath.Visibility = Visibility.Collapsed;
                // Exactly one view flag is left true, so the drive view wins over any earlier
                // quick or deep scan view.
                EvmeraGlobal.DriveView = true;
                EvmeraGlobal.DeepScanView = false;
                EvmeraGlobal.QuickScanView = false;
                EvmeraGlobal.TreePagexaml.DriveSelectionview();
                // The list is refreshed with the drive checkbox's tick state after the view has
                // switched.
                EvmeraGlobal.TreePagexaml.UpdateCheckListValue(EvmeraGlobal.TreePagexaml.TreeViewD.DriveCheckBox.IsChecked);
                
             
            }
            catch(Exception)
            {
               
            }

           
        }

      

        private void TreeView_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Marking every key release as handled in the preview stage keeps the TreeView from
            // ever seeing it, so keys never move the selection or expand items.
            e.Handled = true;
        }

        private void TreeView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Key presses are consumed the same way; both directions must be handled for
            // navigation to stay off.
            e.Handled = true;
        }


    }
}
