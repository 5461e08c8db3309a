/*
 * Drives the control page main.htm end to end through a Session. Tests set up instances, open the
 * page, wait with Until for a condition and then check texts, images, tool tips, message boxes,
 * navigations and popups. Open posts one MP3 encoder per given name before loading the page, so
 * each one adds a panel after the two that exist without setup. Elements are addressed by a name
 * followed by child indexes, as listed in the class summary, so moving a child inside a panel
 * shifts the indexes used throughout.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Xunit;

namespace Tests
{
    /// <summary>main.htm. Panel children: 0 name, 1-3 source/preset/destination, 4 logo, 6 preset icon;
    /// AX: 9 edit, 10 delete, 11 LED, 12-15 meters, 16 power; encoders: 8 connection text, 9 connection LED,
    /// 10 edit preset, 11 edit, 12 delete, 13 listen, 14 LED, 15-18 meters, 19 power.</summary>
    public class ControlPanelTests
    {
        /// <summary>
        /// The first two panels of stack1, which exist without setup; a deletion renumbers the
        /// panels, so after one these paths name other panels (CP7 switches to stack1/0).
        /// </summary>
        const string Ax = "stack1/0", Mp3 = "stack1/1";

        /// <summary>
        /// The page counts as open once stack1 holds its three starting children plus one per
        /// posted encoder; two names, for example, wait for five.
        /// </summary>
        static Session Open(Action<JsonNode> edit = null, params string[] encoders)
        {
            Session s = new Session(edit);
            foreach (string name in encoders)
                Assert.Equal("OK", s.Post("saveencodersvc.htm", "encodertype=MP3&encodername=" + name + "&streamcount=0"));
            s.Open("main.htm", () => s.Get<StackPanel>("stack1").Children.Count == 3 + encoders.Length);
            return s;
        }

        static string Tip(Session s, string path)
        {
            // Expects a ToolTip whose Content is a TextBlock; a missing tool tip ends in a
            // NullReferenceException and other content in an InvalidCastException.
            object tip = ToolTipService.GetToolTip(s.Browser.Find(path));
            return ((TextBlock)((ToolTip)tip).Content).Text;
        }

        /// <summary>Waits until the power button takes clicks again, i.e. the start or stop was answered.</summary>
        static void Settle(Session s, string power)
        {
            // Call it after clicking a power button; without it, the LED and text checks that
            // follow could read the state from before the server answered.
            s.Until(() => s.Get<Image>(power).Cursor == Cursors.Hand);
        }

        static double Bar(Session s, string meter)
        {
            // A meter's level is the Height of its first child Rectangle; CP3 reads 0 as a meter
            // showing nothing.
            return s.Get<Rectangle>(meter + "/0").Height;
        }

        [Fact]
        public void CP1_OpensWithVersionLineAndCreateButtons()
        {
            using Session s = new Session();
            s.Open("main.htm");
            Assert.Equal("2.5.1 (C) 2015 Northwind Audio Inc. All rights reserved.", s.Text("versionText"));
            // The three create buttons are children 0 to 2 of top_canvas, in the order AX, AAC,
            // MP3; CP11 relies on the same order for the editors they open.
            Assert.Equal(new[] { "create_ax.png", "create_aac.png", "create_mp3.png" }, new[] { 0, 1, 2 }.Select(i => s.Image("top_canvas/" + i)));
        }

        [Fact]
        public void CP2_ShowsAPanelPerInstance()
        {
            using Session s = Open(j => j["instances"][1]["active"] = "1");
            Assert.Equal(new[] { "Studio AX", "Line In 1", "Rock", "Speakers" }, Enumerable.Range(0, 4).Select(i => s.Text(Ax + "/" + i)));
            Assert.Equal("logo_ax.png", s.Image(Ax + "/4"));
            Assert.Equal("led_on.jpg", s.Image(Ax + "/11"));
            // Children 0 to 3 are name, source, preset and destination; for an encoder the
            // destination is its listen URL.
            Assert.Equal(new[] { "Web MP3", "Line In 2", "Default", "http://127.0.0.1:8000/live.mp3" }, Enumerable.Range(0, 4).Select(i => s.Text(Mp3 + "/" + i)));
            Assert.Equal("logo_mp3.png", s.Image(Mp3 + "/4"));
            // Zero of the panel's one stream is online; with one stream the word is singular,
            // while the two-stream test reads "streams".
            Assert.Equal("0/1 stream online [?]", s.Text(Mp3 + "/8"));
        }

        [Fact]
        public void CP3_LevelMessagesMoveTheMeters()
        {
            using Session s = Open();
            // First all four AX meters (12 to 15) must show a level, then the first must change,
            // so one fixed level is not enough to pass.
            s.Until(() => Enumerable.Range(12, 4).All(i => Bar(s, Ax + "/" + i) > 0));
            double first = Bar(s, Ax + "/12");
            s.Until(() => Bar(s, Ax + "/12") != first);
            // The MP3 meters 15 to 18 stay at 0 while that encoder is off.
            Assert.All(Enumerable.Range(15, 4), i => Assert.Equal(0, Bar(s, Mp3 + "/" + i)));
        }

        [Fact]
        public void CP4_StatusListShowsTheNetworkState()
        {
            using Session s = Open();
            // Without the edit the MP3 encoder is off, so this click starts it.
            s.Click(Mp3 + "/19");
            s.Until(() => s.Text(Mp3 + "/8") == "All streams online [?]");
            Assert.Equal("HTTP stream 'main': Listening", Tip(s, Mp3 + "/8"));
            // The connection text and the LED carry the same tool tip, one line per stream.
            Assert.Equal("HTTP stream 'main': Listening", Tip(s, Mp3 + "/9"));
            Assert.Equal("stream_panel_connected.png", s.Image(Mp3 + "/9"));
        }

        [Fact]
        public void ConnectionTextCountsTheStreamsOnline()
        {
            using Session s = new Session();
            Assert.Equal("OK", s.Post("saveencodersvc.htm", "encodertype=MP3&encodername=Two&streamcount=2&streamname1=web&streamtype1=http&address1=two.mp3"
                + "&streamname2=sc&streamtype2=shoutcast&address2=radio.example.com:8000"));
            // The new encoder is the fourth child, stack1/2, and its connection text is child 8.
            s.Open("main.htm", () => s.Get<StackPanel>("stack1").Children.Count == 4);
            s.Click("stack1/2/19");
            // The count passes 0/2 and then 1/2: the HTTP stream listens but the SHOUTcast one
            // cannot reach its host, so 2/2 is never reached.
            s.Until(() => s.Text("stack1/2/8") == "0/2 streams online [?]");
            s.Until(() => s.Text("stack1/2/8") == "1/2 streams online [?]");
            // Lines are joined with a newline, in the order the streams were posted.
            Assert.Equal("HTTP stream 'web': Listening\nSHOUTcast stream 'sc': Disconnected (unable to connect to radio.example.com)", Tip(s, "stack1/2/8"));
        }

        [Fact]
        public void CP5_StartTurnsOnOrReportsTheFailure()
        {
            using Session s = Open(null, "Empty");
            s.Click(Mp3 + "/19");
            Settle(s, Mp3 + "/19");
            Assert.Equal("led_on.jpg", s.Image(Mp3 + "/14"));

            s.Click("stack1/2/19");
            Settle(s, "stack1/2/19");
            Assert.Equal("led_off.jpg", s.Image("stack1/2/14"));
            Assert.Equal("Offline", s.Text("stack1/2/8"));
            // The start failure is the first box; CP12 shows the server-log box comes second.
            Assert.Equal("Unable to start stream Empty. Please check stream settings and try again.", s.Boxes[0]);
        }

        [Fact]
        public void CP6_StopTurnsOffEncodersAndAudioProcessors()
        {
            using Session s = Open(j => j["instances"][1]["active"] = "1");
            // Both stops are sent before either is settled, so the two requests are pending at the
            // same time.
            s.Click(Ax + "/16");
            s.Click(Mp3 + "/19");
            Settle(s, Ax + "/16");
            Settle(s, Mp3 + "/19");
            Assert.Equal("led_off.jpg", s.Image(Ax + "/11"));
            Assert.Equal("led_off.jpg", s.Image(Mp3 + "/14"));
            Assert.Equal("Offline", s.Text(Mp3 + "/8"));
            // The LED tool tip falls back to Offline once the encoder stops.
            Assert.Equal("Offline", Tip(s, Mp3 + "/9"));
        }

        [Fact]
        public void CP7_DeleteAsksRemovesTheConfirmedPanelAndRenumbers()
        {
            using Session s = Open();
            // Answer is the reply given to every message box; with Cancel the delete must not
            // happen.
            s.Answer = MessageBoxResult.Cancel;
            s.Click(Ax + "/10");
            Assert.Equal("Delete 'Studio AX' instance?", s.Boxes.Single());
            // The 300 ms give any removal that was wrongly queued time to run before the count is
            // checked.
            PluginHost.RunFor(300);
            Assert.Equal(3, s.Get<StackPanel>("stack1").Children.Count);

            s.Answer = MessageBoxResult.OK;
            s.Click(Ax + "/10");
            // Once confirmed, the count drops from 3 to 2 and the MP3 panel moves to index 0.
            s.Until(() => s.Get<StackPanel>("stack1").Children.Count == 2);
            Assert.Equal("Web MP3", s.Text("stack1/0/0"));
            // the renumbered panel drives the server's new instance 0
            s.Click("stack1/0/19");
            Settle(s, "stack1/0/19");
            Assert.Equal("led_on.jpg", s.Image("stack1/0/14"));
        }

        [Fact]
        public void CP8_EditOpensTheInstancesEditor()
        {
            using Session s = new Session();
            Assert.Equal("OK", s.Post("saveencodersvc.htm", "encodertype=AAC&encodername=Web AAC&streamcount=0"));
            s.Open("main.htm", () => s.Get<StackPanel>("stack1").Children.Count == 4);
            s.Click(Ax + "/9");
            s.Click(Mp3 + "/11");
            s.Click("stack1/2/11");
            // Each editor gets the instance name with spaces as "+", and each encoder type opens
            // its own editor page.
            Assert.Equal(new[] { "/audioproc.htm?streamname=Studio+AX", "/mp3enc.htm?streamname=Web+MP3", "/aacenc.htm?streamname=Web+AAC" }, s.Navigations);
        }

        [Fact]
        public void CP9_EditPresetOnlyWhileRunning()
        {
            using Session s = Open();
            // Clicking edit preset and the preset icon of the stopped encoder yields exactly one
            // box and no navigation.
            s.Click(Mp3 + "/10");
            s.Click(Mp3 + "/6");
            Assert.Equal("Please start the stream before editing processing parameters.", s.Boxes.Single());
            Assert.Empty(s.Navigations);
            // For the running AX panel, child 8 and the preset icon both open the same preset
            // editor URL.
            s.Click(Ax + "/8");
            s.Click(Ax + "/6");
            Assert.Equal(new[] { "/presetedit.htm?streamname=Studio+AX&preset=Rock", "/presetedit.htm?streamname=Studio+AX&preset=Rock" }, s.Navigations);
        }

        [Fact]
        public void CP10_ListenOpensTheListenUrl()
        {
            using Session s = new Session();
            Assert.Equal("OK", s.Post("saveencodersvc.htm", "encodertype=AAC&encodername=Pushed&streamcount=2&streamname1=sc&streamtype1=shoutcast"
                + "&address1=radio.example.com:8000&streamname2=ic&streamtype2=icecast&address2=ice.example.com:8000/live"));
            Assert.Equal("OK", s.Post("saveencodersvc.htm", "encodertype=MP3&encodername=Empty&streamcount=0"));
            // Posting order makes stack1/2 the "Pushed" AAC encoder and stack1/3 the "Empty" one.
            s.Open("main.htm", () => s.Get<StackPanel>("stack1").Children.Count == 5);
            foreach (string panel in new[] { Mp3, "stack1/2", "stack1/3" })
                s.Click(panel + "/13");
            // The MP3 panel opens its HTTP stream's URL; the two new panels have no HTTP stream
            // and both open the server root.
            Assert.Equal(new[] { "http://127.0.0.1:8000/live.mp3", "http://127.0.0.1:8000/", "http://127.0.0.1:8000/" }, s.Popups);
        }

        [Fact]
        public void CP11_CreateButtonsOpenTheEditors()
        {
            using Session s = new Session();
            s.Open("main.htm");
            // Create buttons navigate to the editors with no query, since no instance exists yet.
            foreach (int i in new[] { 0, 1, 2 }) s.Click("top_canvas/" + i);
            Assert.Equal(new[] { "/audioproc.htm", "/aacenc.htm", "/mp3enc.htm" }, s.Navigations);
        }

        [Fact]
        public void CP12_ServerLogErrorsAreReported()
        {
            using Session s = Open(null, "Empty");
            s.Click("stack1/2/19");
            // A failed start yields two boxes: the start failure, then the server-log notice.
            s.Until(() => s.Boxes.Count == 2);
            Assert.Equal("Server errors present! Check the server log for details.", s.Boxes[1]);
        }

        [Fact]
        public void CP13_DebugPanelListsNetCmdLines()
        {
            using Session s = Open();
            // Clicking the version text shows the debug list; dbgGrid/0/0 sends COUNT and adds one
            // "Sent: COUNT" line, and dbgGrid/0/1 hides the grid.
            s.Click("versionText");
            Assert.Equal(Visibility.Visible, s.Get<ListBox>("dbgList").Visibility);
            int counts = s.Items("dbgList").Count(l => l.EndsWith("Sent: COUNT"));
            s.Click("dbgGrid/0/0");
            Assert.Equal(counts + 1, s.Items("dbgList").Count(l => l.EndsWith("Sent: COUNT")));
            s.Click("dbgGrid/0/1");
            Assert.Equal(Visibility.Collapsed, s.Get<Grid>("dbgGrid").Visibility);
        }

        [Fact]
        public void DebugListKeepsTheLast500Lines()
        {
            using Session s = Open();
            // Disposing the server drops the connection; waiting for the disconnect line makes
            // every later COUNT click log a not-sent line.
            s.Server.Dispose();
            s.Until(() => s.Items("dbgList").Last().EndsWith("Disconnected by the server"));
            s.Click("versionText");
            for (int i = 0; i < 600; i++) s.Click("dbgGrid/0/0");
            string[] lines = s.Items("dbgList");
            // 600 clicks exceed the 500-line limit, so only the last 500 remain and the disconnect
            // line is gone, leaving only not-sent lines.
            Assert.Equal(500, lines.Length);
            Assert.All(lines, l => Assert.EndsWith("Not connected, not sent: COUNT", l));
        }

        [Fact]
        public void CP14_CommandsWithoutConnectionAskForAReload()
        {
            using Session s = Open();
            // With the server gone, the power and delete clicks below each end in the reload box,
            // two in all.
            s.Server.Dispose();
            s.Until(() => s.Items("dbgList").Last().EndsWith("Disconnected by the server"));
            s.Click(Ax + "/16");
            s.Click(Ax + "/10");
            // Runs the queued work so that both boxes are shown before they are counted.
            PluginHost.DoEvents();
            Assert.Equal(2, s.Boxes.Count(b => b == "Connection to server was lost. Please refresh page to reconnect."));
            // No stop reached the server, so the AX LED stays on.
            Assert.Equal("led_on.jpg", s.Image(Ax + "/11"));
        }
    }
}
