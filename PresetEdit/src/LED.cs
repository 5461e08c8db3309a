/*
 * Wraps one Image as a two-state indicator lamp: both bitmaps are loaded once in the constructor,
 * and the source switches between them as the state changes. The caller adds GetImage() to a
 * Canvas, which applies the position set here.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace PresetEdit
{
    public class LED
    {
        private Image led;
        private ImageSource srcLedOff;
        private ImageSource srcLedOn;
        private bool bOn;

        public LED(int x, int y, bool bOn)
        {
            led = new Image();
            srcLedOff = Loaders.LoadImageSource("led_small_off.png");
            srcLedOn = Loaders.LoadImageSource("led_small_on.png");
            this.bOn = bOn;
            led.Source = bOn ? srcLedOn : srcLedOff;

            led.SetValue(Canvas.LeftProperty, (double)x);
            led.SetValue(Canvas.TopProperty, (double)y);
        }

        public void SetState(bool bOn)
        {
            // Only touches the Image source when the state actually changes.
            if (this.bOn != bOn)
            {
                this.bOn = bOn;
                led.Source = bOn ? srcLedOn : srcLedOff;
            }
        }

        public bool GetState()
        {
            return bOn;
        }

        public Image GetImage()
        {
            return led;
        }


    }
}
