/*
 * Paints through taps and drags on Designer's canvases and reads back both the painted bitmap of a
 * side and the small preview. It covers the palette, the custom colour sliders, the eraser,
 * clearing, and the back side, which paints apart from the front. Every check compares a
 * premultiplied ARGB pixel read through Start.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Stubs;
using Xunit;

namespace Tile_Painter.Tests
{
    public class PaintTests
    {
        /// <summary>
        /// Both colours have alpha 255, so their premultiplied form equals the plain colour, and 0
        /// is an untouched, fully transparent pixel.
        /// </summary>
        const uint White = 0xFFFFFFFF, Blue = 0xFF1BA1E2;

        [Fact]
        public void TapPaintsADotAndADragALineAndThePreviewFollows()
        {
            Start.Designer();
            Canvas canvas = Start.Find<Canvas>("m_MainCanvas");

            Phone.Tap(canvas, 100, 100);
            // The tap at (100, 100) paints at 109 but not at 112 on the same row, so the dot's
            // radius is at least 9 and under 12 pixels.
            Assert.Equal(Blue, Start.Painted("m_MainImage", 100, 100));
            Assert.Equal(Blue, Start.Painted("m_MainImage", 109, 100));
            Assert.Equal(0u, Start.Painted("m_MainImage", 112, 100));
            Assert.Equal(Blue, Start.Preview(40, 40));
            Assert.Equal(White, Start.Preview(80, 40));

            // Phone.Drag reports only the end point (150, 300) and the translation (100, 0), so
            // blue at x = 50 shows that the stroke begins at the end point minus the translation.
            Phone.Drag(canvas, 50, 300, 150, 300);
            Assert.All(new[] { 50, 75, 100, 135 }, x => Assert.Equal(Blue, Start.Painted("m_MainImage", x, 300)));
            // Clear 20 pixels below the stroke, so the line is thinner than that.
            Assert.Equal(0u, Start.Painted("m_MainImage", 100, 320));
            Assert.Equal(Blue, Start.Preview(40, 120));
        }

        [Fact]
        public void PaletteCustomColourAndEraser()
        {
            Start.Designer();
            Canvas canvas = Start.Find<Canvas>("m_MainCanvas");

            // button11 opens the palette, and button4 picks the colour checked next.
            Phone.Click(Start.Find<Button>("button11"));
            Phone.Click(Start.Find<Button>("button4"));
            Phone.Tap(canvas, 100, 100);
            Assert.Equal(0xFFE51400, Start.Painted("m_MainImage", 100, 100));

            Phone.Click(Start.Find<Button>("button11"));
            Phone.Click(Start.Find<Button>("m_CustomColor"));
            // The custom colour is built from the sliders' values; the rectangle shows it before
            // m_CCOk applies it to the brush.
            Start.Find<Slider>("slider1").Value = 10;
            Start.Find<Slider>("slider3").Value = 5;
            Assert.Equal(Color.FromArgb(255, 255, 0, 127), ((SolidColorBrush)Start.Find<System.Windows.Shapes.Rectangle>("m_CCRect").Fill).Color);
            Phone.Click(Start.Find<Button>("m_CCOk"));
            Phone.Tap(canvas, 200, 200);
            Assert.Equal(0xFFFF007F, Start.Painted("m_MainImage", 200, 200));

            Phone.Click(Start.Find<Button>("button11"));
            Phone.Click(Start.Find<Button>("m_Eraser"));
            // Erasing leaves the painting transparent, so the preview shows the white canvas
            // background through it, while the dot at (200, 200) keeps its colour.
            Phone.Tap(canvas, 100, 100);
            Assert.Equal(0u, Start.Painted("m_MainImage", 100, 100));
            Assert.Equal(White, Start.Preview(40, 40));
            Assert.Equal(0xFFFF007F, Start.Painted("m_MainImage", 200, 200));

            // Back on the paint brush, the last colour chosen (the custom one) is still used, not
            // the palette colour picked before it.
            Phone.Click(Start.Find<Button>("m_PaintBrush"));
            Phone.Tap(canvas, 100, 100);
            Assert.Equal(0xFFFF007F, Start.Painted("m_MainImage", 100, 100));
        }

        [Fact]
        public void ClearWipesThePaintingAndTheBackground()
        {
            Start.Designer();
            Phone.Tap(Start.Find<Canvas>("m_MainCanvas"), 100, 100);
            // A background photo is set first, so the check below shows that Clear also replaces
            // an image background with solid white.
            Phone.Click(Start.Find<Button>("m_Background"));
            Phone.ChoosePhoto(PhotoTests.Photo(60, 60));
            Assert.IsType<ImageBrush>(Start.Find<Canvas>("m_MainCanvas").Background);

            Phone.Click(Start.Find<Button>("m_Clear"));

            Assert.All(((WriteableBitmap)Start.Find<Image>("m_MainImage").Source).Pixels, p => Assert.Equal(0, p));
            Assert.Equal(Colors.White, ((SolidColorBrush)Start.Find<Canvas>("m_MainCanvas").Background).Color);
            Assert.Equal(White, Start.Preview(40, 40));
        }

        [Fact]
        public void BackSidePaintsApartAndThePreviewFollowsEachFlip()
        {
            Start.Designer();
            Button flip = Start.Find<Button>("m_ReverseButton");

            Phone.Click(flip);
            Assert.Equal("Flip to front", flip.Content);
            // With the back side showing, the drag on m_MainCanvas must leave the front painting
            // all transparent, as the next check asserts.
            Phone.Tap(Start.Find<Canvas>("m_BackCanvas"), 200, 200);
            Phone.Drag(Start.Find<Canvas>("m_MainCanvas"), 0, 0, 100, 0);

            Assert.Equal(Blue, Start.Painted("m_BackImage", 200, 200));
            Assert.All(((WriteableBitmap)Start.Find<Image>("m_MainImage").Source).Pixels, p => Assert.Equal(0, p));
            Assert.Equal(Blue, Start.Preview(80, 80));

            // The same preview pixel is blue while the back shows and white after flipping to the
            // front, so the preview draws whichever side is showing.
            Phone.Click(flip);
            Assert.Equal("Flip to back", flip.Content);
            Assert.Equal(White, Start.Preview(80, 80));
        }
    }
}
