// Stand-in for Silverlight for Windows Phone 7.1's media and imaging (System.Windows.Media, .Imaging) and
// for Microsoft.Phone's SaveJpeg. Images are decoded and encoded with StbImageSharp and StbImageWriteSharp.
// new WriteableBitmap(element, transform) renders what Tile Painter renders, a Canvas; no other element.
using System.IO;
using System.Linq;
using System.Windows.Controls;
using StbImageSharp;
using StbImageWriteSharp;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color Blue { get { return Color.FromArgb(255, 0, 0, 255); } }
        public static Color LightGray { get { return Color.FromArgb(255, 211, 211, 211); } }
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
    }

    public class Brush
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush()
        {
        }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public class ImageSource
    {
    }

    public class ImageBrush : Brush
    {
        public ImageSource ImageSource { get; set; }
    }

    public class Transform
    {
    }

    public class ScaleTransform : Transform
    {
        public double ScaleX { get; set; } = 1;
        public double ScaleY { get; set; } = 1;
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
        internal int[] m_pixels = new int[0];

        public int PixelWidth { get; private set; }
        public int PixelHeight { get; private set; }

        internal void Resize(int width, int height)
        {
            PixelWidth = width;
            PixelHeight = height;
            m_pixels = new int[width * height];
        }

        // A colour as a pixel: premultiplied ARGB
        internal static int Premultiplied(Color c)
        {
            int f = c.A + 1;
            return c.A << 24 | (c.R * f >> 8) << 16 | (c.G * f >> 8) << 8 | (c.B * f >> 8);
        }

        // The pixel at (u, v), each from 0 to 1, the bitmap stretched over that square
        internal int Sample(double u, double v)
        {
            int x = Math.Min(PixelWidth - 1, (int)(u * PixelWidth));
            int y = Math.Min(PixelHeight - 1, (int)(v * PixelHeight));
            return m_pixels[y * PixelWidth + x];
        }
    }

    public class BitmapImage : BitmapSource
    {
        public BitmapImage()
        {
        }

        /// <summary>
        /// Only records the Uri and decodes nothing, so PixelWidth and PixelHeight stay 0, unlike
        /// Silverlight, where this constructor loads the image that the Uri names.
        /// </summary>
        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; private set; }

        // Decodes a JPEG or PNG, read from the stream's current position, as Silverlight does
        public void SetSource(Stream streamSource)
        {
            var rest = new MemoryStream();
            streamSource.CopyTo(rest);
            ImageResult image = ImageResult.FromMemory(rest.ToArray(), StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            Resize(image.Width, image.Height);
            byte[] d = image.Data;
            for (int i = 0; i < m_pixels.Length; i++)
                m_pixels[i] = Premultiplied(Color.FromArgb(d[i * 4 + 3], d[i * 4], d[i * 4 + 1], d[i * 4 + 2]));
        }
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            Resize(pixelWidth, pixelHeight);
        }

        public WriteableBitmap(BitmapSource source)
        {
            Resize(source.PixelWidth, source.PixelHeight);
            Array.Copy(source.m_pixels, m_pixels, m_pixels.Length);
        }

        // Renders a Canvas: its background, then its images alpha-blended over it, scaled by the transform
        public WriteableBitmap(UIElement element, Transform transform)
        {
            // Silverlight renders any element's whole visual tree. Here an element that is not a
            // Canvas throws at this cast, and only Image children are drawn, each stretched over
            // its own Width and Height from the canvas's top-left corner; Canvas.Left, Canvas.Top,
            // Stretch and all other children are ignored.
            Canvas canvas = (Canvas)element;
            // A transform that is not a ScaleTransform is treated as no transform, whereas
            // Silverlight applies any Transform to the render.
            ScaleTransform scale = transform as ScaleTransform ?? new ScaleTransform();
            Resize((int)Math.Round(canvas.Width * scale.ScaleX), (int)Math.Round(canvas.Height * scale.ScaleY));

            SolidColorBrush solid = canvas.Background as SolidColorBrush;
            int background = solid == null ? 0 : Premultiplied(solid.Color);
            ImageBrush brush = canvas.Background as ImageBrush;
            Image[] images = canvas.Children.OfType<Image>().Where(i => i.Visibility == Visibility.Visible && i.Source is BitmapSource).ToArray();

            for (int y = 0; y < PixelHeight; y++)
            {
                for (int x = 0; x < PixelWidth; x++)
                {
                    double cx = (x + 0.5) / scale.ScaleX, cy = (y + 0.5) / scale.ScaleY;
                    int pixel = background;
                    if (brush != null && brush.ImageSource is BitmapSource)
                        pixel = ((BitmapSource)brush.ImageSource).Sample(cx / canvas.Width, cy / canvas.Height);

                    foreach (Image image in images)
                    {
                        if (cx < image.Width && cy < image.Height)
                            pixel = Over(((BitmapSource)image.Source).Sample(cx / image.Width, cy / image.Height), pixel);
                    }
                    m_pixels[y * PixelWidth + x] = pixel;
                }
            }
        }

        public int[] Pixels
        {
            get { return m_pixels; }
        }

        static int Over(int top, int below)
        {
            int rest = 255 - (int)((uint)top >> 24);
            int result = 0;
            for (int shift = 0; shift < 32; shift += 8)
            {
                int channel = (int)((uint)top >> shift & 0xFF) + (int)((uint)below >> shift & 0xFF) * rest / 255;
                result |= Math.Min(255, channel) << shift;
            }
            return result;
        }
    }

    // Microsoft.Phone's extension for writing a JPEG
    public static class Extensions
    {
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            byte[] rgb = new byte[targetWidth * targetHeight * 3];
            for (int y = 0; y < targetHeight; y++)
            {
                for (int x = 0; x < targetWidth; x++)
                {
                    int pixel = bitmap.Sample((x + 0.5) / targetWidth, (y + 0.5) / targetHeight);
                    int i = (y * targetWidth + x) * 3;
                    rgb[i] = (byte)(pixel >> 16);
                    rgb[i + 1] = (byte)(pixel >> 8);
                    rgb[i + 2] = (byte)pixel;
                }
            }
            new ImageWriter().WriteJpg(rgb, targetWidth, targetHeight, StbImageWriteSharp.ColorComponents.RedGreenBlue, targetStream, quality);
        }
    }
}
