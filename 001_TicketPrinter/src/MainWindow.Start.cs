using System;
using System.Drawing.Printing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Registration;

namespace TicketPrinter
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The command line's options, set by App.Main before the window is made.
        /// </summary>
        public static StartupOptions startupOptions;

        /// <summary>
        /// The settings read from settingsLocation by loadSettings.
        /// </summary>
        private Settings settings;

        /// <summary>
        /// The licence found by registrationCheckIn; null until it has run.
        /// </summary>
        private ProductLicense license;

        /// <summary>
        /// The .ticx file the current ticket was opened from or saved to; null for a new ticket.
        /// </summary>
        private string layoutFile;

        /// <summary>
        /// The per-user folder (where the licence file is looked for, as
        /// RegistrationWindow.systemLocation), the settings file in it, and the folder for
        /// temporary files that clearTempFiles empties on closing.
        /// </summary>
        private string systemLocation;
        private string settingsLocation;
        private string tempLocation;

        /// <summary>
        /// The notification window last shown; Window_Closing closes it.
        /// </summary>
        private NotificationWindow growlNotifications;

        /// <summary>
        /// Builds the window, reads the settings, sets the menus' check marks from them, and opens
        /// the start ticket: the command line's file, else the settings' default layout, else a
        /// new ticket. The start-up licence check runs while ShowRegistrationOnStartup holds; a
        /// print job asked for on the command line runs once the window has loaded.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            systemLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SYSALIX_TicketMaker");
            settingsLocation = Path.Combine(systemLocation, "settings.xml");
            tempLocation = Path.Combine(systemLocation, "Temp");
            // Made on the first start, so the menus can save the settings file there and the
            // settings window and print dialog their page layouts.
            Directory.CreateDirectory(Path.Combine(systemLocation, "PageLayouts"));

            loadSettings(settingsLocation);
            menu_showeditor.IsChecked = settings.showEditor;
            menu_showgrid.IsChecked = settings.showGrid;
            menu_snaptogrid.IsChecked = settings.snapToGrid == true;
            menu_snaptoelement.IsChecked = settings.snapToElement == true;
            populateRecentFiles();

            if (startupOptions.startupFileLoaded)
            {
                openLayoutFromFile(startupOptions.paramaterTicketFile);
            }
            else if (File.Exists(settings.defaultLayout))
            {
                openLayoutFromFile(settings.defaultLayout);
            }
            if (ticket == null)
            {
                setTicket(new TicketLayout());
            }

            if (Properties.Settings.Default.ShowRegistrationOnStartup)
            {
                registrationCheckIn();
            }
            if (startupOptions.startPrintJob)
            {
                Loaded += (sender, e) => printStartupJob();
            }
        }

        /// <summary>
        /// Prints the command line's job: its film chosen and the bindings applied, the quantity
        /// on its printer (the default printer when none is named) in its page layout (else the
        /// settings' print layout). A notification says what was printed when asked, and the
        /// program closes when asked, after the notification.
        /// </summary>
        private void printStartupJob()
        {
            selectStartupMovie(startupOptions);
            applyBindings(null);
            selectedprintlayout = startupOptions.parameterPageLayout ?? settings.defaultPrintLayout;
            PrinterSettings printer = new PrinterSettings();
            if (startupOptions.parameterPrinter != null)
            {
                printer.PrinterName = startupOptions.parameterPrinter;
            }
            PrintBatch(startupOptions.parameterPrintQuantity, printer);

            if (startupOptions.showNotifications)
            {
                growlNotifications = new NotificationWindow("Tickets Printed", ticketsPrinted + " x " + ticket.Name + " printed on " + printer.PrinterName + ".");
                growlNotifications.Show();
            }
            if (startupOptions.exitafterprint && growlNotifications != null)
            {
                // The notification stays for its time; the program ends when it closes.
                Hide();
                growlNotifications.Closed += (sender, e) => Close();
            }
            else if (startupOptions.exitafterprint)
            {
                Close();
            }
        }

        /// <summary>
        /// Reads the settings from file (defaults when there is none), rebuilds the alignment grid
        /// for the current ticket, and fills ColorSchemesMenu with the schemes in colors.xml.
        /// </summary>
        private void loadSettings(string file)
        {
            if (File.Exists(file))
            {
                settings = TicketGenerator.importSettings(file);
            }
            else
            {
                settings = new Settings();
            }
            if (ticket != null)
            {
                AlignmentGrid = generateAlignmentGrid(ticket, settings.gridSpacing);
                initgridOverlay(AlignmentGrid, settings.gridcolor);
            }

            ColorSchemesMenu.Items.Clear();
            if (File.Exists(Path.Combine(systemLocation, "colors.xml")))
            {
                foreach (ColorScheme scheme in TicketGenerator.importColorSchemes(Path.Combine(systemLocation, "colors.xml")))
                {
                    MenuItem item = new MenuItem();
                    item.Header = scheme.name;
                    item.Tag = scheme;
                    item.Click += colorSchemeMenuItem_Click;
                    ColorSchemesMenu.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Gives every element bound to the "primary" or "secondary" colours the chosen scheme's
        /// gradient, text and border colours of that half, then redraws.
        /// </summary>
        private void colorSchemeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ColorScheme scheme = (ColorScheme)((MenuItem)sender).Tag;
            foreach (TicketElement element in ticket.elements)
            {
                if (element.colorSchemeBinding == "primary")
                {
                    element.gradientColor1 = scheme.primaryGradientColor1;
                    element.gradientColor2 = scheme.primaryGradientColor2;
                    element.textColor = scheme.primaryTextColor;
                    element.boarderColor = scheme.primaryBoarderColor;
                }
                else if (element.colorSchemeBinding == "secondary")
                {
                    element.gradientColor1 = scheme.secondaryGradientColor1;
                    element.gradientColor2 = scheme.secondaryGradientColor2;
                    element.textColor = scheme.secondaryTextColor;
                    element.boarderColor = scheme.secondaryBoarderColor;
                }
            }
            refresh(true);
        }

        /// <summary>
        /// Makes layout the current ticket: its dpi, a new alignment grid and overlays, its
        /// layers all shown, and an undo history that starts again with it; then redraws.
        /// </summary>
        private void setTicket(TicketLayout layout)
        {
            ticket = layout;
            dpi = (decimal)ticket.designDpi;
            currentlySelectedElement = null;
            AlignmentGrid = generateAlignmentGrid(ticket, settings.gridSpacing);
            initgridOverlay(AlignmentGrid, settings.gridcolor);
            initIdentifierImgeOverlay(ticket);
            // Emptied first, so every layer of the new ticket is listed as new and drawn.
            layersListBox.Items.Clear();
            populateLayers();
            ticketChangeHistory.Clear();
            refresh(true);
        }

        /// <summary>
        /// Asks for a new ticket's details; on OK that ticket becomes the current one, not yet
        /// saved to any file.
        /// </summary>
        private void NewCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            newLayoutWindow dlg = new newLayoutWindow(new TicketLayout());
            if (dlg.ShowDialog() == true)
            {
                layoutFile = null;
                setTicket(dlg.ticket);
            }
        }

        private void OpenCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Filter = "Ticket Layout File (*.ticx)|*.ticx";
            ofd.CheckFileExists = true;
            ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                openLayoutFromFile(ofd.FileName);
            }
        }

        /// <summary>
        /// Opens a .ticx file as the current ticket and puts it first in the recently used files.
        /// A file that cannot be read is reported and the current ticket stays.
        /// </summary>
        private void openLayoutFromFile(string file)
        {
            TicketLayout opened;
            try
            {
                opened = TicketLayout.loadFromFile(file);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Could not open the ticket file " + file + ": " + ex.Message);
                return;
            }
            layoutFile = file;
            addRecentFile(file);
            setTicket(opened);
        }

        /// <summary>
        /// Saves to the file the ticket came from; a ticket with no file yet is saved as.
        /// </summary>
        private void SaveCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (layoutFile == null)
            {
                SaveAsCommand_Executed(sender, e);
            }
            else
            {
                saveLayoutToFile(layoutFile);
            }
        }

        private void SaveAsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.AddExtension = true;
            sfd.FileName = TicketGenerator.MakeValidFileName(ticket.Name);
            sfd.Filter = "Ticket Layout File (*.ticx)|*.ticx";
            sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                saveLayoutToFile(sfd.FileName);
            }
        }

        /// <summary>
        /// Writes the ticket to file, which then becomes layoutFile. A failure is reported and
        /// layoutFile stays as it was.
        /// </summary>
        private void saveLayoutToFile(string file)
        {
            try
            {
                ticket.saveToFile(file);
                layoutFile = file;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Could not save the ticket file " + file + ": " + ex.Message);
            }
        }

        private void PrintCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            printMenuItem_Click(sender, e);
        }

        /// <summary>
        /// Moves file to the top of the recently used files (ten at most), saves them and rebuilds
        /// the menu.
        /// </summary>
        private void addRecentFile(string file)
        {
            Properties.Settings.Default.recentFiles.Remove(file);
            Properties.Settings.Default.recentFiles.Insert(0, file);
            while (Properties.Settings.Default.recentFiles.Count > 10)
            {
                Properties.Settings.Default.recentFiles.RemoveAt(10);
            }
            Properties.Settings.Default.Save();
            populateRecentFiles();
        }

        /// <summary>
        /// One item per recently used file, each opening its file. Underscores are doubled so the
        /// menu shows them instead of taking them as access keys.
        /// </summary>
        private void populateRecentFiles()
        {
            recentlyUsedMenuItem.Items.Clear();
            foreach (string file in Properties.Settings.Default.recentFiles)
            {
                MenuItem item = new MenuItem();
                item.Header = file.Replace("_", "__");
                item.Click += (sender, e) => openLayoutFromFile(file);
                recentlyUsedMenuItem.Items.Add(item);
            }
        }

        /// <summary>
        /// Deletes the files in folder; a file still in use is left.
        /// </summary>
        private void clearTempFiles(string folder)
        {
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// The menu item before Donate and Register: checks for updates.
        /// </summary>
        private void checkForUpdatesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            checkForUpdates();
        }
    }
}
