/*
 * Shared layout and style values for section panels: their position and size on the page, title
 * placement, where controls and their labels go, and the LCD font settings with their colour.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using System.Windows.Resources;

namespace PresetEdit
{
    public class SectionDefaults
    {
        public const int X = 24;
        public const int Y = 230;
        public const int width = 540;
        public const int height = 250;

        public const int titleTextSize = 18;
        public const int titleX = 10;
        public const int titleY = 10;

        public const int controlX = 40;
        public const int controlY = 60;
        public const int faderWidth = 520;

        public const int labelX = 40;
        public const int labelTextSize = 12;
        /// <summary>
        /// Negative, so adding it to a control's y places the label above it: 60 + -16 = 44.
        /// </summary>
        public const int labelOffset = -16;

        /// <summary>
        /// Resource path in the form assembly;component/file, the relative form that
        /// Loaders.LoadFontResource resolves.
        /// </summary>
        public const string lcdFontResource = "PresetEdit;component/Crysta2.ttf";
        public const string lcdFontFamily = "Crystal";
        public const int lcdFontSize = 20;
        public const int lcdTopPadding = 7;

        public static Color lcdFontColor = Color.FromArgb(0xff, 0x2F, 0xFF, 0x0D);
        public static Color backgroundColor = Colors.Transparent;

    }
}
