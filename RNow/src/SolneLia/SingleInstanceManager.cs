/*
 * Runs the program as a single instance through the Visual Basic application framework. The first
 * launch creates the WPF App, passes it its command line and runs it. Later launches are routed to
 * OnStartupNextInstance inside the first process, which uses the same App field. In chromeless
 * mode a later launch only shows a notice dialog. Otherwise the main window is brought forward and
 * the new arguments are parsed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

using SettingsAndPrefs;
using System.Xml.XPath;
using Microsoft.VisualBasic.ApplicationServices;

namespace SolneLia
{
    public class SingleInstanceManager : WindowsFormsApplicationBase
    {
        /// <summary>
        /// Null until OnStartup creates it, so a later launch that arrives before then does
        /// nothing.
        /// </summary>
        App app;
        public SingleInstanceManager()
        {
            // Makes later launches hand their command line to this process instead of starting
            // another one.
            this.IsSingleInstance = true;
        }

        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs e)
        {
            app = new App();
            
            // Copies the read-only command-line collection into the string array ParseCommandLine
            // takes.
            string[] args = (new List<string>(e.CommandLine)).ToArray();
            app.ParseCommandLine(args);
            app.Run();          
            // App.Run blocks until the WPF app exits; returning false tells the base class not to
            // continue its own startup.
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);
            if (app != null && app.MainWindow != null)
            {

                if (Settings.IsChromeless)
                {
                    DialogBase startMenuNotice = new DialogBase()
                    {
                        Title = app.FindResource("RcsAppTitle") as string,
                        showCancelButton = false,
                        okButtonText = app.FindResource("RcsClose") as string,
                        msgAbstractText = app.FindResource("StartNextInstanceFromStartMenu.msg1") as string,
                        messageText = app.FindResource("StartNextInstanceFromStartMenu.msg2") as string,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        Topmost = true
                    };
                    startMenuNotice.ShowDialog();
                }

                else
                {
                    if (!(app.MainWindow.IsVisible))
                    {
                        app.MainWindow.Show();
                    }
                    if (!(app.MainWindow.Topmost))
                    {
                        // Setting Topmost and clearing it at once raises the window above others
                        // without leaving it pinned on top.
                        app.MainWindow.Topmost = true;
                        app.MainWindow.Topmost = false;
                    }
                    if (!(app.MainWindow.IsActive))
                    {
                        app.MainWindow.Activate();
                        SendKeys.SendWait("^");
                    }
                    if (app.MainWindow.WindowState == WindowState.Minimized)
                    {
                        app.MainWindow.WindowState = WindowState.Normal;
                    }
                    if (!(app.MainWindow.IsFocused))
                    {
                        app.MainWindow.Focus();
                    }

                    string[] args = (new List<string>(eventArgs.CommandLine)).ToArray();

                    // The new launch's arguments reach the running App only on this branch, not in
                    // chromeless mode.
                    app.ParseCommandLine(args);
                }         
            }
        }
    }
}
