// Stand-in for the audio streaming server (a plain stand-in, not a rebuilt server): in-memory state seeded from
// settings.json, the web pages the apps live in, their posts, and NetCmd's socket. Loopback only; it opens no
// outbound connection.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;
using Altavio;

namespace StubServer
{
    public class Settings
    {
        public string version;
        public int streamingPort;
        public List<string> audioSources = new List<string>();
        public Dictionary<string, Dictionary<string, string>> presets = new Dictionary<string, Dictionary<string, string>>();
        public List<string> mp3Formats = new List<string>();
        public List<string> metadataSources = new List<string>();
        public List<Dictionary<string, string>> instances = new List<Dictionary<string, string>>();
    }

    /// <summary>An instance: the fields of its encoder form (or seed), and whether it runs.</summary>
    class Instance
    {
        public Dictionary<string, string> Fields;
        public bool Active;
        /// <summary>Set by a start, cleared once its status list is asked.</summary>
        public bool StatusChanged;
        public string Get(string key, string def = "") { return Fields.TryGetValue(key, out string v) && v != null ? v : def; }
        public string Name { get { return Get("encodername"); } }
        public bool IsEncoder { get { return Get("encodertype") != "AX"; } }
        public int StreamCount { get { return int.Parse(Get("streamcount", "0")); } }
    }

    /// <summary>One NetCmd connection and what it asked to be sent.</summary>
    class Session
    {
        public StreamWriter Writer;
        public IPAddress Local;
        public int MeterHeight = -1;
        public string PresetStream;
        public int PresetIoHeight, PresetHeight;
    }

    public sealed partial class AudioServer : IDisposable
    {
        readonly object gate = new object();
        readonly Settings settings;
        readonly List<Instance> instances;
        readonly List<Session> sessions = new List<Session>();
        readonly List<string> log = new List<string>();
        readonly HttpListener http = new HttpListener();
        readonly TcpListener socket = new TcpListener(IPAddress.Loopback, NetCmd.Port);
        volatile bool stopped;
        int tick;

        public AudioServer(string settingsPath, int httpPort)
        {
            settings = JsonSerializer.Deserialize<Settings>(File.ReadAllText(settingsPath), new JsonSerializerOptions { IncludeFields = true });
            instances = settings.instances.Select(f => new Instance
            {
                Fields = f.Where(kv => kv.Key != "active").ToDictionary(kv => kv.Key, kv => kv.Value),
                Active = f.TryGetValue("active", out string a) && a == "1"
            }).ToList();
            BaseUri = new Uri(string.Format("http://127.0.0.1:{0}/", httpPort));
            http.Prefixes.Add(BaseUri.ToString());
            http.Start();
            socket.Start();
            Background(HttpLoop);
            Background(SocketLoop);
            Background(MeterLoop);
        }

        public Uri BaseUri { get; }

        /// <summary>What the server printed on its console so far.</summary>
        public string[] LogLines()
        {
            lock (log) return log.ToArray();
        }

        void Log(string line)
        {
            lock (log) log.Add(line);
            Console.WriteLine(line);
        }

        static void Background(ThreadStart loop)
        {
            new Thread(loop) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            stopped = true;
            http.Close();
            socket.Stop();
            lock (gate)
                foreach (Session s in sessions) s.Writer.BaseStream.Dispose();
        }

        Instance Find(string name)
        {
            return instances.FirstOrDefault(i => i.Name == name);
        }

        // ---------------- HTTP: pages and posts

        void HttpLoop()
        {
            while (!stopped)
            {
                HttpListenerContext ctx;
                try { ctx = http.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath.TrimStart('/').ToLowerInvariant();
            NameValueCollection query = HttpUtility.ParseQueryString(ctx.Request.Url.Query);
            bool post = ctx.Request.HttpMethod == "POST";
            NameValueCollection form = post ? HttpUtility.ParseQueryString(new StreamReader(ctx.Request.InputStream).ReadToEnd()) : null;
            string body = null;
            lock (gate)
            {
                switch (path)
                {
                    case "main.htm": body = Page("Control panel", "ControlPanel", new List<(string, string)> { ("version", settings.version) }); break;
                    case "mp3enc.htm": body = EncoderPage("mp3", query["streamname"]); break;
                    case "aacenc.htm": body = EncoderPage("aac", query["streamname"]); break;
                    case "presetedit.htm": body = PresetPage(query["preset"], query["streamname"]); break;
                    case "audioproc.htm": body = Page("Audio processor", null, new List<(string, string)>()); break;
                    case "audiosrc.htm": body = Page("Audio sources", null, new List<(string, string)>()); break;
                    case "saveencodersvc.htm" when post: body = SaveEncoder(form); break;
                    case "savepreset.htm" when post: body = SavePreset(form); break;
                }
            }
            ctx.Response.StatusCode = body == null ? 404 : 200;
            ctx.Response.ContentType = post ? "text/plain; charset=utf-8" : "text/html; charset=utf-8";
            byte[] bytes = Encoding.UTF8.GetBytes(body ?? "Not found");
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        /// <summary>One hidden input per element the app reads, and the object that names the app's .xap.</summary>
        static string Page(string title, string app, List<(string id, string value)> elements)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<!DOCTYPE html>\n<html><head><title>{0}</title></head><body>\n", title);
            foreach (var e in elements)
                sb.AppendFormat("<input type=\"hidden\" id=\"{0}\" value=\"{1}\" />\n", WebUtility.HtmlEncode(e.id), WebUtility.HtmlEncode(e.value ?? ""));
            if (app != null)
                sb.AppendFormat("<object type=\"application/x-silverlight-2\" width=\"100%\" height=\"100%\"><param name=\"source\" value=\"{0}.xap\" /></object>\n", app);
            else
                sb.AppendFormat("<p>{0}: this page's editor is not part of the project.</p>\n", title);
            return sb.Append("</body></html>\n").ToString();
        }

        /// <summary>"prefixcount" and prefix1..prefixN.</summary>
        static void AddList(List<(string, string)> e, string prefix, IEnumerable<string> values)
        {
            List<string> list = values.ToList();
            e.Add((prefix + "count", list.Count.ToString()));
            for (int i = 0; i < list.Count; i++) e.Add((prefix + (i + 1), list[i]));
        }

        /// <summary>Element read per output stream, the form field it comes from, and its value when absent.</summary>
        static readonly (string page, string form, string absent)[] StreamFields =
        {
            ("streamtype", "streamtype", ""), ("streamname", "streamname", ""), ("address", "address", ""), ("metadata", "metadata", ""),
            ("rtmpserver", "address", ""), ("rtmpport", "port", "0"), ("rtmppath", "rtmppath", ""), ("rtmpstream", "rtmpstream", ""),
            ("rtmpuseauth", "useauth", "0"), ("rtmpusername", "username", ""), ("rtmppassword", "password", ""),
            ("shoutcastpwd", "shoutcastpwd", ""), ("shoutcastname", "shoutcastname", ""), ("shoutcastgenre", "shoutcastgenre", ""),
            ("shoutcasturl", "shoutcasturl", ""), ("shoutcastversion", "shoutcastversion", "0"), ("shoutcaststreamid", "shoutcaststreamid", "0"),
            ("shoutcastpub", "shoutcastpub", "0"), ("sourceuser", "sourceuser", ""), ("adminuser", "adminuser", ""), ("adminpass", "adminpass", ""),
            ("usewmport", "usewmport", "0"), ("usewmaddress", "usewmaddress", "0"), ("wmport", "wmport", "0"), ("wmmaxclients", "wmmaxclients", "0"),
            ("wmuseauth", "wmuseauth", "0"), ("wmusername", "wmusername", ""), ("wmpassword", "wmpassword", ""),
        };

        string EncoderPage(string mode, string name)
        {
            Instance inst = name == null ? null : Find(name);
            inst = inst != null && inst.IsEncoder ? inst : new Instance { Fields = new Dictionary<string, string>() };
            var e = new List<(string, string)>
            {
                ("streamserverport", settings.streamingPort.ToString()),
                ("editmode", mode),
                // Windows Media is a licence key feature: the stand-in is never licensed for it.
                ("havewm", "false"),
            };
            AddList(e, "instance", instances.Select(i => i.Name));
            AddList(e, "audiosource", settings.audioSources);
            e.Add(("audiosource", inst.Get("audiosource")));
            e.Add(("preset", inst.Get("preset")));
            AddList(e, "preset", settings.presets.Keys);
            e.Add(("encodername", inst.Get("encodername")));
            e.Add(("encodeformat", inst.Get("encodeformat")));
            e.Add(("streamcount", inst.StreamCount.ToString()));
            for (int i = 1; i <= inst.StreamCount; i++)
            {
                foreach (var f in StreamFields)
                {
                    string value = inst.Get(f.form + i, f.absent);
                    // The form sends an ICEcast server's address and mount point apart; the page reads them joined.
                    if (f.page == "address" && inst.Get("streamtype" + i) == "icecast")
                        value = value + "/" + inst.Get("mountpoint" + i);
                    e.Add((f.page + i, value));
                }
            }
            AddList(e, "mp3format", settings.mp3Formats);
            e.Add(("encodeformatindex", inst.Get("encodeformatindex")));
            e.Add(("transportformat", inst.Get("transportformat", "0")));
            e.Add(("encodebitrate", inst.Get("bitrate", "0")));
            e.Add(("encodechannels", inst.Get("channels", "0")));
            AddList(e, "metadatasrc", settings.metadataSources);
            return Page(mode == "mp3" ? "MP3 encoder" : "AAC encoder", "MP3Encoder", e);
        }

        string PresetPage(string preset, string stream)
        {
            var e = new List<(string, string)>();
            if (preset != null) e.Add(("presetname", preset));
            e.Add(("editingstream", stream != null ? "1" : "0"));
            if (stream != null) e.Add(("streamname", stream));
            if (preset != null && settings.presets.TryGetValue(preset, out var values))
                e.AddRange(values.Select(kv => (kv.Key, kv.Value)));
            if (stream != null) e.Add(("bypass", "0"));
            return Page("Preset editor", "PresetEdit", e);
        }

        /// <summary>Creates or replaces the encoder named in the form; "OK" or an error text.</summary>
        string SaveEncoder(NameValueCollection form)
        {
            string name = form["encodername"], type = form["encodertype"];
            if (string.IsNullOrEmpty(name))
                return "Error: the encoder has no name.";
            if (type != "MP3" && type != "AAC")
                return string.Format("Error: unknown encoder type '{0}'.", type);
            if (!int.TryParse(form["streamcount"], out int count) || count < 0)
                return "Error: the stream count is missing.";
            for (int i = 1; i <= count; i++)
                if (string.IsNullOrEmpty(form["streamname" + i]) || string.IsNullOrEmpty(form["streamtype" + i]))
                    return string.Format("Error: stream {0} has no name or type.", i);
            Instance old = Find(name);
            if (old != null && old.Get("encodertype") != type)
                return string.Format("Error: the instance '{0}' is not an {1} encoder.", name, type);
            Dictionary<string, string> fields = form.AllKeys.Where(k => k != null).ToDictionary(k => k, k => form[k]);
            if (old == null)
                instances.Add(new Instance { Fields = fields });
            else
                old.Fields = fields;
            Log(string.Format("Saved {0} encoder '{1}' with {2} stream(s)", type, name, count));
            return "OK";
        }

        string SavePreset(NameValueCollection form)
        {
            string name = form["preset"];
            if (string.IsNullOrEmpty(name))
                return "Error: the preset has no name.";
            settings.presets[name] = form.AllKeys.Where(k => k != null && k != "preset").ToDictionary(k => k, k => form[k]);
            Log(string.Format("Saved preset '{0}'", name));
            return "OK";
        }
    }
}
