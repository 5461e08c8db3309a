// Stand-in for the Silverlight runtime: System.Windows.Browser over the page the host loaded.
using System.Collections.Generic;

namespace System.Windows.Browser
{
    public class HtmlElement
    {
        readonly IDictionary<string, string> attributes;
        internal HtmlElement(IDictionary<string, string> attributes) { this.attributes = attributes; }
        /// <summary>The attribute's value, or null when the element has none.</summary>
        public string GetAttribute(string name) { return attributes.TryGetValue(name, out string v) ? v : null; }
        /// <summary>
        /// Does nothing here, whereas Silverlight moves browser focus to the element.
        /// </summary>
        public void Focus() { }
    }

    public class HtmlDocument
    {
        readonly IDictionary<string, IDictionary<string, string>> elements;
        internal HtmlDocument(Uri documentUri, IDictionary<string, IDictionary<string, string>> elements)
        {
            DocumentUri = documentUri;
            this.elements = elements;
        }
        public Uri DocumentUri { get; }
        /// <summary>The element with that id, or null.</summary>
        public HtmlElement GetElementById(string id)
        {
            return elements.TryGetValue(id, out var attributes) ? new HtmlElement(attributes) : null;
        }
    }

    public class HtmlPopupWindowOptions { }

    public class HtmlWindow
    {
        /// <summary>Hands the URI, resolved against the page, to the browser.</summary>
        public void Navigate(Uri navigateToUri) { PluginHost.Navigated?.Invoke(HtmlPage.Resolve(navigateToUri)); }
    }

    public static class HtmlPage
    {
        public static HtmlDocument Document { get; internal set; }
        public static HtmlWindow Window { get; } = new HtmlWindow();
        /// <summary>
        /// This element has no attributes here, so GetAttribute on it always gives null; in
        /// Silverlight it is the page's hosting object element with its real attributes.
        /// </summary>
        public static HtmlElement Plugin { get; } = new HtmlElement(new Dictionary<string, string>());

        public static HtmlWindow PopupWindow(Uri navigateToUri, string target, HtmlPopupWindowOptions options)
        {
            PluginHost.PoppedUp?.Invoke(Resolve(navigateToUri));
            return new HtmlWindow();
        }

        internal static Uri Resolve(Uri uri)
        {
            return uri.IsAbsoluteUri || Document == null ? uri : new Uri(Document.DocumentUri, uri);
        }
    }

    public static class HttpUtility
    {
        public static string UrlEncode(string s) { return Net.WebUtility.UrlEncode(s); }
    }
}
