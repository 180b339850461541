// Stand-in for the phone's hands: what a person does on the phone, delivered to the app as the phone
// delivers it. The example and the tests make these calls.
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

namespace Stubs
{
    public static class Phone
    {
        internal static object s_chooser;
        internal static Action s_cancel;

        // A click on a button, a radio button or an app-bar menu item
        public static void Click(object target)
        {
            if (target is ApplicationBarMenuItem)
                ((ApplicationBarMenuItem)target).OnClick();
            else
                ((ButtonBase)target).OnClick();
            DispatcherTimer.TickAll();
        }

        // A tap on an element at a point of its own
        public static void Tap(UIElement element, double x, double y)
        {
            element.RaiseTap(new GestureEventArgs(new Point(x, y)));
            DispatcherTimer.TickAll();
        }

        // A drag on an element from one point of its own to another
        public static void Drag(UIElement element, double fromX, double fromY, double toX, double toY)
        {
            element.RaiseManipulationDelta(new ManipulationDeltaEventArgs
            {
                ManipulationOrigin = new Point(toX, toY),
                DeltaManipulation = new ManipulationDelta { Translation = new Point(toX - fromX, toY - fromY) }
            });
            DispatcherTimer.TickAll();
        }

        // The back key
        public static void Back()
        {
            ((PhoneApplicationFrame)Application.Current.RootVisual).BackKey();
            DispatcherTimer.TickAll();
        }

        // Answers to the chooser shown: a photo, a contact's phone number, a contact's e-mail address
        public static void ChoosePhoto(Stream photo)
        {
            Answer(new PhotoResult { TaskResult = TaskResult.OK, ChosenPhoto = photo });
        }

        public static void ChoosePhoneNumber(string phoneNumber, string displayName)
        {
            Answer(new PhoneNumberResult { TaskResult = TaskResult.OK, PhoneNumber = phoneNumber, DisplayName = displayName });
        }

        public static void ChooseEmail(string email)
        {
            Answer(new EmailResult { TaskResult = TaskResult.OK, Email = email });
        }

        public static void CancelChooser()
        {
            Action cancel = s_cancel;
            s_chooser = null;
            cancel();
            DispatcherTimer.TickAll();
        }

        static void Answer<T>(T result) where T : TaskEventArgs, new()
        {
            var chooser = (ChooserBase<T>)s_chooser;
            s_chooser = null;
            chooser.Complete(result);
            DispatcherTimer.TickAll();
        }
    }
}
