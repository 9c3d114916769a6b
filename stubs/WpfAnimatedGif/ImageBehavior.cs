// Stand-in for the third-party WpfAnimatedGif package: an Image's animated source, decoded into
// its frames, and a controller that shows one frame after another.
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WpfAnimatedGif
{
    public static class ImageBehavior
    {
        private static readonly ConditionalWeakTable<Image, ImageAnimationController> Controllers =
            new ConditionalWeakTable<Image, ImageAnimationController>();

        /// <summary>Shows the first frame of the GIF in the image; null clears it.</summary>
        public static void SetAnimatedSource(Image image, ImageSource source)
        {
            Controllers.Remove(image);
            image.Source = source;
            var bitmap = source as BitmapImage;
            if (bitmap?.UriSource == null)
                return;
            var decoder = BitmapDecoder.Create(bitmap.UriSource, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            Controllers.Add(image, new ImageAnimationController(image, decoder.Frames));
            image.Source = decoder.Frames[0];
        }

        /// <summary>The controller of the image's animated source, or null when it has none.</summary>
        public static ImageAnimationController GetAnimationController(Image image)
        {
            return Controllers.TryGetValue(image, out var controller) ? controller : null;
        }
    }

    public class ImageAnimationController
    {
        private readonly Image _image;
        private readonly System.Collections.ObjectModel.ReadOnlyCollection<BitmapFrame> _frames;

        internal ImageAnimationController(Image image, System.Collections.ObjectModel.ReadOnlyCollection<BitmapFrame> frames)
        {
            _image = image;
            _frames = frames;
        }

        public int FrameCount => _frames.Count;

        public void GotoFrame(int index)
        {
            _image.Source = _frames[index];
        }
    }
}
