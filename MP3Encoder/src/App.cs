/*
 * Shows a new Page as the root visual when Startup is raised.
 */
using System.Windows;

namespace MP3Encoder
{
    public class App : Application
    {
        public App()
        {
            Startup += (sender, e) => RootVisual = new Page();
        }
    }
}
