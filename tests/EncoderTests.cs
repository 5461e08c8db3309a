/*
 * Drives the MP3 and AAC encoder pages through a Session, which starts a fresh server from the
 * seed settings, opens the page in the stub browser and records every message box text and
 * navigation. Tests type, click and select elements by name or by a path of child indexes. Small
 * helpers cover the common steps: picking a stream type opens its form, AddHttp fills and saves an
 * HTTP stream, and Save returns the box a single click raised. The tests check what each page
 * shows on opening, the validation message for each bad field, the stream list lines built from
 * saved forms, and that Save All posts values the server then renders back.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Xunit;

namespace Tests
{
    /// <summary>mp3enc.htm and aacenc.htm.</summary>
    public class EncoderTests
    {
        /// <summary>
        /// The edit callback, when given, rewrites the seed settings JSON before the server starts;
        /// EN3 uses it to empty the audio sources. The caller owns the returned session and
        /// disposes it with using.
        /// </summary>
        static Session Open(string page, Action<JsonNode> edit = null)
        {
            Session s = new Session(edit);
            // Session.Open disposes the session and rethrows if the page fails to open, so no
            // cleanup is needed here.
            s.Open(page);
            return s;
        }

        /// <summary>
        /// Chooses the stream type by its text rather than by a fixed index, because the list
        /// differs per page: RTMP is item 4 on mp3enc.htm but item 5 on aacenc.htm, where Wowza
        /// comes before it.
        /// </summary>
        static void Add(Session s, string type)
        {
            s.Select("cmbStreamType", Array.IndexOf(s.Items("cmbStreamType"), type));
        }

        static void AddHttp(Session s, string name, string resource)
        {
            Add(s, "HTTP");
            s.Type("streamNameHttp", name);
            s.Type("resourceId", resource);
            // The path is a chain of child indexes under the add_http canvas that leads to its
            // save button. No box is checked here; tests that need the message call Save instead.
            s.Click("add_http/0/4/0");
        }

        /// <summary>The message a save click shows, or null when the dialog closed without one.</summary>
        static string Save(Session s, string button)
        {
            // Counting before the click makes sure that only a box raised by this click is
            // reported, not an earlier one still in the list.
            int before = s.Boxes.Count;
            // Session.Click runs PluginHost.DoEvents after the click, so a box shown by the click
            // handler is already recorded when the count is compared.
            s.Click(button);
            // If one click raised several boxes, only the last is returned.
            return s.Boxes.Count > before ? s.Boxes.Last() : null;
        }

        static string Selected(Session s, string combo)
        {
            object item = s.Get<Selector>(combo).SelectedItem;
            // Items can be ComboBoxItem wrappers or plain strings, and both come back as text;
            // with nothing selected the result is null.
            return item is ComboBoxItem cbi ? (string)cbi.Content : (string)item;
        }

        static Color Background(Session s, string box)
        {
            // Assumes the box background is a SolidColorBrush; the Wowza port box uses it as a
            // yellow or white validity flag.
            return ((SolidColorBrush)s.Get<TextBox>(box).Background).Color;
        }

        [Fact]
        public void EN1_NewMp3EncoderOpens()
        {
            using Session s = Open("mp3enc.htm");
            Assert.Equal("MP3 Encoder", s.Text("appletTitle"));
            Assert.Equal(Visibility.Visible, s.Get<StackPanel>("panelMp3Format").Visibility);
            Assert.Equal(Visibility.Collapsed, s.Get<StackPanel>("panelAacFormat").Visibility);
            Assert.Equal("128 kbps, 44.1 kHz, stereo", Selected(s, "cmbMpeg"));
            Assert.Equal(new[] { "Add new stream...", "HTTP", "SHOUTcast", "ICEcast", "RTMP" }, s.Items("cmbStreamType"));
            Assert.Equal(new[] { "Line In 1", "Line In 2" }, s.Items("cmbAudioSource"));
            Assert.Equal("Line In 1", Selected(s, "cmbAudioSource"));
            Assert.Equal(new[] { "<none>", "Default", "Rock", "Speech" }, s.Items("cmbPreset"));
            Assert.Equal("Default", Selected(s, "cmbPreset"));
            Assert.Equal(new[] { "<none>", "Now Playing", "Station ID" }, s.Items("cmbMetadataIcecast"));
            Assert.Equal("/encoder_mp3.pdf", s.Get<HyperlinkButton>("help_link").NavigateUri.OriginalString);
            // Opening a new encoder must not raise any message box.
            Assert.Empty(s.Boxes);
        }

        [Fact]
        public void EN2_NewAacEncoderOpens()
        {
            using Session s = Open("aacenc.htm");
            Assert.Equal("AAC Encoder", s.Text("appletTitle"));
            Assert.Equal(Visibility.Visible, s.Get<StackPanel>("panelAacFormat").Visibility);
            // The three AAC combos open on AAC LC, mono and RTP, and together they give the 24 -
            // 160 kbps range in the label.
            Assert.Equal(new[] { "AAC LC", "Mono", "RTP" }, new[] { "cmbMpegAAC", "cmbChan", "cmbAACTransport" }.Select(c => Selected(s, c)));
            Assert.Equal("Bitrate (24 - 160 kbps):", s.Text("lblBitrate"));
            Assert.Equal(new[] { "Add new stream...", "HTTP", "SHOUTcast", "ICEcast", "Wowza", "RTMP" }, s.Items("cmbStreamType"));
            Assert.Equal("/encoder_aac.pdf", s.Get<HyperlinkButton>("help_link").NavigateUri.OriginalString);
            Assert.Empty(s.Boxes);
        }

        [Fact]
        public void EN3_NoAudioSourcesLeadsToTheSourcesPage()
        {
            using Session s = Open("mp3enc.htm", j => j["audioSources"] = new JsonArray());
            // The seed edit leaves no audio sources. The session's handler answers OK to this box,
            // and the page then goes on to the sources page.
            Assert.Equal("No audio sources have been defined. Click OK to go to the audio sources page now.", s.Boxes.Single());
            Assert.Equal(new[] { "/audiosrc.htm" }, s.Navigations);
        }

        [Fact]
        public void EN4_AddHttpStream()
        {
            using Session s = Open("mp3enc.htm");
            Add(s, "HTTP");
            Assert.Equal(Visibility.Visible, s.Get<Canvas>("add_http").Visibility);
            s.Type("streamNameHttp", "radio");
            s.Type("resourceId", "my radio!");
            // The resource id is written into the URL with the space and the "!" each replaced by
            // "_", so "my radio!" becomes "my_radio_".
            Assert.Equal("http://127.0.0.1:8000/my_radio_", s.Text("fullURLHttp"));
            // A successful save shows no box, closes the form and adds a list line of the form
            // "name, URL (type)".
            Assert.Null(Save(s, "add_http/0/4/0"));
            Assert.Equal(new[] { "radio, http://127.0.0.1:8000/my_radio_ (HTTP)" }, s.Items("list"));
            Assert.Equal(Visibility.Collapsed, s.Get<Canvas>("add_http").Visibility);
        }

        [Fact]
        public void StreamNamesAndResourceIdAreChecked()
        {
            using Session s = Open("mp3enc.htm");
            // The stream saved here under the name "Radio" is what makes "rADIO" clash below, so
            // names are compared without regard to case.
            AddHttp(s, "Radio", "live");
            Add(s, "HTTP");
            // The resource id stays valid for the whole loop, so each save fails only on the name
            // typed into the name box.
            s.Type("resourceId", "other");
            foreach (var (name, message) in new[]
            {
                ("", "Please specify a name for this stream."),
                ("a,b", "Please do not use commas in the stream name."),
                ("a/b", "Please do not use slashes in the stream name."),
                ("a\\b", "Please do not use slashes in the stream name."),
                ("rADIO", "Another stream is using the same name. Please use unique stream names."),
            })
            {
                s.Type("streamNameHttp", name);
                Assert.Equal(message, Save(s, "add_http/0/4/0"));
            }
            s.Type("streamNameHttp", "second");
            s.Type("resourceId", "");
            // With a good name, an empty resource id is the next thing rejected.
            Assert.Equal("Please enter a resource id for the stream.", Save(s, "add_http/0/4/0"));
            // None of the failed saves added a line; only the first stream is in the list.
            Assert.Single(s.Items("list"));
        }

        [Fact]
        public void EN5_AddShoutcastStream()
        {
            using Session s = Open("mp3enc.htm");
            Add(s, "SHOUTcast");
            // V1 protocol starts ticked, and while it is ticked the stream ID box is disabled;
            // clicking the box unticks it.
            Assert.True(s.Get<CheckBox>("cbShoutcastV1Protocol").IsChecked);
            Assert.False(s.Get<TextBox>("shoutcastStreamId").IsEnabled);
            s.Type("streamNameShoutcast", "sc");
            s.Type("shoutcastAddress", "sc.host:8000");
            s.Click("cbShoutcastV1Protocol");
            Assert.True(s.Get<TextBox>("shoutcastStreamId").IsEnabled);
            // Empty, zero, 2147483648 (one above int.MaxValue) and non-numeric text all give the
            // same message.
            foreach (string id in new[] { "", "0", "2147483648", "x1" })
            {
                s.Type("shoutcastStreamId", id);
                Assert.Equal("Cannot parse the stream ID. Please use a number between 1 to 2147483647.", Save(s, "add_shoutcast/0/2/0"));
            }
            // 2147483647, the top of the range, is accepted.
            s.Type("shoutcastStreamId", "2147483647");
            Assert.Null(Save(s, "add_shoutcast/0/2/0"));
            Assert.Equal(new[] { "sc, sc.host:8000 (SHOUTcast)" }, s.Items("list"));
        }

        [Fact]
        public void EN6_AddIcecastStream()
        {
            using Session s = Open("mp3enc.htm");
            Add(s, "ICEcast");
            s.Type("streamNameIcecast", "ice");
            // A name alone is not enough: the address is checked next.
            Assert.Equal("Please enter the address of the ICEcast server.", Save(s, "add_icecast/0/2/0"));
            s.Type("icecastAddress", "ice.host:8000");
            s.Type("icecastMountPoint", "live");
            Assert.Null(Save(s, "add_icecast/0/2/0"));
            // The list line joins the address and the mount point with a slash.
            Assert.Equal(new[] { "ice, ice.host:8000/live (ICEcast)" }, s.Items("list"));
        }

        [Fact]
        public void EN7_AddRtmpStream()
        {
            using Session s = Open("mp3enc.htm");
            Add(s, "RTMP");
            Assert.False(s.Get<TextBox>("rtmpUsername").IsEnabled);
            s.Type("streamNameRTMP", "rt");
            s.Type("rtmpAddress", "rtmp.host");
            // Ticking authentication enables the username box, and from then on username and then
            // password are required, in that order.
            s.Click("cbRTMPUseAuthentication");
            Assert.True(s.Get<TextBox>("rtmpUsername").IsEnabled);
            Assert.Equal("Please enter the RTMP username.", Save(s, "add_rtmp/0/2/0"));
            s.Type("rtmpUsername", "user");
            Assert.Equal("Please enter the RTMP password.", Save(s, "add_rtmp/0/2/0"));
            s.Type("rtmpPassword", "secret");
            // Text with a space is not understood as a port; StartsWith is used because the
            // message may go on past the checked text.
            s.Type("rtmpPort", "19 35");
            Assert.StartsWith("The RTMP port number was not understood.", Save(s, "add_rtmp/0/2/0"));
            // 0, 65355 and a value too large for int all get the range message rather than the
            // not-understood one; 65354 is the top of the range.
            foreach (string port in new[] { "0", "65355", "99999999999" })
            {
                s.Type("rtmpPort", port);
                Assert.StartsWith("The RMTP port must be a number between 1 to 65354.", Save(s, "add_rtmp/0/2/0"));
            }
            s.Type("rtmpPort", "65354");
            Assert.Null(Save(s, "add_rtmp/0/2/0"));
            // The RTMP list line shows only the name and the address, not the port.
            Assert.Equal(new[] { "rt, rtmp.host (RTMP)" }, s.Items("list"));
        }

        [Fact]
        public void EN8_AddWowzaStreamCheckingThePortAsTyped()
        {
            using Session s = Open("aacenc.htm");
            Add(s, "Wowza");
            s.Type("streamNameWowza", "wz");
            s.Type("wowzaLocalPort", "85");
            Assert.Equal("127.0.0.1:85", s.Text("wowzaLocalURL"));
            // An invalid port turns the box yellow and clears the URL.
            s.Type("wowzaLocalPort", "85x");
            Assert.Equal(Colors.Yellow, Background(s, "wowzaLocalPort"));
            Assert.Equal("", s.Text("wowzaLocalURL"));
            // 70000 is a number but above 65354, so the box is flagged and saving is refused with
            // the range message.
            s.Type("wowzaLocalPort", "70000");
            Assert.Equal(Colors.Yellow, Background(s, "wowzaLocalPort"));
            Assert.Equal("The local port number must be a number between 1 to 65354.", Save(s, "add_wowza/0/5/0"));
            // A valid port turns the box back to white.
            s.Type("wowzaLocalPort", "8500");
            Assert.Equal(Colors.White, Background(s, "wowzaLocalPort"));
            Assert.Null(Save(s, "add_wowza/0/5/0"));
            Assert.Equal(new[] { "wz, 127.0.0.1:8500 (Wowza)" }, s.Items("list"));
        }

        [Fact]
        public void EN9_WindowsMediaStaysLockedWithoutTheLicence()
        {
            // Each page gets its own session, disposed at the end of each pass; neither page
            // offers Windows Media with the seed settings.
            foreach (string page in new[] { "mp3enc.htm", "aacenc.htm" })
            {
                using Session s = Open(page);
                Assert.DoesNotContain("Windows Media", s.Items("cmbStreamType"));
            }
        }

        [Fact]
        public void EN10_EditReplacesTheStream()
        {
            using Session s = Open("mp3enc.htm");
            AddHttp(s, "one", "first");
            AddHttp(s, "two", "second");
            // Edit stays disabled until a row of the list is selected.
            Assert.False(s.Get<Button>("btn_edit").IsEnabled);
            s.Select("list", 0);
            // Edit loads the selected row back into the HTTP form.
            s.Click("btn_edit");
            Assert.Equal("one", s.Text("streamNameHttp"));
            Assert.Equal("first", s.Text("resourceId"));
            s.Type("streamNameHttp", "renamed");
            Assert.Null(Save(s, "add_http/0/4/0"));
            // The renamed stream replaces the first row in place and keeps its resource id; the
            // second row is unchanged.
            Assert.Equal(new[] { "renamed, http://127.0.0.1:8000/first (HTTP)", "two, http://127.0.0.1:8000/second (HTTP)" }, s.Items("list"));
        }

        [Fact]
        public void EN11_RemoveAsksFirst()
        {
            using Session s = Open("mp3enc.htm");
            AddHttp(s, "one", "first");
            AddHttp(s, "two", "second");
            s.Select("list", 1);
            // Remove asks first through delete_canvas instead of deleting at once.
            s.Click("btn_remove");
            Assert.Equal(Visibility.Visible, s.Get<Canvas>("delete_canvas").Visibility);
            // The button at child 1 dismisses the question and both streams stay.
            s.Click("delete_canvas/0/1/1");
            Assert.Equal(2, s.Items("list").Length);
            s.Click("btn_remove");
            // The button at child 0 confirms, and the selected second row is removed.
            s.Click("delete_canvas/0/1/0");
            Assert.Equal(new[] { "one, http://127.0.0.1:8000/first (HTTP)" }, s.Items("list"));
            // With no row selected any more, Remove is disabled again.
            Assert.False(s.Get<Button>("btn_remove").IsEnabled);
            // The removed name "two" no longer counts as taken, even though names are compared
            // without regard to case.
            AddHttp(s, "TWO", "again");
            Assert.Equal(2, s.Items("list").Length);
        }

        [Fact]
        public void EN12_AacModeAndChannelsSetTheBitrateRange()
        {
            using Session s = Open("aacenc.htm");
            s.Type("tbBitrate", "300");
            // Going to stereo widens the range to 32 - 320; 300 is inside it and is kept.
            s.Select("cmbChan", 1);
            Assert.Equal("Bitrate (32 - 320 kbps):", s.Text("lblBitrate"));
            Assert.Equal("300", s.Text("tbBitrate"));
            // Mode 5 narrows the range to 14 - 56 and disables the channel combo; 300 is above the
            // range and is replaced by the lower bound, 14.
            s.Select("cmbMpegAAC", 5);
            Assert.Equal("Bitrate (14 - 56 kbps):", s.Text("lblBitrate"));
            Assert.Equal("14", s.Text("tbBitrate"));
            Assert.False(s.Get<ComboBox>("cmbChan").IsEnabled);
            // Mode 1 with stereo gives 24 - 96; 14 is now below the range and is replaced by 24.
            s.Select("cmbMpegAAC", 1);
            Assert.True(s.Get<ComboBox>("cmbChan").IsEnabled);
            Assert.Equal("Bitrate (24 - 96 kbps):", s.Text("lblBitrate"));
            Assert.Equal("24", s.Text("tbBitrate"));
            // Mono gives 14 - 56 again; 24 is inside the range and stays.
            s.Select("cmbChan", 0);
            Assert.Equal("Bitrate (14 - 56 kbps):", s.Text("lblBitrate"));
            Assert.Equal("24", s.Text("tbBitrate"));
        }

        [Fact]
        public void EN13_SaveAllChecksThenPosts()
        {
            using Session s = Open("aacenc.htm");
            // The checks run in this order: empty name, slash, a name already used by an encoder
            // in the seed settings, then, once the name passes, the bitrate.
            foreach (var (name, message) in new[]
            {
                ("", "Please enter a name for this encoder instance."),
                ("a/b", "Please do not use slashes in the encoder name."),
                ("Web MP3", "Another encoder instance is already using this name. Please select a unique name."),
                ("New", "The selected bitrate is not valid for the selected encoder mode. Please select another bitrate."),
            })
            {
                s.Type("encoderName", name);
                // The last pass leaves "New" as the encoder name, and the post below saves under
                // that name.
                Assert.Equal(message, Save(s, "btn_saveall"));
            }
            // 161 is one above the top of the 24 - 160 range for AAC LC mono.
            s.Type("tbBitrate", "161");
            Assert.Equal("The selected bitrate is not valid for the selected encoder mode. Please select another bitrate.", Save(s, "btn_saveall"));
            s.Type("tbBitrate", "160");
            AddHttp(s, "web", "new.aac");
            s.Click("btn_saveall");
            // Save All is disabled while the post is under way.
            Assert.False(s.Get<Button>("btn_saveall").IsEnabled);
            s.Until(() => s.Navigations.Count > 0);
            Assert.Equal(new[] { "/main.htm" }, s.Navigations);
            // The server then renders the saved format for the new encoder from the posted values.
            Assert.Equal("AAC LC, 160 kbps, mono", s.PageValue("aacenc.htm?streamname=New", "encodeformat"));
        }

        [Fact]
        public void SaveAllShowsAFailedReplyAndEnablesSaveAgain()
        {
            using Session s = Open("mp3enc.htm");
            s.Type("encoderName", "Lost");
            // Stopping the server first makes the post fail.
            s.Server.Dispose();
            s.Click("btn_saveall");
            s.Until(() => s.Boxes.Count > 0);
            // Any box text other than "OK" is taken as the failure report; the button is enabled
            // again and no navigation happens.
            Assert.NotEqual("OK", s.Boxes.Single());
            Assert.True(s.Get<Button>("btn_saveall").IsEnabled);
            Assert.Empty(s.Navigations);
        }

        [Fact]
        public void EN14_ReopenedEncoderKeepsEveryStreamField()
        {
            using Session s = Open("aacenc.htm");
            s.Type("encoderName", "Full");
            // Every format and stream field is set away from its default, so that a field which is
            // dropped on save shows up after the reopen.
            s.Select("cmbAudioSource", 1);
            s.Select("cmbPreset", 3);
            s.Select("cmbMpegAAC", 1);
            s.Select("cmbChan", 1);
            s.Type("tbBitrate", "64");
            s.Select("cmbAACTransport", 0);
            AddHttp(s, "web", "full.aac");
            Add(s, "SHOUTcast");
            foreach (var (box, text) in new[] { ("streamNameShoutcast", "sc"), ("shoutcastAddress", "sc.host:8000"), ("shoutcastPassword", "pw"),
                ("shoutcastName", "Station"), ("shoutcastGenre", "Jazz"), ("shoutcastUrl", "http://station") })
                s.Type(box, text);
            s.Click("cbShoutcastV1Protocol");
            s.Type("shoutcastStreamId", "7");
            s.Click("cbShoutcastStreamPublic");
            s.Select("cmbMetadataShoutcast", 1);
            s.Click("add_shoutcast/0/2/0");
            Add(s, "ICEcast");
            foreach (var (box, text) in new[] { ("streamNameIcecast", "ice"), ("icecastAddress", "ice.host:8000/radio"), ("icecastMountPoint", "live"),
                ("icecastUsername", "src"), ("icecastPassword", "ipw"), ("icecastAdminUser", "adm"), ("icecastAdminPass", "apw"),
                ("icecastName", "Ice"), ("icecastGenre", "Rock"), ("icecastUrl", "http://ice") })
                s.Type(box, text);
            s.Select("cmbMetadataIcecast", 2);
            s.Click("add_icecast/0/2/0");
            Add(s, "RTMP");
            foreach (var (box, text) in new[] { ("streamNameRTMP", "rt"), ("rtmpAddress", "rtmp.host"), ("rtmpPort", "1936"),
                ("rtmpPath", "app"), ("rtmpStream", "feed") })
                s.Type(box, text);
            s.Click("cbRTMPUseAuthentication");
            s.Type("rtmpUsername", "ru");
            s.Type("rtmpPassword", "rp");
            s.Click("add_rtmp/0/2/0");
            Add(s, "Wowza");
            s.Type("streamNameWowza", "wz");
            s.Type("wowzaLocalPort", "8500");
            s.Click("add_wowza/0/5/0");
            // The list lines are read before saving so they can be compared after the reload.
            string[] lines = s.Items("list");
            Assert.Equal(5, lines.Length);
            s.Click("btn_saveall");
            s.Until(() => s.Navigations.Count > 0);

            // Reopens in the same session and on the same server, so the encoder saved as "Full"
            // is loaded by name.
            s.Open("aacenc.htm?streamname=Full");
            Assert.Empty(s.Boxes);
            Assert.Equal("Full", s.Text("encoderName"));
            Assert.Equal(new[] { "Line In 2", "Speech", "HE-AAC", "Stereo", "64", "ADTS" },
                new[] { Selected(s, "cmbAudioSource"), Selected(s, "cmbPreset"), Selected(s, "cmbMpegAAC"), Selected(s, "cmbChan"), s.Text("tbBitrate"), Selected(s, "cmbAACTransport") });
            // Both lists are sorted first, because the test does not depend on row order after a
            // reload.
            Assert.Equal(lines.OrderBy(l => l), s.Items("list").OrderBy(l => l));
            // Finds the row whose line starts with the stream name and a comma, opens it with Edit
            // and reads the given boxes.
            Func<string, string[], string[]> edit = (name, boxes) =>
            {
                s.Select("list", Array.FindIndex(s.Items("list"), l => l.StartsWith(name + ",")));
                s.Click("btn_edit");
                return boxes.Select(b => s.Text(b)).ToArray();
            };
            Assert.Equal(new[] { "sc", "sc.host:8000", "pw", "Station", "Jazz", "http://station", "7" },
                edit("sc", new[] { "streamNameShoutcast", "shoutcastAddress", "shoutcastPassword", "shoutcastName", "shoutcastGenre", "shoutcastUrl", "shoutcastStreamId" }));
            // V1 protocol was unticked before saving and must come back unticked, with stream ID
            // 7.
            Assert.False(s.Get<CheckBox>("cbShoutcastV1Protocol").IsChecked);
            Assert.True(s.Get<CheckBox>("cbShoutcastStreamPublic").IsChecked);
            Assert.Equal("Now Playing", Selected(s, "cmbMetadataShoutcast"));
            // Leaves the SHOUTcast form through the button beside save, so the next edit starts
            // from the list.
            s.Click("add_shoutcast/0/2/1");
            Assert.Equal(new[] { "ice", "ice.host:8000/radio", "live", "src", "ipw", "adm", "apw", "Ice", "Rock", "http://ice" },
                edit("ice", new[] { "streamNameIcecast", "icecastAddress", "icecastMountPoint", "icecastUsername", "icecastPassword", "icecastAdminUser",
                                    "icecastAdminPass", "icecastName", "icecastGenre", "icecastUrl" }));
            Assert.Equal("Station ID", Selected(s, "cmbMetadataIcecast"));
            s.Click("add_icecast/0/2/1");
            Assert.Equal(new[] { "rt", "rtmp.host", "1936", "app", "feed", "ru", "rp" },
                edit("rt", new[] { "streamNameRTMP", "rtmpAddress", "rtmpPort", "rtmpPath", "rtmpStream", "rtmpUsername", "rtmpPassword" }));
            Assert.True(s.Get<CheckBox>("cbRTMPUseAuthentication").IsChecked);
            s.Click("add_rtmp/0/2/1");
            Assert.Equal(new[] { "wz", "8500" }, edit("wz", new[] { "streamNameWowza", "wowzaLocalPort" }));
            s.Click("add_wowza/0/5/1");
            Assert.Equal(new[] { "web", "full.aac" }, edit("web", new[] { "streamNameHttp", "resourceId" }));
        }

        [Fact]
        public void EN14_ExistingMp3EncoderLoadsItsFormatAndStreams()
        {
            using Session s = Open("mp3enc.htm?streamname=Web+MP3");
            // The "+" in the query stands for a space, giving the seeded encoder "Web MP3".
            Assert.Equal("Web MP3", s.Text("encoderName"));
            Assert.Equal("Line In 2", Selected(s, "cmbAudioSource"));
            Assert.Equal("128 kbps, 44.1 kHz, stereo", Selected(s, "cmbMpeg"));
            Assert.Equal(new[] { "main, http://127.0.0.1:8000/live.mp3 (HTTP)" }, s.Items("list"));
            // Item 5 of cmbMpeg is the format the server is expected to render after the save.
            s.Select("cmbMpeg", 5);
            s.Click("btn_saveall");
            s.Until(() => s.Navigations.Count > 0);
            Assert.Equal("320 kbps, 48 kHz, stereo", s.PageValue("mp3enc.htm?streamname=Web+MP3", "encodeformat"));
        }

        [Fact]
        public void EN15_HelpOpensThePdfInANewWindow()
        {
            using Session s = Open("mp3enc.htm");
            s.Click("help_link");
            // The relative help link is resolved against the server's base address and opened as a
            // popup, not as a navigation.
            Assert.Equal(new[] { new Uri(s.Server.BaseUri, "/encoder_mp3.pdf").ToString() }, s.Popups);
        }
    }
}
