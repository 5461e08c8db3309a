// Stand-in for the Silverlight runtime: the entry points through which the host (the browser stand-in or a test)
// starts an app, runs the UI loop and delivers input. The apps never call them.
using System.Collections.Generic;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace System.Windows
{
    public static class PluginHost
    {
        internal static UIElement captured;

        /// <summary>Answers MessageBox.Show (text, caption, buttons); without one every box answers OK.</summary>
        public static Func<string, string, MessageBoxButton, MessageBoxResult> MessageBoxHandler { get; set; }
        /// <summary>Receives the absolute URI of HtmlPage.Window.Navigate.</summary>
        public static Action<Uri> Navigated { get; set; }
        /// <summary>Receives the absolute URI of a new window.</summary>
        public static Action<Uri> PoppedUp { get; set; }

        /// <summary>
        /// Makes the page's elements (id to attributes) HtmlPage.Document, gives this thread a new UI loop,
        /// creates the app with Host.Source at the .xap and raises Startup.
        /// </summary>
        public static Application Start(Type appType, Uri pageUri, Uri xapUri, IDictionary<string, IDictionary<string, string>> elements)
        {
            HtmlPage.Document = new HtmlDocument(pageUri, elements);
            Dispatcher.Reset();
            captured = null;
            Application app = (Application)Activator.CreateInstance(appType);
            app.Host.Source = xapUri;
            app.RaiseStartup();
            return app;
        }

        /// <summary>Runs this thread's UI loop until done() holds or the time is up; returns done().</summary>
        public static bool RunUntil(Func<bool> done, int timeoutMs)
        {
            return Dispatcher.Current.Run(done, DateTime.UtcNow.AddMilliseconds(timeoutMs));
        }

        public static void RunFor(int ms) { RunUntil(() => false, ms); }

        /// <summary>Runs the queued work and the due timers.</summary>
        public static void DoEvents() { RunUntil(() => false, 0); }

        public static IEnumerable<FrameworkElement> Children(FrameworkElement element) { return element.LogicalChildren; }

        /// <summary>False for an element that is hidden or disabled, itself or through an ancestor.</summary>
        public static bool TakesInput(FrameworkElement element)
        {
            for (FrameworkElement e = element; e != null; e = e.Parent as FrameworkElement)
                if (e.Visibility == Visibility.Collapsed || (e is Control c && !c.IsEnabled)) return false;
            return true;
        }

        /// <summary>Mouse enter, left button down and up at (x, y) of the element; false when it takes no input.</summary>
        public static bool Click(FrameworkElement target, double x = 0, double y = 0)
        {
            if (!Press(target, x, y)) return false;
            Release(target, x, y);
            return true;
        }

        /// <summary>Mouse enter and left button down at (x, y) of the element; false when it takes no input.</summary>
        public static bool Press(FrameworkElement target, double x = 0, double y = 0)
        {
            if (!TakesInput(target)) return false;
            Point p = At(target, x, y);
            for (FrameworkElement e = target; e != null; e = e.Parent as FrameworkElement)
                e.RaiseMouse("enter", new MouseEventArgs { RootPosition = p });
            Bubble(target, "down", p);
            return true;
        }

        /// <summary>Left button up at (x, y) of the element; the element that captured the mouse gets it.</summary>
        public static void Release(FrameworkElement target, double x = 0, double y = 0)
        {
            Bubble(captured ?? target, "up", At(target, x, y));
        }

        /// <summary>Moves the pointer to (x, y) of the element; the element that captured the mouse gets the move.</summary>
        public static void MouseMove(FrameworkElement target, double x, double y)
        {
            Bubble(captured ?? target, "move", At(target, x, y));
        }

        public static bool Type(TextBox box, string text)
        {
            if (!TakesInput(box)) return false;
            box.Text = text;
            return true;
        }

        public static bool Select(Selector selector, int index)
        {
            if (!TakesInput(selector)) return false;
            selector.SelectedIndex = index;
            return true;
        }

        /// <summary>Routed like Silverlight's mouse events: the target first, then each ancestor until handled.</summary>
        static void Bubble(UIElement target, string kind, Point p)
        {
            MouseButtonEventArgs e = new MouseButtonEventArgs { RootPosition = p };
            for (UIElement el = target; el != null && !e.Handled; el = (el as FrameworkElement)?.Parent as UIElement)
                el.RaiseMouse(kind, e);
        }

        static Point At(UIElement target, double x, double y)
        {
            Point p = OffsetOf(target);
            return new Point(p.X + x, p.Y + y);
        }

        /// <summary>The element's position in the root: the sum of Canvas.Left/Top up its ancestors.</summary>
        internal static Point OffsetOf(UIElement element)
        {
            double x = 0, y = 0;
            for (DependencyObject e = element; e != null; e = (e as FrameworkElement)?.Parent)
            {
                x += (double)e.GetValue(Canvas.LeftProperty);
                y += (double)e.GetValue(Canvas.TopProperty);
            }
            return new Point(x, y);
        }
    }
}
