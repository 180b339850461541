// Stand-in for WriteableBitmapEx, an outside library that no registry here serves: the calls that
// Designer makes, written from them. Colours go into Pixels premultiplied; drawing is clipped to the bitmap.
using System.Windows.Media;

namespace System.Windows.Media.Imaging
{
    public static class WriteableBitmapExtensions
    {
        public static void SetPixeli(this WriteableBitmap bmp, int index, Color color)
        {
            bmp.Pixels[index] = BitmapSource.Premultiplied(color);
        }

        public static void Clear(this WriteableBitmap bmp)
        {
            Array.Clear(bmp.Pixels, 0, bmp.Pixels.Length);
        }

        // Fills the ellipse centred on (xc, yc) with the radii xr and yr
        public static void FillEllipseCentered(this WriteableBitmap bmp, int xc, int yc, int xr, int yr, Color color)
        {
            int pixel = BitmapSource.Premultiplied(color);
            long rx = (long)xr * xr, ry = (long)yr * yr;
            for (int y = Math.Max(0, yc - yr); y <= Math.Min(bmp.PixelHeight - 1, yc + yr); y++)
            {
                for (int x = Math.Max(0, xc - xr); x <= Math.Min(bmp.PixelWidth - 1, xc + xr); x++)
                {
                    if ((long)(x - xc) * (x - xc) * ry + (long)(y - yc) * (y - yc) * rx <= rx * ry)
                        bmp.Pixels[y * bmp.PixelWidth + x] = pixel;
                }
            }
        }

        /// <summary>
        /// A rectangle past the bitmap's edge throws here; WriteableBitmapEx clamps it to the
        /// bitmap.
        /// </summary>
        public static WriteableBitmap Crop(this WriteableBitmap bmp, int x, int y, int width, int height)
        {
            var result = new WriteableBitmap(width, height);
            for (int row = 0; row < height; row++)
                Array.Copy(bmp.Pixels, (y + row) * bmp.PixelWidth + x, result.Pixels, row * width, width);
            return result;
        }
    }
}
