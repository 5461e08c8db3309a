// Stand-in for the Silverlight runtime: the XAML loader behind Application.LoadComponent.
using System.Globalization;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;

namespace System.Windows
{
    /// <summary>
    /// Creates the elements by name, sets the attributes the stand-in's types have (layout-only ones
    /// are skipped), adds children, items and content, keeps x:Name, and hooks event attributes to
    /// the root's methods.
    /// </summary>
    internal static class XamlLoader
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] Namespaces = { "System.Windows.Controls", "System.Windows.Shapes", "System.Windows" };

        internal static void Apply(object target, XElement element, object root)
        {
            Type type = target.GetType();
            foreach (XAttribute a in element.Attributes())
            {
                string name = a.Name.LocalName;
                // Attributes with a dot, such as Canvas.Left or Grid.Row, are skipped and keep
                // their defaults, unlike Silverlight's XAML loader, which sets these attached
                // properties.
                if (a.IsNamespaceDeclaration || name.Contains('.')) continue;
                if (a.Name.Namespace == X)
                {
                    if (name == "Name") ((FrameworkElement)target).Name = a.Value;
                    continue;
                }
                EventInfo ev = type.GetEvent(name);
                if (ev != null)
                {
                    MethodInfo handler = root.GetType().GetMethod(a.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        ?? throw new MissingMethodException(root.GetType().Name, a.Value);
                    ev.AddEventHandler(target, Delegate.CreateDelegate(ev.EventHandlerType, root, handler));
                    continue;
                }
                PropertyInfo p = type.GetProperty(name);
                if (p != null && p.CanWrite && p.SetMethod.IsPublic)
                    p.SetValue(target, Convert(a.Value, p.PropertyType));
            }
            foreach (XElement child in element.Elements())
            {
                if (child.Name.LocalName.Contains('.')) continue;
                object obj = Create(child.Name.LocalName);
                Apply(obj, child, root);
                switch (target)
                {
                    case Panel panel: panel.Children.Add((UIElement)obj); break;
                    case ItemsControl items: items.Items.Add(obj); break;
                    case ContentControl content: content.Content = obj; break;
                    default: throw new NotSupportedException(target.GetType().Name + " takes no child");
                }
            }
        }

        static object Create(string name)
        {
            foreach (string ns in Namespaces)
            {
                Type t = typeof(XamlLoader).Assembly.GetType(ns + "." + name);
                if (t != null) return Activator.CreateInstance(t);
            }
            throw new NotSupportedException("Unknown XAML element " + name);
        }

        static object Convert(string value, Type type)
        {
            Type inner = Nullable.GetUnderlyingType(type) ?? type;
            if (inner == typeof(string) || inner == typeof(object)) return value;
            if (inner == typeof(double)) return value == "Auto" ? double.NaN : double.Parse(value, CultureInfo.InvariantCulture);
            if (inner == typeof(bool)) return bool.Parse(value);
            if (inner.IsEnum) return Enum.Parse(inner, value);
            if (inner == typeof(Uri)) return new Uri(value, UriKind.RelativeOrAbsolute);
            if (inner == typeof(FontFamily)) return new FontFamily(value);
            // Only names of the Colors properties defined here become brushes; a hex value such as
            // #FFFF0000 finds no property and throws, unlike Silverlight, which parses it.
            if (inner == typeof(Brush))
                return new SolidColorBrush((Color)typeof(Colors).GetProperty(value).GetValue(null));
            throw new NotSupportedException("XAML value for " + type.Name);
        }
    }
}
