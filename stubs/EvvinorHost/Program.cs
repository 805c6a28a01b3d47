// Stand-in for the Evvinor program: it loads the BAT Plug-in and shows its view in a window.
using System;
using System.Windows;
using Evvinor.Plugin.BATPlugin;

namespace Evvinor.Host
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application app = new Application();
            Window window = new Window();
            window.Title = "Evvinor";
            window.Width = 800;
            window.Height = 600;
            app.MainWindow = window;

            BATPlugin plugin = new BATPlugin(new StandInHost());
            if (plugin.IsServiceAvailable)
            {
                plugin.LoadPlugin();
                window.Content = plugin.MainView;
                window.Closed += (sender, e) => plugin.UnloadPlugin();
            }

            app.Run(window);
        }
    }
}
