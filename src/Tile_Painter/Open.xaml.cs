/*
 * Lists each file in the app's isolated storage as a tappable line of text and, on tap, reads that
 * file's six lines and opens the designer page with them as escaped query parameters. The store is
 * opened in Init and kept in m_store for fileTap to reuse.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;

namespace Tile_Painter
{
    public partial class Open : PhoneApplicationPage
    {

        private IsolatedStorageFile m_store;


        public Open()
        {
            InitializeComponent();

            Init();
        }

        private void Init()
        {
            m_store = IsolatedStorageFile.GetUserStoreForApplication();

            string[] files = m_store.GetFileNames();

            ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;

            // Lines step down by 50 from the panel's top margin: with a margin of 10, the first
            // three files sit at 10, 60 and 110.
            int topMargin = (int)ContentPanel.Margin.Top;
            foreach (string file in files)
            {     
                TextBlock text = new TextBlock();
                text.Text = file;
                text.Margin = new Thickness(0, topMargin, 0, 0);
                topMargin += 50;
                text.Tap += new EventHandler<GestureEventArgs>(fileTap);
                InnerGrid.Children.Add(text);
            }
        }


        private void fileTap(object sender, GestureEventArgs e)
        {
            string filename = ((TextBlock)sender).Text;

            
            string action = "";
            string actionData = "";
            string frontTile = "";
            string backTile = "";

            string fTop = "";
            string bTop = "";

            using (var fileStream = new IsolatedStorageFileStream(filename, FileMode.Open, m_store))
            {
                using (StreamReader reader = new StreamReader(fileStream))
                {
                        // Line order is action, action data, front text, front top, back text,
                        // back top; ReadLine returns null for any line past the end of the file.
                        action = reader.ReadLine();
                        actionData = reader.ReadLine();
                        frontTile = reader.ReadLine();
                        fTop = reader.ReadLine();
                        backTile = reader.ReadLine();
                        bTop = reader.ReadLine();
                }
            }
            // The back fields fall back to empty strings when absent, and each value is escaped so
            // characters such as & or = cannot split the query string.
            NavigationService.Navigate(new Uri("/Designer.xaml?f=" + Uri.EscapeDataString(frontTile) + "&fTop=" + Uri.EscapeDataString(fTop) + "&b=" + Uri.EscapeDataString(backTile ?? "") + "&bTop=" + Uri.EscapeDataString(bTop ?? "") + "&action=" + Uri.EscapeDataString(action) + "&actionData=" + Uri.EscapeDataString(actionData), UriKind.Relative));
        }

        private void ContentPanel_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
