// Stand-in for the audio streaming server: console start.
//   dotnet run --project stubs/Server -- [--http-port 8080] [--settings FILE]
using System;
using System.IO;
using System.Threading;
using Altavio;

namespace StubServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = 8080;
            string settings = Path.Combine(AppContext.BaseDirectory, "settings.json");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--http-port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--settings") settings = args[i + 1];
                else throw new ArgumentException("Unknown option " + args[i]);
            }
            using (AudioServer server = new AudioServer(settings, port))
            {
                Console.WriteLine("Stand-in audio server: {0}main.htm, NetCmd port {1}. Ctrl+C stops it.", server.BaseUri, NetCmd.Port);
                ManualResetEventSlim stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
        }
    }
}
