/*
 * Builds the Final Limiter panel: a single fader for the loaded limit value, with a label above
 * it. The fader reports changes through cb under index nBaseIndex, and only the top row of the
 * layout is used.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PresetEdit
{
    public class LimitSection : Section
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


        public LimitSection(uint nBaseIndex, LimitParam param, 
                            ValueChangedDelegate.ValueChangedDouble cb)
            : base("Final Limiter")
		{
            // +-3dB limiter control
            Fader    limit = new Fader(faderX, fader1Y, faderWidth,
                                       param.limit, -3.0, 3.0, 3.0, 
                                       nBaseIndex);
            // Only nBaseIndex is used here, so this section takes up a single index.
            limit.ValueChanged = cb;

            // labels
            TextBlock    textLimit = new TextBlock
            {
                Text = "Limiter",
                FontFamily = new FontFamily("Trebuchet MS"),
                FontSize = labelTextSize,
                Foreground = new SolidColorBrush(Colors.White),
            };
            // The label sits at x 40 with its top at 60 - 16 = 44, just above the fader.
            textLimit.SetValue(Canvas.LeftProperty, (double)labelX);
            textLimit.SetValue(Canvas.TopProperty, (double)(fader1Y + labelOffset));

            // display controls
            Children.Add(limit);
            Children.Add(textLimit);
		}
    }
}
