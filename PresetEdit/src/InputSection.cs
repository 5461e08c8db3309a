/*
 * Builds the Input editing panel: a left and a right gain fader, stacked 60 pixels apart, each
 * with a label above it. Both faders send changes to the single double callback cb, and their
 * indices nBaseIndex and nBaseIndex + 1 tell them apart. Values come from a GainParam already read
 * from the page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PresetEdit
{
    public class InputSection : Section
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

        // labels
        private const int labelX = 40;
        private const int labelTextSize = 12;
        private const int labelOffset = -16;    // TextBlock alignment issue

    	public InputSection(uint nBaseIndex, GainParam param, ValueChangedDelegate.ValueChangedDouble cb)
            : base("Input")
		{
            // gain controls
            Fader gainl = new Fader(faderX, fader1Y, 
                                    faderWidth, param.gainL, -20.0, 10.0, 5.0, 
                                    nBaseIndex);
            gainl.ValueChanged = cb;

            // Uses the same -20.0, 10.0 and 5.0 as the left fader so both channels match, but sits
            // on the second row at fader2Y = 120.
            Fader gainr = new Fader(faderX, fader2Y, 
                                    faderWidth, param.gainR, -20.0, 10.0, 5.0, 
                                    nBaseIndex + 1);
            gainr.ValueChanged = cb;

            // labels

            TextBlock    textGainl = new TextBlock
            {
                Text = "Gain Left",
                FontFamily = new FontFamily("Trebuchet MS"),
                FontSize = labelTextSize,
                Foreground = new SolidColorBrush(Colors.White),
            };
            // The left label's top is 60 - 16 = 44, which puts it 16 pixels above the left fader.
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
            // The right label's top is 120 - 16 = 104.
            textGainr.SetValue(Canvas.TopProperty, (double)(fader2Y + labelOffset));

            // display controls
            Children.Add(gainl);
            Children.Add(gainr);

            // Labels are added after the faders, so they are drawn over them where they overlap.
            Children.Add(textGainl);
            Children.Add(textGainr);
        }
    }
}
