/*
 * A three-position switch drawn as a grey rounded panel with a knob image, three LEDs and the
 * labels Slow, Medium and Fast. The current position nValue, 0 to 2, picks both the knob image and
 * the one lit LED. Clicking the knob or the lines image steps the value 0 to 1 to 2 and back to 0.
 * After each step, the new value goes to ValueChanged along with the index given at construction,
 * so one handler can serve many controls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace PresetEdit
{
    public class ReleaseSwitch : Canvas
    {
        private const int width = 120;
        private const int height = 66;
        /// <summary>
        /// Corner radius of the surrounding rectangle, used for both RadiusX and RadiusY.
        /// </summary>
        private const int radius = 3;

        /// <summary>
        /// The LEDs stand in one column 18 pixels apart, at 7, 25 and 43; the text rows at 12, 30
        /// and 48 each sit 5 pixels lower than their LED.
        /// </summary>
        private const int ledX = 48;
        private const int led1Y = 7;
        private const int led2Y = 25;
        private const int led3Y = 43;

        private const int textX = 70;
        private const int text1Y = 12;
        private const int text2Y = 30;
        private const int text3Y = 48;
        private const int textSize = 10;

        /// <summary>
        /// Public field that may be left null; when it is set, it receives (nIndex, nValue) after
        /// every click.
        /// </summary>
        public ValueChangedDelegate.ValueChangedUint ValueChanged;

        private uint nValue;
        private uint nIndex;

        private Image knob;
        private ImageSource[] knobState;
        private LED[] led;

        public ReleaseSwitch(int x, int y, uint nValue, uint nIndex)
        {
            // Checked first so that the knobState and led arrays, both of size 3, are never
            // indexed past 2.
            if (nValue > 2)
            {
                throw new Exception("nValue is out of range");
            }

            SetValue(Canvas.LeftProperty, (double)x);
            SetValue(Canvas.TopProperty, (double)y);

            this.nValue = nValue;
            this.nIndex = nIndex;

            knob = new Image();
            knob.MouseLeftButtonDown += knob_MouseLeftButtonDown;
            // The position is the index into this array: 0 is slow, 1 medium and 2 fast.
            knobState = new ImageSource[3];
            knobState[0] = Loaders.LoadImageSource("drive_knob_slow.png");
            knobState[1] = Loaders.LoadImageSource("drive_knob_med.png");
            knobState[2] = Loaders.LoadImageSource("drive_knob_fast.png");
            knob.Source = knobState[nValue];
            knob.SetValue(Canvas.LeftProperty, 0.0);
            knob.SetValue(Canvas.TopProperty, 0.0);

            Image lines = new Image();
            lines.Source = Loaders.LoadImageSource("drive_lines.png");
            lines.SetValue(Canvas.LeftProperty, 0.0);
            lines.SetValue(Canvas.TopProperty, 0.0);
            // The lines image uses the same handler, so a click on it also turns the switch.
            lines.MouseLeftButtonDown += knob_MouseLeftButtonDown;

            led = new LED[3];
            led[0] = new LED(ledX, led1Y, false);
            led[1] = new LED(ledX, led2Y, false);
            led[2] = new LED(ledX, led3Y, false);
            // All LEDs start unlit, and then only the one matching the starting value is lit.
            led[nValue].SetState(true);

            TextBlock    text1 = new TextBlock
            {
                Text = "Slow",
                FontFamily = new FontFamily("Trebuchet MS"),
                FontSize = textSize,
                Foreground = new SolidColorBrush(Colors.White),
            };
            text1.SetValue(Canvas.LeftProperty, (double)textX);
            text1.SetValue(Canvas.TopProperty, (double)text1Y);

            TextBlock    text2 = new TextBlock
            {
                Text = "Medium",
                FontFamily = new FontFamily("Trebuchet MS"),
                FontSize = textSize,
                Foreground = new SolidColorBrush(Colors.White),
            };
            text2.SetValue(Canvas.LeftProperty, (double)textX);
            text2.SetValue(Canvas.TopProperty, (double)text2Y);

            TextBlock    text3 = new TextBlock
            {
                Text = "Fast",
                FontFamily = new FontFamily("Trebuchet MS"),
                FontSize = textSize,
                Foreground = new SolidColorBrush(Colors.White),
            };
            text3.SetValue(Canvas.LeftProperty, (double)textX);
            text3.SetValue(Canvas.TopProperty, (double)text3Y);

            Rectangle    surround = new Rectangle
            {
                Width = width,
                Height = height,
                RadiusX = radius,
                RadiusY = radius,
                Fill = new SolidColorBrush(Colors.Gray),
                Stroke = new SolidColorBrush(Colors.Black),
            };
            surround.SetValue(Canvas.LeftProperty, 0.0);
            surround.SetValue(Canvas.TopProperty, 0.0);

            // Children are added back to front: the panel first so it stays behind everything, and
            // the knob last so it is drawn on top of the other images.
            Children.Add(surround);
            Children.Add(lines);
            Children.Add(led[0].GetImage());
            Children.Add(led[1].GetImage());
            Children.Add(led[2].GetImage());
            Children.Add(text1);
            Children.Add(text2);
            Children.Add(text3);
            Children.Add(knob);
        }

        private void knob_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The old LED is cleared before nValue changes, because the old index is lost once the
            // value is stepped.
            led[nValue].SetState(false);
            // Wraps around: from 2, (2 + 1) % 3 gives 0.
            nValue = (nValue+1)%3;
            knob.Source = knobState[nValue];
            led[nValue].SetState(true);

            if (ValueChanged != null)
            {
                ValueChanged(nIndex, nValue);
            }
        }
    }
}
