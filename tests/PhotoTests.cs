/*
 * Builds PNG photos whose middle square has one known colour, then checks how a chosen photo
 * becomes a side's background. The photo is cropped to its centre square and goes only to the side
 * showing; cancelling the chooser keeps the old background.
 */
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using StbImageWriteSharp;
using Stubs;
using Xunit;

namespace Tile_Painter.Tests
{
    public class PhotoTests
    {
        /// <summary>
        /// Alpha is 255, so Premultiplied leaves each channel as it is (c × 256 &gt;&gt; 8 = c),
        /// and decoded pixels compare equal to this value.
        /// </summary>
        public const uint Middle = 0xFF336699;

        // A PNG photo whose centre square is Middle, red to its left and green to its right
        public static MemoryStream Photo(int width, int height)
        {
            byte[] rgba = new byte[width * height * 4];
            for (int i = 0; i < width * height; i++)
            {
                int x = i % width;
                // For Photo(80, 40), x from 0 to 19 is red ((80 − 40) / 2 = 20), x from 60 on is
                // green ((80 + 40) / 2 = 60), and 20 to 59 is Middle; a photo taller than wide,
                // such as 50 × 100, is Middle throughout.
                uint c = x < (width - height) / 2 ? 0xFFFF0000 : x >= (width + height) / 2 ? 0xFF00FF00 : Middle;
                rgba[i * 4] = (byte)(c >> 16);
                rgba[i * 4 + 1] = (byte)(c >> 8);
                rgba[i * 4 + 2] = (byte)c;
                rgba[i * 4 + 3] = 255;
            }
            var stream = new MemoryStream();
            new ImageWriter().WritePng(rgba, width, height, ColorComponents.RedGreenBlueAlpha, stream);
            // Rewound, because SetSource decodes from the stream's current position.
            stream.Position = 0;
            return stream;
        }

        static WriteableBitmap Background(string canvas)
        {
            return (WriteableBitmap)((ImageBrush)Start.Find<Canvas>(canvas).Background).ImageSource;
        }

        [Fact]
        public void PhotoCroppedToItsCentreIsTheBackgroundOfTheSideShowing()
        {
            Start.Designer();

            Phone.Click(Start.Find<Button>("m_Background"));
            Phone.ChoosePhoto(Photo(80, 40));
            WriteableBitmap front = Background("m_MainCanvas");
            // The 80 × 40 photo is cropped to its 40 × 40 centre, which is all Middle, so no red
            // or green edge remains.
            Assert.Equal(40, front.PixelWidth);
            Assert.Equal(40, front.PixelHeight);
            Assert.All(front.Pixels, p => Assert.Equal(Middle, (uint)p));
            Assert.Equal(Middle, Start.Preview(5, 5));

            Phone.Click(Start.Find<Button>("m_Background"));
            Phone.CancelChooser();
            Assert.Same(front, Background("m_MainCanvas"));

            Phone.Click(Start.Find<Button>("m_ReverseButton"));
            Phone.Click(Start.Find<Button>("m_Background"));
            Phone.ChoosePhoto(Photo(50, 100));
            // Cropping the 50 × 100 photo gives a 50-high square, and the front background is left
            // as the same object.
            Assert.Equal(50, Background("m_BackCanvas").PixelHeight);
            Assert.Same(front, Background("m_MainCanvas"));
        }
    }
}
