// The phone's part of starting Tile Painter: it creates the app, navigates its frame to the default task
// page that WMAppManifest.xml names, or to a pinned tile's address given as the argument, and prints the
// address of the page now showing.
using System;
using System.Linq;
using System.Xml.Linq;
using Tile_Painter;

class Program
{
    static void Main(string[] args)
    {
        App app = new App();

        string address = args.Length > 0 ? args[0] : null;
        if (address == null)
        {
            XElement manifest = XElement.Load(typeof(App).Assembly.GetManifestResourceStream("WMAppManifest.xml"));
            address = "/" + (string)manifest.Descendants("DefaultTask").First().Attribute("NavigationPage");
        }

        app.RootFrame.Navigate(new Uri(address, UriKind.Relative));
        Console.WriteLine(app.RootFrame.CurrentSource);
    }
}
