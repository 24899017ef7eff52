using System;
using System.IO;
using System.Windows;

namespace TicketPrinter
{
    /// <summary>
    /// The program's start: reads the command line and shows the main window.
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// A bad command line is shown in a message box and nothing is started; otherwise the
        /// options reach MainWindow through MainWindow.startupOptions.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            StringWriter errors = new StringWriter();
            StartupOptions options;
            if (!CommandLineOptions.parse(args, errors, out options))
            {
                MessageBox.Show(errors.ToString(), "Command line");
                return;
            }
            TicketPrinter.MainWindow.startupOptions = options;
            new App().Run(new MainWindow());
        }
    }
}
