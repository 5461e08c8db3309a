/*
 * NetCmd: the apps' command connection to the audio server.
 *
 * TCP to the host the page came from, port 4530 (Silverlight sockets may use 4502-4534 only).
 * One message a line (UTF-8, "\n"), fields separated by one space. Text fields are URL-encoded, so
 * they hold no space; numbers are decimal, with '.' as the decimal point.
 *
 * Client to server:
 *   COUNT                          number of instances
 *   INFO i                         description of instance i (0-based)
 *   STATUS i                       status list of instance i's output streams
 *   START i | STOP i | DELETE i
 *   METER height db                from now on LEVELS of every instance, as bar heights for a meter of
 *                                  that many pixels showing that many dB
 *   PMETER name ioheight iodb height db
 *                                  from now on PMETERS of the named running instance (I/O meters, then
 *                                  AGC and final meters); the connection edits that instance's preset
 *   PDOUBLE idx value | PBOOL idx 0|1 | PBYTE idx value
 *                                  live preset parameter idx of the PMETER instance
 * Server to client:
 *   COUNT n
 *   INFO i type active servers name source preset dest listenurl
 *                                  type AX, AAC or MP3; active 0|1; servers: its number of output streams
 *   STARTED i 1|0                  the start succeeded or failed
 *   STOPPED i | DELETED i
 *   LEVELS i inL inR outL outR updated
 *                                  bar heights; updated 1 while the instance's network status changed
 *   STATUS i {ok type name status error}...
 *                                  five fields an output stream; ok 1|0
 *   LOGERRORS                      the server's log holds errors
 *   PMSTART 1|0                    PMETER was accepted or not
 *   PMETERS inL inR outL outR wb lo mid hi wbC loC midC hiC finL finR
 *                                  bar heights; the four C fields are 1|0 (AGC in control)
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Threading;

namespace Altavio
{
    /// <summary>
    /// Receives on a background thread and hands every callback, and every line of its own activity
    /// (OnDbg), to Dispatcher.BeginInvoke.
    /// </summary>
    public class NetCmd
    {
        public const int Port = 4530;

        public delegate void OnDbgCallback(String line);
        public delegate void OnConnectCallback();
        public delegate void OnStreamCountCallback(uint nStreams);
        public delegate void OnStreamInfoCallback(uint nIndex, StreamInfo si);
        public delegate void OnServerLogErrorsCallback();
        public delegate void OnStreamStartedCallback(uint nIndex, bool bStarted);
        public delegate void OnStreamStoppedCallback(uint nIndex);
        public delegate void OnStreamDeletedCallback(uint nIndex);
        public delegate void OnLevelsCallback(uint nIndex, byte inL, byte inR, byte outL, byte outR, bool statusUpdated);
        public delegate void OnStreamStatusCallback(uint nIndex, List<StreamUpdateInfo> lstInfo);
        public delegate void OnSetPresetMeterDataCallback(bool bSuccess);
        public delegate void OnPresetMeterDataCallback(PresetMeters pm);

        public Dispatcher Dispatcher;
        public OnDbgCallback OnDbg;
        public OnConnectCallback OnConnect;
        public OnStreamCountCallback OnGetStreamCount;
        public OnStreamInfoCallback OnStreamInfo;
        public OnServerLogErrorsCallback OnSrvLogErrors;
        public OnStreamStartedCallback OnStreamStarted;
        public OnStreamStoppedCallback OnStreamStopped;
        public OnStreamDeletedCallback OnStreamDeleted;
        public OnLevelsCallback OnLevels;
        public OnStreamStatusCallback OnStreamUpdated;
        public OnSetPresetMeterDataCallback OnSetPresetMeterData;
        public OnPresetMeterDataCallback OnPresetMeterData;

        private readonly object sendLock = new object();
        private StreamWriter writer;
        private volatile bool connected;

        /// <summary>Connects in the background; OnConnect follows once the socket is up.</summary>
        public void Connect(string host)
        {
            Dbg(string.Format("Connecting to {0}:{1}", host, Port));
            new Thread(() => Receive(host)) { IsBackground = true, Name = "NetCmd" }.Start();
        }

        public bool IsConnected()
        {
            return connected;
        }

        public void SendGetStreamCount() { Send("COUNT"); }
        public void SendGetStreamInfo(uint nIndex) { Send("INFO " + nIndex); }
        public void SendGetStatusInfo(uint nIndex) { Send("STATUS " + nIndex); }
        public void SendStartStream(uint nIndex) { Send("START " + nIndex); }
        public void SendStopStream(uint nIndex) { Send("STOP " + nIndex); }
        public void SendDeleteStream(uint nIndex) { Send("DELETE " + nIndex); }

        public void StartMeterData(uint nMeterHeight, uint nMeterDb)
        {
            Send(string.Format("METER {0} {1}", nMeterHeight, nMeterDb));
        }

        public void StartPresetMeterData(string strStreamName, uint nIoMeterHeight, uint nIoMeterDb, uint nMeterHeight, uint nMeterDb)
        {
            Send(string.Format("PMETER {0} {1} {2} {3} {4}", WebUtility.UrlEncode(strStreamName), nIoMeterHeight, nIoMeterDb, nMeterHeight, nMeterDb));
        }

        public void SendPresetParamDouble(byte nIndex, double dValue)
        {
            Send(string.Format(CultureInfo.InvariantCulture, "PDOUBLE {0} {1}", nIndex, dValue));
        }

        public void SendPresetParamBool(byte nIndex, bool bValue)
        {
            Send(string.Format("PBOOL {0} {1}", nIndex, bValue ? 1 : 0));
        }

        public void SendPresetParamByte(byte nIndex, byte nValue)
        {
            Send(string.Format("PBYTE {0} {1}", nIndex, nValue));
        }

        private void Send(string line)
        {
            lock (sendLock)
            {
                if (!connected)
                {
                    Dbg("Not connected, not sent: " + line);
                    return;
                }
                try
                {
                    writer.WriteLine(line);
                    Dbg("Sent: " + line);
                }
                catch (IOException e)
                {
                    Dbg("Send failed: " + e.Message);
                }
            }
        }

        private void Receive(string host)
        {
            try
            {
                TcpClient client = new TcpClient();
                client.Connect(host, Port);
                NetworkStream stream = client.GetStream();
                lock (sendLock)
                {
                    writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                    connected = true;
                }
                Dbg("Connected");
                Post(OnConnect);
                StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    try
                    {
                        Handle(line.Split(' '));
                    }
                    catch (Exception e)
                    {
                        Dbg(string.Format("Bad message '{0}': {1}", line, e.Message));
                    }
                }
                Dbg("Disconnected by the server");
            }
            catch (Exception e)
            {
                Dbg("Connection error: " + e.Message);
            }
            connected = false;
        }

        private void Handle(string[] f)
        {
            switch (f[0])
            {
                case "COUNT":
                    Post(OnGetStreamCount, uint.Parse(f[1]));
                    break;
                case "INFO":
                    StreamInfo si = new StreamInfo();
                    si.eStreamType = (StreamInfo.EStreamType)Enum.Parse(typeof(StreamInfo.EStreamType), "STREAMTYPE_" + f[2]);
                    si.bActive = f[3] == "1";
                    si.nServersCount = int.Parse(f[4]);
                    si.strName = Text(f[5]);
                    si.strAudioSource = Text(f[6]);
                    si.strCalraraPreset = Text(f[7]);
                    si.strAudioDest = Text(f[8]);
                    si.strListenUrl = Text(f[9]);
                    Post(OnStreamInfo, uint.Parse(f[1]), si);
                    break;
                case "STARTED":
                    Post(OnStreamStarted, uint.Parse(f[1]), f[2] == "1");
                    break;
                case "STOPPED":
                    Post(OnStreamStopped, uint.Parse(f[1]));
                    break;
                case "DELETED":
                    Post(OnStreamDeleted, uint.Parse(f[1]));
                    break;
                case "LEVELS":
                    Post(OnLevels, uint.Parse(f[1]), byte.Parse(f[2]), byte.Parse(f[3]), byte.Parse(f[4]), byte.Parse(f[5]), f[6] == "1");
                    break;
                case "STATUS":
                    List<StreamUpdateInfo> list = new List<StreamUpdateInfo>();
                    for (int i = 2; i + 4 < f.Length; i += 5)
                    {
                        list.Add(new StreamUpdateInfo
                        {
                            bSuccess = f[i] == "1",
                            strType = Text(f[i + 1]),
                            strName = Text(f[i + 2]),
                            strStatus = Text(f[i + 3]),
                            strErrorMessage = Text(f[i + 4])
                        });
                    }
                    Post(OnStreamUpdated, uint.Parse(f[1]), list);
                    break;
                case "LOGERRORS":
                    Post(OnSrvLogErrors);
                    break;
                case "PMSTART":
                    Post(OnSetPresetMeterData, f[1] == "1");
                    break;
                case "PMETERS":
                    PresetMeters pm = new PresetMeters();
                    pm.inL = byte.Parse(f[1]);
                    pm.inR = byte.Parse(f[2]);
                    pm.outL = byte.Parse(f[3]);
                    pm.outR = byte.Parse(f[4]);
                    pm.wbMeter = byte.Parse(f[5]);
                    pm.loMeter = byte.Parse(f[6]);
                    pm.midMeter = byte.Parse(f[7]);
                    pm.hiMeter = byte.Parse(f[8]);
                    pm.wbControl = f[9] == "1";
                    pm.loControl = f[10] == "1";
                    pm.midControl = f[11] == "1";
                    pm.hiControl = f[12] == "1";
                    pm.finL = byte.Parse(f[13]);
                    pm.finR = byte.Parse(f[14]);
                    Post(OnPresetMeterData, pm);
                    break;
                default:
                    Dbg("Unknown message: " + string.Join(" ", f));
                    break;
            }
        }

        private static string Text(string field)
        {
            return WebUtility.UrlDecode(field);
        }

        private void Dbg(string line)
        {
            Post(OnDbg, line);
        }

        private void Post(Delegate callback, params object[] args)
        {
            if (callback != null && Dispatcher != null)
                Dispatcher.BeginInvoke(callback, args);
        }
    }
}
