using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using StubBrowser;
using StubServer;
using Xunit;

// The runtime has one current application and one page document at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A fresh server stand-in and a browser on it, recording message boxes, navigations and popups.</summary>
    public sealed class Session : IDisposable
    {
        public readonly AudioServer Server;
        public readonly Browser Browser = new Browser();
        public readonly List<string> Boxes = new List<string>();
        public readonly List<string> Navigations = new List<string>();
        public readonly List<string> Popups = new List<string>();
        /// <summary>The answer to the next OK/Cancel boxes.</summary>
        public MessageBoxResult Answer = MessageBoxResult.OK;
        static readonly HttpClient client = new HttpClient();

        /// <param name="edit">Changes to the seed settings before the server starts.</param>
        public Session(Action<JsonNode> edit = null)
        {
            string settings = Path.Combine(AppContext.BaseDirectory, "settings.json");
            if (edit != null)
            {
                JsonNode json = JsonNode.Parse(File.ReadAllText(settings));
                edit(json);
                settings = Path.GetTempFileName();
                File.WriteAllText(settings, json.ToJsonString());
            }
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Server = new AudioServer(settings, port);
            PluginHost.MessageBoxHandler = (text, caption, buttons) =>
            {
                Boxes.Add(text);
                return buttons == MessageBoxButton.OKCancel ? Answer : MessageBoxResult.OK;
            };
            PluginHost.Navigated = uri => Navigations.Add(uri.PathAndQuery);
            PluginHost.PoppedUp = uri => Popups.Add(uri.ToString());
        }

        /// <summary>Opens the page and waits until ready(); a failure disposes the session, so the ports are free again.</summary>
        public void Open(string page, Func<bool> ready = null)
        {
            try
            {
                Browser.Open(new Uri(Server.BaseUri, page));
                if (ready != null) Until(ready);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public T Get<T>(string path) where T : FrameworkElement
        {
            return (T)Browser.Find(path);
        }

        /// <summary>Text of a TextBlock, TextBox or ContentControl around a TextBlock.</summary>
        public string Text(string path)
        {
            FrameworkElement e = Browser.Find(path);
            if (e is ContentControl cc) e = (FrameworkElement)cc.Content;
            return e is TextBox box ? box.Text : ((TextBlock)e).Text;
        }

        public string Image(string path)
        {
            return ((BitmapImage)Get<Image>(path).Source).UriSource.OriginalString;
        }

        public void Click(string path, double x = 0, double y = 0)
        {
            Assert.True(PluginHost.Click(Browser.Find(path), x, y), path + " takes no input");
            PluginHost.DoEvents();
        }

        public void Type(string path, string text)
        {
            Assert.True(PluginHost.Type(Get<TextBox>(path), text), path + " takes no input");
        }

        public void Select(string path, int index)
        {
            Assert.True(PluginHost.Select(Get<Selector>(path), index), path + " takes no input");
        }

        public string[] Items(string path)
        {
            return Get<Selector>(path).Items.Select(i => i is ContentControl cc ? (string)cc.Content : (string)i).ToArray();
        }

        public void Until(Func<bool> done, int ms = 5000)
        {
            Assert.True(PluginHost.RunUntil(done, ms), "timed out");
        }

        /// <summary>Posts a form to the server as the encoder and preset pages do; the reply text.</summary>
        public string Post(string page, string form)
        {
            return client.PostAsync(new Uri(Server.BaseUri, page), new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded"))
                         .Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>The value of a page element as the server renders it.</summary>
        public string PageValue(string page, string id)
        {
            string html = client.GetStringAsync(new Uri(Server.BaseUri, page)).Result;
            string tag = "id=\"" + id + "\" value=\"";
            int i = html.IndexOf(tag, StringComparison.Ordinal);
            Assert.True(i >= 0, id + " not on " + page);
            i += tag.Length;
            return WebUtility.HtmlDecode(html.Substring(i, html.IndexOf('"', i) - i));
        }

        public void Dispose()
        {
            Server.Dispose();
            PluginHost.MessageBoxHandler = null;
        }
    }
}
