using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Altavio
{
    /// <summary>A meter: a dark canvas with one bar whose length in pixels follows SetLevel.</summary>
    public abstract class BarMeter : Canvas
    {
        public double MeterX { get; set; }
        public double MeterY { get; set; }
        public double MeterWidth { get; set; }
        public double MeterHeight { get; set; }

        private Rectangle bar;

        protected BarMeter(double width, double height)
        {
            MeterWidth = width;
            MeterHeight = height;
        }

        /// <summary>Places the meter at MeterX, MeterY with the Meter* size and an empty bar.</summary>
        public void Init()
        {
            SetValue(Canvas.LeftProperty, MeterX);
            SetValue(Canvas.TopProperty, MeterY);
            Width = MeterWidth;
            Height = MeterHeight;
            Background = new SolidColorBrush(Colors.Black);
            bar = new Rectangle { Width = MeterWidth, Fill = new SolidColorBrush(BarColor) };
            Children.Add(bar);
            SetLevel(0);
        }

        protected void Place(double x, double y)
        {
            MeterX = x;
            MeterY = y;
            Init();
        }

        /// <summary>The bar's length in pixels, held within the meter's height.</summary>
        public void SetLevel(int nLevel)
        {
            double h = Math.Min(Math.Max(nLevel, 0), MeterHeight);
            bar.Height = h;
            bar.SetValue(Canvas.TopProperty, FromTop ? 0.0 : MeterHeight - h);
        }

        protected abstract bool FromTop { get; }
        protected abstract Color BarColor { get; }
    }

    /// <summary>Input/output level meter: the bar grows from the bottom.</summary>
    public class IoMeter : BarMeter
    {
        public IoMeter() : base(8, 105) { }

        public IoMeter(double x, double y) : base(8, 105)
        {
            Place(x, y);
        }

        protected override bool FromTop { get { return false; } }
        protected override Color BarColor { get { return Color.FromArgb(0xFF, 0x2F, 0xFF, 0x0D); } }
    }

    /// <summary>Gain-reduction meter: the bar grows from the top.</summary>
    public class AgcMeter : BarMeter
    {
        public AgcMeter(double x, double y) : base(8, 88)
        {
            Place(x, y);
        }

        protected override bool FromTop { get { return true; } }
        protected override Color BarColor { get { return Color.FromArgb(0xFF, 0xFF, 0xA0, 0x00); } }
    }
}
