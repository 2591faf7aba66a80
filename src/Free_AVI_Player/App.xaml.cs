/*
 * Keeps the startup command-line arguments in a static field; mArgs stays null when none are
 * given.
 */
using System.Windows;

namespace Free_AVI_Player
{
    public partial class App : Application
    {
        public static string[] mArgs;
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (e.Args.Length > 0)
            {
                mArgs = e.Args;
            }    
        }
    }
}
