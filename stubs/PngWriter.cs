// Stand-in for the outside PNG writer whose WritePNG Designer calls, which no registry here serves. It
// stores each pixel's four bytes in memory order (B, G, R, A) as the PNG's R, G, B, A, which is what
// Designer's load loop reads back and flips. Encoded with StbImageWriteSharp.
using System.IO;
using StbImageWriteSharp;

namespace System.Windows.Media.Imaging
{
    public static class PngWriterExtensions
    {
        public static void WritePNG(this WriteableBitmap bmp, Stream stream)
        {
            byte[] bytes = new byte[bmp.Pixels.Length * 4];
            Buffer.BlockCopy(bmp.Pixels, 0, bytes, 0, bytes.Length);
            new ImageWriter().WritePng(bytes, bmp.PixelWidth, bmp.PixelHeight, ColorComponents.RedGreenBlueAlpha, stream);
        }
    }
}
