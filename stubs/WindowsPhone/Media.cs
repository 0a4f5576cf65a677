// Stand-in for the Windows Phone 7.1 runtime (Silverlight): brushes, colours, images, input events, and
// one type of each namespace that the samples only name in a using.
using System;
using System.Globalization;

namespace System.Windows.Media
{
    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };

        public override string ToString() => string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
    }

    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
        public static Color Blue { get { return Color.FromArgb(255, 0, 0, 255); } }
        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }
        public static Color Gray { get { return Color.FromArgb(255, 128, 128, 128); } }
        public static Color LightGray { get { return Color.FromArgb(255, 211, 211, 211); } }
        public static Color DarkGray { get { return Color.FromArgb(255, 169, 169, 169); } }
    }

    public class Brush : DependencyObject
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush() { }
        public SolidColorBrush(Color color)
        {
            Color = color;
        }
        public Color Color { get; set; }

        public override string ToString() => Color.ToString();
    }

    public class FontFamily
    {
        public FontFamily(string familyName)
        {
            Source = familyName;
        }
        public string Source { get; private set; }
    }

    public class ImageSource : DependencyObject
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }
    }

    // a bitmap of the given size
    public class WriteableBitmap : BitmapSource
    {
        /// <summary>
        /// Only the size is kept: there is no Pixels array, unlike the phone's WriteableBitmap,
        /// which holds one int per pixel.
        /// </summary>
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
        }
    }
}

namespace System.Windows.Media.Animation
{
    public class Storyboard : DependencyObject
    {
    }
}

namespace System.Windows.Ink
{
    public class Stroke : DependencyObject
    {
    }
}

namespace System.Windows.Documents
{
    public class Run : DependencyObject
    {
    }
}

namespace System.Windows.Input
{
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class MouseButtonEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public class ManipulationDelta
    {
        public Point Translation { get; internal set; }
    }

    // a tap: no translation, no inertia
    public class ManipulationCompletedEventArgs : RoutedEventArgs
    {
        public ManipulationCompletedEventArgs()
        {
            TotalManipulation = new ManipulationDelta();
        }
        public bool Handled { get; set; }
        public bool IsInertial { get; internal set; }
        public ManipulationDelta TotalManipulation { get; private set; }
    }
}
