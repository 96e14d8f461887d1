// Stand-in for the WpfAnimatedGif library, which is not served here: plays the frames of a GIF
// on an Image (each frame drawn at its offset over the ones before, for its own delay, looping),
// and hands out a controller that can pause it. Only the members the program calls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace WpfAnimatedGif
{
    public static class ImageBehavior
    {
        private static readonly DependencyProperty AnimationControllerProperty = DependencyProperty.RegisterAttached(
            "AnimationController", typeof(ImageAnimationController), typeof(ImageBehavior));

        public static ImageAnimationController GetAnimationController(Image image)
        {
            return (ImageAnimationController)image.GetValue(AnimationControllerProperty);
        }

        public static void SetAnimatedSource(Image image, ImageSource source)
        {
            image.ApplyAnimationClock(Image.SourceProperty, null);
            image.SetValue(AnimationControllerProperty, null);
            image.Source = source;
            BitmapImage bitmap = source as BitmapImage;
            if (bitmap == null || bitmap.UriSource == null)
                return;

            BitmapDecoder decoder = BitmapDecoder.Create(bitmap.UriSource, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            if (!(decoder is GifBitmapDecoder) || decoder.Frames.Count < 2)
                return;

            int width = decoder.Frames[0].PixelWidth, height = decoder.Frames[0].PixelHeight;
            // This stub always loops forever, whatever repeat count the GIF holds, while
            // WpfAnimatedGif by default follows the repeat count stored in the file.
            ObjectAnimationUsingKeyFrames animation = new ObjectAnimationUsingKeyFrames { RepeatBehavior = RepeatBehavior.Forever };
            TimeSpan time = TimeSpan.Zero;
            DrawingGroup canvas = new DrawingGroup();
            foreach (BitmapFrame frame in decoder.Frames)
            {
                BitmapMetadata metadata = frame.Metadata as BitmapMetadata;
                double left = Convert.ToDouble(metadata?.GetQuery("/imgdesc/Left") ?? 0);
                double top = Convert.ToDouble(metadata?.GetQuery("/imgdesc/Top") ?? 0);
                int delay = Convert.ToInt32(metadata?.GetQuery("/grctlext/Delay") ?? 10);
                // Every frame stays in the group under the later ones, so a frame's disposal
                // method (clear to background, restore previous) is never applied here, unlike in
                // WpfAnimatedGif.
                canvas.Children.Add(new ImageDrawing(frame, new Rect(left, top, frame.PixelWidth, frame.PixelHeight)));

                DrawingVisual visual = new DrawingVisual();
                using (DrawingContext context = visual.RenderOpen())
                {
                    context.PushClip(new RectangleGeometry(new Rect(0, 0, width, height)));
                    context.DrawDrawing(canvas);
                }
                RenderTargetBitmap composed = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                composed.Render(visual);
                composed.Freeze();
                animation.KeyFrames.Add(new DiscreteObjectKeyFrame(composed, KeyTime.FromTimeSpan(time)));
                time += TimeSpan.FromMilliseconds(Math.Max(delay, 2) * 10);
            }
            animation.Duration = time;

            AnimationClock clock = animation.CreateClock();
            image.ApplyAnimationClock(Image.SourceProperty, clock);
            image.SetValue(AnimationControllerProperty, new ImageAnimationController(clock));
        }
    }

    public class ImageAnimationController
    {
        private readonly AnimationClock clock;

        internal ImageAnimationController(AnimationClock clock)
        {
            this.clock = clock;
        }

        public void Pause()
        {
            clock.Controller.Pause();
        }
    }
}
