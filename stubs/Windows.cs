// Stand-in for Silverlight for Windows Phone 7.1 (System.Windows): the application, the element base
// classes and the value types that Tile Painter uses. The phone's renderer and layout are not rebuilt.
using System.Collections;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public struct Point
    {
        public Point(double x, double y) : this()
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Size
    {
        public Size(double width, double height) : this()
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Thickness
    {
        public Thickness(double left, double top, double right, double bottom) : this()
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Application
    {
        public Application()
        {
            Current = this;

            // The phone's dark theme, as far as the app reads it
            Resources = new ResourceDictionary();
            Resources["PhoneDarkThemeVisibility"] = Visibility.Visible;
            Resources["PhoneChromeBrush"] = new SolidColorBrush(Color.FromArgb(255, 31, 31, 31));

            // The phone makes the folder for tile images when it installs the app
            IsolatedStorageFile.GetUserStoreForApplication().CreateDirectory("Shared/ShellContent");
        }

        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; private set; }
        public SilverlightHost Host { get; } = new SilverlightHost();
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public UIElement RootVisual { get; set; }

        /// <summary>
        /// Never raised by this stub; the phone raises it for exceptions left unhandled on the UI
        /// thread.
        /// </summary>
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Stubs.Xaml.Load(component, resourceLocator);
        }
    }

    public class UIElement
    {
        public Visibility Visibility { get; set; }

        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;

        internal void RaiseTap(GestureEventArgs e)
        {
            if (Tap != null)
                Tap(this, e);
        }

        internal void RaiseManipulationDelta(ManipulationDeltaEventArgs e)
        {
            if (ManipulationDelta != null)
                ManipulationDelta(this, e);
        }
    }

    public class FrameworkElement : UIElement
    {
        internal Dictionary<string, object> m_names;

        public string Name { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public Thickness Margin { get; set; }

        public event RoutedEventHandler Loaded;

        /// <summary>
        /// Only the element that LoadComponent filled has names here, so a call on any other
        /// element gives null; Silverlight searches the whole namescope from any element in it.
        /// </summary>
        public object FindName(string name)
        {
            object found = null;
            if (m_names != null)
                m_names.TryGetValue(name, out found);
            return found;
        }

        // The elements inside this one, for Loaded and for finding a group of radio buttons
        internal virtual IEnumerable<FrameworkElement> Inner()
        {
            return Enumerable.Empty<FrameworkElement>();
        }

        internal IEnumerable<FrameworkElement> Tree()
        {
            return new[] { this }.Concat(Inner().SelectMany(e => e.Tree()));
        }

        internal void RaiseLoaded()
        {
            foreach (FrameworkElement element in Tree().ToList())
            {
                if (element.Loaded != null)
                    element.Loaded(element, new RoutedEventArgs());
            }
        }
    }
}
