/*
 * Builds a fixed-size meter panel with four IO meters, four AGC meters each paired with an LED
 * image, and two final gain meters, all placed at hard-coded offsets. The constructor creates and
 * positions every child, then calls SetMeters with a newly constructed PresetMeters so the display
 * starts from that object's values. Later calls to SetMeters with new snapshots only change levels
 * and LED visibility, never the layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Altavio;

namespace PresetEdit
{
	public class MeterSection : Canvas
	{
		public const byte ioMeterHeight = 105;
		public const byte ioMeterdB = 39;
		/// <summary>
		/// The AGC and final meters are drawn against this base: SetMeters passes it minus the
		/// reading, so a larger reading gives a lower level.
		/// </summary>
		public const byte otherMeterHeight = 88;
		public const byte otherMeterdB = 27;

		Altavio.IoMeter inL;
		Altavio.IoMeter inR;
		Altavio.IoMeter outL;
		Altavio.IoMeter outR;

		Altavio.AgcMeter wbAgc;
		Altavio.AgcMeter loAgc;
		Altavio.AgcMeter midAgc;
		Altavio.AgcMeter hiAgc;

		Altavio.AgcMeter finL;
		Altavio.AgcMeter finR;

		Image wbLed;
		Image loLed;
		Image midLed;
		Image hiLed;

		Altavio.AgcMeter NewAgcMeter(Canvas c,double x,double y)
		{
			Altavio.AgcMeter meter = new Altavio.AgcMeter(x, y);
			c.Children.Add(meter);
			return meter;
		}

		/// <summary>
		/// The LED sits 4 units right of and 8 above the meter's point and starts collapsed, and
		/// SetMeters shows it only while the matching control flag is set.
		/// </summary>
		Image NewLed(Canvas c,double x,double y)
		{
			Image led = new Image();
			led.Source = Loaders.LoadImageSource("led_agc.png");
			led.Visibility = System.Windows.Visibility.Collapsed;
			led.SetValue(Canvas.LeftProperty, x + 4.0);
			led.SetValue(Canvas.TopProperty, y - 8.0);
			c.Children.Add(led);
			return led;
		}

		public MeterSection(uint x, uint y)
		{
			SetValue(Canvas.LeftProperty, (double)x);
			SetValue(Canvas.TopProperty, (double)y);
			this.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
			this.Width = 319;
			this.Height = 173;

			double x1,y1;

			//	main IO Meters
			x1 = 33;
			y1 = 54;
			// From left to right, inL is at 33, inR at 48, outL at 95 after a 47-unit gap, and
			// outR at 110, all at y 54.
			inL = new Altavio.IoMeter(x1, y1);
			this.Children.Add(inL);
			x1 += 15;
			inR = new Altavio.IoMeter(x1, y1);
			this.Children.Add(inR);
			x1 += 32+15;
			outL = new Altavio.IoMeter(x1, y1);
			this.Children.Add(outL);
			x1 += 15;
			outR = new Altavio.IoMeter(x1, y1);
			this.Children.Add(outR);

			//	agc meters
			y1 += 17;
			// The AGC row sits 17 lower, at y 71, with wb at 158, lo at 201, mid at 216 and hi at
			// 231, then the final pair at 279 and 294, all within the 319 width.
			x1 += 48;
			wbAgc = NewAgcMeter(this, x1, y1);
			wbLed = NewLed(this, x1, y1);
			x1 += 28 + 15;
			loAgc = NewAgcMeter(this, x1, y1);
			loLed = NewLed(this, x1, y1);
			x1 += 15;
			midAgc = NewAgcMeter(this, x1, y1);
			midLed = NewLed(this, x1, y1);
			x1 += 15;
			hiAgc = NewAgcMeter(this, x1, y1);
			hiLed = NewLed(this, x1, y1);

			// the final gain contol meters
			x1 += 48;
			finL = NewAgcMeter(this, x1, y1);
			x1 += 15;
			finR = NewAgcMeter(this, x1, y1);

			PresetMeters pm = new PresetMeters();

			SetMeters(pm);
		}

		public void SetMeters(PresetMeters pm)
		{
			inL.SetLevel(pm.inL);
			inR.SetLevel(pm.inR);
			outL.SetLevel(pm.outL);
			outR.SetLevel(pm.outR);

			// For example, a reading of 20 against the base of 88 sets a level of 68.
			wbAgc.SetLevel(otherMeterHeight - pm.wbMeter);
			wbLed.Visibility = pm.wbControl ? Visibility.Visible : Visibility.Collapsed;
			loAgc.SetLevel(otherMeterHeight - pm.loMeter);
			loLed.Visibility = pm.loControl ? Visibility.Visible : Visibility.Collapsed;
			midAgc.SetLevel(otherMeterHeight - pm.midMeter);
			midLed.Visibility = pm.midControl ? Visibility.Visible : Visibility.Collapsed;
			hiAgc.SetLevel(otherMeterHeight - pm.hiMeter);
			hiLed.Visibility = pm.hiControl ? Visibility.Visible : Visibility.Collapsed;

			finL.SetLevel(otherMeterHeight - pm.finL);
			finR.SetLevel(otherMeterHeight - pm.finR);
		}
	}
}
