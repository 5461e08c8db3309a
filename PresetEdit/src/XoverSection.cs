/*
 * Builds the X-Over panel, which has nothing to edit and shows only a line of text saying so.
 * Unlike the other sections, it takes no index, parameters or callbacks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PresetEdit
{
    public class XoverSection : Section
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


    	public XoverSection()
            : base("X-Over")
		{
            // labels

            TextBlock    textInfo = new TextBlock
            {
                Text = "(this section contains no adjustable parameters)",
                FontFamily = new FontFamily("Trebuchet MS"),
                FontSize = labelTextSize,
                Foreground = new SolidColorBrush(Colors.White),
            };
            // Placed where a first control's label would go, at x 40 with its top at 60 - 16 = 44.
            textInfo.SetValue(Canvas.LeftProperty, (double)(labelX));
            textInfo.SetValue(Canvas.TopProperty, (double)(fader1Y + labelOffset));

            // display controls
            Children.Add(textInfo);
		}
	}
}
