// Stand-in for the web browser with the Silverlight plug-in: loads a page and starts its app as the plug-in
// does, prints the element tree as text, and delivers typed input. The console program and the tests use it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace StubBrowser
{
    public class Browser
    {
        static readonly HttpClient client = new HttpClient();

        public Uri PageUri { get; private set; }
        /// <summary>The page's application; null for a page without one.</summary>
        public Application App { get; private set; }
        public FrameworkElement Root { get { return App == null ? null : App.RootVisual as FrameworkElement; } }

        /// <summary>
        /// Fetches the page, makes its elements HtmlPage.Document, sets Host.Source to the absolute URL of the
        /// .xap its object names, loads the assembly named like the .xap, creates its Application and raises
        /// Startup on this thread, which becomes the UI thread. False for a page without an app.
        /// </summary>
        public bool Open(Uri url)
        {
            string html = client.GetStringAsync(url).Result;
            var elements = new Dictionary<string, IDictionary<string, string>>();
            // Only <input> tags that carry an id, and only their double-quoted attributes, become
            // elements of HtmlPage.Document. A browser's document holds every element of the page,
            // so Html finds nothing here that is not such an input.
            foreach (Match input in Regex.Matches(html, @"<input\b[^>]*>", RegexOptions.IgnoreCase))
            {
                var attributes = new Dictionary<string, string>();
                foreach (Match a in Regex.Matches(input.Value, "([\\w-]+)\\s*=\\s*\"([^\"]*)\""))
                    attributes[a.Groups[1].Value.ToLowerInvariant()] = WebUtility.HtmlDecode(a.Groups[2].Value);
                if (attributes.TryGetValue("id", out string id)) elements[id] = attributes;
            }
            PageUri = url;
            App = null;
            Match xap = Regex.Match(html, "<param\\s+name=\"source\"\\s+value=\"([^\"]+)\"", RegexOptions.IgnoreCase);
            if (!xap.Success) return false;
            Uri xapUri = new Uri(url, xap.Groups[1].Value);
            // The assembly is loaded by the .xap's file name from what the process can already
            // load, and nothing is downloaded or unpacked. The Silverlight plug-in, by contrast,
            // fetches the .xap package from xapUri.
            Assembly asm = Assembly.Load(System.IO.Path.GetFileNameWithoutExtension(xapUri.AbsolutePath));
            // The first Application subclass found in the assembly is started, whereas the plug-in
            // starts the entry type named in the package's manifest.
            Type appType = asm.GetTypes().First(t => typeof(Application).IsAssignableFrom(t));
            App = PluginHost.Start(appType, url, xapUri, elements);
            return true;
        }

        /// <summary>PATH: x:Names and child indexes from the root as Show prints them, such as "stack1/0/14".</summary>
        public FrameworkElement Find(string path)
        {
            FrameworkElement e = Root ?? throw new InvalidOperationException("The page has no app.");
            foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                if (int.TryParse(part, out int i))
                    e = PluginHost.Children(e).ElementAtOrDefault(i) ?? throw new ArgumentException(string.Format("{0} has no child {1}", e.GetType().Name, i));
                else
                    e = e.FindName(part) as FrameworkElement ?? throw new ArgumentException("No element named " + part);
            }
            return e;
        }

        /// <summary>The tree, a line an element: path, type, name, text, state; hidden elements without their children.</summary>
        public string Show()
        {
            StringBuilder sb = new StringBuilder();
            if (Root == null) sb.AppendLine("(no app on " + PageUri + ")");
            else Show(Root, "", sb);
            return sb.ToString();
        }

        void Show(FrameworkElement e, string path, StringBuilder sb)
        {
            List<string> parts = new List<string> { path.Length == 0 ? "/" : path, e.GetType().Name };
            if (!string.IsNullOrEmpty(e.Name)) parts.Add("#" + e.Name);
            if (e is TextBlock tb) parts.Add(Quote(tb.Text));
            if (e is TextBox box) parts.Add(Quote(box.Text));
            if (e is ContentControl cc && cc.Content is string s) parts.Add(Quote(s));
            if (e is CheckBox cb) parts.Add(cb.IsChecked == true ? "[x]" : "[ ]");
            if (e is Selector sel)
                parts.Add("items: " + string.Join(" | ", sel.Items.Select((item, k) => (k == sel.SelectedIndex ? "*" : "") + Quote(ItemText(item)))));
            if (e is Image img) parts.Add("image: " + FileOf(img.Source));
            if (e is Panel p && p.Background is ImageBrush brush) parts.Add("background: " + FileOf(brush.ImageSource));
            if (e is Shape) parts.Add(string.Format("{0}x{1} at {2},{3}", e.Width, e.Height, e.GetValue(Canvas.LeftProperty), e.GetValue(Canvas.TopProperty)));
            string tip = TipText(ToolTipService.GetToolTip(e));
            if (tip != null) parts.Add("tooltip: " + Quote(tip));
            if (e is Control c && !c.IsEnabled) parts.Add("(disabled)");
            if (e.Visibility == Visibility.Collapsed) parts.Add("(hidden)");
            sb.AppendLine(string.Join(" ", parts));
            if (e.Visibility == Visibility.Collapsed) return;
            int i = 0;
            foreach (FrameworkElement child in PluginHost.Children(e))
                Show(child, path.Length == 0 ? i++.ToString() : path + "/" + i++, sb);
        }

        static string ItemText(object item)
        {
            return item is ContentControl cc ? Convert.ToString(cc.Content) : Convert.ToString(item);
        }

        static string TipText(object tip)
        {
            if (tip is ToolTip t) tip = t.Content;
            return (tip as TextBlock)?.Text ?? tip as string;
        }

        static string FileOf(ImageSource source)
        {
            return source is BitmapImage bi ? bi.UriSource.OriginalString : "(none)";
        }

        static string Quote(string text)
        {
            return "\"" + (text ?? "").Replace("\n", "\\n") + "\"";
        }

        /// <summary>Runs one command line; false for quit.</summary>
        public bool Execute(string line, TextWriter output)
        {
            string[] w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return true;
            switch (w[0])
            {
                case "show":
                    output.Write(Show());
                    break;
                case "click":
                    string[] xy = w.Length > 2 ? w[2].Split(' ') : new string[0];
                    if (!PluginHost.Click(Find(w[1]), xy.Length > 0 ? double.Parse(xy[0]) : 0, xy.Length > 1 ? double.Parse(xy[1]) : 0))
                        output.WriteLine("not clicked: hidden or disabled");
                    break;
                case "type":
                    if (!PluginHost.Type((TextBox)Find(w[1]), w.Length > 2 ? w[2] : ""))
                        output.WriteLine("not typed: hidden or disabled");
                    break;
                case "select":
                    if (!PluginHost.Select((Selector)Find(w[1]), int.Parse(w[2])))
                        output.WriteLine("not selected: hidden or disabled");
                    break;
                case "wait":
                    PluginHost.RunFor(int.Parse(w[1]));
                    break;
                case "quit":
                    return false;
                default:
                    output.WriteLine("unknown command: " + w[0] + " (show, click PATH [X [Y]], type PATH TEXT, select PATH INDEX, wait MS, quit)");
                    break;
            }
            PluginHost.DoEvents();
            return true;
        }
    }
}
