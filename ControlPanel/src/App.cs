/*
 * Once Startup is raised, makes a new Page the application's root visual.
 */
using System.Windows;

namespace ControlPanel
{
    public class App : Application
    {
        public App()
        {
            Startup += (sender, e) => RootVisual = new Page();
        }
    }
}
