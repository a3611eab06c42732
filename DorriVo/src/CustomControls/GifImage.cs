using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

namespace NORVITRO.CustomControls
{
    /// <summary>
    /// An image that plays an animated GIF: GifSource names the file (relative to the XAML that
    /// uses it, or absolute); AutoStart starts and stops the frame animation.
    /// </summary>
    public class GifImage : Image
    {
        public static readonly DependencyProperty FrameIndexProperty =
            DependencyProperty.Register(nameof(FrameIndex), typeof(int), typeof(GifImage), new PropertyMetadata(0, OnFrameIndexChanged));

        public static readonly DependencyProperty AutoStartProperty =
            DependencyProperty.Register(nameof(AutoStart), typeof(bool), typeof(GifImage), new PropertyMetadata(false, OnAutoStartChanged));

        public static readonly DependencyProperty GifSourceProperty =
            DependencyProperty.Register(nameof(GifSource), typeof(string), typeof(GifImage), new PropertyMetadata(string.Empty, OnGifSourceChanged));

        private GifBitmapDecoder _decoder;
        private Int32Animation _animation;

        public int FrameIndex
        {
            get => (int)GetValue(FrameIndexProperty);
            set => SetValue(FrameIndexProperty, value);
        }

        public bool AutoStart
        {
            get => (bool)GetValue(AutoStartProperty);
            set => SetValue(AutoStartProperty, value);
        }

        public string GifSource
        {
            get => (string)GetValue(GifSourceProperty);
            set => SetValue(GifSourceProperty, value);
        }

        public void StartAnimation()
        {
            if (_decoder == null)
            {
                Initialize();
            }
            if (_animation != null)
            {
                BeginAnimation(FrameIndexProperty, _animation);
            }
        }

        public void StopAnimation() => BeginAnimation(FrameIndexProperty, null);

        private void Initialize()
        {
            if (string.IsNullOrEmpty(GifSource))
            {
                return;
            }
            var uri = new Uri(GifSource, UriKind.RelativeOrAbsolute);
            if (!uri.IsAbsoluteUri)
            {
                uri = new Uri(BaseUriHelper.GetBaseUri(this), GifSource);
            }
            _decoder = new GifBitmapDecoder(uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            // One frame every 100 ms, looping for as long as the animation runs.
            _animation = new Int32Animation(0, _decoder.Frames.Count - 1, new Duration(TimeSpan.FromMilliseconds(_decoder.Frames.Count * 100)))
            {
                RepeatBehavior = RepeatBehavior.Forever
            };
            Source = _decoder.Frames[0];
        }

        private static void OnFrameIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gif = (GifImage)d;
            if (gif._decoder != null && (int)e.NewValue < gif._decoder.Frames.Count)
            {
                gif.Source = gif._decoder.Frames[(int)e.NewValue];
            }
        }

        private static void OnAutoStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gif = (GifImage)d;
            if ((bool)e.NewValue)
            {
                gif.StartAnimation();
            }
            else
            {
                gif.StopAnimation();
            }
        }

        private static void OnGifSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gif = (GifImage)d;
            gif._decoder = null;
            gif._animation = null;
            if (gif.AutoStart)
            {
                gif.StartAnimation();
            }
        }
    }
}
