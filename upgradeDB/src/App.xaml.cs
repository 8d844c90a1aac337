/*
 * Starts the WPF application: Main creates the App, sets its startup URI to Window1.xaml, then
 * runs the message loop until it closes.
 */
using System;
using System.Windows;

namespace upgradeDB
{
    public class App : Application
    {
        [System.Diagnostics.DebuggerNonUserCode()]
        public void InitializeComponent()
        {
            this.StartupUri = new System.Uri("Window1.xaml", System.UriKind.Relative);
        }

        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCode()]
        public static void Main()
        {
            upgradeDB.App app = new upgradeDB.App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
