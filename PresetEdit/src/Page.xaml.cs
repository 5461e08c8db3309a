/*
 * Builds the preset editor page and routes every control change into the in-memory parameter
 * objects. Query values choose between two modes. Editing a preset file shows a placeholder image
 * where the meters would be. Editing a running stream adds live meters, a bypass switch and a
 * network connection that receives each change as it happens. The section diagram swaps which
 * section panel is on the canvas, and each section reports edits to the three OnValueChanged
 * handlers by numeric index. The save button posts all parameter values as a form body and clears
 * the changed flag when the server answers OK.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using System.IO;
using System.Windows.Browser;

namespace PresetEdit
{
    public partial class Page : UserControl
    {
        /// <summary>
        /// Section panels indexed by diagram position 0 to 9; only the one at the current index is
        /// on the canvas at a time.
        /// </summary>
        private Section[] sections;
        private UInt32 nSection;
        private bool isEditingStream;
        private string presetName;
        private string streamName;
        /// <summary>
        /// Set by any value change and cleared only by a successful save.
        /// </summary>
        private bool bPresetChanged;

        private GainParam inParam;
        private AgcParam wbParam;
        private BassParam bassParam;
        private AgcParam loParam;
        private AgcParam midParam;
        private AgcParam hiParam;
        private MixParam mixParam;
        private LimitParam limitParam;
        private OutputParam outParam;
        private BypassParam bypassParam;

        private SectionDiagram diag;
        private InputSection input;
        private AgcSection wbagc;
        private BassSection bass;
        private XoverSection xover;
        private AgcSection loagc;
        private AgcSection midagc;
        private AgcSection hiagc;
        private MixSection mix;
        private LimitSection limit;
        private OutputSection output;
        private MeterSection meters;

        /// <summary>
        /// Created on the first save click and reused afterwards.
        /// </summary>
        private Altavio.HttpPost post;
        private Altavio.NetCmd netCmd = new Altavio.NetCmd();

        public Page()
        {
            InitializeComponent();

            presetName = HtmlItem.GetString("presetname");
            // A missing query value falls back to a placeholder so the title still formats.
            if (presetName == null) presetName = "<unknown>";

            isEditingStream = HtmlItem.GetBool("editingstream", false);
            if (isEditingStream)
            {
                streamName = HtmlItem.GetString("streamname");
                if (streamName == null) streamName = "<unknown>";
                editTitle.Text = string.Format("Editing preset {0} used by {1}", presetName, streamName);
            }
            else
            {
                editTitle.Text = string.Format("Editing preset file {0}", presetName);
				
				// Add a graphic to the meters section for the case the stream isnt running.
				Image iNotAvailable = new Image();
				iNotAvailable.Source = Loaders.LoadImageSource("meters_not_available.png");
				// Same position as the MeterSection used in stream mode, so the placeholder takes
				// the meters' place.
				iNotAvailable.SetValue(Canvas.LeftProperty, 376.0);
				iNotAvailable.SetValue(Canvas.TopProperty, 50.0);
				canvas1.Children.Add ( iNotAvailable );
            }

            HtmlPage.Plugin.Focus();

            inParam = new GainParam("input");

            wbParam = new AgcParam("wb");

            bassParam = new BassParam("bass");

            loParam = new AgcParam("lo");
            midParam = new AgcParam("mid");
            hiParam = new AgcParam("hi");

            mixParam = new MixParam("mix");
            limitParam = new LimitParam("final");
            outParam = new OutputParam("output");
            bypassParam = new BypassParam();

            nSection = 0; // Select first section.

            // The diagram starts with section 0 selected and calls OnSectionChange with the new
            // and old index.
            diag = new SectionDiagram(nSection, OnSectionChange);
            // The number after each title is the section's base index; its controls report the
            // base plus an offset. For example, the input section reports 10 and 11 for left and
            // right gain, and each AGC reports base, base+1 and base+2 for gain, gate and release.
            // These are the case values in the OnValueChanged switches.
            input = new InputSection(10, inParam, OnValueChangedDouble);
            wbagc = new AgcSection("Wide Band AGC", 20, wbParam, OnValueChangedDouble, OnValueChangedBool, OnValueChangedUint);
            bass = new BassSection(30, bassParam, OnValueChangedDouble);
            // The crossover section is given no parameter object or callbacks, and no handler has
            // a case in the 40s.
            xover = new XoverSection();
            loagc = new AgcSection("Low AGC", 50, loParam, OnValueChangedDouble, OnValueChangedBool, OnValueChangedUint);
            midagc = new AgcSection("Middle AGC", 60, midParam, OnValueChangedDouble, OnValueChangedBool, OnValueChangedUint);
            hiagc = new AgcSection("High AGC", 70, hiParam, OnValueChangedDouble, OnValueChangedBool, OnValueChangedUint);
            mix = new MixSection(80, mixParam, OnValueChangedDouble);
            limit = new LimitSection(90, limitParam, OnValueChangedDouble);
            output = new OutputSection(100, outParam, OnValueChangedDouble, OnValueChangedUint);

            // The array order must match the diagram's section numbering, since OnSectionChange
            // indexes it directly with the diagram's values.
            sections = new Section[10];
            sections[0] = input;
            sections[1] = wbagc;
            sections[2] = bass;
            sections[3] = xover;
            sections[4] = loagc;
            sections[5] = midagc;
            sections[6] = hiagc;
            sections[7] = mix;
            sections[8] = limit;
            sections[9] = output;

            canvas1.Children.Add(diag);
            // Only the selected section is added; the others stay detached until chosen.
            canvas1.Children.Add(sections[nSection]);

		if (isEditingStream == true) {
				meters = new MeterSection  ( 376, 50 );
			canvas1.Children.Add ( meters );

			double x = 605.0;
			double y = 420.0;

			// The switch reports on index 1, which OnValueChangedBool forwards to the server but
			// stores nowhere locally.
			OnOffSwitch bypassSwitch = new OnOffSwitch((int) x, (int) y, bypassParam.bypass, 1);
			bypassSwitch.ValueChanged = OnValueChangedBool;

			TextBlock tbLabel = new TextBlock();
			tbLabel.Text = "Bypass";
			tbLabel.FontFamily = new FontFamily ( "Trebuchet MS");
			tbLabel.FontSize = 12.0;
			tbLabel.Foreground = new SolidColorBrush (Colors.White);
			tbLabel.SetValue(Canvas.LeftProperty, x);
			// The label sits 16 units above the switch, at y 404.
			tbLabel.SetValue(Canvas.TopProperty, y - 16.0);

			canvas1.Children.Add(bypassSwitch);
			canvas1.Children.Add(tbLabel);

			// Callbacks are assigned before Connect so the connect callback is in place when the
			// connection is made.
			netCmd.Dispatcher = Dispatcher;
			netCmd.OnConnect = cbOnConnect;
			netCmd.OnSetPresetMeterData = cbOnSetPresetMeterData;
			netCmd.OnPresetMeterData = cbOnMeterData;
			netCmd.Connect(GetHost());
		}

 	}
		
		private void cbOnConnect() {
			// Once connected, asks the server to send meter data for this stream, passing the
			// meter heights and dB values from MeterSection.
			netCmd.StartPresetMeterData  ( streamName, MeterSection.ioMeterHeight, MeterSection.ioMeterdB, MeterSection.otherMeterHeight, MeterSection.otherMeterdB );
		}

		private void cbOnSetPresetMeterData ( bool bSuccess ) {
			
		}
		
		private void cbOnMeterData ( Altavio.PresetMeters pm ) {
			// meters exists only in stream mode, which is also the only mode that connects and so
			// receives meter data.
			meters.SetMeters ( pm );
		}

        private string GetHost()
        {
            string host = Application.Current.Host.Source.DnsSafeHost;

            // DnsSafeHost is the host the application package was loaded from; when it is empty,
            // localhost is used instead.
            if (host.Length == 0)
            {
                host = "localhost";
            }

            return host;
        }
        private void OnSectionChange(UInt32 nNewSection, UInt32 nOldSection)
        {
            // Removes the old panel before adding the new one; both indices must lie in 0 to 9, or
            // the array access throws.
            canvas1.Children.Remove(sections[nOldSection]);
            canvas1.Children.Add(sections[nNewSection]);
        }

        private void OnValueChangedDouble(UInt32 nIndex, double dVal)
        {
            // Any change marks the preset as changed, even one that then throws below.
            if (!bPresetChanged)
            {
                bPresetChanged = true;
            }

            // The index is sent as a single byte, so anything above 255 is rejected before the
            // cast could truncate it; for example, 256 would otherwise go out as 0.
            if (nIndex > 0xff)
            {
                throw new Exception("OnValueChangedDouble: Index out of range!");
            }

            // In stream mode the value goes to the server before the local field is updated, so
            // the send has already happened when the switch below throws for an unknown index.
            if (isEditingStream == true)
            {
                /* We are editing live parameters.. send to server */
				netCmd.SendPresetParamDouble ((byte) nIndex, dVal );
            }

            // Maps each index to its parameter field; for example, 81 is the mix section's second
            // fader, the middle band.
            switch (nIndex)
            {
                case 10:
                    inParam.gainL = dVal;
                    break;
                case 11:
                    inParam.gainR = dVal;
                    break;
                case 20:
                    wbParam.gain = dVal;
                    break;
                case 30:
                    bassParam.phatBass = dVal;
                    break;
                case 31:
                    bassParam.deepBass = dVal;
                    break;
                case 50:
                    loParam.gain = dVal;
                    break;
                case 60:
                    midParam.gain = dVal;
                    break;
                case 70:
                    hiParam.gain = dVal;
                    break;
                case 80:
                    mixParam.low = dVal;
                    break;
                case 81:
                    mixParam.middle = dVal;
                    break;
                case 82:
                    mixParam.high = dVal;
                    break;
                case 90:
                    limitParam.limit = dVal;
                    break;
                case 100:
                    outParam.gainL = dVal;
                    break;
                case 101:
                    outParam.gainR = dVal;
                    break;
                default:
                    throw new Exception(string.Format("OnChangedDouble: Index of {0} was not recognized!", nIndex));
            }
        }

        private void OnValueChangedBool(UInt32 nIndex, bool bVal)
        {
            if (!bPresetChanged)
            {
                bPresetChanged = true;
            }

            if (nIndex > 0xff)
            {
                throw new Exception("OnValueChangedDouble: Index out of range!");
            }


            if (isEditingStream == true)
            {
                /* We are editing live parameters.. send to server */
                netCmd.SendPresetParamBool((byte)nIndex, bVal);
            }

            switch (nIndex)
            {

                // Index 1 is the bypass switch: it is only forwarded to the server, has no field
                // here and is not part of the saved preset.
                case 1:
                    {
                        /* Bypass */
                        break;
                    }

                case 21:
                    wbParam.gate = bVal;
                    break;
                case 51:
                    loParam.gate = bVal;
                    break;
                case 61:
                    midParam.gate = bVal;
                    break;
                case 71:
                    hiParam.gate = bVal;
                    break;
                default:
                    throw new Exception(string.Format("OnChangedBool: Index of {0} was not recognized!", nIndex));
            }
        }

        private void OnValueChangedUint(UInt32 nIndex, UInt32 nVal)
        {
            if (!bPresetChanged)
            {
                bPresetChanged = true;
            }

            if (nIndex > 0xff)
            {
                throw new Exception("OnValueChangedDouble: Index out of range!");
            }
            // Values are also sent as one byte, so a release or filter value above 255 throws, for
            // example 300.
            if (nVal > 0xff)
            {
                throw new Exception("OnValueChangedUint: Value out of range!");
            }

            if (isEditingStream == true)
            {
                /* We are editing live parameters.. send to server */
                netCmd.SendPresetParamByte((byte)nIndex, (byte) nVal);
            }

            // Offset 2 in each AGC section is release; 102 is the output section's filter setting.
            switch (nIndex)
            {
                case 22:
                    wbParam.release = nVal;
                    break;
                case 52:
                    loParam.release = nVal;
                    break;
                case 62:
                    midParam.release = nVal;
                    break;
                case 72:
                    hiParam.release = nVal;
                    break;
                case 102:
                    outParam.filter = nVal;
                    break;

                default:
                    throw new Exception(string.Format("OnChangedUint: Index of {0} was not recognized!", nIndex));
            }
        }

        private void HyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            // Stays disabled until ReqGetResponse re-enables it, so a second save cannot start
            // while one is pending.
            saveBtn.IsEnabled = false;

            if (post == null)
            {
                post = new Altavio.HttpPost(ReqSendRequest, ReqGetResponse);
            }


            post.PostRequest("savepreset.htm", UriKind.Relative);
        }

        /// <summary>
        /// Writes the save request as a form body of name=value pairs joined by '&amp;', with no
        /// '&amp;' after the last pair. The preset name is URL-encoded and doubles go through
        /// USDouble.Format. Release and filter values are written as integers and gates as 1 or 0,
        /// for example wbgate=1&amp;...&amp;higate=0.
        /// </summary>
        private void ReqSendRequest(ref StreamWriter writer)
        {
            writer.Write(string.Format("preset={0}&", HttpUtility.UrlEncode(presetName)));
            writer.Write(string.Format("inputgainl={0}&", USDouble.Format(inParam.gainL)));
            writer.Write(string.Format("inputgainr={0}&", USDouble.Format(inParam.gainR)));
            writer.Write(string.Format("wbdrive={0}&", USDouble.Format(wbParam.gain)));
            writer.Write(string.Format("bassphat={0}&", USDouble.Format(bassParam.phatBass)));
            writer.Write(string.Format("bassdeep={0}&", USDouble.Format(bassParam.deepBass)));
            writer.Write(string.Format("lodrive={0}&", USDouble.Format(loParam.gain)));
            writer.Write(string.Format("middrive={0}&", USDouble.Format(midParam.gain)));
            writer.Write(string.Format("hidrive={0}&", USDouble.Format(hiParam.gain)));
            writer.Write(string.Format("mixlow={0}&", USDouble.Format(mixParam.low)));
            writer.Write(string.Format("mixmiddle={0}&", USDouble.Format(mixParam.middle)));
            writer.Write(string.Format("mixhigh={0}&", USDouble.Format(mixParam.high)));
            writer.Write(string.Format("finallimit={0}&", USDouble.Format(limitParam.limit)));
            writer.Write(string.Format("outputgainl={0}&", USDouble.Format(outParam.gainL)));
            writer.Write(string.Format("outputgainr={0}&", USDouble.Format(outParam.gainR)));
            writer.Write(string.Format("wbrelease={0}&", wbParam.release));
            writer.Write(string.Format("lorelease={0}&", loParam.release));
            writer.Write(string.Format("midrelease={0}&", midParam.release));
            writer.Write(string.Format("hirelease={0}&", hiParam.release));
            writer.Write(string.Format("outputfilter={0}&", outParam.filter));
            writer.Write(string.Format("wbgate={0}&", wbParam.gate ? 1 : 0));
            writer.Write(string.Format("logate={0}&", loParam.gate ? 1 : 0));
            writer.Write(string.Format("midgate={0}&", midParam.gate ? 1 : 0));
            writer.Write(string.Format("higate={0}", hiParam.gate ? 1 : 0));
        }

        private void ReqGetResponse(string strRes)
        {
            // The reply may arrive off the UI thread, so the button and message box are handled
            // through the Dispatcher.
            Dispatcher.BeginInvoke(() =>
            {
                saveBtn.IsEnabled = true;

                // Only the exact string OK counts as success; any other reply is shown to the user
                // as the message text.
                if (strRes == "OK")
                {
                    bPresetChanged = false;
                    MessageBox.Show("Current parameters were successfully saved to the preset file.");
                }
                else
                {
                    MessageBox.Show(strRes);
                }
            });
        }


    }
}
