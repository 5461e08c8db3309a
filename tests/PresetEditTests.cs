/*
 * Drives presetedit.htm in two modes: a preset file on its own (preset=Rock), and Live, which also
 * names the running instance Studio AX and adds the meters and the bypass switch. The index of the
 * section shown inside canvas1 differs between the modes, so Sec finds the Section child by its
 * type, and ShowSection swaps it by clicking a block in the SectionDiagram. Live changes are
 * confirmed by polling the server log for lines of the form "Live preset parameter of 'Studio AX':
 * ...". Saved values are checked by reading back what the server renders into the page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using PresetEdit;
using Xunit;

namespace Tests
{
    /// <summary>presetedit.htm. Live: canvas1 holds 0 title, 1 save, 2 diagram, 4 meters, 5 bypass switch and the
    /// shown section; a preset file: 2 the meters-not-available image, 3 diagram and the section.</summary>
    public class PresetEditTests
    {
        /// <summary>
        /// The "+" stands for a space, which gives the instance name 'Studio AX' seen in the log
        /// lines.
        /// </summary>
        const string Live = "presetedit.htm?streamname=Studio+AX&preset=Rock";

        static Session Open(string page, Action<JsonNode> edit = null)
        {
            Session s = new Session(edit);
            // live: connected once the meters move
            s.Open(page, page == Live ? () => s.Get<Rectangle>("canvas1/4/0/0").Height > 0 : null);
            return s;
        }

        /// <summary>Path of the section on show.</summary>
        static string Sec(Session s)
        {
            List<FrameworkElement> children = PluginHost.Children(s.Get<Canvas>("canvas1")).ToList();
            // The section is found by its type, because it sits at index 3 in live mode and at
            // index 4 for a preset file.
            return "canvas1/" + children.FindIndex(c => c is Section);
        }

        static void ShowSection(Session s, int n)
        {
            List<FrameworkElement> children = PluginHost.Children(s.Get<Canvas>("canvas1")).ToList();
            // n picks a block of the diagram; the diagram has ten blocks, 0 to 9.
            s.Click("canvas1/" + children.FindIndex(c => c is SectionDiagram) + "/" + n);
        }

        /// <summary>The readout of a fader or selector: its last child, or the selector's third.</summary>
        static string Readout(Session s, string control)
        {
            FrameworkElement c = s.Browser.Find(control);
            // On a MultiSelect the readout is at child index 2; on any other control it is the
            // last child.
            return ((TextBlock)(c is MultiSelect ? PluginHost.Children(c).ElementAt(2) : PluginHost.Children(c).Last())).Text;
        }

        static void Sent(Session s, string line)
        {
            // Polls the server log until the exact line appears, and fails on the Until timeout
            // (5000 ms by default).
            s.Until(() => s.Server.LogLines().Contains("Live preset parameter of 'Studio AX': " + line));
        }

        [Fact]
        public void PE1_PresetFileOpens()
        {
            using Session s = Open("presetedit.htm?preset=Rock");
            Assert.Equal("Editing preset file Rock", s.Text("editTitle"));
            Assert.Equal("meters_not_available.png", s.Image("canvas1/2"));
            // With no meters the diagram is child 3, and the input section is shown by default at
            // child 4.
            Assert.Equal(10, PluginHost.Children(s.Get<SectionDiagram>("canvas1/3")).Count());
            Assert.Equal("block01s.png", s.Image("canvas1/3/0/0"));
            Assert.IsType<InputSection>(s.Browser.Find("canvas1/4"));
            Assert.Equal(new[] { "2.5 dB", "2.5 dB" }, new[] { "canvas1/4/1", "canvas1/4/2" }.Select(f => Readout(s, f)));
            // A preset file opened without an instance gets no meters and no bypass switch.
            Assert.DoesNotContain(PluginHost.Children(s.Get<Canvas>("canvas1")), c => c is MeterSection || c is OnOffSwitch);
        }

        [Fact]
        public void PE2_RunningInstanceOpensWithLiveMeters()
        {
            using Session s = Open(Live);
            Assert.Equal("Editing preset Rock used by Studio AX", s.Text("editTitle"));
            // Bypass switch, its label and the meters are all present in live mode.
            Assert.IsType<OnOffSwitch>(s.Browser.Find("canvas1/5"));
            Assert.Equal("Bypass", s.Text("canvas1/6"));
            Assert.IsType<MeterSection>(s.Browser.Find("canvas1/4"));
        }

        [Fact]
        public void PE3_DiagramBlocksSwapTheSection()
        {
            using Session s = Open("presetedit.htm?preset=Rock");
            ShowSection(s, 4);
            Assert.Equal("Low AGC", s.Text(Sec(s) + "/0"));
            ShowSection(s, 3);
            Assert.Equal("X-Over", s.Text(Sec(s) + "/0"));
            // Only one section is present at a time; choosing a block replaces the previous
            // section.
            Assert.Single(PluginHost.Children(s.Get<Canvas>("canvas1")), c => c is Section);
            Assert.Equal("block04s.png", s.Image("canvas1/3/3/0"));
            // The chosen block shows its image, and the block chosen before it loses its image.
            Assert.Null(s.Get<Image>("canvas1/3/4/0").Source);
        }

        [Fact]
        public void PE4_FaderFollowsPressAndDragAndIsSentLive()
        {
            using Session s = Open(Live);
            string fader = Sec(s) + "/1";
            // A click at x = 400 sets 4.9 dB, and the value is sent live as parameter 10.
            s.Click(fader, 400, 10);
            Assert.Equal("4.9 dB", Readout(s, fader));
            Sent(s, "PDOUBLE 10 = 4.9");
            // A press followed by drags moves the fader: 450 gives 8.1 dB, and 900 clamps to the
            // top, 10.0 dB.
            PluginHost.Press(s.Browser.Find(fader), 300, 10);
            PluginHost.MouseMove(s.Browser.Find(fader), 450, 10);
            Assert.Equal("8.1 dB", Readout(s, fader));
            PluginHost.MouseMove(s.Browser.Find(fader), 900, 10);
            Assert.Equal("10.0 dB", Readout(s, fader));
            PluginHost.Release(s.Browser.Find(fader), 900, 10);
            // After release a drag no longer moves the fader.
            PluginHost.MouseMove(s.Browser.Find(fader), 0, 10);
            Assert.Equal("10.0 dB", Readout(s, fader));
            // A click left of the track clamps to the bottom, -20.0 dB, which is sent as "-20".
            s.Click(fader, -5, 10);
            Assert.Equal("-20.0 dB", Readout(s, fader));
            Sent(s, "PDOUBLE 10 = -20");
        }

        [Fact]
        public void PE5_GateReleaseAndFilterAreSentLive()
        {
            using Session s = Open(Live);
            ShowSection(s, 1);
            string agc = Sec(s);
            // Clicking the gate lights its LED, and clicking the release knob switches it from
            // fast to slow; each change is sent as its own parameter.
            s.Click(agc + "/3/6");
            Assert.Equal("led_small_on.png", s.Image(agc + "/3/5"));
            Assert.Equal("drive_knob_fast.png", s.Image(agc + "/5/8"));
            s.Click(agc + "/5/8");
            Assert.Equal("drive_knob_slow.png", s.Image(agc + "/5/8"));
            Sent(s, "PBOOL 21 = 1");
            Sent(s, "PBYTE 22 = 0");

            ShowSection(s, 9);
            string filter = Sec(s) + "/5";
            Assert.Equal("15 kHz", Readout(s, filter));
            // Rock's filter starts at step 2 (15 kHz). The three clicks on /3 give 1 and then 0
            // (NONE), and the third click at the end sends nothing; the nine clicks on /4 give 1
            // to 7 (4 kHz) and send nothing at the top, so 2 + 7 = 9 lines are logged.
            for (int i = 0; i < 3; i++) s.Click(filter + "/3");
            Assert.Equal("NONE", Readout(s, filter));
            for (int i = 0; i < 9; i++) s.Click(filter + "/4");
            Assert.Equal("4 kHz", Readout(s, filter));
            Sent(s, "PBYTE 102 = 0");
            Sent(s, "PBYTE 102 = 7");
            Assert.Equal(9, s.Server.LogLines().Count(l => l.Contains("PBYTE 102")));
        }

        [Fact]
        public void PE6_BypassIsSentLive()
        {
            using Session s = Open(Live);
            // Clicking the bypass switch lights its LED and sends parameter 1 as true.
            s.Click("canvas1/5/6");
            Assert.Equal("led_small_on.png", s.Image("canvas1/5/5"));
            Sent(s, "PBOOL 1 = 1");
        }

        [Fact]
        public void PE7_MetersAndAgcLightsFollowTheServer()
        {
            using Session s = Open(Live);
            Func<bool> lit = () => s.Get<Image>("canvas1/4/5").Visibility == Visibility.Visible;
            // The server moves the meters over time: the test waits for all four level bars, then
            // for a change in the AGC bar, then for the light to go on and off.
            s.Until(() => Enumerable.Range(0, 4).All(i => s.Get<Rectangle>("canvas1/4/" + i + "/0").Height > 0));
            double agc = s.Get<Rectangle>("canvas1/4/4/0").Height;
            s.Until(() => s.Get<Rectangle>("canvas1/4/4/0").Height != agc);
            s.Until(lit);
            s.Until(() => !lit());
        }

        [Fact]
        public void PE8_SaveStoresEveryControlUnderItsOwnName()
        {
            using Session s = Open("presetedit.htm?preset=Rock");
            string[] min = { "1" }, max = { "2" };
            void Fader(int section, int child, double x)
            {
                ShowSection(s, section);
                s.Click(Sec(s) + "/" + child, x, 10);
            }
            // x = -1 and x = 999 push each fader to its bottom or its top, so the expected values
            // below are the ranges' ends.
            Fader(0, 1, -1); Fader(0, 2, 999);            // input L min, R max
            Fader(1, 1, 999);                              // wide band drive max
            Fader(2, 1, 999); Fader(2, 2, -1);             // phat max, deep min
            Fader(4, 1, -1); Fader(5, 1, 999);             // low min, middle max
            Fader(7, 1, -1); Fader(7, 3, 999);             // mix low min, high max
            Fader(8, 1, 999);                              // limiter max
            Fader(9, 1, -1); Fader(9, 2, 999);             // output L min, R max
            ShowSection(s, 4);
            s.Click(Sec(s) + "/3/6");                      // low gate on
            ShowSection(s, 5);
            s.Click(Sec(s) + "/5/8");                      // middle release 1 -> 2
            ShowSection(s, 9);
            s.Click(Sec(s) + "/5/4");                      // filter 2 -> 3
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Saving under de-DE, whose decimal separator is a comma, checks that values such as
            // -0.5 are still written with a dot.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                s.Click("saveBtn");
                // Save is disabled until the reply box has been shown.
                Assert.False(s.Get<HyperlinkButton>("saveBtn").IsEnabled);
                s.Until(() => s.Boxes.Count > 0);
            }
            finally
            {
                // The culture is restored in finally so that a failure here does not change the
                // culture for later tests.
                CultureInfo.CurrentCulture = culture;
            }
            Assert.Equal("Current parameters were successfully saved to the preset file.", s.Boxes.Single());
            Assert.True(s.Get<HyperlinkButton>("saveBtn").IsEnabled);
            // Controls that were not touched keep their Rock values, for example mixmiddle -0.5
            // and wbgate 0.
            var expected = new Dictionary<string, string>
            {
                ["inputgainl"] = "-20", ["inputgainr"] = "10", ["wbdrive"] = "6", ["bassphat"] = "2", ["bassdeep"] = "-6",
                ["lodrive"] = "-6", ["middrive"] = "6", ["hidrive"] = "2", ["mixlow"] = "-6", ["mixmiddle"] = "-0.5", ["mixhigh"] = "6",
                ["finallimit"] = "3", ["outputgainl"] = "-20", ["outputgainr"] = "6", ["wbrelease"] = "2", ["lorelease"] = "2",
                ["midrelease"] = "2", ["hirelease"] = "2", ["outputfilter"] = "3", ["wbgate"] = "0", ["logate"] = "1", ["midgate"] = "0", ["higate"] = "0",
            };
            foreach (var kv in expected)
                Assert.Equal(kv.Key + "=" + kv.Value, kv.Key + "=" + s.PageValue("presetedit.htm?preset=Rock", kv.Key));
        }

        [Fact]
        public void SaveWritesASmallValueThatReadsBack()
        {
            using Session s = Open("presetedit.htm?preset=Rock", json => json["presets"]["Rock"]["mixmiddle"] = "0.00001");
            s.Click("saveBtn");
            s.Until(() => s.Boxes.Count > 0);
            Assert.Equal("0.00001", s.PageValue("presetedit.htm?preset=Rock", "mixmiddle"));
        }

        [Fact]
        public void SaveShowsAFailedReplyAndEnablesSaveAgain()
        {
            using Session s = Open("presetedit.htm?preset=Rock");
            // Stopping the server makes the save post fail.
            s.Server.Dispose();
            s.Click("saveBtn");
            s.Until(() => s.Boxes.Count > 0);
            Assert.NotEqual("Current parameters were successfully saved to the preset file.", s.Boxes.Single());
            Assert.True(s.Get<HyperlinkButton>("saveBtn").IsEnabled);
        }

        [Fact]
        public void MissingPageValuesFallBackToDefaults()
        {
            using Session s = Open("presetedit.htm");
            // With no query at all, the title shows <unknown> and each control falls back to its
            // default: 0.0 dB, slow release, gate off, filter NONE.
            Assert.Equal("Editing preset file <unknown>", s.Text("editTitle"));
            Assert.Equal("0.0 dB", Readout(s, Sec(s) + "/1"));
            ShowSection(s, 1);
            Assert.Equal("drive_knob_slow.png", s.Image(Sec(s) + "/5/8"));
            Assert.Equal("led_small_off.png", s.Image(Sec(s) + "/3/5"));
            ShowSection(s, 9);
            Assert.Equal("NONE", Readout(s, Sec(s) + "/5"));
        }
    }
}
