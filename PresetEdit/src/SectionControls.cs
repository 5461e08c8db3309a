/*
 * Three Canvas-based controls draw themselves from rectangles, lines, text blocks and loaded
 * images, and report user edits through ValueChanged delegate fields that callers assign after
 * construction. Fader maps a horizontal pixel position on a track to a decibel value rounded to
 * tenths, driven by mouse capture and dragging. MultiSelect steps an index through a copied list
 * of option strings with left and right buttons. OnOffSwitch flips a boolean on every press and
 * mirrors it on a knob image and an LED. Each control sets its own Canvas.Left/Top from its x and
 * y arguments, and later Children.Add calls paint over earlier ones.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows.Shapes;

namespace PresetEdit
{
    /// <summary>
    /// Horizontal slider whose value is linear in the knob's pixel offset from zeroX, the pixel
    /// where the value is zero; the right end of the canvas holds an LCD-style readout and the
    /// track fills the space to its left.
    /// </summary>
    public class Fader : Canvas
    {
        /// <summary>
        /// Subtracted from the target X when placing the knob image, so the image is shifted left
        /// by this many pixels relative to the pointer position.
        /// </summary>
        const int knobXOffsetToCenter = 4;
        const int knobTopPadding = 6;
        const int bkgRadius = 3;
        const int ctrlHeight = 30;
        const int edgeX = 12;
        /// <summary>
        /// Left track end in canvas pixels; trackX2, the right end, is computed in the constructor
        /// from the readout width.
        /// </summary>
        const int trackX1 = edgeX;
        const int trackHeight = 3;
        const int trackRadius = 2;
        const int indicPadding = 8;

        Image knob;
        TextBlock indic;
        /// <summary>
        /// True between a left-button press on the control and its release; MouseMove only moves
        /// the knob while it is set.
        /// </summary>
        bool bTracking;

        uint nIndex;
        /// <summary>
        /// dValDeltaPerPixel is the value change per pixel of knob travel; the track's first and
        /// last pixels map to dMinVal and dMaxVal.
        /// </summary>
        double dVal, dMinVal, dMaxVal, dValDeltaPerPixel;
        public double Value { get { return dVal; } }
        int zeroX;
        int trackX2;

        /// <summary>
        /// Called with nIndex and the new value whenever SetKnobPos changes dVal; it is null until
        /// a caller assigns it, so nothing is reported during construction.
        /// </summary>
        public ValueChangedDelegate.ValueChangedDouble ValueChanged;

        public Fader(int x, int y, uint width, double dVal, double dMinVal, double dMaxVal, double dMarkDistance, uint nIndex)
        {
            this.nIndex = nIndex;

            this.dVal = dVal;
            this.dMinVal = dMinVal;
            this.dMaxVal = dMaxVal;

            indic = new TextBlock();
            indic.FontSource = Loaders.LoadFontResource(SectionDefaults.lcdFontResource);
            indic.FontFamily = new FontFamily(SectionDefaults.lcdFontFamily);
            indic.FontSize = SectionDefaults.lcdFontSize;
            indic.TextAlignment = TextAlignment.Right;
            indic.Foreground = new SolidColorBrush(SectionDefaults.lcdFontColor);

            // Measures the readout at the minimum, maximum and initial values and keeps the widest
            // ActualWidth, so the box fits its longest label; widths are measured with two
            // decimals although SetKnobPos later shows one.
            indic.Text = String.Format("{0:f2} dB", dMinVal);
            double w = indic.ActualWidth;
            indic.Text = String.Format("{0:f2} dB", dMaxVal);
            if (w < indic.ActualWidth)
            {
                w = indic.ActualWidth;
            }
            indic.Text = String.Format("{0:f2} dB", dVal);
            if (w < indic.ActualWidth)
            {
                w = indic.ActualWidth;
            }
            // The readout sits against the right edge: for width 200 and w 40, ix = 200 - (40 + 12
            // + 8) = 140.
            double ix = width - (w + edgeX + indicPadding);
            indic.Width = w;
            indic.SetValue(Canvas.LeftProperty, ix);
            indic.SetValue(Canvas.TopProperty, (double)SectionDefaults.lcdTopPadding);

            // The track ends edgeX plus indicPadding left of the readout; with ix 140 that gives
            // trackX2 = 120.
            trackX2 = (int)ix - edgeX - indicPadding;

            Rectangle indicBkg = new Rectangle();
            indicBkg.Width = w + 16;
            indicBkg.Height = ctrlHeight - 6;
            indicBkg.RadiusX = bkgRadius;
            indicBkg.RadiusY = bkgRadius;
            indicBkg.Fill = new SolidColorBrush(Colors.Black);
            indicBkg.Stroke = new SolidColorBrush(Colors.Black);
            // The black box starts indicPadding left of the text and is 16 pixels wider, leaving 8
            // pixels on each side.
            indicBkg.SetValue(Canvas.LeftProperty, ((double)trackX2) + edgeX);
            indicBkg.SetValue(Canvas.TopProperty, 3.0);

            Rectangle back = new Rectangle();
            back.Width = width;
            back.Height = ctrlHeight;
            back.Fill = new SolidColorBrush(Colors.Gray);
            back.Stroke = new SolidColorBrush(Colors.Black);
            back.RadiusX = bkgRadius;
            back.RadiusY = bkgRadius;

            back.SetValue(Canvas.LeftProperty, 0.0);
            back.SetValue(Canvas.TopProperty, 0.0);

            Rectangle track = new Rectangle();
            track.Width = trackX2 - trackX1 + 1;
            track.Height = trackHeight;
            track.Fill = new SolidColorBrush(Colors.Black);
            track.RadiusX = trackRadius;
            track.RadiusY = trackRadius;
            track.SetValue(Canvas.LeftProperty, (double)trackX1);

            double ctrlYCenter = (ctrlHeight - 1) / 2.0;
            double trackY = ctrlYCenter - trackHeight / 2;

            track.SetValue(Canvas.TopProperty, trackY);

            // Track width minus one is the number of pixel steps between the two ends. Example:
            // min -25, max 25 and a track 101 wide give 50 / 100 = 0.5 per pixel.
            dValDeltaPerPixel = (dMaxVal - dMinVal) / (track.Width - 1);
            // Pixel of value zero, found by counting how many pixel steps |dMinVal| spans from the
            // left end and truncating; with the numbers above, zeroX = 12 + 25 / 0.5 = 62.
            zeroX = trackX1 + (int)(Math.Abs(dMinVal) / Math.Abs(dValDeltaPerPixel));

            knob = new Image();
            knob.Source = Loaders.LoadImageSource("slider_knob.png");
            knob.SetValue(Canvas.LeftProperty, (double)trackX1);
            knob.SetValue(Canvas.TopProperty, (double)knobTopPadding);

            Width = width;
            Height = ctrlHeight;
            Children.Add(back);
            Children.Add(track);

            // Tick spacing in pixels; a mark distance of 5 at 0.5 per pixel puts ticks every 10
            // pixels.
            int markerIntervalDelta = Math.Abs((int)(dMarkDistance / dValDeltaPerPixel));
            Line zeroMarker;
            int nMarkerY1 = 3;
            int nMarkerY2 = nMarkerY1 + 8;

            // Zero is marked by a white line above the track and a second one below it, one pixel
            // right of zeroX.
            zeroMarker = new Line();
            zeroMarker.X1 = zeroX + 1;
            zeroMarker.X2 = zeroX + 1;
            zeroMarker.Y1 = nMarkerY1;
            zeroMarker.Y2 = nMarkerY2;
            zeroMarker.Stroke = new SolidColorBrush(Colors.White);
            Children.Add(zeroMarker);

            zeroMarker = new Line();
            zeroMarker.X1 = zeroX + 1;
            zeroMarker.X2 = zeroX + 1;
            zeroMarker.Y1 = (int)trackY + 6;
            zeroMarker.Y2 = ctrlHeight - 3;
            zeroMarker.Stroke = new SolidColorBrush(Colors.White);
            Children.Add(zeroMarker);

            int markerX;
            Line marker;

            // Ticks go outward from zero in steps of markerIntervalDelta, a short one above and
            // one below the track, stopping once within 3 pixels of the left end; the next loop
            // does the same toward the right end.
            markerX = zeroX - markerIntervalDelta;
            while (markerX > trackX1 + 3)
            {
                marker = new Line();
                marker.X1 = markerX;
                marker.X2 = markerX;
                marker.Y1 = nMarkerY1 + 1;
                marker.Y2 = nMarkerY1 + 6 + 1;
                marker.Stroke = new SolidColorBrush(Color.FromArgb(0xFF, 0xEE, 0xEE, 0xEE));
                Children.Add(marker);

                marker = new Line();
                marker.X1 = markerX;
                marker.X2 = markerX;
                marker.Y1 = (int)trackY + 6 + 1;
                marker.Y2 = ctrlHeight - 4;
                marker.Stroke = new SolidColorBrush(Color.FromArgb(0xFF, 0xEE, 0xEE, 0xEE));
                Children.Add(marker);

                markerX -= markerIntervalDelta;
            }

            markerX = zeroX + markerIntervalDelta;
            while (markerX < trackX2 - 3)
            {
                marker = new Line();
                marker.X1 = markerX;
                marker.X2 = markerX;
                marker.Y1 = nMarkerY1 + 1;
                marker.Y2 = nMarkerY1 + 6 + 1;
                marker.Stroke = new SolidColorBrush(Color.FromArgb(0xFF, 0xEE, 0xEE, 0xEE));
                Children.Add(marker);

                marker = new Line();
                marker.X1 = markerX;
                marker.X2 = markerX;
                marker.Y1 = (int)trackY + 6 + 1;
                marker.Y2 = ctrlHeight - 4;
                marker.Stroke = new SolidColorBrush(Color.FromArgb(0xFF, 0xEE, 0xEE, 0xEE));
                Children.Add(marker);

                markerX += markerIntervalDelta;
            }
            // Knob, readout box and readout text are added after the track and ticks so they paint
            // on top; the text goes last to sit over its black box.
            Children.Add(knob);
            Children.Add(indicBkg);

            Children.Add(indic);

            MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(Fader_MouseLeftButtonDown);
            MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(Fader_MouseLeftButtonUp);
            MouseMove += new System.Windows.Input.MouseEventHandler(Fader_MouseMove);

            SetValue(Canvas.LeftProperty, (double)x);
            SetValue(Canvas.TopProperty, (double)y);

            // Converts the initial value to a pixel and lets SetKnobPos derive dVal back from it,
            // which also writes the readout and places the knob.
            SetKnobPos(zeroX + Math.Round(dVal / dValDeltaPerPixel));
        }

        /// <summary>
        /// Moves the knob to canvas X and recomputes dVal from it. Positions outside the track snap
        /// to the ends and take exactly dMinVal or dMaxVal; inside, the offset from zeroX is
        /// scaled, rounded to tenths and clamped. Example at 0.5 per pixel with zeroX 62: X 82
        /// gives offset 20, so 20 * 0.5 = 10.0. X is cast to int before scaling, so fractional
        /// mouse positions fall onto whole pixels.
        /// </summary>
        void SetKnobPos(double X)
        {
            double oldVal = dVal;

            if (X < trackX1)
            {
                X = trackX1;
                dVal = dMinVal;
            }
            else if (X > trackX2)
            {
                X = trackX2;
                dVal = dMaxVal;
            }
            else
            {
                int curDelta = (int)X - zeroX;
                dVal = Math.Round(curDelta * dValDeltaPerPixel * 10) / 10;
                if (dVal < dMinVal)
                {
                    dVal = dMinVal;
                }
                else if (dVal > dMaxVal)
                {
                    dVal = dMaxVal;
                }
            }
            // Notifies only when the rounded value differs, so pointer moves that round to the
            // same value raise no calls.
            if (oldVal != dVal)
            {
                if (null != ValueChanged)
                {
                    ValueChanged(nIndex, dVal);
                }
            }
            indic.Text = String.Format("{0:f1} dB", dVal);
            // The readout and knob are updated on every call, even when the value is unchanged.
            knob.SetValue(Canvas.LeftProperty, X - knobXOffsetToCenter);
        }

        void Fader_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (bTracking)
            {
                // Position relative to this canvas, the same coordinates as trackX1, trackX2 and
                // zeroX.
                Point currentPos = e.GetPosition(this);
                SetKnobPos(currentPos.X);
            }
        }

        void Fader_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Releasing capture ends the drag started in Fader_MouseLeftButtonDown.
            this.ReleaseMouseCapture();
            bTracking = false;
        }

        void Fader_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Capturing the mouse keeps MouseMove and MouseLeftButtonUp arriving while the pointer
            // is dragged outside the control, so the knob can be pushed to either end and the
            // release normally reaches this control.
            this.CaptureMouse();
            bTracking = true;

            // A press jumps the knob straight to the pointer before any dragging.
            Point currentPos = e.GetPosition(this);
            SetKnobPos(currentPos.X);
        }
    }

    /// <summary>
    /// Selector showing one of a fixed list of strings in an LCD-style box, with a left button that
    /// steps the index down and a right button that steps it up; the buttons never move it below 0
    /// or past the last option.
    /// </summary>
    public class MultiSelect : Canvas
    {
        const int panelX = 5;
        const int panelY = 2;
        const int radius = 3;
        const int edgeX = 12;
        const int indicPadding = 8;
        const int indicBkgPadY = 3;
        const int indicTopPadding = 6;
        const int buttonXoffset = 8;
        const int buttonTopPadding = 0;
        const int leftBtnWidth = 20;
        const int rightBtnWidth = 27;
        const int ctrlHeight = 30;

        Image btnLeft, btnRight;
        TextBlock indic;

        /// <summary>
        /// Private copy of the option strings; nOption indexes into it and is what ValueChanged
        /// reports.
        /// </summary>
        string[] options;
        uint nOption;
        int leftBtnX;
        int rightBtnX;
        /// <summary>
        /// Set when a button press is accepted and cleared by release or by the pointer leaving; a
        /// release only commits a step while its flag is still set, so pressing, moving off and
        /// releasing cancels the step.
        /// </summary>
        bool rightBtnDown;
        bool leftBtnDown;
        /// <summary>
        /// Passed unchanged as the first argument of ValueChanged so the listener can tell which
        /// selector changed.
        /// </summary>
        uint ctx;

        public ValueChangedDelegate.ValueChangedUint ValueChanged;

        public MultiSelect(int x, int y, string[] options, uint nOption, uint ctx)
        {
            this.nOption = nOption;
            this.ctx = ctx;
            indic = new TextBlock
            {
                FontSource = Loaders.LoadFontResource(SectionDefaults.lcdFontResource),
                FontFamily = new FontFamily(SectionDefaults.lcdFontFamily),
                FontSize = SectionDefaults.lcdFontSize,
                TextAlignment = TextAlignment.Right,
                Foreground = new SolidColorBrush(SectionDefaults.lcdFontColor)
            }; 
            // Copies the options and measures each one to find the widest; nOption must index into
            // the list, since options[nOption] is read right after.
            this.options = new string[options.Count()];
            double w = 0;
            for (uint o = 0; o < options.Count(); o++)
            {
                this.options[o] = options[o];
                indic.Text = options[o];
                if (w < indic.ActualWidth)
                {
                    w = indic.ActualWidth;
                }
            }
            indic.Text = options[nOption];
            indic.Width = w;

            Rectangle indicBkg = new Rectangle();
            indicBkg.Width = w + 16;
            indicBkg.Height = ctrlHeight - 6;
            indicBkg.RadiusX = radius;
            indicBkg.RadiusY = radius;
            indicBkg.Fill = new SolidColorBrush(Colors.Black);
            indicBkg.Stroke = new SolidColorBrush(Colors.Black);
            indicBkg.SetValue(Canvas.LeftProperty, (double)edgeX);
            indicBkg.SetValue(Canvas.TopProperty, (double)indicBkgPadY);

            indic.SetValue(Canvas.LeftProperty, (double)edgeX + indicPadding);
            indic.SetValue(Canvas.TopProperty, (double)SectionDefaults.lcdTopPadding);
            // Buttons follow the readout box. With a widest option of 60 pixels the box is 76
            // wide, leftBtnX = 12 + 76 + 8 = 96, rightBtnX = 116, and the control is 12 + 76 + 8 +
            // 20 + 27 = 143 wide.
            leftBtnX = edgeX + (int)indicBkg.Width + buttonXoffset;
            rightBtnX = leftBtnX + leftBtnWidth;
            btnLeft = new Image();
            btnLeft.Source = Loaders.LoadImageSource("multiselect_btn_left.png");
            btnLeft.SetValue(Canvas.LeftProperty, (double)leftBtnX);
            btnLeft.SetValue(Canvas.TopProperty, (double)buttonTopPadding);
            btnLeft.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(btnLeft_MouseLeftButtonDown);
            btnLeft.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(btnLeft_MouseLeftButtonUp);
            btnLeft.MouseLeave += new System.Windows.Input.MouseEventHandler(btnLeft_MouseLeave);
            btnRight = new Image();
            btnRight.Source = Loaders.LoadImageSource("multiselect_btn_right.png");
            btnRight.SetValue(Canvas.LeftProperty, (double)rightBtnX);
            btnRight.SetValue(Canvas.TopProperty, (double)buttonTopPadding);
            btnRight.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(btnRight_MouseLeftButtonDown);
            btnRight.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(btnRight_MouseLeftButtonUp);
            btnRight.MouseLeave += new System.Windows.Input.MouseEventHandler(btnRight_MouseLeave);
            Width = edgeX + indicBkg.Width + buttonXoffset + leftBtnWidth + rightBtnWidth;
            Height = ctrlHeight;

            SetValue(Canvas.LeftProperty, (double)x);
            SetValue(Canvas.TopProperty, (double)y);

            // Built after Width is set because its width copies this.Width; added first so
            // everything else draws over it.
            Rectangle back = new Rectangle();
            back.Width = this.Width;
            back.Height = ctrlHeight;
            back.RadiusX = radius;
            back.RadiusY = radius;
            back.Fill = new SolidColorBrush(Colors.Gray);
            back.Stroke = new SolidColorBrush(Colors.Black);
            Children.Add(back);
            Children.Add(indicBkg);
            Children.Add(indic);
            Children.Add(btnLeft);
            Children.Add(btnRight);
        }

        /// <summary>
        /// Leaving the button cancels a pending press and returns the image to its resting
        /// position.
        /// </summary>
        void btnRight_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            rightBtnDown = false;
            btnRight.SetValue(Canvas.LeftProperty, (double)rightBtnX);
            btnRight.SetValue(Canvas.TopProperty, (double)buttonTopPadding);
        }

        void btnLeft_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            leftBtnDown = false;
            btnLeft.SetValue(Canvas.LeftProperty, (double)leftBtnX);
            btnLeft.SetValue(Canvas.TopProperty, (double)buttonTopPadding);
        }

        void btnRight_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Steps forward only if the press started on this button and a next option exists,
            // then resets the image and notifies with ctx and the new index.
            if (rightBtnDown && nOption < options.Count() - 1)
            {
                nOption++;
                indic.Text = options[nOption];
                rightBtnDown = false;
                btnRight.SetValue(Canvas.LeftProperty, (double)rightBtnX);
                btnRight.SetValue(Canvas.TopProperty, (double)buttonTopPadding);
                if (null != ValueChanged)
                {
                    ValueChanged(ctx, nOption);
                }
            }
        }

        /// <summary>
        /// Presses at the last option are ignored, so no pressed look appears; otherwise the image
        /// shifts one pixel right and down to look pushed in.
        /// </summary>
        void btnRight_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (nOption < options.Count() - 1)
            {
                rightBtnDown = true;
                btnRight.SetValue(Canvas.LeftProperty, (double)rightBtnX + 1);
                btnRight.SetValue(Canvas.TopProperty, (double)buttonTopPadding + 1);
            }
        }

        /// <summary>
        /// Mirror of the right button: steps back to the previous option.
        /// </summary>
        void btnLeft_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (leftBtnDown && nOption > 0)
            {
                nOption--;
                indic.Text = options[nOption];
                leftBtnDown = false;
                btnLeft.SetValue(Canvas.LeftProperty, (double)leftBtnX);
                btnLeft.SetValue(Canvas.TopProperty, (double)buttonTopPadding);
                if (null != ValueChanged)
                {
                    ValueChanged(ctx, nOption);
                }
            }
        }

        /// <summary>
        /// Ignored at index 0, so the left button shows no pressed look there.
        /// </summary>
        void btnLeft_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (nOption > 0)
            {
                leftBtnDown = true;
                btnLeft.SetValue(Canvas.LeftProperty, (double)leftBtnX + 1);
                btnLeft.SetValue(Canvas.TopProperty, (double)buttonTopPadding + 1);
            }
        }
    }

    /// <summary>
    /// Fixed-size 77 by 42 toggle that flips its state on each left-button press anywhere on it,
    /// moving the knob image between knobX1 when off and knobX2 when on and setting the LED to
    /// match.
    /// </summary>
    public class OnOffSwitch : Canvas
    {
        const int width = 77;
        const int height = 42;
        const int radius = 3;
        const int cutoutX = 13;
        const int cutoutY = 15;
        const int knobX1 = 13;
        const int knobX2 = 23;
        const int offX = 14;
        const int offY = 5;
        const int onX = 34;
        const int ledX = 49;
        const int ledY = 15;

        Image knob;
        uint nIndex;
        LED led1;
        bool bOn;

        public ValueChangedDelegate.ValueChangedBool ValueChanged;

        public OnOffSwitch(int x, int y, bool bOn, uint nIndex)
        {
            // The LED starts with the initial state at ledX, ledY; its image is added as a child
            // below.
            led1 = new LED(ledX, ledY, bOn);
            SetValue(Canvas.LeftProperty, (double)x);
            SetValue(Canvas.TopProperty, (double)y);
            this.bOn = bOn;
            this.nIndex = nIndex;
            Width = width;
            Height = height;
            Background = new SolidColorBrush(Colors.Transparent);

            Rectangle back = new Rectangle();
            back.Width = width;
            back.Height = height;
            back.RadiusX = radius;
            back.RadiusY = radius;
            back.Fill = new SolidColorBrush(Colors.Gray);
            back.Stroke = new SolidColorBrush(Colors.Black);

            Image cutout = new Image();
            cutout.Source = Loaders.LoadImageSource("on_off_switch_cutout.png");
            cutout.SetValue(Canvas.LeftProperty, (double)cutoutX);
            cutout.SetValue(Canvas.TopProperty, (double)cutoutY);

            knob = new Image();
            knob.Source = Loaders.LoadImageSource("on_off_switch_knob.png");
            // Same rule as the press handler: knobX2 when on, knobX1 when off.
            knob.SetValue(Canvas.LeftProperty, bOn ? (double)knobX2 : knobX1);
            knob.SetValue(Canvas.TopProperty, 15.0);

            TextBlock txtOFF = new TextBlock();
            txtOFF.Text = "OFF";
            txtOFF.FontFamily = new FontFamily("Trebuchet MS");
            txtOFF.FontSize = 8;
            txtOFF.Foreground = new SolidColorBrush(Colors.White);
            txtOFF.SetValue(Canvas.LeftProperty, (double)offX);
            txtOFF.SetValue(Canvas.TopProperty, (double)offY);

            TextBlock txtON = new TextBlock();
            txtON.Text = "ON";
            txtON.FontFamily = new FontFamily("Trebuchet MS");
            txtON.FontSize = 8;
            txtON.Foreground = new SolidColorBrush(Colors.White);
            txtON.SetValue(Canvas.LeftProperty, (double)onX);
            txtON.SetValue(Canvas.TopProperty, 5.0);

            // Transparent rectangle covering the whole control, added last so it is topmost and
            // receives presses whichever child lies under the pointer; the knob image itself has
            // no handler.
            Rectangle hit = new Rectangle();
            hit.Width = width;
            hit.Height = height;
            hit.RadiusX = radius;
            hit.RadiusY = radius;
            hit.Fill = new SolidColorBrush(Colors.Transparent);
            hit.Stroke = new SolidColorBrush(Colors.Transparent);
            hit.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(knob_MouseLeftButtonDown);

            Children.Add(back);
            Children.Add(cutout);
            Children.Add(txtOFF);
            Children.Add(txtON);
            Children.Add(knob);

            Children.Add(led1.GetImage());

            Children.Add(hit);
        }

        /// <summary>
        /// Toggles on press, not release, then updates knob, LED and listener in that order,
        /// passing nIndex and the new state.
        /// </summary>
        void knob_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            bOn = !bOn;
            knob.SetValue(Canvas.LeftProperty, bOn ? (double)knobX2 : knobX1);
            led1.SetState(bOn);
            if (null != ValueChanged)
            {
                ValueChanged(nIndex, bOn);
            }
        }
    }
}
