/*
 * Base panel for each editor section: a fixed-size transparent Canvas placed at the shared section
 * position, with a title in its top-left corner. Subclasses add their controls as further
 * children.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using System.Windows.Resources;

namespace PresetEdit
{
    public class Section : Canvas
    {
        public Section(string titleText)
        {
            this.Width = SectionDefaults.width;
            this.Height = SectionDefaults.height;
            this.Background = new SolidColorBrush(SectionDefaults.backgroundColor);
            this.SetValue(Canvas.LeftProperty, (double)SectionDefaults.X);
            this.SetValue(Canvas.TopProperty, (double)SectionDefaults.Y);

            TextBlock title = new TextBlock();
            title.Text = titleText;
            title.FontFamily = new FontFamily("Trebuchet MS");
            title.FontSize = SectionDefaults.titleTextSize;
            title.Foreground = new SolidColorBrush(Colors.White);
            title.SetValue(Canvas.LeftProperty, (double)SectionDefaults.titleX);
            title.SetValue(Canvas.TopProperty, (double)SectionDefaults.titleY);

            // The title is the first child, so controls added later by subclasses draw on top of
            // it.
            Children.Add(title);
        }

    }
}
