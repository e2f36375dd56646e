// Stand-in for Silverlight's System.Windows.Media (brushes, colours, fonts, image sources) and
// VisualTreeHelper, which walks the stand-in's element tree. Nothing is drawn.
using System.Collections.Generic;
using System.IO;

namespace System.Windows.Media
{
    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
        public override string ToString() { return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B); }
    }

    /// <summary>Silverlight's named colours.</summary>
    public sealed class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color Blue { get { return Color.FromArgb(255, 0, 0, 255); } }
        public static Color Brown { get { return Color.FromArgb(255, 165, 42, 42); } }
        public static Color Cyan { get { return Color.FromArgb(255, 0, 255, 255); } }
        public static Color DarkGray { get { return Color.FromArgb(255, 169, 169, 169); } }
        public static Color Gray { get { return Color.FromArgb(255, 128, 128, 128); } }
        public static Color Green { get { return Color.FromArgb(255, 0, 128, 0); } }
        public static Color LightGray { get { return Color.FromArgb(255, 211, 211, 211); } }
        public static Color Magenta { get { return Color.FromArgb(255, 255, 0, 255); } }
        public static Color Orange { get { return Color.FromArgb(255, 255, 165, 0); } }
        public static Color Purple { get { return Color.FromArgb(255, 128, 0, 128); } }
        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Yellow { get { return Color.FromArgb(255, 255, 255, 0); } }
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
    }

    public class Brush : DependencyObject { }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }
        public string Source { get; private set; }
        public override string ToString() { return Source; }
        public override bool Equals(object o) { var f = o as FontFamily; return f != null && f.Source == Source; }
        public override int GetHashCode() { return Source == null ? 0 : Source.GetHashCode(); }
    }

    public class ImageSource : DependencyObject { }

    public static class VisualTreeHelper
    {
        internal static IEnumerable<DependencyObject> Children(DependencyObject reference)
        {
            var fe = reference as FrameworkElement;
            return fe == null ? new DependencyObject[0] : fe.LogicalChildren;
        }

        public static int GetChildrenCount(DependencyObject reference)
        {
            return new List<DependencyObject>(Children(reference)).Count;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return new List<DependencyObject>(Children(reference))[childIndex];
        }

        public static DependencyObject GetParent(DependencyObject reference)
        {
            var fe = reference as FrameworkElement;
            return fe == null ? null : fe.Parent;
        }

        /// <summary>The element the user last clicked: the pointer is over it.</summary>
        internal static UIElement Pointer;

        /// <summary>No layout: under the point are the clicked element and its ancestors (topmost
        /// first) when it is in the subtree, else every element of the subtree.</summary>
        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point intersectingPoint, UIElement subtree)
        {
            var path = new List<UIElement>();
            for (DependencyObject d = Pointer; d != null; d = GetParent(d))
            {
                if (d is UIElement) path.Add((UIElement)d);
                if (d == subtree) return path;
            }
            var all = new List<UIElement>();
            Collect(subtree, all);
            all.Reverse();
            return all;
        }

        static void Collect(DependencyObject d, List<UIElement> into)
        {
            var u = d as UIElement;
            if (u != null) into.Add(u);
            foreach (DependencyObject c in Children(d)) Collect(c, into);
        }
    }
}

namespace System.Windows
{
    public struct FontWeight
    {
        internal int Weight;
        public override string ToString() { return Weight == 700 ? "Bold" : "Normal"; }
    }

    public static class FontWeights
    {
        public static FontWeight Bold { get { return new FontWeight { Weight = 700 }; } }
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        /// <summary>
        /// PixelWidth and PixelHeight stay 0 here, since SetSource decodes nothing; Silverlight
        /// sets them from the decoded image.
        /// </summary>
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }
        /// <summary>Keeps the bytes it is given; nothing decodes them.</summary>
        public void SetSource(Stream streamSource)
        {
            var m = new MemoryStream();
            if (streamSource.CanSeek) streamSource.Position = 0;
            streamSource.CopyTo(m);
            Bytes = m.ToArray();
        }
        internal byte[] Bytes;
    }

    public sealed class BitmapImage : BitmapSource
    {
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
    }
}
