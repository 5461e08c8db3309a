/*
 * When Startup fires, sets a new Page as the root visual.
 */
using System.Windows;

namespace PresetEdit
{
    public class App : Application
    {
        public App()
        {
            Startup += (sender, e) => RootVisual = new Page();
        }
    }
}
