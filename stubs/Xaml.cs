// Stand-in for Silverlight's XAML reader (Application.LoadComponent): builds the element tree of a page
// from the XAML embedded in the app. Attributes for which the stand-in has no property (layout, fonts,
// orientation) are passed over: the phone's renderer is not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace Stubs
{
    internal static class Xaml
    {
        const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] PresentationNamespaces = { "System.Windows", "System.Windows.Controls", "System.Windows.Shapes", "System.Windows.Media" };

        static readonly Dictionary<string, uint> NamedColors = new Dictionary<string, uint>
        {
            { "Transparent", 0x00FFFFFF }, { "Black", 0xFF000000 }, { "White", 0xFFFFFFFF },
            { "Red", 0xFFFF0000 }, { "Lime", 0xFF00FF00 }, { "Blue", 0xFF0000FF },
        };

        // The XAML at a path of the app ("/Home.xaml"), or null
        public static XElement Read(Assembly assembly, string path)
        {
            using (Stream stream = assembly.GetManifestResourceStream(path))
            {
                return stream == null ? null : XElement.Load(stream);
            }
        }

        // The class that the XAML at a path declares with x:Class
        public static Type ClassOf(Assembly assembly, string path)
        {
            XElement root = Read(assembly, path);
            return root == null ? null : assembly.GetType((string)root.Attribute(X + "Class"));
        }

        public static void Load(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString;
            // The assembly named before ";component" is ignored; the XAML is read from the
            // component's own assembly, whereas Silverlight loads it from the named one.
            path = path.Substring(path.IndexOf(";component", StringComparison.Ordinal) + ";component".Length);

            var names = new Dictionary<string, object>();
            Fill(component, Read(component.GetType().Assembly, path), component, names);

            FrameworkElement element = component as FrameworkElement;
            if (element != null)
                element.m_names = names;
        }

        static object Create(XElement element, object root, Dictionary<string, object> names)
        {
            string ns = element.Name.NamespaceName;
            string[] spaces = ns == Presentation ? PresentationNamespaces : new[] { ns.Substring("clr-namespace:".Length).Split(';')[0] };
            Type type = (from assembly in AppDomain.CurrentDomain.GetAssemblies()
                         from space in spaces
                         let t = assembly.GetType(space + "." + element.Name.LocalName)
                         where t != null
                         select t).First();

            object created = Activator.CreateInstance(type);
            Fill(created, element, root, names);
            return created;
        }

        static void Fill(object target, XElement element, object root, Dictionary<string, object> names)
        {
            Type type = target.GetType();

            foreach (XAttribute attribute in element.Attributes())
            {
                string name = attribute.Name.LocalName;
                if (attribute.Name == X + "Name")
                    names[attribute.Value] = target;
                else if (attribute.IsNamespaceDeclaration || attribute.Name.Namespace != XNamespace.None)
                    continue;

                EventInfo e = type.GetEvent(name);
                if (e != null)
                {
                    MethodInfo handler = root.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    e.AddEventHandler(target, Delegate.CreateDelegate(e.EventHandlerType, root, handler));
                    continue;
                }

                PropertyInfo property = type.GetProperty(name);
                if (property != null && property.CanWrite)
                    property.SetValue(target, Value(attribute.Value, property.PropertyType));
            }

            foreach (XElement child in element.Elements())
            {
                string name = child.Name.LocalName;
                int dot = name.IndexOf('.');
                if (dot < 0)
                {
                    object content = Create(child, root, names);
                    if (target is Panel)
                        ((Panel)target).Children.Add((UIElement)content);
                    else
                        type.GetProperty("Content").SetValue(target, content);
                    continue;
                }

                // A property element: <Page.ApplicationBar>, <ApplicationBar.MenuItems>
                PropertyInfo property = type.GetProperty(name.Substring(dot + 1));
                if (property == null)
                    continue;

                foreach (XElement item in child.Elements())
                {
                    object value = Create(item, root, names);
                    IList list = property.GetValue(target) as IList;
                    if (list != null)
                        list.Add(value);
                    else
                        property.SetValue(target, value);
                }
            }
        }

        static object Value(string text, Type type)
        {
            // Only StaticResource is understood; other markup extensions such as {Binding} go on
            // as plain text, while Silverlight evaluates them.
            if (text.StartsWith("{StaticResource ", StringComparison.Ordinal))
                return Application.Current.Resources[text.Substring("{StaticResource ".Length).TrimEnd('}').Trim()];
            if (type == typeof(string) || type == typeof(object))
                return text;
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type == typeof(Thickness))
            {
                double[] v = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                // One or four values only; Silverlight also takes two, as horizontal and vertical.
                return v.Length == 1 ? new Thickness(v[0], v[0], v[0], v[0]) : new Thickness(v[0], v[1], v[2], v[3]);
            }
            if (type == typeof(Brush))
            {
                // Six hex digits give alpha 0 here: "#FF0000" becomes 0x00FF0000, transparent,
                // while Silverlight reads it as opaque red; only the six listed names are known.
                uint argb = text.StartsWith("#") ? Convert.ToUInt32(text.Substring(1), 16) : NamedColors[text];
                return new SolidColorBrush(Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb));
            }
            if (type == typeof(ImageSource))
                return new BitmapImage(new Uri(text, UriKind.Relative));
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
