using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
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
            IsolatedStorageFile.GetUserStoreForApplication().Remove();
            App app = new App();
            if (address == null)
            {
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
            return (T)((FrameworkElement)Page).FindName(name);
        }
    }
}
