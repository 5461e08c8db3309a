/*
 * Builds the Bass editing panel with two faders, phat bass on the top row and deep bass 60 pixels
 * below, each with a label just above it. Both faders report through the same double callback cb.
 * They take indices nBaseIndex and nBaseIndex + 1, so the receiver can tell which one moved.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PresetEdit
{
    public class BassSection : Section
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


        public BassSection(uint nBaseIndex, BassParam param, 
                         ValueChangedDelegate.ValueChangedDouble cb)
            : base("Bass")
		{
            // Phat bass gets its own numbers, 0.0, 2.0 and 1.01, unlike the -6.0, 6.0 and 3.0
            // given to deep bass below.
            Fader    phatBass = new Fader(faderX, fader1Y, faderWidth, 
                                      param.phatBass, 0.0, 2.0, 1.01, 
                                      nBaseIndex);
            phatBass.ValueChanged = cb;

            Fader    deepBass = new Fader(faderX, fader2Y, faderWidth,
                                      param.deepBass, -6.0, 6.0, 3.0, 
                                      nBaseIndex + 1);
            deepBass.ValueChanged = cb;

            // labels

            TextBlock    textPhatBass = new TextBlock
            {
                Text = "Phat Bass",
                FontFamily = new FontFamily("Trebuchet MS"),
                FontSize = labelTextSize,
                Foreground = new SolidColorBrush(Colors.White),
            };
            textPhatBass.SetValue(Canvas.LeftProperty, (double)(labelX));
            // The label top is 60 - 16 = 44, just above the fader that starts at 60; the deep bass
            // label works out to 120 - 16 = 104.
            textPhatBass.SetValue(Canvas.TopProperty, (double)(fader1Y + labelOffset));

            TextBlock    textDeepBass = new TextBlock
            {
                Text = "Deep Bass",
                FontFamily = new FontFamily("Trebuchet MS"),
                FontSize = labelTextSize,
                Foreground = new SolidColorBrush(Colors.White),
            };
            textDeepBass.SetValue(Canvas.LeftProperty, (double)(labelX));
            textDeepBass.SetValue(Canvas.TopProperty, (double)(fader2Y + labelOffset));

            // display controls
            Children.Add(phatBass);
            Children.Add(deepBass);

            // Labels are added after the faders, so where the two overlap the labels are drawn on
            // top.
            Children.Add(textPhatBass);
            Children.Add(textDeepBass);
		}
    }
}
