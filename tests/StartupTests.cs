/*
 * Starts each of three apps through PluginHost.Start on page elements built from id/value pairs,
 * then checks the type of the root visual and the text of one named TextBlock. The shared Start
 * helper builds the element table, turns any message box into an exception, and clears that
 * handler afterward.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Xunit;

namespace Tests
{
    /// <summary>Each app started as the plug-in starts it, on page elements the test supplies (no server).</summary>
    public class StartupTests
    {
        static FrameworkElement Start(Type app, string xap, Dictionary<string, string> values)
        {
            var elements = new Dictionary<string, IDictionary<string, string>>();
            // Each pair becomes one element, keyed by its id and carrying "id" and "value"
            // entries. For example, "version"→"9.9" becomes elements["version"] with id "version"
            // and value "9.9".
            foreach (var kv in values) elements[kv.Key] = new Dictionary<string, string> { ["id"] = kv.Key, ["value"] = kv.Value };
            Uri page = new Uri("http://localhost:1/page.htm");
            // A message box raised during startup throws with its text, so it fails the test
            // visibly rather than waiting for a click.
            PluginHost.MessageBoxHandler = (text, caption, buttons) => throw new InvalidOperationException(text);
            try
            {
                return (FrameworkElement)PluginHost.Start(app, page, new Uri(page, xap), elements).RootVisual;
            }
            finally
            {
                // Clearing the handler in finally keeps it from reaching later tests, even when
                // Start throws.
                PluginHost.MessageBoxHandler = null;
            }
        }

        [Fact]
        public void ControlPanelStartsItsPage()
        {
            FrameworkElement root = Start(typeof(ControlPanel.App), "ControlPanel.xap", new Dictionary<string, string> { ["version"] = "9.9" });
            Assert.IsType<ControlPanel.Page>(root);
            Assert.Equal("9.9 (C) 2015 Northwind Audio Inc. All rights reserved.", ((TextBlock)root.FindName("versionText")).Text);
        }

        [Fact]
        public void EncoderStartsItsPage()
        {
            var values = new Dictionary<string, string> { ["streamserverport"] = "8000", ["editmode"] = "aac", ["havewm"] = "false" };
            foreach (string id in new[] { "instancecount", "audiosourcecount", "presetcount", "metadatasrccount" }) values[id] = "0";
            foreach (string id in new[] { "audiosource", "preset", "encodername", "encodeformatindex" }) values[id] = "";
            values["audiosourcecount"] = "1";
            values["audiosource1"] = "Line";
            FrameworkElement root = Start(typeof(MP3Encoder.App), "MP3Encoder.xap", values);
            Assert.IsType<MP3Encoder.Page>(root);
            Assert.Equal("AAC Encoder", ((TextBlock)root.FindName("appletTitle")).Text);
        }

        [Fact]
        public void PresetEditorStartsItsPage()
        {
            FrameworkElement root = Start(typeof(PresetEdit.App), "PresetEdit.xap", new Dictionary<string, string> { ["presetname"] = "P" });
            Assert.IsType<PresetEdit.Page>(root);
            Assert.Equal("Editing preset file P", ((TextBlock)root.FindName("editTitle")).Text);
        }
    }
}
