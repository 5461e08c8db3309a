// Stand-in for the audio streaming server: NetCmd's socket (protocol at the top of Altavio/NetCmd.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StubServer
{
    public sealed partial class AudioServer
    {
        static readonly Dictionary<string, string> TypeNames = new Dictionary<string, string>
        {
            ["http"] = "HTTP", ["shoutcast"] = "SHOUTcast", ["icecast"] = "ICEcast", ["rtmp"] = "RTMP", ["wowza"] = "Wowza", ["wm"] = "Windows Media",
        };

        void SocketLoop()
        {
            while (!stopped)
            {
                TcpClient client;
                try { client = socket.AcceptTcpClient(); }
                catch (Exception) { return; }
                Background(() => ServeClient(client));
            }
        }

        void ServeClient(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            Session s = new Session
            {
                Writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" },
                Local = ((IPEndPoint)client.Client.LocalEndPoint).Address,
            };
            lock (gate) sessions.Add(s);
            try
            {
                StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                    lock (gate) Command(s, line.Split(' '));
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            finally
            {
                lock (gate) sessions.Remove(s);
                client.Close();
            }
        }

        static void Send(Session s, string line)
        {
            try { s.Writer.WriteLine(line); }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        static string Enc(string text)
        {
            return WebUtility.UrlEncode(text ?? "");
        }

        void Command(Session s, string[] f)
        {
            int i = -1;
            if (f.Length > 1 && int.TryParse(f[1], out int n) && n >= 0 && n < instances.Count) i = n;
            Instance inst = i >= 0 ? instances[i] : null;
            switch (f[0])
            {
                case "COUNT":
                    Send(s, "COUNT " + instances.Count);
                    return;
                case "METER":
                    s.MeterHeight = int.Parse(f[1]);
                    return;
                case "PMETER":
                    Instance target = Find(WebUtility.UrlDecode(f[1]));
                    bool ok = target != null && target.Active;
                    s.PresetStream = ok ? target.Name : null;
                    s.PresetIoHeight = int.Parse(f[2]);
                    s.PresetHeight = int.Parse(f[4]);
                    Send(s, "PMSTART " + (ok ? 1 : 0));
                    return;
                case "PDOUBLE":
                case "PBOOL":
                case "PBYTE":
                    Log(string.Format("Live preset parameter of '{0}': {1} {2} = {3}", s.PresetStream ?? "<no instance>", f[0], f[1], f[2]));
                    return;
            }
            if (inst == null)
            {
                Log("Ignored: " + string.Join(" ", f));
                return;
            }
            switch (f[0])
            {
                case "INFO":
                    Send(s, string.Format("INFO {0} {1} {2} {3} {4} {5} {6} {7} {8}", i, inst.Get("encodertype"), inst.Active ? 1 : 0,
                        inst.IsEncoder ? inst.StreamCount : 0, Enc(inst.Name), Enc(inst.Get("audiosource")), Enc(inst.Get("preset")),
                        Enc(inst.Get("audiodest")), Enc(ListenUrl(inst, s.Local))));
                    break;
                case "STATUS":
                    inst.StatusChanged = false;
                    Send(s, "STATUS " + i + string.Concat(Enumerable.Range(1, inst.IsEncoder ? inst.StreamCount : 0).Select(k => " " + StreamStatus(inst, k))));
                    break;
                case "START":
                    if (inst.IsEncoder && inst.StreamCount == 0)
                    {
                        Log(string.Format("Error: encoder '{0}' has no output streams and cannot start", inst.Name));
                        Send(s, string.Format("STARTED {0} 0", i));
                        Send(s, "LOGERRORS");
                        break;
                    }
                    inst.Active = true;
                    inst.StatusChanged = true;
                    Send(s, string.Format("STARTED {0} 1", i));
                    break;
                case "STOP":
                    inst.Active = false;
                    inst.StatusChanged = false;
                    Send(s, "STOPPED " + i);
                    break;
                case "DELETE":
                    instances.RemoveAt(i);
                    Send(s, "DELETED " + i);
                    break;
                default:
                    Log("Unknown command: " + string.Join(" ", f));
                    break;
            }
        }

        /// <summary>An encoder's first HTTP stream, else the streaming address itself; none for AX.</summary>
        string ListenUrl(Instance inst, IPAddress local)
        {
            if (!inst.IsEncoder)
                return "";
            int k = Enumerable.Range(1, inst.StreamCount).FirstOrDefault(n => inst.Get("streamtype" + n) == "http");
            return string.Format("http://{0}:{1}/{2}", local, settings.streamingPort, k > 0 ? inst.Get("address" + k) : "");
        }

        /// <summary>
        /// "ok type name status error" of output stream k. Pull streams listen while the instance runs; a push
        /// stream counts as connected only to this machine, since the stand-in connects nowhere.
        /// </summary>
        string StreamStatus(Instance inst, int k)
        {
            string type = inst.Get("streamtype" + k);
            string name = Enc(inst.Get("streamname" + k)), label = Enc(TypeNames.TryGetValue(type, out string t) ? t : type);
            if (!inst.Active)
                return string.Format("0 {0} {1} Stopped {2}", label, name, Enc("the instance is not running"));
            bool push = type == "shoutcast" || type == "icecast" || type == "rtmp" || (type == "wm" && inst.Get("usewmaddress" + k) == "1");
            if (!push)
                return string.Format("1 {0} {1} Listening ", label, name);
            string host = HostOf(inst.Get("address" + k));
            if (host == "localhost" || (IPAddress.TryParse(host, out IPAddress ip) && IPAddress.IsLoopback(ip)))
                return string.Format("1 {0} {1} Connected ", label, name);
            return string.Format("0 {0} {1} Disconnected {2}", label, name, Enc("unable to connect to " + host));
        }

        /// <summary>The host part of "scheme://host:port/path", "host:port" or "host".</summary>
        static string HostOf(string address)
        {
            int scheme = address.IndexOf("://", StringComparison.Ordinal);
            if (scheme >= 0) address = address.Substring(scheme + 3);
            return address.Split('/')[0].Split(':')[0].ToLowerInvariant();
        }

        /// <summary>Every 100 ms: LEVELS of each instance to metering sessions, PMETERS to preset sessions.</summary>
        void MeterLoop()
        {
            while (!stopped)
            {
                Thread.Sleep(100);
                lock (gate)
                {
                    tick++;
                    foreach (Session s in sessions)
                    {
                        if (s.MeterHeight >= 0)
                        {
                            for (int i = 0; i < instances.Count; i++)
                            {
                                Instance inst = instances[i];
                                Send(s, string.Format("LEVELS {0} {1} {2} {3} {4} {5}", i, Level(inst, s.MeterHeight, i * 4), Level(inst, s.MeterHeight, i * 4 + 1),
                                    Level(inst, s.MeterHeight, i * 4 + 2), Level(inst, s.MeterHeight, i * 4 + 3), inst.StatusChanged ? 1 : 0));
                            }
                        }
                        Instance running = s.PresetStream == null ? null : Find(s.PresetStream);
                        if (running != null)
                        {
                            int[] io = Enumerable.Range(0, 4).Select(k => Level(running, s.PresetIoHeight, k)).ToArray();
                            int[] agc = Enumerable.Range(4, 6).Select(k => Level(running, s.PresetHeight, k)).ToArray();
                            Send(s, string.Format("PMETERS {0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10} {11} {12} {13}", io[0], io[1], io[2], io[3],
                                agc[0], agc[1], agc[2], agc[3], agc[0] % 2, agc[1] % 2, agc[2] % 2, agc[3] % 2, agc[4], agc[5]));
                        }
                    }
                }
            }
        }

        /// <summary>A moving bar height within the meter for a running instance, 0 for a stopped one.</summary>
        int Level(Instance inst, int height, int meter)
        {
            if (!inst.Active) return 0;
            return Math.Min(255, (int)(height * (0.55 + 0.35 * Math.Sin(tick * 0.4 + meter))));
        }
    }
}
