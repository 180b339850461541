/*
 * Drives Designer's action dialog through each kind of action, then saves under a name and reads
 * back the first two lines of the stored descriptor (the action and its data). The text and web
 * actions take what is typed, while call and email take a chooser's answer. The last step reopens
 * a saved tile from Open to check that the dialog restores its action.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Stubs;
using Xunit;

namespace Tile_Painter.Tests
{
    public class ActionTests
    {
        /// <summary>
        /// Start.Designer has already pressed Home's button1, so this button1 is Designer's own
        /// button, which opens the action dialog; the radio button is found by the action's name.
        /// </summary>
        internal static void Choose(string action)
        {
            Phone.Click(Start.Find<Button>("button1"));
            Phone.Click(Start.Find<RadioButton>(action));
        }

        [Fact]
        public void ActionsTakeTypedTextOrTheChoosersAnswer()
        {
            Start.Designer();
            TextBox box = Start.Find<TextBox>("m_actionTB");

            // Cancelling the text chooser still leaves the text action chosen, with empty data.
            Choose("text");
            Phone.CancelChooser();
            Phone.Click(Start.Find<Button>("button12"));
            Assert.Equal(new[] { "text", "" }, Start.SaveAndPin("a")[0..2]);

            Choose("web");
            Assert.Equal("http://www.", box.Text);
            Assert.Equal(InputScopeNameValue.Url, ((InputScopeName)box.InputScope.Names[0]).NameValue);
            box.Text = "http://www.example.com";
            Phone.Click(Start.Find<Button>("button12"));
            Assert.Equal(new[] { "web", "http://www.example.com" }, Start.SaveAndPin("b")[0..2]);
            // Reopening the dialog and saving again under the same name "b" shows that the new
            // text replaces the old data in the descriptor.
            Phone.Click(Start.Find<Button>("button1"));
            box.Text = "http://www.example.org";
            Phone.Click(Start.Find<Button>("button12"));
            Assert.Equal(new[] { "web", "http://www.example.org" }, Start.SaveAndPin("b")[0..2]);

            Choose("call");
            Phone.ChoosePhoneNumber("5550100", "Ann");
            // The box shows only the display name, but the descriptor stores number and name
            // joined by '|'.
            Assert.Equal("Ann", box.Text);
            Assert.False(box.IsEnabled);
            Phone.Click(Start.Find<Button>("button12"));
            Assert.Equal(new[] { "call", "5550100|Ann" }, Start.SaveAndPin("c")[0..2]);

            Choose("email");
            Phone.ChooseEmail("ann@example.com");
            Phone.Click(Start.Find<Button>("button12"));
            Assert.Equal(new[] { "email", "ann@example.com" }, Start.SaveAndPin("d")[0..2]);
            // The radio buttons are exclusive, so choosing email unchecks call.
            Assert.False(Start.Find<RadioButton>("call").IsChecked);

            Phone.Back();
            Phone.Click(Start.Find<Button>("button2"));
            Phone.Tap(Start.Find<Grid>("InnerGrid").Children.OfType<TextBlock>().First(t => t.Text == "a"), 10, 10);
            Assert.True(Start.Find<RadioButton>("text").IsChecked);
        }
    }
}
