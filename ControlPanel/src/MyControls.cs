/*
 * Builds small controls that sit on a Canvas, each made from bitmaps loaded by relative URI: a
 * pushbutton that shifts its image one pixel while pressed, a button that swaps among gray, focus
 * and pressed images, a white text label on a transparent background, and an image that shows one
 * of two bitmaps. Each button constructor hands everything to Init, which stores the position,
 * callback and context, builds the Image, calls Enable and then adds the Image to the given
 * Canvas. Enable attaches or detaches the mouse handlers. The left-button-up handler calls the
 * caller's delegate with the button and its uint context, so one handler can serve several
 * buttons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ControlPanel
{
    //
    //  Two State Pushbutton
    //
    public class MyImageButton
    {
        Image img;
        /// <summary>
        /// Home position on the Canvas; the press handler moves the image away from it and the
        /// release and leave handlers put it back.
        /// </summary>
        double m_x;
        double m_y;
        bool m_bEnabled;
        /// <summary>
        /// Caller's click callback, run on each left-button release while the button is enabled.
        /// </summary>
        ImageClickedHandler m_ev;
        /// <summary>
        /// Opaque value handed back unchanged to the click callback so the caller can tell buttons
        /// apart.
        /// </summary>
        uint m_ctx;
        string m_tooltip;

        // handler for clicking
        public delegate void ImageClickedHandler(MyImageButton btn,uint ctx);

        /// <summary>
        /// Shared by both constructors, so the only difference between them is whether the button
        /// starts enabled.
        /// </summary>
        private void Init(string name, Canvas c, double x, double y, ImageClickedHandler ev, uint ctx, string tooltip,bool bEnabled)
        {
            m_x = x;
            m_y = y;
            m_ev = ev;
            m_ctx = ctx;
            m_tooltip = tooltip;
            img = new Image();

            //  make URI to name
            Uri imageUri = new Uri(name, UriKind.Relative);

            // set data as bitmap
            ImageSource source = new BitmapImage(imageUri);

            // if enabled, set the tooltip
            if (bEnabled == true)
            {
                TextBlock tt = new TextBlock();
                tt.Text = tooltip;
                ToolTipService.SetToolTip(img, tt);
            }

            // set source, and context
            img.SetValue(Image.SourceProperty, source);
            img.SetValue(Canvas.LeftProperty, m_x);
            img.SetValue(Canvas.TopProperty, m_y);
            // m_bEnabled starts false, so Enable(false) returns at once and leaves the new Image
            // with no handlers and no tooltip, while Enable(true) runs fully and subscribes the
            // handlers.
            Enable(bEnabled);

            // The Image joins the Canvas last, once its source, position and handlers are already
            // set.
            c.Children.Add(img);
        }
        public void Enable(bool bEnabled)
        {
            // Returning when the state is unchanged keeps the handlers from being subscribed
            // twice, which would run the click callback twice per release.
            if (m_bEnabled == bEnabled)
                return;

            m_bEnabled = bEnabled;
            if (bEnabled == true)
            {
                img.Cursor = Cursors.Hand;
                img.MouseLeftButtonDown += new MouseButtonEventHandler(img_MouseLeftButtonDown);
                img.MouseLeftButtonUp += new MouseButtonEventHandler(img_MouseLeftButtonUp);
                img.MouseLeave += new MouseEventHandler(img_MouseLeave);
                img.MouseEnter += new MouseEventHandler(img_MouseEnter);

                TextBlock tt = new TextBlock();
                tt.Text = m_tooltip;
                ToolTipService.SetToolTip(img, tt);
            }
            else
            {
                img.Cursor = Cursors.Arrow;
                // Removing with a new delegate works because C# delegates compare equal when
                // target and method match.
                img.MouseLeftButtonDown -= new MouseButtonEventHandler(img_MouseLeftButtonDown);
                img.MouseLeftButtonUp -= new MouseButtonEventHandler(img_MouseLeftButtonUp);
                img.MouseLeave -= new MouseEventHandler(img_MouseLeave);
                img.MouseEnter -= new MouseEventHandler(img_MouseEnter);

                ToolTipService.SetToolTip(img, null);

            }

        }
        public MyImageButton(string name, Canvas c, double x, double y, ImageClickedHandler ev, uint ctx, string tooltip,bool bEnabled)
        {
            Init(name, c, x, y, ev, ctx, tooltip, bEnabled);
        }
        public MyImageButton(string name, Canvas c, double x, double y, ImageClickedHandler ev, uint ctx, string tooltip)
        {
            Init(name, c, x, y, ev, ctx, tooltip, true);
        }

        // ------------------ mouse move handlers
        void img_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        void img_MouseLeave(object sender, MouseEventArgs e)
        {
            // Putting the image back here keeps it from staying offset when the pointer leaves
            // while the button is held down.
            img.SetValue(Canvas.LeftProperty, m_x);
            img.SetValue(Canvas.TopProperty, m_y);
        }

        // left button released - do the click handler
        void img_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The callback runs before the image returns home, so anything it does happens while
            // the button still looks pressed.
            m_ev(this,m_ctx);

            img.SetValue(Canvas.LeftProperty, m_x);
            img.SetValue(Canvas.TopProperty, m_y);
        }

        // left button was pressed
        void img_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Shows the press by shifting the image one pixel right and down, for example from
            // (24,43) to (25,44).
            img.SetValue(Canvas.LeftProperty, m_x+1);
            img.SetValue(Canvas.TopProperty, m_y+1);
        }
    }



	//
    //  Three State Pushbutton
    //
    public class ThreeStateButton
    {
        /// <summary>
        /// One Image whose Source is switched among the three preloaded bitmaps, so a state change
        /// loads nothing.
        /// </summary>
        Image img;
        ImageSource imgGray;
        ImageSource imgFocus;
        ImageSource imgDown;
        double m_x;
        double m_y;
        bool m_bEnabled;
        ImageClickedHandler m_ev;
        uint m_ctx;
        /// <summary>
        /// Kept so ShowTooltip can open or close it; stays null when the constructor received no
        /// tooltip text.
        /// </summary>
        ToolTip m_tooltip;

        // handler for clicking
        public delegate void ImageClickedHandler(ThreeStateButton btn,uint ctx);

        private ImageSource LoadImageSource(string strName)
        {
            // The name is taken as relative to the application's location.
            Uri imageUri = new Uri(strName, UriKind.Relative);

            // set data as bitmap
            return new BitmapImage(imageUri);
        }

        /// <summary>
        /// Unlike MyImageButton, the tooltip here depends only on tooltip text being given, not on
        /// whether the button is enabled.
        /// </summary>
        private void Init(string grayName,string focusName,string downName, Canvas c, double x, double y, ImageClickedHandler ev, uint ctx, string tooltip, bool bEnabled)
        {
            m_x = x;
            m_y = y;
            m_ev = ev;
            m_ctx = ctx;

            img = new Image();

            // if there's a tooltip, set it
            if (tooltip != null)
            {
                m_tooltip = new ToolTip();
                m_tooltip.Content = new TextBlock() { Text = tooltip };
                ToolTipService.SetToolTip(img, m_tooltip);
            }

            //  make URI to name
            imgGray = LoadImageSource(grayName);
            imgFocus = LoadImageSource(focusName);
            imgDown = LoadImageSource(downName);

            // set source, and context
            img.SetValue(Image.SourceProperty, imgGray);
            img.SetValue(Canvas.LeftProperty, m_x);
            img.SetValue(Canvas.TopProperty, m_y);
            // As in MyImageButton, a button created disabled keeps no handlers, because
            // Enable(false) returns while m_bEnabled is still false.
            Enable(bEnabled);

            c.Children.Add(img);
        }
        /// <summary>
        /// Returns early when the state is unchanged, so the handlers are never subscribed twice.
        /// </summary>
        public void Enable(bool bEnabled)
        {
            if (m_bEnabled == bEnabled)
                return;

            m_bEnabled = bEnabled;
            if (bEnabled == true)
            {
                img.Cursor = Cursors.Hand;
                img.MouseLeftButtonDown += new MouseButtonEventHandler(img_MouseLeftButtonDown);
                img.MouseLeftButtonUp += new MouseButtonEventHandler(img_MouseLeftButtonUp);
                img.MouseLeave += new MouseEventHandler(img_MouseLeave);
                img.MouseEnter += new MouseEventHandler(img_MouseEnter);
            }
            else
            {
                // Disabling goes back to the gray image so the button does not stay shown as
                // focused or pressed.
                img.SetValue(Image.SourceProperty, imgGray);
                img.Cursor = Cursors.Arrow;
                img.MouseLeftButtonDown -= new MouseButtonEventHandler(img_MouseLeftButtonDown);
                img.MouseLeftButtonUp -= new MouseButtonEventHandler(img_MouseLeftButtonUp);
                img.MouseLeave -= new MouseEventHandler(img_MouseLeave);
                img.MouseEnter -= new MouseEventHandler(img_MouseEnter);
            }

        }
        public ThreeStateButton(string grayName, string focusName, string downName, Canvas c, double x, double y, ImageClickedHandler ev, uint ctx, string tooltip, bool bEnabled)
        {
            Init(grayName, focusName, downName, c, x, y, ev, ctx, tooltip, bEnabled);
        }
        public ThreeStateButton(string grayName, string focusName,string downName,Canvas c, double x, double y, ImageClickedHandler ev, uint ctx, string tooltip)
        {
            Init(grayName, focusName, downName, c, x, y, ev, ctx, tooltip, true);
        }

        // ------------------ mouse move handlers
        void img_MouseEnter(object sender, MouseEventArgs e)
        {
            img.SetValue(Image.SourceProperty, imgFocus);
        }

        void img_MouseLeave(object sender, MouseEventArgs e)
        {
            img.SetValue(Image.SourceProperty, imgGray);
        }

        // left button released - do the click handler
        void img_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            m_ev(this,m_ctx);

            // After the click the pointer is still over the button, so it shows the focus image
            // rather than gray.
            img.SetValue(Image.SourceProperty, imgFocus);
        }

        // left button was pressed
        void img_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            img.SetValue(Image.SourceProperty, imgDown);
        }
        /// <summary>
        /// Opens the tooltip, or closes it when passed false; does nothing when no tooltip text was
        /// given.
        /// </summary>
        public void ShowTooltip(bool bShow = true)
		{
			if (m_tooltip != null)
				m_tooltip.IsOpen = bShow;
		}
    }

    
    //
    //   textblock
    //
    public class MyTextBox : ContentControl
    {
        /// <summary>
        /// The label's text lives in this inner TextBlock; the Text property reads and writes it
        /// directly.
        /// </summary>
        TextBlock myTextBlock;
        public string Text
        {
            get
            {
                return myTextBlock.Text;
            }
            set
            {
                myTextBlock.Text = value;
            }
        }

        /// <summary>
        /// The position is shifted 4 in each direction, so (10,20) puts the text at (14,24). The
        /// label is not added to any Canvas here, so the caller must add it.
        /// </summary>
        public MyTextBox(string strText,double x,double y)
        {
            myTextBlock = new TextBlock();
            myTextBlock.Text = strText;
            // White text, chosen on the assumption that the background behind the label is dark.
            myTextBlock.Foreground = new SolidColorBrush(Colors.White);

            // this makes a transparent background
            this.BorderBrush = new SolidColorBrush(Colors.Transparent);
            this.Background = new SolidColorBrush(Colors.Transparent);
            this.SetValue(Canvas.LeftProperty, x+4);
            this.SetValue(Canvas.TopProperty, y+4);

            // must put TextBlock in container
            this.Content = myTextBlock;
        }
    }

    //
    //   two state image
    //
    public class TwoStateImage
    {
        /// <summary>
        /// Holds both bitmaps and swaps them on the one Image, so a state change loads nothing.
        /// </summary>
        Image img;
        ImageSource img1;
        ImageSource img2;
        bool bIsOn;
		ToolTip m_tooltip;

        /// <summary>
        /// name1 is shown while the state is on and name2 while it is off.
        /// </summary>
        public TwoStateImage(string name1,string name2, Canvas c, double x, double y,bool bOn, string tooltip = null)
        {
           img = new Image();

		   if (tooltip != null)
		   {
				m_tooltip = new ToolTip();
				m_tooltip.Content = new TextBlock() { Text = tooltip };
				ToolTipService.SetToolTip(img, m_tooltip);
		   }

            
            //  make URI to name
            img1 = LoadImageSource(name1);
            img2 = LoadImageSource(name2);
            bIsOn = bOn;

            // set source, and context
            img.SetValue(Image.SourceProperty, bIsOn ? img1 : img2);
            img.SetValue(Canvas.LeftProperty, x);
            img.SetValue(Canvas.TopProperty, y);
            c.Children.Add(img);
        }
        public void SetState(bool bOn)
        {
            // The Source is set only when the state actually changes, so repeated calls with the
            // same value do nothing.
            if (bIsOn != bOn)
            {
                bIsOn = bOn;
                img.SetValue(Image.SourceProperty, bIsOn ? img1 : img2); 
            }

        }
        public bool GetState()
        {
            return bIsOn;

        }
        private ImageSource LoadImageSource(string strName)
        {
            Uri imageUri = new Uri(strName, UriKind.Relative);

            // set data as bitmap
            return new BitmapImage(imageUri);
        }

		/// <summary>
		/// Opens or closes the tooltip; does nothing when no tooltip text was given to the
		/// constructor.
		/// </summary>
		public void ShowTooltip(bool bShow = true)
		{
			if (m_tooltip != null)
				m_tooltip.IsOpen = bShow;
		}

		/// <summary>
		/// Only changes text when a tooltip was created at construction; on an image built without
		/// one the call is ignored.
		/// </summary>
		public void SetTooltip(string tooltip)
		{
			if (m_tooltip != null)
			{  
				TextBlock tb = m_tooltip.Content as TextBlock;
				if (tb != null)
					tb.Text = tooltip;
			}
		}
    }
}
