// Stand-in for the Silverlight runtime: System.Windows.Media, Media.Imaging and Input (values only, no drawing).
using System.IO;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A, R, G, B;
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
        public override string ToString() { return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B); }
    }

    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(0xFF, 0, 0, 0); } }
        public static Color White { get { return Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF); } }
        public static Color Gray { get { return Color.FromArgb(0xFF, 0x80, 0x80, 0x80); } }
        public static Color LightGray { get { return Color.FromArgb(0xFF, 0xD3, 0xD3, 0xD3); } }
        public static Color Yellow { get { return Color.FromArgb(0xFF, 0xFF, 0xFF, 0); } }
        public static Color Transparent { get { return Color.FromArgb(0, 0xFF, 0xFF, 0xFF); } }
    }

    public class Brush : DependencyObject { }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public class ImageBrush : Brush
    {
        public ImageSource ImageSource { get; set; }
    }

    public abstract class ImageSource : DependencyObject { }

    public class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }
        public string Source { get; }
    }

    public class FontSource
    {
        /// <summary>
        /// The stream is ignored, so no font is read, unlike Silverlight's FontSource, which serves
        /// the stream's fonts to text elements.
        /// </summary>
        public FontSource(Stream stream) { }
    }
}

namespace System.Windows.Media.Imaging
{
    /// <summary>Keeps the image's URI; nothing is decoded.</summary>
    public class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
    }
}

namespace System.Windows.Input
{
    public class Cursor
    {
    }

    public static class Cursors
    {
        public static readonly Cursor Arrow = new Cursor();
        public static readonly Cursor Hand = new Cursor();
    }

    /// <summary>Carries the pointer's position in the root's coordinates.</summary>
    public class MouseEventArgs : RoutedEventArgs
    {
        internal Point RootPosition;
        public Point GetPosition(UIElement relativeTo)
        {
            Point offset = PluginHost.OffsetOf(relativeTo);
            return new Point(RootPosition.X - offset.X, RootPosition.Y - offset.Y);
        }
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        public bool Handled { get; set; }
    }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
}
