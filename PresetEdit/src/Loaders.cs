/*
 * Static helpers that turn relative resource names into an ImageSource or a FontSource; the font
 * helper reads the embedded resource stream through Application.GetResourceStream and wraps it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PresetEdit
{
    public class Loaders
    {

        public static ImageSource LoadImageSource(string strName)
        {
            Uri uri = new Uri(strName, UriKind.Relative);
            return new BitmapImage(uri);
        }

        public static FontSource LoadFontResource(string strFontResourceName)
        {
            Uri uri = new Uri(strFontResourceName, UriKind.Relative);
            System.Windows.Resources.StreamResourceInfo info = Application.GetResourceStream(uri);
            return new FontSource(info.Stream);
        }
    }
}
