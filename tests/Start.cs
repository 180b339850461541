using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Microsoft.Phone.Shell;
using Stubs;
using Tile_Painter;
using Xunit;

// The tests share Application.Current and the isolated store: they run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tile_Painter.Tests
{
    // Starts the app as the example does, on a store as a new install leaves it
    static class Start
    {
        public static App App(string address = null)
        {
            // Removing the store first makes each test start as a new install.
            IsolatedStorageFile.GetUserStoreForApplication().Remove();
            App app = new App();
            if (address == null)
            {
                // With no address, the app starts at the manifest's DefaultTask page, as the phone
                // launches it.
                XElement manifest = XElement.Load(typeof(App).Assembly.GetManifestResourceStream("WMAppManifest.xml"));
                address = "/" + (string)manifest.Descendants("DefaultTask").First().Attribute("NavigationPage");
            }
            app.RootFrame.Navigate(new Uri(address, UriKind.Relative));
            return app;
        }

        public static object Page
        {
            get { return ((App)Application.Current).RootFrame.Content; }
        }

        // An element of the page showing, by its x:Name
        public static T Find<T>(string name)
        {
            // A name the page lacks gives null.
            return (T)((FrameworkElement)Page).FindName(name);
        }

        // Designer opened from Home, as a person opens it
        public static Designer Designer()
        {
            App();
            Phone.Click(Find<Button>("button1"));
            return (Designer)Page;
        }

        // Save and pin from Designer's app-bar menu, then back from the dialog; the descriptor's lines
        public static string[] SaveAndPin(string name)
        {
            Phone.Click(((Designer)Page).ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>().Single(i => i.Text == "save and pin"));
            Find<TextBox>("m_fileName").Text = name;
            // On the save dialog, button2 is the save button.
            Phone.Click(Find<Button>("button2"));
            Phone.Back();
            using (var reader = new StreamReader(IsolatedStorageFile.GetUserStoreForApplication().OpenFile(name, FileMode.Open)))
            {
                // The final newline leaves an empty last entry.
                return reader.ReadToEnd().Split(Environment.NewLine);
            }
        }

        // A pixel of a bitmap: premultiplied ARGB
        public static uint Pixel(ImageSource bitmap, int x, int y)
        {
            var b = (WriteableBitmap)bitmap;
            // Pixels are premultiplied, so transparent reads 0, and only opaque colours read as
            // their ARGB.
            return (uint)b.Pixels[y * b.PixelWidth + x];
        }

        // A pixel of the tile's painting on a side ("m_MainImage", "m_BackImage"), and of the preview
        public static uint Painted(string image, int x, int y)
        {
            return Pixel(Find<Image>(image).Source, x, y);
        }

        public static uint Preview(int x, int y)
        {
            // The preview is the canvas background's bitmap.
            return Pixel(((ImageBrush)Find<Canvas>("m_Preview").Background).ImageSource, x, y);
        }
    }
}
