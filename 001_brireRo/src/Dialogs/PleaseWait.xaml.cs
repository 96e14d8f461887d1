/*
 * Shows a modal-style "please wait" window with an animated GIF and a caption chosen from the
 * message key passed to the constructor. The constructor records that key in
 * EvmeraGlobal.szMessage, then loads the matching GIF from EvmeraGlobal.imagePath and fills either
 * the single caption or the two-line caption. stopAnimate can later freeze the animation, and the
 * key handler swallows Alt and Ctrl presses while the window has focus.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using WpfAnimatedGif;

namespace brireRo.Dialogs
{
    /// <summary>
    /// Interaction logic for PleaseWait.xaml
    /// </summary>
    public partial class PleaseWait : Window
    {
        /// <summary>
        /// The message is matched exactly and case-sensitively, so "loading" or null falls into the
        /// default branch and shows the same GIF and text as "Loading".
        /// </summary>
        public PleaseWait(string message)
        {
            InitializeComponent();

            // Stored before the switch, so the global holds the raw key even when it matched no
            // case.
            EvmeraGlobal.szMessage = message;
            // Each branch builds its own BitmapImage, and the branches differ only in the GIF file
            // name and the caption text. For example, "Reload_drives" picks the refreshing-drives
            // GIF with one caption line, while "Scan_Aborted" picks the organizing GIF with two
            // lines.
            switch (message)
            {
                case "Loading":
                    {
                        BitmapImage image = new BitmapImage();
                        image.BeginInit();
                        // imagePath plus the backslash and file name must form an absolute path,
                        // because Uri(string) throws on a relative one.
                        image.UriSource = new Uri(EvmeraGlobal.imagePath + @"\1-Loading-please-wait.gif");
                        // OnLoad decodes the whole file at EndInit, so the bitmap does not keep
                        // the GIF file open after loading.
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.EndInit();
                        // The GIF is set through WpfAnimatedGif rather than Image.Source so that
                        // all its frames play instead of only the first.
                        ImageBehavior.SetAnimatedSource(PleaseWaitGiff, image);
                        GifText.Visibility = Visibility.Visible;
                        GifText.Text = "Loading, please wait...";
                        GifText_Content1.Visibility = Visibility.Collapsed;
                        GifText_Content2.Visibility = Visibility.Collapsed;
                        break;
                    }
                case "SRS_Loading":
                    {
                        BitmapImage image = new BitmapImage();
                        image.BeginInit();
                        image.UriSource = new Uri(EvmeraGlobal.imagePath + @"\1-Loading-please-wait.gif");
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.EndInit();
                        ImageBehavior.SetAnimatedSource(PleaseWaitGiff, image);
                        GifText.Visibility = Visibility.Visible;
                        GifText.Text = "Saving scan session, please wait...";
                        GifText_Content1.Visibility = Visibility.Collapsed;
                        GifText_Content2.Visibility = Visibility.Collapsed;
                        break;
                    }
                case "Reload_drives":
                    {
                        BitmapImage image = new BitmapImage();
                        image.BeginInit();
                        image.UriSource = new Uri(EvmeraGlobal.imagePath + @"\3-Refreshing-drives-please-wait.gif");
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.EndInit();
                        ImageBehavior.SetAnimatedSource(PleaseWaitGiff, image);
                        GifText.Visibility = Visibility.Visible;
                        GifText.Text = "Refreshing drives, please wait...";
                        GifText_Content1.Visibility = Visibility.Collapsed;
                        GifText_Content2.Visibility = Visibility.Collapsed;
                        break;
                    }
                case "Return_Home":
                    {
                        BitmapImage image = new BitmapImage();
                        image.BeginInit();
                        image.UriSource = new Uri(EvmeraGlobal.imagePath + @"\4-Returning-to-home-please-wait.gif");
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.EndInit();
                        ImageBehavior.SetAnimatedSource(PleaseWaitGiff, image);
                        GifText.Visibility = Visibility.Visible;
                        GifText.Text = "Returning to home, please wait...";
                        GifText_Content1.Visibility = Visibility.Collapsed;
                        GifText_Content2.Visibility = Visibility.Collapsed;
                        break;
                    }
                case "Scan_Completed":
                    {
                        BitmapImage image = new BitmapImage();
                        image.BeginInit();
                        image.UriSource = new Uri(EvmeraGlobal.imagePath + @"\2-Organizing-the-found-files-please-wait.gif");
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.EndInit();
                        ImageBehavior.SetAnimatedSource(PleaseWaitGiff, image);
                        // In the two scan branches the single caption is hidden and the two
                        // content lines get text. Their Visibility is left unchanged here, so
                        // whether they show depends on how the XAML sets them.
                        GifText.Visibility = Visibility.Collapsed;
                        GifText_Content1.Text = "Scan completed";
                        GifText_Content2.Text = "Organizing the found files, please wait...";
                        break;
                    }
                case "Scan_Aborted":
                    {
                        BitmapImage image = new BitmapImage();
                        image.BeginInit();
                        image.UriSource = new Uri(EvmeraGlobal.imagePath + @"\2-Organizing-the-found-files-please-wait.gif");
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.EndInit();
                        ImageBehavior.SetAnimatedSource(PleaseWaitGiff, image);
                        GifText.Visibility = Visibility.Collapsed;
                        GifText_Content1.Text = "Scan aborted";
                        GifText_Content2.Text = "Organizing the found files, please wait...";
                        break;
                    }
                case "Loading_Recovery_Session":
                    {
                        BitmapImage image = new BitmapImage();
                        image.BeginInit();
                        image.UriSource = new Uri(EvmeraGlobal.imagePath + @"\1-Loading-please-wait.gif");
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.EndInit();
                        ImageBehavior.SetAnimatedSource(PleaseWaitGiff, image);
                        GifText.Visibility = Visibility.Visible;
                        GifText.Text = "Loading recovery session, please wait...";
                        GifText_Content1.Visibility = Visibility.Collapsed;
                        GifText_Content2.Visibility = Visibility.Collapsed;
                        break;
                    }
                // Reached for any key not listed above; it repeats the "Loading" branch exactly.
                default:
                    {
                        BitmapImage image = new BitmapImage();
                        image.BeginInit();
                        image.UriSource = new Uri(EvmeraGlobal.imagePath + @"\1-Loading-please-wait.gif");
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.EndInit();
                        ImageBehavior.SetAnimatedSource(PleaseWaitGiff, image);
                        GifText.Visibility = Visibility.Visible;
                        GifText.Text = "Loading, please wait...";
                        GifText_Content1.Visibility = Visibility.Collapsed;
                        GifText_Content2.Visibility = Visibility.Collapsed;
                        break;
                    }
            }
            // Asks for this window to become the active, focused one once its content is set.
            this.Activate();
        }

        /// <summary>
        /// Only pauses the current frame. The window stays open and no other state is reset.
        /// </summary>
        public void stopAnimate()
        {
            // The controller can be null when the animated source has not finished loading, and
            // the ?. call then does nothing.
            var controller = ImageBehavior.GetAnimationController(PleaseWaitGiff);
            controller?.Pause();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The test is true for System, RightAlt, LeftAlt, LeftCtrl or RightCtrl. For LeftCtrl
            // the inner conjunction is false and its negation true, so the key is marked handled.
            // For the A key the conjunction is true, the negation false and the key is not
            // RightCtrl, so it passes through. Marking the event handled in the preview phase
            // keeps these keys from reaching the window's controls.
            if (!(e.Key != Key.System
                && e.Key != Key.RightAlt
                && e.Key != Key.LeftAlt
                && e.Key != Key.LeftCtrl)
                || e.Key == Key.RightCtrl)
                e.Handled = true;
        }
    }
}
