// Stand-in for the Silverlight runtime: System.Windows core types (no drawing, no layout).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Xml.Linq;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }
    public enum TextAlignment { Center, Left, Right, Justify }
    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None, OK, Cancel, Yes, No }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class DependencyProperty
    {
        internal DependencyProperty(object defaultValue) { DefaultValue = defaultValue; }
        internal object DefaultValue { get; }
    }

    /// <summary>Holds dependency values; belongs to the dispatcher of the thread that created it.</summary>
    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
        public Dispatcher Dispatcher { get; } = Dispatcher.Current;
        public void SetValue(DependencyProperty dp, object value) { values[dp] = value; }
        public object GetValue(DependencyProperty dp) { return values.TryGetValue(dp, out object v) ? v : dp.DefaultValue; }
    }

    public class RoutedEventArgs : EventArgs { }
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseEventHandler MouseEnter;
        public event MouseEventHandler MouseLeave;
        public event MouseEventHandler MouseMove;

        /// <summary>
        /// Always returns true and takes capture from any element that held it, unlike Silverlight,
        /// where CaptureMouse returns false when capture is not granted.
        /// </summary>
        public bool CaptureMouse() { PluginHost.captured = this; return true; }
        public void ReleaseMouseCapture() { if (PluginHost.captured == this) PluginHost.captured = null; }

        internal void RaiseMouse(string kind, MouseEventArgs e)
        {
            switch (kind)
            {
                case "down": MouseLeftButtonDown?.Invoke(this, (MouseButtonEventArgs)e); break;
                case "up": MouseLeftButtonUp?.Invoke(this, (MouseButtonEventArgs)e); break;
                case "enter": MouseEnter?.Invoke(this, e); break;
                case "leave": MouseLeave?.Invoke(this, e); break;
                case "move": MouseMove?.Invoke(this, e); break;
            }
        }
    }

    public class FrameworkElement : UIElement
    {
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public Cursor Cursor { get; set; }
        public object Tag { get; set; }
        public string Name { get; set; }
        public DependencyObject Parent { get; internal set; }

        /// <summary>The element of that x:Name in this element's tree, or null.</summary>
        public object FindName(string name)
        {
            if (Name == name) return this;
            foreach (FrameworkElement child in LogicalChildren)
            {
                object found = child.FindName(name);
                if (found != null) return found;
            }
            return null;
        }

        internal virtual IEnumerable<FrameworkElement> LogicalChildren { get { return Enumerable.Empty<FrameworkElement>(); } }

        internal static void Adopt(object child, DependencyObject parent)
        {
            if (child is FrameworkElement fe) fe.Parent = parent;
        }
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText) { return Show(messageBoxText, "", MessageBoxButton.OK); }
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            var handler = PluginHost.MessageBoxHandler;
            // Nothing is shown: without a handler the result is OK at once, unlike Silverlight,
            // which shows a modal box and returns the user's choice.
            return handler == null ? MessageBoxResult.OK : handler(messageBoxText, caption, button);
        }
    }

    public class SilverlightHost
    {
        public Uri Source { get; internal set; }
    }

    public class StartupEventArgs : EventArgs { }
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class Application
    {
        public Application() { Current = this; }
        public static Application Current { get; private set; }
        public SilverlightHost Host { get; } = new SilverlightHost();
        public UIElement RootVisual { get; set; }
        public event StartupEventHandler Startup;
        internal void RaiseStartup() { Startup?.Invoke(this, new StartupEventArgs()); }

        /// <summary>Reads "Assembly;component/path" from that assembly's embedded resources; null when missing.</summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            string s = uriResource.OriginalString.TrimStart('/');
            int i = s.IndexOf(";component/", StringComparison.Ordinal);
            // Only the "Assembly;component/path" form is read, and any other URI gives null here,
            // unlike Silverlight, which also finds files packaged in the application's .xap.
            if (i < 0) return null;
            string name = s.Substring(0, i);
            Assembly asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name) ?? Assembly.Load(name);
            Stream stream = asm.GetManifestResourceStream(s.Substring(i + ";component/".Length));
            return stream == null ? null : new StreamResourceInfo(stream);
        }

        /// <summary>Builds the component's tree from its embedded XAML.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            StreamResourceInfo info = GetResourceStream(resourceLocator);
            if (info == null) throw new ArgumentException("XAML resource not found: " + resourceLocator);
            XamlLoader.Apply(component, XDocument.Load(info.Stream).Root, component);
        }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(IO.Stream stream) { Stream = stream; }
        public IO.Stream Stream { get; }
    }
}

// Namespaces that the apps only import.
namespace System.Windows.Ink { public class StrokeCollection { } }
namespace System.Windows.Documents { public class LineBreak { } }
namespace System.Windows.Media.Animation { public class Storyboard { } }
