/*
 * Checks the app's start and its moves between pages. The start lands on Home with nothing behind
 * it, Home's three buttons open Designer, Open and About, and in Designer the back key first
 * closes an open panel and only then leaves.
 */
using System.Windows;
using System.Windows.Controls;
using Stubs;
using Xunit;

namespace Tile_Painter.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartGoesOnToHomeAndBackFromHomeLeavesTheApp()
        {
            App app = Start.App();

            Assert.IsType<Home>(app.RootFrame.Content);
            Assert.Equal("/Home.xaml", app.RootFrame.CurrentSource.OriginalString);
            // Home is the only entry in the back stack, so the back key that follows leaves the
            // app and the frame then shows nothing.
            Assert.False(((Home)app.RootFrame.Content).NavigationService.CanGoBack);

            Phone.Back();
            Assert.Null(app.RootFrame.Content);
        }

        [Fact]
        public void MenuOpensDesignerAndOpen()
        {
            Start.App();

            Phone.Click(Start.Find<Button>("button1"));
            Assert.IsType<Designer>(Start.Page);

            // Back returns from Designer to Home, so this button2 is Home's button, not
            // Designer's.
            Phone.Back();
            Phone.Click(Start.Find<Button>("button2"));
            Assert.IsType<Open>(Start.Page);
        }

        [Fact]
        public void AboutShowsTheApp()
        {
            Start.App();

            Phone.Click(Start.Find<Button>("button3"));

            Assert.IsType<About>(Start.Page);
            Assert.Equal("TILE PAINTER", Start.Find<TextBlock>("ApplicationTitle").Text);
        }

        [Fact]
        public void BackKeyClosesAnOpenPanelThenLeavesDesigner()
        {
            Start.App();
            Phone.Click(Start.Find<Button>("button1"));

            // The first button1 is Home's and opens Designer; the second is Designer's and opens
            // the action dialog, which hides ContentPanel.
            Phone.Click(Start.Find<Button>("button1"));
            Assert.Equal(Visibility.Visible, Start.Find<Grid>("m_ActionDialog").Visibility);
            Assert.Equal(Visibility.Collapsed, Start.Find<Grid>("ContentPanel").Visibility);

            Phone.Back();
            Assert.IsType<Designer>(Start.Page);
            Assert.Equal(Visibility.Collapsed, Start.Find<Grid>("m_ActionDialog").Visibility);
            Assert.Equal(Visibility.Visible, Start.Find<Grid>("ContentPanel").Visibility);

            // button11 opens the colour grid; the back key closes it without leaving Designer, and
            // only the next back returns to Home.
            Phone.Click(Start.Find<Button>("button11"));
            Phone.Back();
            Assert.Equal(Visibility.Collapsed, Start.Find<Grid>("m_ColorGrid").Visibility);
            Assert.IsType<Designer>(Start.Page);

            Phone.Back();
            Assert.IsType<Home>(Start.Page);
        }
    }
}
