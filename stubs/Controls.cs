// Stand-in for Silverlight for Windows Phone 7.1's controls, shapes and input (System.Windows.Controls,
// .Shapes, .Input): the properties and events that Tile Painter's XAML and code read, set and handle.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public enum ScrollBarVisibility
    {
        Disabled,
        Auto,
        Hidden,
        Visible
    }

    public class Panel : FrameworkElement
    {
        public Brush Background { get; set; }
        public List<UIElement> Children { get; } = new List<UIElement>();

        internal override IEnumerable<FrameworkElement> Inner()
        {
            return Children.OfType<FrameworkElement>();
        }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class Canvas : Panel
    {
    }

    public class Control : FrameworkElement
    {
        public Brush Background { get; set; }
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Returns true without moving focus; Silverlight returns false when the control cannot
        /// take it.
        /// </summary>
        public bool Focus()
        {
            return true;
        }
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }

        internal override IEnumerable<FrameworkElement> Inner()
        {
            return new[] { Content }.OfType<FrameworkElement>();
        }
    }

    public class UserControl : Control
    {
        public UIElement Content { get; set; }

        internal override IEnumerable<FrameworkElement> Inner()
        {
            return new[] { Content }.OfType<FrameworkElement>();
        }
    }

    public class ScrollViewer : ContentControl
    {
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
    }

    public class Button : ButtonBase
    {
    }

    public class RadioButton : ToggleButton
    {
        public string GroupName { get; set; }

        // Checking one radio button unchecks the others of its group on the page showing
        internal override void OnChecked()
        {
            var frame = (FrameworkElement)Application.Current.RootVisual;
            foreach (RadioButton other in frame.Tree().OfType<RadioButton>())
            {
                // Buttons with no GroupName all match here, page-wide; in Silverlight those group
                // only within one parent panel.
                if (other != this && other.GroupName == GroupName)
                    other.IsChecked = false;
            }
            base.OnChecked();
        }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
        public int SelectionStart { get; set; }
        public System.Windows.Input.InputScope InputScope { get; set; }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class Slider : Control
    {
        double m_value;

        public double Value
        {
            get { return m_value; }
            set
            {
                bool changed = m_value != value;
                m_value = value;
                // No clamping and empty args here: the phone's Slider keeps Value within Minimum
                // and Maximum and reports OldValue and NewValue.
                if (changed && ValueChanged != null)
                    ValueChanged(this, new RoutedPropertyChangedEventArgs<double>());
            }
        }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        internal virtual void OnClick()
        {
            if (Click != null)
                Click(this, new RoutedEventArgs());
        }
    }

    public class ToggleButton : ButtonBase
    {
        bool? m_isChecked = false;

        public bool? IsChecked
        {
            get { return m_isChecked; }
            set
            {
                bool changed = m_isChecked != value;
                m_isChecked = value;
                if (changed && value == true)
                    OnChecked();
            }
        }

        public event RoutedEventHandler Checked;

        internal virtual void OnChecked()
        {
            if (Checked != null)
                Checked(this, new RoutedEventArgs());
        }

        internal override void OnClick()
        {
            // Always checks; the phone's ToggleButton unchecks a checked one on click, while a
            // RadioButton stays checked.
            IsChecked = true;
            base.OnClick();
        }
    }
}

namespace System.Windows.Shapes
{
    public class Rectangle : FrameworkElement
    {
        public Brush Fill { get; set; }
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
        readonly Point m_position;

        internal GestureEventArgs(Point position)
        {
            m_position = position;
        }

        // The point tapped, in the tapped element's space
        public Point GetPosition(UIElement relativeTo)
        {
            // relativeTo is ignored; the phone converts the point into that element's coordinates.
            return m_position;
        }
    }

    public class ManipulationDelta
    {
        public Point Translation { get; internal set; }
    }

    public class ManipulationDeltaEventArgs : RoutedEventArgs
    {
        public Point ManipulationOrigin { get; internal set; }
        public ManipulationDelta DeltaManipulation { get; internal set; }
    }

    public enum InputScopeNameValue
    {
        Default,
        Url,
        MapsStreetAddress
    }

    public class InputScopeName
    {
        public InputScopeNameValue NameValue { get; set; }
    }

    public class InputScope
    {
        public IList Names { get; } = new List<InputScopeName>();
    }
}
