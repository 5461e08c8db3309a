/*
 * Builds the AGC editing panel. It holds one Fader for the loaded drive gain, an OnOffSwitch for
 * the gate and a three-way ReleaseSwitch for release, each with a white label just above it. The
 * three controls take consecutive indices starting at nBaseIndex. Each kind of value goes to its
 * own delegate: doubles to cbd, bools to cbb and uints to cbu. Unlike the other sections, the
 * title text comes from the caller.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PresetEdit
{
    public class AgcSection : Section
    {
        private const int width = 540;
        private const int height = 250;

        // title
        private const int titleTextSize = 18;
        private const int titleX = 10;
        private const int titleY = 10;

        // faders and switches
        private const int faderX = 40;
        private const int fader1Y = 60;
        private const int fader2Y = fader1Y + 60;
        private const int faderWidth = 520;
        /// <summary>
        /// Horizontal shift for the second control on the lower row: the release switch and its
        /// label sit at 40 + 90 = 130, beside the gate switch at 40.
        /// </summary>
        private const int column2Offset = 90;

        // labels
        private const int labelX = 40;
        private const int labelTextSize = 12;
        /// <summary>
        /// Negative so each label sits above its control: with fader1Y at 60, a label's top lands
        /// at 44.
        /// </summary>
        private const int labelOffset = -16;    // TextBlock alignment issue


        public AgcSection(string titleText, uint nBaseIndex,
                          AgcParam param, 
                          ValueChangedDelegate.ValueChangedDouble cbd,
                          ValueChangedDelegate.ValueChangedBool cbb,
                          ValueChangedDelegate.ValueChangedUint cbu)
            : base(titleText)
        {
            Fader    drive = new Fader(faderX, fader1Y, faderWidth, 
                                       param.gain, -6.0, 6.0, 3.0, 
                                       nBaseIndex);
            drive.ValueChanged = cbd;

            OnOffSwitch        gate = new OnOffSwitch(faderX, fader2Y,
                                                      param.gate, 
                                                      nBaseIndex + 1);
            gate.ValueChanged = cbb;

            // ReleaseSwitch throws if param.release is above 2, so an out-of-range release value
            // from the page stops this whole section from being built.
            ReleaseSwitch    release = new ReleaseSwitch(faderX + column2Offset, fader2Y,
                                                         param.release, 
                                                         nBaseIndex + 2);
            release.ValueChanged = cbu;

            // labels

            TextBlock    textDrive = new TextBlock
            {
                Text = "Drive",
                FontFamily = new FontFamily("Trebuchet MS"),
                FontSize = labelTextSize,
                Foreground = new SolidColorBrush(Colors.White),
            };
            textDrive.SetValue(Canvas.LeftProperty, (double)(labelX));
            textDrive.SetValue(Canvas.TopProperty, (double)(fader1Y + labelOffset));

            TextBlock    textGate = new TextBlock
            {
                Text = "Gate",
                FontFamily = new FontFamily("Trebuchet MS"),
                FontSize = labelTextSize,
                Foreground = new SolidColorBrush(Colors.White),
            };
            textGate.SetValue(Canvas.LeftProperty, (double)(labelX));
            textGate.SetValue(Canvas.TopProperty, (double)(fader2Y + labelOffset));

            TextBlock    textRelease = new TextBlock
            {
                Text = "Release",
                FontFamily = new FontFamily("Trebuchet MS"),
                FontSize = labelTextSize,
                Foreground = new SolidColorBrush(Colors.White),
            };
            textRelease.SetValue(Canvas.LeftProperty, (double)(labelX + column2Offset));
            textRelease.SetValue(Canvas.TopProperty, (double)(fader2Y + labelOffset));

            // display controls
            Children.Add(drive);
            Children.Add(textDrive);
            Children.Add(gate);
            Children.Add(textGate);
            Children.Add(release);
            Children.Add(textRelease);
        }
    }
}
