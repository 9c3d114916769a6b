/*
 * Steps an animated GIF radar one frame at a time from a 40 ms timer instead of letting it play on
 * its own. Setting UseAnimation shows and loads the image or hides and releases it, except in safe
 * mode. Minimizing the main window also removes the animation, and restoring it re-adds it when
 * UseAnimation is set. The control watches the main view model's PropertyChanged from Loaded until
 * Unloaded. Each tick is handed to the GUI thread, where NextFrame fetches the controller if
 * needed and advances the frame index with wrap-around.
 */
using System;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Media.Imaging;
using AlbeLix.Helper;
using AbLog;
using AntiRansomware.ViewModel;
using WpfAnimatedGif;
using WindowState = System.Windows.WindowState;

namespace AntiRansomware.View.Controls
{
    /// <summary>
    /// For performance reasons the radar will be drawed programmiticaly and not with storyboard.
    /// </summary>
    public partial class RadarControl
    {
        /// <summary>
        /// Changing IsPaused runs no code in the callback; NextFrame reads it on every tick and
        /// skips advancing while it is true, even though the timer keeps running.
        /// </summary>
        public static readonly DependencyProperty IsPausedProperty = DependencyProperty.Register(
            "IsPaused", typeof (bool), typeof (RadarControl),
            new PropertyMetadata(false, PropertyChangedCallback));

        public static readonly DependencyProperty UseAnimationProperty = DependencyProperty.Register("UseAnimation",
            typeof (bool), typeof (RadarControl),
            new PropertyMetadata(false, PropertyChangedCallback));

        /// <summary>
        /// Elapsed fires on a thread-pool thread about 25 times a second; AddAnimation starts the
        /// timer and RemoveAnimation stops it.
        /// </summary>
        private readonly Timer _timer;
        private ImageAnimationController _controller;
        private BitmapImage _bitmapImage;
        private BitmapImage _bitmapImage2;
        /// <summary>
        /// Index of the frame last shown; RemoveAnimation does not reset it, so re-adding the
        /// animation resumes from that frame.
        /// </summary>
        private int _frame;

        private static void PropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // One callback serves both properties, so it switches on which property changed.
            var radarControl = (RadarControl) dependencyObject;
            if (dependencyPropertyChangedEventArgs.Property != IsPausedProperty)
            {
                if (dependencyPropertyChangedEventArgs.Property != UseAnimationProperty)
                    return;
                // In safe mode, changes to UseAnimation leave the radar as it is.
                if (MainViewModel.Instance.AntiRansomwareInformation.IsInSafeMode)
                    return;
                if (radarControl.UseAnimation)
                    radarControl.AddAnimation();
                else
                    radarControl.RemoveAnimation();
            }
        }

        public RadarControl()
        {
            InitializeComponent();
            _timer = new Timer(40);
            // Radar and the animation controller are WPF objects, so the frame step is passed to
            // ViewHelper.ExecuteOnGuiThread instead of being called from the timer thread.
            _timer.Elapsed += (sender, args) =>
            {
                ViewHelper.ExecuteOnGuiThread(NextFrame);
            };
            Loaded += OnLoaded;
            // Removing the handler stops the singleton view model from holding a reference to this
            // control and calling into it after unload.
            Unloaded += (sender, args) => MainViewModel.Instance.PropertyChanged -= InstanceOnPropertyChanged;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Removed first, so a control loaded again is subscribed once.
            MainViewModel.Instance.PropertyChanged -= InstanceOnPropertyChanged;
            MainViewModel.Instance.PropertyChanged += InstanceOnPropertyChanged;
        }

        private void InstanceOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName != "WindowState")
                return;
            // Unlike the property callback, this path does not check safe mode before re-adding
            // the animation.
            if (MainViewModel.Instance.WindowState == WindowState.Minimized)
            {
                RemoveAnimation();
                return;
            }

            if (UseAnimation)
                AddAnimation();
        }

        private void AddAnimation()
        {
            // Order: make visible, load the bitmap once, start the timer, then fetch the
            // controller for the new source.
            Radar.Visibility = Visibility.Visible;
            CreateBitmap();
            Pause(false);
            _controller = ImageBehavior.GetAnimationController(Radar);
        }

        private void RemoveAnimation()
        {
            Log.Info("RadarControl: RemoveAnimation : windowstate " + MainViewModel.Instance.WindowState);
            // Clearing the reference makes CreateBitmap load the image again on the next
            // AddAnimation.
            _bitmapImage = null;
            Radar.Visibility = Visibility.Hidden;
            ImageBehavior.SetAnimatedSource(Radar, _bitmapImage);
            _controller = null;
            MemoryHelper.UseMemoryTrick();
            Pause(true);
        }

        private void Pause(bool doPause)
        {
            if (doPause)
            {
                _timer.Stop();
            }
            else
            {
                _timer.Start();
            }
        }

        private void NextFrame()
        {
            // Any exception from fetching the controller or moving to a frame is swallowed, so
            // that tick simply shows nothing new.
            try
            {
                // Right after a source is set the controller may not exist yet; this tick only
                // fetches it and advances nothing.
                if (_controller == null)
                {
                    _controller = ImageBehavior.GetAnimationController(Radar);
                    return;
                }

                if (IsPaused)
                {
                    return;
                }

                // Wraps at the frame count: with 10 frames and _frame 9, the increment gives 10,
                // which is not below 10, so it becomes 0; _frame 3 becomes 4.
                _frame = ++_frame >= _controller.FrameCount ? 0 : _frame;
                _controller.GotoFrame(_frame);
            }
            catch
            {
            }
        }

        public bool IsPaused
        {
            get { return (bool) GetValue(IsPausedProperty); }
            set { SetValue(IsPausedProperty, value); }
        }

        public bool UseAnimation
        {
            get { return (bool) GetValue(UseAnimationProperty); }
            set { SetValue(UseAnimationProperty, value); }
        }

        private void CreateBitmap()
        {
            // The bitmap is loaded only once per AddAnimation cycle.
            if (_bitmapImage != null)
                return;
            _bitmapImage = new BitmapImage();
            _bitmapImage.BeginInit();
            // OnLoad reads the whole image during EndInit, so no stream stays open afterward.
            _bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            _bitmapImage.UriSource =
                new Uri("pack://application:,,,/AntiRansomware;component/Resources/Images/radar-60.gif");
            _bitmapImage.EndInit();
            ImageBehavior.SetAnimatedSource(Radar, _bitmapImage);
        }
    }
}
