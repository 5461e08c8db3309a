/*
 * Builds the Mix panel: three faders for the low, middle and high values, each given -6.0, 6.0 and
 * 3.0. They are stacked at 60, 120 and 180 pixels, with a label 16 pixels above each. All three
 * report through the same callback cb and take indices nBaseIndex to nBaseIndex + 2, in low,
 * middle, high order.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PresetEdit
{
    public class MixSection : Section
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
        /// <summary>
        /// Third row, 60 pixels below the second: 120 + 60 = 180.
        /// </summary>
        private const int fader3Y = fader2Y + 60;
        private const int faderWidth = 520;

        // labels
        private const int labelX = 40;
        private const int labelTextSize = 12;
        private const int labelOffset = -16;    // TextBlock alignment issue


        public MixSection(uint nBaseIndex, MixParam param, 
                         ValueChangedDelegate.ValueChangedDouble cb)
            : base("Mix")
		{
            // mix1 carries param.low under index nBaseIndex; mix2 and mix3 follow with middle and
            // high at +1 and +2, so index order matches low, middle, high.
            Fader    mix1 = new Fader(faderX, fader1Y, faderWidth, 
                                      param.low, -6.0, 6.0, 3.0, 
                                      nBaseIndex);
            mix1.ValueChanged = cb;

            Fader    mix2 = new Fader(faderX, fader2Y, faderWidth,
                                      param.middle, -6.0, 6.0, 3.0, 
                                      nBaseIndex + 1);
            mix2.ValueChanged = cb;

            Fader    mix3 = new Fader(faderX, fader3Y, faderWidth,
                                      param.high, -6.0, 6.0, 3.0, 
                                      nBaseIndex + 2);
            mix3.ValueChanged = cb;

            // labels

            TextBlock    textMix1 = new TextBlock
            {
                Text = "Low",
                FontFamily = new FontFamily("Trebuchet MS"),
                FontSize = labelTextSize,
                Foreground = new SolidColorBrush(Colors.White),
            };
            textMix1.SetValue(Canvas.LeftProperty, (double)labelX);
            // Label tops come out at 44, 104 and 164 for the three rows.
            textMix1.SetValue(Canvas.TopProperty, (double)(fader1Y + labelOffset));

            TextBlock    textMix2 = new TextBlock
            {
                Text = "Middle",
                FontFamily = new FontFamily("Trebuchet MS"),
                FontSize = labelTextSize,
                Foreground = new SolidColorBrush(Colors.White),
            };
            textMix2.SetValue(Canvas.LeftProperty, (double)labelX);
            textMix2.SetValue(Canvas.TopProperty, (double)(fader2Y + labelOffset));

            TextBlock    textMix3 = new TextBlock
            {
                Text = "High",
                FontFamily = new FontFamily("Trebuchet MS"),
                FontSize = labelTextSize,
                Foreground = new SolidColorBrush(Colors.White),
            };
            textMix3.SetValue(Canvas.LeftProperty, (double)(labelX));
            textMix3.SetValue(Canvas.TopProperty, (double)(fader3Y + labelOffset));

            // display controls
            Children.Add(mix1);
            Children.Add(mix2);
            Children.Add(mix3);

            // Labels follow the faders in the child list, so they are drawn over them.
            Children.Add(textMix1);
            Children.Add(textMix2);
            Children.Add(textMix3);
		}
	}
}
