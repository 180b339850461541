/*
 * Checks save and pin, reopening a saved tile from Open, and starting the app at a pinned tile's
 * address. Load decodes a file from the isolated store, Near compares JPEG pixels loosely, and
 * Launch captures what a start prints. Start.App removes the isolated store first, so each test
 * makes all its Load calls before any Launch.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Shell;
using Stubs;
using Xunit;

namespace Tile_Painter.Tests
{
    public class SaveTests
    {
        const uint Blue = 0xFF1BA1E2, Red = 0xFFE51400;

        static BitmapImage Load(string path)
        {
            var image = new BitmapImage();
            image.SetSource(IsolatedStorageFile.GetUserStoreForApplication().OpenFile(path, FileMode.Open));
            return image;
        }

        // A JPEG's pixel: each channel within a few steps of the colour
        static void Near(uint expected, int pixel)
        {
            // Checks only blue, green and red (shifts 0, 8, 16), each within 12 steps, so small
            // JPEG losses pass; alpha is not compared.
            Assert.All(new[] { 0, 8, 16 }, s => Assert.InRange((pixel >> s & 0xFF) - (int)(expected >> s & 0xFF), -12, 12));
        }

        // What the example start prints as a launcher runs, given a tile's address; Home shows after it
        static string Launch(string address)
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Start.App, not the example's Main, so the store is wiped before the start, as at
                // a new install.
                App app = Start.App(address);
                Assert.IsType<Home>(app.RootFrame.Content);
            }
            finally
            {
                // Restored in finally so that a failed assertion does not leave the console
                // captured for later tests.
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void SaveAndPinStoresTheTileAndPinsItsImage()
        {
            Start.Designer();
            Phone.Tap(Start.Find<Canvas>("m_MainCanvas"), 100, 100);
            Phone.Click(Start.Find<Button>("m_Background"));
            Phone.ChoosePhoto(PhotoTests.Photo(20, 10));
            ActionTests.Choose("web");
            Start.Find<TextBox>("m_actionTB").Text = "http://www.example.com/?a=1&b=2";
            Phone.Click(Start.Find<Button>("button12"));

            string[] lines = Start.SaveAndPin("tile");

            // The fifth, empty line comes from the descriptor's closing newline when the text is
            // split.
            Assert.Equal(new[] { "web", "http://www.example.com/?a=1&b=2", "/Shared/ShellContent/tilef.jpg", "/Shared/ShellContent/tilefTop.jpg", "" }, lines);
            Assert.Equal(437, Load("/Shared/ShellContent/tilef.jpg").PixelWidth);
            Assert.Equal(437, Load("/Shared/ShellContent/tilefTop.jpg").PixelWidth);

            ShellTile tile = ShellTile.ActiveTiles.Last();
            // launchData is URL-encoded (':' becomes %3A, '/' %2F, '?' %3F, '=' %3D, '&' %26), so
            // the '&' inside the web address does not split the query; rand is any run of digits.
            Assert.Matches(@"^/MainPage\.xaml\?rand=\d+&launch=web&launchData=http%3A%2F%2Fwww\.example\.com%2F%3Fa%3D1%26b%3D2$", tile.NavigationUri.OriginalString);
            Assert.Equal("isostore:/Shared/ShellContent/tile.jpg", tile.Data.BackgroundImage.OriginalString);
            // Nothing was painted on the back side, so no back image is set.
            Assert.Null(tile.Data.BackBackgroundImage);
            BitmapImage front = Load(tile.Data.BackgroundImage.AbsolutePath);
            Assert.Equal(173, front.PixelWidth);
            int[] pixels = new WriteableBitmap(front).Pixels;
            // The tap at (100, 100) on the 437-wide painting lands near (40, 40) in the 173-wide
            // tile (100 × 173 / 437 ≈ 39.6); (150, 150) falls on the photo's Middle, which covers
            // the whole canvas after cropping to its 10 × 10 centre.
            Near(Blue, pixels[40 * 173 + 40]);
            Near(PhotoTests.Middle, pixels[150 * 173 + 150]);
            Assert.Equal("WebBrowserTask http://www.example.com/?a=1&b=2" + Environment.NewLine, Launch(tile.NavigationUri.OriginalString));
        }

        [Fact]
        public void OpenReopensASavedTileWithItsBackSideAndAction()
        {
            Start.Designer();
            Phone.Click(Start.Find<Button>("button11"));
            Phone.Click(Start.Find<Button>("button4"));
            Phone.Tap(Start.Find<Canvas>("m_MainCanvas"), 100, 100);
            Phone.Click(Start.Find<Button>("m_Background"));
            Phone.ChoosePhoto(PhotoTests.Photo(80, 40));
            Phone.Click(Start.Find<Button>("m_ReverseButton"));
            Phone.Tap(Start.Find<Canvas>("m_BackCanvas"), 200, 200);
            ActionTests.Choose("call");
            Phone.ChoosePhoneNumber("5550100", "Ann & Bob");
            Phone.Click(Start.Find<Button>("button12"));
            // Seven lines, two more than the five of a front-only tile, and a back image is now
            // set.
            Assert.Equal(7, Start.SaveAndPin("tile").Length);
            Assert.NotNull(ShellTile.ActiveTiles.Last().Data.BackBackgroundImage);
            Phone.Back();

            Phone.Click(Start.Find<Button>("button2"));
            TextBlock listed = Start.Find<Grid>("InnerGrid").Children.OfType<TextBlock>().Single();
            Assert.Equal("tile", listed.Text);
            Phone.Tap(listed, 10, 10);

            Assert.IsType<Designer>(Start.Page);
            Assert.Equal(Red, Start.Painted("m_MainImage", 100, 100));
            // The tap at (200, 200) was made on the back canvas, so the front stays transparent
            // there.
            Assert.Equal(0u, Start.Painted("m_MainImage", 200, 200));
            Near(PhotoTests.Middle, ((WriteableBitmap)((ImageBrush)Start.Find<Canvas>("m_MainCanvas").Background).ImageSource).Pixels[0]);
            Assert.Equal("Flip to back", Start.Find<Button>("m_ReverseButton").Content);
            Assert.Equal(Red, Start.Painted("m_BackImage", 200, 200));
            Assert.True(Start.Find<RadioButton>("call").IsChecked);
            // The '&' in the display name survives saving and reopening.
            Assert.Equal("Ann & Bob", Start.Find<TextBox>("m_actionTB").Text);
        }

        /// <summary>
        /// The launch text is appended after "launch=", so its own "&amp;launchData=" forms the
        /// rest of the query string. Empty call data prints an empty number and an empty name; the
        /// text action drops the name; the web address comes back normalized with a trailing '/'.
        /// </summary>
        [Theory]
        [InlineData("call&launchData=5550100|Ann", "PhoneCallTask 5550100 Ann")]
        [InlineData("call&launchData=", "PhoneCallTask  ")]
        [InlineData("text&launchData=5550100|Ann", "SmsComposeTask 5550100")]
        [InlineData("email&launchData=ann@example.com", "EmailComposeTask ann@example.com")]
        [InlineData("web&launchData=http://www.example.com", "WebBrowserTask http://www.example.com/")]
        [InlineData("map&launchData=1 Main St", "BingMapsDirectionsTask 1 Main St")]
        [InlineData("market&launchData=", "MarketplaceHubTask Applications")]
        public void TileAddressRunsItsActionThenShowsHome(string launch, string launched)
        {
            Assert.Equal(launched + Environment.NewLine, Launch("/MainPage.xaml?rand=7&launch=" + launch));
        }
    }
}
