// Stand-in for the phone: System.Windows.Media, .Imaging, .Input and .Navigation types that the
// apps use. Images are kept as bytes and never decoded or drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;

namespace System.Windows.Media
{
    /// <summary>
    /// Only None and Enter exist here, while the platform's Key enumeration names every key.
    /// </summary>
    public enum Stretch { None, Fill, Uniform, UniformToFill }
    public enum MediaElementState { Closed, Opening, Individualizing, AcquiringLicense, Buffering, Playing, Paused, Stopped }

    public class Brush { }

    public class SolidColorBrush : Brush
    {
        /// <summary>
        /// Takes and keeps the color as a string, unlike the platform's brush, whose Color is a
        /// Color structure.
        /// </summary>
        public SolidColorBrush(string color) { Color = color; }
        public string Color { get; private set; }
    }

    public class ImageSource { }

    public class ImageBrush : Brush
    {
        public ImageSource ImageSource { get; set; }
        public Stretch Stretch { get; set; }
    }

    public class FontFamily
    {
        public FontFamily(string source) { Source = source; }
        public string Source { get; private set; }
    }

    public class Transform { }

    public static class VisualTreeHelper
    {
        /// <summary>
        /// Walks LogicalChildren instead of a rendered visual tree, so parts that a control
        /// template adds are never found, unlike the platform's helper.
        /// </summary>
        private static List<FrameworkElement> Children(DependencyObject reference)
        {
            var element = reference as FrameworkElement;
            return element == null ? new List<FrameworkElement>() : new List<FrameworkElement>(element.LogicalChildren);
        }

        public static DependencyObject GetParent(DependencyObject reference)
        {
            var element = reference as FrameworkElement;
            return element == null ? null : element.Parent;
        }

        public static int GetChildrenCount(DependencyObject reference) { return Children(reference).Count; }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex) { return Children(reference)[childIndex]; }
    }
}

namespace System.Windows.Media.Animation
{
    public class Timeline
    {
        internal string TargetName;
        internal string TargetProperty;
    }

    /// <summary>A visual state's storyboard: each animation sets its key frame's value at once.</summary>
    [ContentProperty("Children")]
    public class Storyboard : Timeline
    {
        public Storyboard() { Children = new List<Timeline>(); }
        public List<Timeline> Children { get; private set; }

        public static void SetTargetName(Timeline element, string name) { element.TargetName = name; }
        public static void SetTargetProperty(Timeline element, string path) { element.TargetProperty = path; }

        /// <summary>Sets each animation's value on the element that the scope's names hold.</summary>
        internal void Begin(FrameworkElement scope)
        {
            foreach (ObjectAnimationUsingKeyFrames animation in Children)
            {
                var target = scope.FindName(animation.TargetName) as DependencyObject;
                var property = target == null ? null : DependencyProperty.Find(target.GetType(), animation.TargetProperty);
                if (property == null || animation.KeyFrames.Count == 0) continue;
                target.SetValue(property, Markup.XamlReader.ConvertValue(animation.KeyFrames.Last().Value, property.PropertyType));
            }
        }
    }

    [ContentProperty("KeyFrames")]
    public class ObjectAnimationUsingKeyFrames : Timeline
    {
        public ObjectAnimationUsingKeyFrames() { KeyFrames = new List<DiscreteObjectKeyFrame>(); }
        public List<DiscreteObjectKeyFrame> KeyFrames { get; private set; }
    }

    public class DiscreteObjectKeyFrame
    {
        public object Value { get; set; }
    }
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCreateOptions { None, DelayCreation, IgnoreImageCache, BackgroundCreation }

    public class BitmapSource : ImageSource
    {
        internal byte[] Bytes;
        /// <summary>The bytes it was given, if any (a stand-in's own member, for the phone host).</summary>
        public int ByteCount { get { return Bytes == null ? 0 : Bytes.Length; } }
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }

        /// <summary>
        /// Copies the bytes without decoding them, so PixelWidth and PixelHeight stay 0, unlike the
        /// platform, which decodes the image and sets its size.
        /// </summary>
        public void SetSource(Stream streamSource)
        {
            var copy = new MemoryStream();
            streamSource.CopyTo(copy);
            if (copy.Length == 0) throw new InvalidOperationException("The image has no data.");
            Bytes = copy.ToArray();
        }
    }

    public class BitmapImage : BitmapSource
    {
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
        public BitmapCreateOptions CreateOptions { get; set; }
    }

    /// <summary>A bitmap of the given size; rendering draws nothing.</summary>
    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight) { PixelWidth = pixelWidth; PixelHeight = pixelHeight; }

        /// <summary>
        /// Nothing is rendered; only the size is taken, and an element with no set Width or Height
        /// gets fixed sizes.
        /// </summary>
        public WriteableBitmap(UIElement element, Transform transform)
        {
            var framework = element as FrameworkElement;
            PixelWidth = framework == null || double.IsNaN(framework.Width) ? 480 : (int)framework.Width;
            PixelHeight = framework == null || double.IsNaN(framework.Height) ? 800 : (int)framework.Height;
        }

        /// <summary>
        /// Empty, where the platform draws the element into the bitmap and redraws it.
        /// </summary>
        public void Render(UIElement element, Transform transform) { }
        public void Invalidate() { }
    }

    public static class Extensions
    {
        /// <summary>
        /// Writes a JPEG-sized stand-in: no real encoding (a renderer is not rebuilt), but its
        /// length grows with the size and the quality, as a real JPEG's does.
        /// </summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            // For a 100 by 100 target at quality 80 the length is 600 + 100*100*80/400 = 2600
            // bytes, all zero but the first four and the last two.
            long length = 600 + (long)targetWidth * targetHeight * quality / 400;
            var header = new byte[] { 0xFF, 0xD8, 0xFF, 0xE0 };
            targetStream.Write(header, 0, header.Length);
            targetStream.Write(new byte[length - 6], 0, (int)length - 6);
            targetStream.Write(new byte[] { 0xFF, 0xD9 }, 0, 2);
        }
    }
}

namespace System.Windows.Input
{
    public enum Key { None, Enter }

    public class KeyEventArgs : RoutedEventArgs
    {
        public KeyEventArgs(Key key) { Key = key; }
        public Key Key { get; private set; }
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public class ManipulationStartedEventArgs : RoutedEventArgs { }
    public class ManipulationCompletedEventArgs : RoutedEventArgs { }

    public class GestureEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        /// <summary>
        /// Carries only Content and Uri, while the platform's arguments also give NavigationMode,
        /// so a page here cannot tell going back from a new navigation.
        /// </summary>
        public NavigationEventArgs(object content, Uri uri) { Content = content; Uri = uri; }
        public object Content { get; private set; }
        public Uri Uri { get; private set; }
    }

    public class NavigatingCancelEventArgs : System.ComponentModel.CancelEventArgs
    {
        public NavigatingCancelEventArgs(Uri uri) { Uri = uri; }
        public Uri Uri { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Uri uri, Exception exception) { Uri = uri; Exception = exception; }
        public Uri Uri { get; private set; }
        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
    public delegate void NavigatingCancelEventHandler(object sender, NavigatingCancelEventArgs e);
    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public class NavigationContext
    {
        public NavigationContext(IDictionary<string, string> queryString) { QueryString = queryString; }
        public IDictionary<string, string> QueryString { get; private set; }
    }
}
