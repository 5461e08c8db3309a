// Stand-in for the web browser with the Silverlight plug-in: console start.
//   dotnet run --project stubs/Browser -- http://127.0.0.1:8080/main.htm
// Commands on standard input, one a line: show | click PATH [X [Y]] | type PATH TEXT | select PATH INDEX | wait MS | quit
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Windows;

namespace StubBrowser
{
    static class Program
    {
        static void Main(string[] args)
        {
            BlockingCollection<string> lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            Uri pending = new Uri(args[0]);
            PluginHost.MessageBoxHandler = (text, caption, buttons) =>
            {
                Console.WriteLine("MessageBox: " + text);
                // Only an OK/Cancel box waits for an input line, and only "ok" answers OK. Any
                // other box returns OK at once, whereas the plug-in's MessageBox blocks until the
                // user closes it.
                if (buttons != MessageBoxButton.OKCancel) return MessageBoxResult.OK;
                string answer = lines.TryTake(out string a, Timeout.Infinite) ? a.Trim() : "cancel";
                return answer == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
            };
            PluginHost.Navigated = uri => { Console.WriteLine("navigate: " + uri); pending = uri; };
            PluginHost.PoppedUp = uri => Console.WriteLine("popup: " + uri);

            Browser browser = new Browser();
            while (true)
            {
                try
                {
                    if (pending != null)
                    {
                        Uri uri = pending;
                        pending = null;
                        browser.Open(uri);
                    }
                    PluginHost.RunUntil(() => pending != null || lines.Count > 0 || lines.IsCompleted, int.MaxValue);
                    if (pending != null) continue;
                    if (!lines.TryTake(out string line) || !browser.Execute(line, Console.Out)) break;
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.GetBaseException().Message);
                }
            }
        }
    }
}
