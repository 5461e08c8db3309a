/*
 * Builds the Output panel: left and right gain faders on rows 60 and 120, and a MultiSelect for
 * the output filter on the third row at 180. Gains report through cbd and the filter through cbu.
 * Indices run nBaseIndex and nBaseIndex + 1 for the gains and nBaseIndex + 2 for the filter. All
 * values come from an OutputParam, which adds the filter number to the gain pair read by
 * GainParam.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PresetEdit
{
    public class OutputSection : Section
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
        private const int fader3Y = fader2Y + 60;
        private const int faderWidth = 520;

        // labels
        private const int labelX = 40;
        private const int labelTextSize = 12;
        private const int labelOffset = -16;    // TextBlock alignment issue


        public OutputSection(uint nBaseIndex, OutputParam param, 
                         ValueChangedDelegate.ValueChangedDouble cbd,
                         ValueChangedDelegate.ValueChangedUint cbu)
            : base("Output")
		{
            // gain controls
            Fader gainl = new Fader(faderX, fader1Y, 
                                    faderWidth, param.gainL, -20.0, 6.0, 5.0, 
                                    nBaseIndex);
            // These gain faders take -20.0, 6.0 and 5.0, a lower upper number than the 10.0 used
            // by the input gains.
            gainl.ValueChanged = cbd;

            Fader gainr = new Fader(faderX, fader2Y, 
                                    faderWidth, param.gainR, -20.0, 6.0, 5.0, 
                                    nBaseIndex + 1);
            gainr.ValueChanged = cbd;

            // labels
            TextBlock    textGainl = new TextBlock
            {
                Text = "Gain Left",
                FontFamily = new FontFamily("Trebuchet MS"),
                FontSize = labelTextSize,
                Foreground = new SolidColorBrush(Colors.White),
            };
            textGainl.SetValue(Canvas.LeftProperty, (double)(labelX));
            textGainl.SetValue(Canvas.TopProperty, (double)(fader1Y + labelOffset));

            TextBlock    textGainr = new TextBlock
            {
                Text = "Gain Right",
                FontFamily = new FontFamily("Trebuchet MS"),
                FontSize = labelTextSize,
                Foreground = new SolidColorBrush(Colors.White),
            };
            textGainr.SetValue(Canvas.LeftProperty, (double)(labelX));
            textGainr.SetValue(Canvas.TopProperty, (double)(fader2Y + labelOffset));

            // filter control
            string[]    names = { "NONE", "20 kHz", "15 kHz", "12 kHz", "10 kHz", "8 kHz", "6 kHz", "4 kHz" };

            // The eight names are passed in this order together with the loaded filter number, and
            // the filter is the only control here wired to the uint callback.
            MultiSelect    selectFilter = new MultiSelect(faderX, fader3Y,
                                                          names,
                                                          param.filter,
                                                          nBaseIndex + 2);
            selectFilter.ValueChanged = cbu;

            // label
            TextBlock    textFilter = new TextBlock
            {
                Text = "Output Filter",
                FontFamily = new FontFamily("Trebuchet MS"),
                FontSize = labelTextSize,
                Foreground = new SolidColorBrush(Colors.White),
            };
            textFilter.SetValue(Canvas.LeftProperty, (double)(labelX));
            // The filter label's top is 180 - 16 = 164, above the filter control.
            textFilter.SetValue(Canvas.TopProperty, (double)(fader3Y + labelOffset));

            // display controls
            Children.Add(gainl);
            Children.Add(gainr);

            Children.Add(textGainl);
            Children.Add(textGainr);
            // The filter control is added after the gain labels, so it is drawn over them wherever
            // they overlap.
            Children.Add(selectFilter);
            Children.Add(textFilter);
		}
    }
}
