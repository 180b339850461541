/*
 * Start page with buttons to the designer, open and about pages; when its layout loads it empties
 * the back stack, so this page becomes the first entry in navigation history.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;

namespace Tile_Painter
{
    public partial class Home : PhoneApplicationPage
    {
        // Constructor
        public Home()
        {
            InitializeComponent();
        }

        private void LayoutRoot_Loaded(object sender, RoutedEventArgs e)
        {
            // Removes entries one at a time until none remain, so pressing Back from here leaves
            // the app instead of returning to an earlier page.
            while (NavigationService.CanGoBack)
                NavigationService.RemoveBackEntry();
        }
        
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Designer.xaml", UriKind.Relative));
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Open.xaml", UriKind.Relative));
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/About.xaml", UriKind.Relative));
        }      
    }
}
