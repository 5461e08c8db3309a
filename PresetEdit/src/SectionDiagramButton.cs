/*
 * A clickable block in the section diagram that shows one of two images depending on hover, press
 * and selection. Its context number picks the image files and is passed back to the click handler,
 * so the owner knows which block was chosen. Select lets the owner change the selected look from
 * outside.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Imaging;


namespace PresetEdit
{
    public class SectionDiagramButton : Canvas
    {
        public delegate void ImageClickedHandler(SectionDiagramButton btn, uint ctx);

        private Image img;
        private ImageSource imgFocus;
        private ImageSource imgDown;
        private bool m_bSelected;
        private ImageClickedHandler m_ev;
        private uint m_ctx;

        private ImageSource LoadImageSource(string strName)
        {
            Uri uri = new Uri(strName, UriKind.Relative);
            return new BitmapImage(uri);
        }
        public SectionDiagramButton(double x, double y, ImageClickedHandler ev, uint ctx, bool bSelected)
        {
            this.Width = 44;
            this.Height = 28;
            // A transparent brush, unlike no background, keeps the whole area hit-testable while
            // no image is shown.
            this.Background = new SolidColorBrush(Colors.Transparent);
            this.SetValue(Canvas.LeftProperty, x);
            this.SetValue(Canvas.TopProperty, y);

            m_ev = ev;
            m_ctx = ctx;
            img = new Image();

            m_bSelected = bSelected;

            // File names use the context plus one as two digits; for example, context 0 loads
            // block01s.png and block01d.png.
            imgFocus = LoadImageSource(string.Format("block{0:d2}s.png", m_ctx + 1));
            imgDown = LoadImageSource(string.Format("block{0:d2}d.png", m_ctx + 1));
            // Unselected blocks show no image until hovered.
            img.SetValue(Image.SourceProperty, m_bSelected ? imgFocus : null);

            this.Cursor = Cursors.Hand;

            this.MouseLeftButtonDown += img_MouseLeftButtonDown;
            this.MouseLeftButtonUp += img_MouseLeftButtonUp;
            this.MouseLeave += img_MouseLeave;
            this.MouseEnter += img_MouseEnter;

            Children.Add(img);
        }
        
        public void Select(bool bSelected)
        {
            // An unchanged state returns early and leaves the current image, including a hover
            // image, alone.
            if (m_bSelected == bSelected)
                return;

            m_bSelected = bSelected;
            img.SetValue(Image.SourceProperty, m_bSelected ? imgFocus : null);
        }

        private void img_MouseEnter(object sender, MouseEventArgs e)
        {
            img.SetValue(Image.SourceProperty, imgFocus);
        }

        private void img_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving restores the resting look: the focus image if selected, otherwise nothing.
            if (m_bSelected)
                img.SetValue(Image.SourceProperty, imgFocus);
            else
                img.SetValue(Image.SourceProperty, null);
        }

        private void img_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            img.SetValue(Image.SourceProperty, imgFocus);
            // A release marks the block selected before the handler runs, so the handler sees it
            // already selected.
            m_bSelected = true;
            m_ev(this, m_ctx);
        }

        private void img_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            img.SetValue(Image.SourceProperty, imgDown);
        }

    }
}
