/*
 * Lets the user edit and save the ticket program's defaults, colour schemes and print page
 * layouts. The constructor loads settings, the ticket number and colour schemes from XML files in
 * a per-user local application data folder. It loads page layouts from the program's own
 * PageLayouts folder and then from the user's, and fills the controls from all of them. Edits are
 * written straight into shared objects: the settings field, the ColorScheme held in each colour
 * list item's Tag, and the PageLayout held by each layout list item. The printLayoutDetailsLoaded
 * flag stops layout controls from writing back while they are being filled. Save writes colours,
 * settings and changed layouts, then the file association.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace TicketPrinter
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// Schemes loaded in the constructor. The list box items hold these same objects in their
        /// Tag, so an edit made through an item's Tag changes the object in this list too.
        /// </summary>
        private List<ColorScheme> colorSchemes = new List<ColorScheme>();
        /// <summary>
        /// Read from ticketnumber.xml, or 123456 when that file is missing. The ticket number
        /// spinner is filled from settings.lastTicketNumber instead.
        /// </summary>
        private int ticketnumber;
        /// <summary>
        /// Starts as an empty string and is written to the LastUsedLayout element of settings.xml
        /// on save.
        /// </summary>
        private string lastUsedLayout = "";
        /// <summary>
        /// Per-user folder under local application data that holds settings.xml, ticketnumber.xml,
        /// colors.xml and the user's PageLayouts folder; set once in the constructor.
        /// </summary>
        string docDir = "";
        /// <summary>
        /// Shared settings object. The image, layout and aspect handlers write into it as the user
        /// edits, and populatePrintLayouts and the layout previews read from it.
        /// </summary>
        Settings settings = new Settings();
        /// <summary>
        /// Bundled layouts first, then the user's. populatePrintLayouts adds list items in this
        /// same order, and the delete handler depends on list index i matching layouts index i.
        /// </summary>
        List<PageLayout> layouts;
        /// <summary>
        /// File name of the default print layout, written to DefaultPrintLayout on save.
        /// </summary>
        string defaultPageLayout = "";
        /// <summary>
        /// False while populatePrintLayoutDetails fills the layout controls. The change handlers
        /// those assignments fire call updateSelectedPrintLyout, which writes nothing until this is
        /// true again, so a half-filled form never overwrites the layout or sets hasChanged.
        /// </summary>
        private bool printLayoutDetailsLoaded;
        /// <summary>
        /// The order matters. InitializeComponent must run before any control is touched, and
        /// settings must be loaded before populatePrintLayouts, which reads
        /// settings.defaultPrintLayout and passes settings to each preview.
        /// </summary>
        public SettingsWindow()
        {
            InitializeComponent();
            // This preference lives in the application's user settings, not in settings.xml, and
            // is saved only by ButtonSave_Click.
            checkboxAssicateFiles.IsChecked = TicketPrinter.Properties.Settings.Default.setFileAssociation;
            // All per-user files below are read from, and later written to, this folder.
            docDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SYSALIX_TicketMaker");
            //import stuff
            if(File.Exists(Path.Combine(docDir, "settings.xml")))
            {
                // Any exception raised while importing is not caught here, so the window fails to
                // open.
                settings = TicketGenerator.importSettings(Path.Combine(docDir, "settings.xml"));
            }
            else
            {
                settings = new Settings();
            }
            if (File.Exists(Path.Combine(docDir, "ticketnumber.xml")))
            {
                // The loaded number is kept in the field only; the controls below show
                // settings.lastTicketNumber.
                ticketnumber = TicketGenerator.importTicketNumber(Path.Combine(docDir, "ticketnumber.xml"));
            }
            else
            {
                // Fallback when the file is absent.
                ticketnumber = 123456;
            }
            
            if (File.Exists(Path.Combine(docDir, "colors.xml")))
            {
                // The imported list is used as it is; an empty colors.xml leaves the list box
                // empty.
                colorSchemes = TicketGenerator.importColorSchemes(Path.Combine(docDir, "colors.xml"));
            }
            else
            {
                // With no colors.xml, one scheme is built here so the colour list never starts
                // empty. The id is the all-zero Guid string, the same one addNewColorScheme uses.
                colorSchemes = new List<ColorScheme>();
                ColorScheme d = new ColorScheme(Guid.Empty.ToString(), "Default Color Scheme", System.Drawing.Color.White, System.Drawing.Color.LightGray, System.Drawing.Color.Blue, System.Drawing.Color.DarkBlue, System.Drawing.Color.Blue, System.Drawing.Color.Blue, System.Drawing.Color.LightGray, System.Drawing.Color.LightGray);
                colorSchemes.Add(d);
            }
            // Filling the text boxes fires their TextChanged handlers. These write the values back
            // into settings and load the image previews, so settings is already in place by this
            // point.
            populateSettings(settings);
            Console.WriteLine("Imported Settings and Colors.");
            // Selecting the first scheme fires colorSchemesListBox_SelectionChanged, which fills
            // the colour pickers.
            populateColorSchemes(colorSchemes);
            //import layouts
            string appDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The bundled folder is read with true and the user folder with false. Editing and
            // deleting are later turned off for any layout whose readOnly is set.
            layouts = TicketGenerator.importPageLayouts(Path.Combine(appDir, "PageLayouts"), true);
            // User layouts are appended after the bundled ones, so they appear last in the list.
            layouts.AddRange(TicketGenerator.importPageLayouts(Path.Combine(docDir, "PageLayouts"), false));
            // Builds the layout list and selects the layout that matches the default.
            populatePrintLayouts(layouts);
        }

        /// <summary>
        /// Rebuilds the whole layout list from the given list on each call. The selection is
        /// cleared first, so SelectionChanged sees null while items are removed. An item is
        /// selected only when its layout's filename equals settings.defaultPrintLayout, so with no
        /// match the list ends with nothing selected and the details stay as they were.
        /// </summary>
        void populatePrintLayouts(List<PageLayout> layouts)
        {
            pageLayoutListBox.SelectedItem = null;
            pageLayoutListBox.Items.Clear();
            foreach (PageLayout layout in layouts)
            {
                System.Windows.Controls.Image img = new System.Windows.Controls.Image();
                // getPreviewImage returns a System.Drawing image, which BitmapToImageSource
                // re-encodes as PNG for WPF.
                img.Source = BitmapToImageSource((System.Drawing.Bitmap)layout.getPreviewImage(null, 110, false, settings, -1));
                // Label example: Name "New Page Layout", PageWidth 8.5, PageHeight 11 gives "New
                // Page Layout (8.5x11)".
                Img item = new Img(layout.Name + " (" + layout.PageWidth  +"x"+ layout.PageHeight+ ")", img, layout);
                pageLayoutListBox.Items.Add(item);
                try {
                    // Any exception while reading the layout's file name is swallowed, and the
                    // item stays in the list without the default mark.
                    if(settings.defaultPrintLayout == item.layout.filename)
                    {
                        // Str holds the label text given to the constructor; only the label
                        // changes, not the layout.
                        item.Str = item.Str + " (Default)";
                        // If two layouts share the default file name, the later one in the list
                        // ends up selected.
                        pageLayoutListBox.SelectedItem = item;
                    }
                }
                catch
                {

                }   
            }
            
        }
        /// <summary>
        /// Appends to the list box without clearing it first. Each item shows the scheme name and
        /// keeps the scheme object itself in Tag. Every later edit and the save read their data
        /// from that Tag.
        /// </summary>
        void populateColorSchemes(List<ColorScheme> colors)
        {

            foreach (ColorScheme color in colors)
            {
                ListBoxItem item = new ListBoxItem();
                item.Content = color.name;
                item.Tag = color;
                colorSchemesListBox.Items.Add(item);
            }
            if (colorSchemesListBox.Items.Count > 0)
            {
                // Selecting index 0 fires SelectionChanged, which loads that scheme into the
                // pickers and sample images.
                colorSchemesListBox.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Copies a Settings object into the controls. Several assignments fire change handlers:
        /// text boxes write back into settings and refresh previews, and the aspect checkbox
        /// updates its partner checkbox.
        /// </summary>
        void populateSettings(Settings setting)
        {
            textBoxDefaultAdmission.Text = setting.defaultAdmissionText;
            textBoxDefaultPrice.Text = setting.defaultAdmissionPrice;
            textBoxDefaultSeating.Text = setting.defaultSeatingText;
            textBoxDefaultTheaterAddress.Text = setting.defaultTheaterAddress;
            // Fires textBoxDefaultTheaterLogoImage_TextChanged, which stores the path and shows
            // the logo only if the file exists.
            textBoxDefaultTheaterLogoImage.Text = setting.theaterLogoImagePath;
            textBoxDefaultTheaterName.Text = setting.defaultTheaterName;
            textBoxDefaultVideoText.Text = setting.defaultResolutionText;
            // Fires the video image handler, which looks for the image both as a full path and
            // inside the bundled Resolution logo folder.
            textBoxDefaultVideoImage.Text = setting.defaultResolutionImage;
            textBoxDefaultAudioText.Text = setting.defaultAudioText;
            textBoxDefaultAudioImage.Text = setting.defaultAudioImage;
            // lastTicketNumber is the spinner that saveTheaterInfo reads for the TicketNumber
            // element.
            lastTicketNumber.Value = setting.lastTicketNumber;
            textBoxDefaultSourceText.Text = setting.defaultSourceText;
            textBoxDefaultSourceImage.Text = setting.defaultSourceImage;
            textBoxDefaultLayout.Text = setting.defaultLayout;
            
            // Checking or unchecking fires the handlers that keep checkBoxDontMaintainRatio set to
            // the opposite value.
            checkBoxMaintainRatio.IsChecked = setting.maintainPrintAspect;
            // Kept in a field so the Save button writes it even when the user never picks another
            // default.
            defaultPageLayout = setting.defaultPrintLayout;
            //grid settings
            checkboxShowEditor.IsChecked = setting.showEditor;
            checkboxShowAilignmentGrid.IsChecked = setting.showGrid;
            numericGridSize.Value = setting.gridSpacing;
            numericSnapDistance.Value = setting.snapDistance;
            // These four colours are read from the settings field, not from the setting parameter;
            // the constructor passes that same object. FromRgb drops alpha and gives a fully
            // opaque colour.
            gridColor.SelectedColor = System.Windows.Media.Color.FromRgb(settings.gridcolor.R, settings.gridcolor.G, settings.gridcolor.B);
            identifierColor.SelectedColor = System.Windows.Media.Color.FromRgb(settings.identifiercolor.R, settings.identifiercolor.G, settings.identifiercolor.B);
            snappedIdentifierColor.SelectedColor = System.Windows.Media.Color.FromRgb(settings.snappedcolor.R, settings.snappedcolor.G, settings.snappedcolor.B);
            snapLineColor.SelectedColor = System.Windows.Media.Color.FromRgb(settings.snaplinecolor.R, settings.snaplinecolor.G, settings.snaplinecolor.B);
        }

        /// <summary>
        /// Closes without writing anything. Edits already made to in-memory schemes, layouts and
        /// settings are discarded with the window.
        /// </summary>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
        /// <summary>
        /// Color schemes are rebuilt from the list box items, not from colorSchemes, so deleted
        /// schemes are dropped and renamed ones keep their edits. When a file cannot be written
        /// the window stays open, so the changes are not lost.
        /// </summary>
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            
            // Only schemes still in the list box are saved, in list order.
            List<ColorScheme> colors = new List<ColorScheme>();
            foreach (ListBoxItem item in colorSchemesListBox.Items)
            {
                colors.Add((ColorScheme)item.Tag);
            }
            // Colour schemes are written first.
            bool saved = saveColorSchemes(Path.Combine(docDir, "colors.xml"), colors);
            // saveTheaterInfo comes before "&& saved", so it runs even when the colour save
            // failed, and each failure shows its own message.
            saved = saveTheaterInfo(Path.Combine(docDir, "settings.xml"), settings) && saved;

            // savePageLayouts is evaluated first, so layouts are written even if an earlier save
            // failed. Any failure returns before the association preference is touched.
            if (!savePageLayouts() || !saved)
            {
                return;
            }
            // In WPF, setting DialogResult on a window shown with ShowDialog closes it; Close
            // below then covers the case of a window that was not shown as a dialog.
            DialogResult = true;
            // The association preference is stored only after all three saves have succeeded.
            TicketPrinter.Properties.Settings.Default.setFileAssociation = checkboxAssicateFiles.IsChecked.Value;
            TicketPrinter.Properties.Settings.Default.Save();
            // Unchecking only stores the preference; no registry keys are removed here.
            if (TicketPrinter.Properties.Settings.Default.setFileAssociation)
            {
                SetAssociation();
            }
            Close();
        }
        /// <summary>
        /// Registers the .ticx extension for the current user so that opening a file starts this
        /// program with the file's path.
        /// </summary>
        void SetAssociation()
        {
            // The entry assembly is the executable that was started, and that is the path Explorer
            // must launch.
            string executableLocation = Assembly.GetEntryAssembly().Location;
            try
            {
                // Opened writable so that the UserChoice subkey can be removed. Explorer keeps the
                // user's own choice of program there, and it would take precedence over the class
                // key written below.
                using (Microsoft.Win32.RegistryKey UserChoice = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.ticx", true))
                {
                    // OpenSubKey returns null when Explorer has no entry for .ticx, so this line
                    // throws and the catch below skips the step. The false argument stops
                    // DeleteSubKey from throwing when UserChoice is absent.
                    UserChoice.DeleteSubKey("UserChoice", false);
                    UserChoice.Close();
                }
            }
            catch
            {
                //continue on
            }
            // All keys are written under the current user's Classes key, so no administrator
            // rights are needed. The open command quotes the program's path, which may hold
            // spaces, and passes the clicked file as a quoted "%1" argument.
            Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Classes\BrabeVoTicketMaker", "", "Ticket Layout File");
            // A second named value under the class key, holding the same description as the
            // default value.
            Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Classes\BrabeVoTicketMaker", "TicketLayoutFile", "Ticket Layout File");
            Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Classes\BrabeVoTicketMaker\shell\open\command", "", "\"" + executableLocation + "\" \"%1\"");
            // The executable's own icon is used for .ticx files.
            Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Classes\BrabeVoTicketMaker\DefaultIcon", "", executableLocation + "");
            // Points the extension at the class key above; this is the link Explorer follows to
            // find the open command.
            Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Classes\.ticx", "", "BrabeVoTicketMaker");
            // Inform the OS that a new extension was installed and completed.  
            SHChangeNotify(0x8000000, 0x2000, IntPtr.Zero, IntPtr.Zero);
        }
        /// <summary>
        /// Platform call into shell32 that tells the shell about the change, so Explorer refreshes
        /// associations without a restart.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);


        /// <summary>
        /// Writes each changed layout; one that cannot be written is named in a message and false
        /// is returned.
        /// </summary>
        bool savePageLayouts()
        {
            // Starts true and becomes false on the first failure. The loop still tries every
            // remaining layout.
            bool saved = true;
            foreach (PageLayout layout in layouts)
            {
                // Only layouts flagged by updateSelectedPrintLyout or created by the New button
                // are written; unchanged layouts are skipped. The "&&" means saveToFile is called
                // only for changed layouts.
                if (layout.hasChanged && !layout.saveToFile(layout.filename))
                {
                    MessageBox.Show("The page layout " + layout.Name + " could not be saved.");
                    saved = false;
                }
            }
            return saved;

        }

        /// <summary>
        /// A failure while building or writing the file is shown in a message and false is
        /// returned; the existing file is left untouched.
        /// </summary>
        bool saveColorSchemes(string filename, List<ColorScheme> colors)
        {

            // The whole document is built in memory before Save, so an exception while building
            // leaves colors.xml as it was.
            try
            {
                XmlDocument XMLDoc = new System.Xml.XmlDocument();
                // A single ColorSchemes root, fetched back below so each scheme can be appended
                // under it.
                XMLDoc.AppendChild(XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "ColorSchemes", null));
                XmlNode XMLDescriptor = XMLDoc.SelectSingleNode("ColorSchemes");

                foreach (ColorScheme color in colors)
                {

                    // The element name is written exactly as spelled here, and any reader of
                    // colors.xml must look for that same spelling.
                    System.Xml.XmlNode singleColorScheme = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "ColorSceme", null);

                    System.Xml.XmlNode name;
                    name = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "Name", null);
                    name.InnerText = color.name;
                    singleColorScheme.AppendChild(name);

                    System.Xml.XmlNode primaryGradient1;
                    primaryGradient1 = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "PrimaryGradientColor1", null);
                    // ToHtml gives a colour name for known colours and #RRGGBB otherwise, so
                    // Color.White gives "White" while a picker colour FromArgb(255,255,255) gives
                    // "#FFFFFF". Alpha is not written.
                    primaryGradient1.InnerText = System.Drawing.ColorTranslator.ToHtml(color.primaryGradientColor1);
                    singleColorScheme.AppendChild(primaryGradient1);

                    System.Xml.XmlNode primaryGradient2;
                    primaryGradient2 = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "PrimaryGradientColor2", null);
                    primaryGradient2.InnerText = System.Drawing.ColorTranslator.ToHtml(color.primaryGradientColor2);
                    singleColorScheme.AppendChild(primaryGradient2);

                    System.Xml.XmlNode secondaryGradient1;
                    secondaryGradient1 = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "SecondaryGradientColor1", null);
                    secondaryGradient1.InnerText = System.Drawing.ColorTranslator.ToHtml(color.secondaryGradientColor1);
                    singleColorScheme.AppendChild(secondaryGradient1);

                    System.Xml.XmlNode secondaryGradient2;
                    secondaryGradient2 = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "SecondaryGradientColor2", null);
                    secondaryGradient2.InnerText = System.Drawing.ColorTranslator.ToHtml(color.secondaryGradientColor2);
                    singleColorScheme.AppendChild(secondaryGradient2);

                    System.Xml.XmlNode primaryText;
                    primaryText = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "PrimaryTextColor", null);
                    primaryText.InnerText = System.Drawing.ColorTranslator.ToHtml(color.primaryTextColor);
                    singleColorScheme.AppendChild(primaryText);

                    System.Xml.XmlNode secondaryText;
                    secondaryText = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "SecondaryTextColor", null);
                    secondaryText.InnerText = System.Drawing.ColorTranslator.ToHtml(color.secondaryTextColor);
                    singleColorScheme.AppendChild(secondaryText);

                    System.Xml.XmlNode primaryBoarder;
                    primaryBoarder = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "PrimaryBoarderColor", null);
                    primaryBoarder.InnerText = System.Drawing.ColorTranslator.ToHtml(color.primaryBoarderColor);
                    singleColorScheme.AppendChild(primaryBoarder);

                    System.Xml.XmlNode secondaryBoarder;
                    secondaryBoarder = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "SecondaryBoarderColor", null);
                    secondaryBoarder.InnerText = System.Drawing.ColorTranslator.ToHtml(color.secondaryBoarderColor);
                    singleColorScheme.AppendChild(secondaryBoarder);

                    // Each scheme is appended only after all eight of its colour elements, so the
                    // elements appear in the same order for every scheme.
                    XMLDescriptor.AppendChild(singleColorScheme);
                }

                // Overwrites any existing colors.xml.
                XMLDoc.Save(filename);

            }
            catch (Exception ex)
            {
                MessageBox.Show("The color schemes could not be saved. " + ex.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// A failure, such as an empty spinner or colour picker or a file that cannot be written,
        /// is shown in a message and false is returned.
        /// </summary>
        bool saveTheaterInfo(string filename, Settings setting)
        {

            // Most values are read straight from the controls rather than from settings. Either
            // way the file reflects what is on screen at the moment of saving.
            try
            {
                XmlDocument XMLDoc = new System.Xml.XmlDocument();
                XMLDoc.AppendChild(XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "Settings", null));
                XmlNode XMLDescriptor = XMLDoc.SelectSingleNode("Settings");

                System.Xml.XmlNode DefaultLayout;
                DefaultLayout = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "DefaultLayout", null);
                // The text box is also filled by buttonLayoutBrowse_Click.
                DefaultLayout.InnerText = textBoxDefaultLayout.Text;
                XMLDescriptor.AppendChild(DefaultLayout);

                System.Xml.XmlNode DefaultPrintLayout;
                DefaultPrintLayout = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "DefaultPrintLayout", null);
                // The field is changed by buttonSetDefaultPageLayout_Click.
                DefaultPrintLayout.InnerText = defaultPageLayout;
                XMLDescriptor.AppendChild(DefaultPrintLayout);

                System.Xml.XmlNode LastUsedLayout;
                LastUsedLayout = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "LastUsedLayout", null);
                LastUsedLayout.InnerText = lastUsedLayout;
                XMLDescriptor.AppendChild(LastUsedLayout);

                System.Xml.XmlNode PrinterName;
                PrinterName = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "PrinterName", null);
                // Always written empty; nothing in this window chooses a printer.
                PrinterName.InnerText = "";
                XMLDescriptor.AppendChild(PrinterName);

                System.Xml.XmlNode MaintainPrintAspect;
                MaintainPrintAspect = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "MaintainPrintAspect", null);
                // IsChecked is a nullable bool, so this writes "True" or "False", or an empty
                // string if it is ever null.
                MaintainPrintAspect.InnerText = checkBoxMaintainRatio.IsChecked.ToString();
                XMLDescriptor.AppendChild(MaintainPrintAspect);

                //grid settings
                System.Xml.XmlNode ShowEditor;
                ShowEditor = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "ShowEditor", null);
                // Grid and editor settings follow in the same way, one element per control.
                ShowEditor.InnerText = checkboxShowEditor.IsChecked.ToString();
                XMLDescriptor.AppendChild(ShowEditor);

                System.Xml.XmlNode ShowGrid;
                ShowGrid = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "ShowGrid", null);
                ShowGrid.InnerText = checkboxShowAilignmentGrid.IsChecked.ToString();
                XMLDescriptor.AppendChild(ShowGrid);

                System.Xml.XmlNode GridSpacing;
                GridSpacing = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "GridSpacing", null);
                // Written as the spinner value's own ToString text.
                GridSpacing.InnerText = numericGridSize.Value.ToString();
                XMLDescriptor.AppendChild(GridSpacing);

                System.Xml.XmlNode TicketNumber;
                TicketNumber = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "TicketNumber", null);
                // Value.Value throws when the ticket number spinner is empty. The surrounding
                // catch then reports that the settings file was not saved.
                TicketNumber.InnerText = lastTicketNumber.Value.Value.ToString();
                // Appended only if reading the spinner above did not throw.
                XMLDescriptor.AppendChild(TicketNumber);

                System.Xml.XmlNode TheaterName;
                TheaterName = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "TheaterName", null);
                // Text fields are copied as typed, with no trimming or checks.
                TheaterName.InnerText = textBoxDefaultTheaterName.Text;
                XMLDescriptor.AppendChild(TheaterName);

                System.Xml.XmlNode TheaterAddress;
                TheaterAddress = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "TheaterAddress", null);
                TheaterAddress.InnerText = textBoxDefaultTheaterAddress.Text;
                XMLDescriptor.AppendChild(TheaterAddress);

                System.Xml.XmlNode TheaterLogoImage;
                TheaterLogoImage = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "TheaterLogoImage", null);
                TheaterLogoImage.InnerText = textBoxDefaultTheaterLogoImage.Text;
                XMLDescriptor.AppendChild(TheaterLogoImage);

                System.Xml.XmlNode DefaultAudioFormatImage;
                DefaultAudioFormatImage = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "DefaultAudioFormatImage", null);
                // Stores the text as typed, which may be a full path or a file name in the bundled
                // Audio folder.
                DefaultAudioFormatImage.InnerText = textBoxDefaultAudioImage.Text;
                XMLDescriptor.AppendChild(DefaultAudioFormatImage);

                System.Xml.XmlNode DefaultAudioFormatText;
                DefaultAudioFormatText = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "DefaultAudioFormatText", null);
                DefaultAudioFormatText.InnerText = textBoxDefaultAudioText.Text;
                XMLDescriptor.AppendChild(DefaultAudioFormatText);

                System.Xml.XmlNode DefaultVideoResolutionImage;
                DefaultVideoResolutionImage = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "DefaultVideoResolutionImage", null);
                DefaultVideoResolutionImage.InnerText = textBoxDefaultVideoImage.Text;
                XMLDescriptor.AppendChild(DefaultVideoResolutionImage);

                System.Xml.XmlNode DefaultVideoResolutionText;
                DefaultVideoResolutionText = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "DefaultVideoResolutionText", null);
                DefaultVideoResolutionText.InnerText = textBoxDefaultVideoText.Text;
                XMLDescriptor.AppendChild(DefaultVideoResolutionText);

                System.Xml.XmlNode DefaultSourceImage;
                DefaultSourceImage = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "DefaultSourceImage", null);
                DefaultSourceImage.InnerText = textBoxDefaultSourceImage.Text;
                XMLDescriptor.AppendChild(DefaultSourceImage);

                System.Xml.XmlNode DefaultSourceText;
                DefaultSourceText = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "DefaultSourceText", null);
                DefaultSourceText.InnerText = textBoxDefaultSourceText.Text;
                XMLDescriptor.AppendChild(DefaultSourceText);

                System.Xml.XmlNode StandardAdmissionPrice;
                StandardAdmissionPrice = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "StandardAdmissionPrice", null);
                // The price is kept as free text, not as a number.
                StandardAdmissionPrice.InnerText = textBoxDefaultPrice.Text;
                XMLDescriptor.AppendChild(StandardAdmissionPrice);

                System.Xml.XmlNode StandardAdmission;
                StandardAdmission = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "StandardAdmission", null);
                StandardAdmission.InnerText = textBoxDefaultAdmission.Text;
                XMLDescriptor.AppendChild(StandardAdmission);

                System.Xml.XmlNode StandardSeating;
                StandardSeating = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "StandardSeating", null);
                StandardSeating.InnerText = textBoxDefaultSeating.Text;
                XMLDescriptor.AppendChild(StandardSeating);

                System.Xml.XmlNode GridColor;
                GridColor = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "GridColor", null);
                // SelectedColor is a nullable colour, so .Value throws when a picker has no colour
                // and the catch reports the failure. Only RGB is kept, so R=G=B=200 is written as
                // "#C8C8C8".
                System.Drawing.Color color = System.Drawing.Color.FromArgb(gridColor.SelectedColor.Value.R, gridColor.SelectedColor.Value.G, gridColor.SelectedColor.Value.B);
                GridColor.InnerText = System.Drawing.ColorTranslator.ToHtml(color);
                XMLDescriptor.AppendChild(GridColor);

                System.Xml.XmlNode SnappedColor;
                SnappedColor = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "SnappedColor", null);
                // Same conversion for the snapped identifier colour.
                System.Drawing.Color color2 = System.Drawing.Color.FromArgb(snappedIdentifierColor.SelectedColor.Value.R, snappedIdentifierColor.SelectedColor.Value.G, snappedIdentifierColor.SelectedColor.Value.B);
                SnappedColor.InnerText = System.Drawing.ColorTranslator.ToHtml(color2);
                XMLDescriptor.AppendChild(SnappedColor);

                System.Xml.XmlNode SnapLineColor;
                SnapLineColor = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "SnapLineColor", null);
                // Same conversion for the snap line colour.
                System.Drawing.Color color1 = System.Drawing.Color.FromArgb(snapLineColor.SelectedColor.Value.R, snapLineColor.SelectedColor.Value.G, snapLineColor.SelectedColor.Value.B);
                SnapLineColor.InnerText = System.Drawing.ColorTranslator.ToHtml(color1);
                XMLDescriptor.AppendChild(SnapLineColor);

                System.Xml.XmlNode IdentifierColor;
                IdentifierColor = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "IdentifierColor", null);
                // Same conversion for the identifier colour.
                System.Drawing.Color color3 = System.Drawing.Color.FromArgb(identifierColor.SelectedColor.Value.R, identifierColor.SelectedColor.Value.G, identifierColor.SelectedColor.Value.B);
                IdentifierColor.InnerText = System.Drawing.ColorTranslator.ToHtml(color3);
                XMLDescriptor.AppendChild(IdentifierColor);
                
                System.Xml.XmlNode SnapDistance;
                SnapDistance = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "SnapDistance", null);
                // Written last, after the four colours.
                SnapDistance.InnerText = numericSnapDistance.Value.ToString();
                XMLDescriptor.AppendChild(SnapDistance);

                // Overwrites settings.xml. A failure here is caught like any other and reported by
                // the message below.
                XMLDoc.Save(filename);
            }
            catch (Exception ex)
            {
                MessageBox.Show("The settings could not be saved. " + ex.Message);
                return false;
            }
            return true;

        }
        /// <summary>
        /// Writes only the ticket number, under a Settings root. Any failure, including an empty
        /// spinner, is ignored and shows no message.
        /// </summary>
        void saveTicketNumber(string filename)
        {

            try
            {
                XmlDocument XMLDoc = new System.Xml.XmlDocument();
                XMLDoc.AppendChild(XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "Settings", null));
                XmlNode XMLDescriptor = XMLDoc.SelectSingleNode("Settings");

                System.Xml.XmlNode TicketNumber;
                TicketNumber = XMLDoc.CreateNode(System.Xml.XmlNodeType.Element, "TicketNumber", null);
                TicketNumber.InnerText = lastTicketNumber.Value.Value.ToString();
                XMLDescriptor.AppendChild(TicketNumber);

                XMLDoc.Save(filename);
            }
            catch
            {
            }

        }

        /// <summary>
        /// SelectedItem is null while items are removed or the list is cleared; the details are
        /// loaded only when a scheme is selected.
        /// </summary>
        private void colorSchemesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (colorSchemesListBox.SelectedItem != null)
            {
                populateColorDetails((ColorScheme)((ListBoxItem)colorSchemesListBox.SelectedItem).Tag);
            }
        }
        /// <summary>
        /// Fills the eight pickers, both samples and the name box from one scheme. When a picker's
        /// value changes, its SelectedColorChanged handler writes the colour back into this same
        /// scheme with alpha dropped. After that, a known colour such as White is saved as
        /// "#FFFFFF" rather than "White".
        /// </summary>
        void populateColorDetails(ColorScheme colorscheme)
        {

            primaryTextColor.SelectedColor = System.Windows.Media.Color.FromRgb(colorscheme.primaryTextColor.R, colorscheme.primaryTextColor.G, colorscheme.primaryTextColor.B);
            secondaryTextColor.SelectedColor = System.Windows.Media.Color.FromRgb(colorscheme.secondaryTextColor.R, colorscheme.secondaryTextColor.G, colorscheme.secondaryTextColor.B);
            primaryBoarderColor.SelectedColor = System.Windows.Media.Color.FromRgb(colorscheme.primaryBoarderColor.R, colorscheme.primaryBoarderColor.G, colorscheme.primaryBoarderColor.B);
            secondaryBoarderColor.SelectedColor = System.Windows.Media.Color.FromRgb(colorscheme.secondaryBoarderColor.R, colorscheme.secondaryBoarderColor.G, colorscheme.secondaryBoarderColor.B);
            primaryGradient1.SelectedColor = System.Windows.Media.Color.FromRgb(colorscheme.primaryGradientColor1.R, colorscheme.primaryGradientColor1.G, colorscheme.primaryGradientColor1.B);
            primaryGradient2.SelectedColor = System.Windows.Media.Color.FromRgb(colorscheme.primaryGradientColor2.R, colorscheme.primaryGradientColor2.G, colorscheme.primaryGradientColor2.B);
            secondaryGradient1.SelectedColor = System.Windows.Media.Color.FromRgb(colorscheme.secondaryGradientColor1.R, colorscheme.secondaryGradientColor1.G, colorscheme.secondaryGradientColor1.B);
            secondaryGradient2.SelectedColor = System.Windows.Media.Color.FromRgb(colorscheme.secondaryGradientColor2.R, colorscheme.secondaryGradientColor2.G, colorscheme.secondaryGradientColor2.B);

            // The samples are redrawn here because a picker whose colour did not change raises no
            // event and redraws nothing.
            primarySampleImage.Source = BitmapToImageSource(makePriarySample(colorscheme));
            secondarySampleImage.Source = BitmapToImageSource(makeSecondarySample(colorscheme));
            // Fires colorSchemeNameTextBox_TextChanged, which writes the same name back to the
            // scheme and its list item.
            colorSchemeNameTextBox.Text = colorscheme.name;
        }
        /// <summary>
        /// Renders a 100x100 sample from the primary colours. It is a one-element layout filling
        /// the whole ticket with a 5-thick border on all four sides, the two-colour gradient and
        /// the text "Sample", with both transparencies set to 1. TicketGenerator.createTicket draws
        /// it.
        /// </summary>
        System.Drawing.Bitmap makePriarySample(ColorScheme color)
        {
            System.Drawing.Bitmap im = new System.Drawing.Bitmap(100, 100);
            TicketLayout layout = new TicketLayout();
            layout.height = 100;
            layout.width = 100;
            TicketElement element = new TicketElement("Sample");
            element.height = 100;
            element.width = 100;
            element.boarderColor = color.primaryBoarderColor;
            element.boarderSides = new List<string>();
            element.boarderSides.Add("Top");
            element.boarderSides.Add("Left");
            element.boarderSides.Add("Right");
            element.boarderSides.Add("Bottom");
            element.boarderThickness = 5;
            element.gradientColor1 = color.primaryGradientColor1;
            element.gradientColor2 = color.primaryGradientColor2;
            element.gradientTransparency = 1;
            element.textColor = color.primaryTextColor;
            element.textTransparency = 1;
            element.textString = "Sample";
            layout.elements.Add(element);
            // The result of createTicket is cast to Bitmap for BitmapToImageSource.
            return (System.Drawing.Bitmap)TicketGenerator.createTicket(layout, 1, new List<int>());
        }
        /// <summary>
        /// Same as makePriarySample, built from the secondary border, gradient and text colours.
        /// </summary>
        System.Drawing.Bitmap makeSecondarySample(ColorScheme color)
        {
            System.Drawing.Bitmap im = new System.Drawing.Bitmap(100, 100);
            TicketLayout layout = new TicketLayout();
            layout.height = 100;
            layout.width = 100;
            TicketElement element = new TicketElement("Sample");
            element.height = 100;
            element.width = 100;
            element.boarderColor = color.secondaryBoarderColor;
            element.boarderSides = new List<string>();
            element.boarderSides.Add("Top");
            element.boarderSides.Add("Left");
            element.boarderSides.Add("Right");
            element.boarderSides.Add("Bottom");
            element.boarderThickness = 5;
            element.gradientColor1 = color.secondaryGradientColor1;
            element.gradientColor2 = color.secondaryGradientColor2;
            element.gradientTransparency = 1;
            element.textColor = color.secondaryTextColor;
            element.textTransparency = 1;
            element.textString = "Sample";
            layout.elements.Add(element);
            return (System.Drawing.Bitmap)TicketGenerator.createTicket(layout, 1, new List<int>());
        }

        /// <summary>
        /// Removes the selected scheme only while at least two exist, so one always remains.
        /// Selecting index 0 afterwards reloads the pickers with the first scheme.
        /// </summary>
        void deleteColorScheme(ColorScheme colors)
        {
            if (colorSchemesListBox.Items.Count > 1)
            {
                colorSchemesListBox.Items.Remove(colorSchemesListBox.SelectedItem);
                colorSchemesListBox.SelectedIndex = 0;
            }
            else
            {
                // Shown when only one scheme is left; nothing is removed.
                MessageBox.Show("You should have at least one color scheme.");
            }
        }

        /// <summary>
        /// Creates a scheme with the same starting colours as the default one and adds it to both
        /// colorSchemes and the list box. It is not selected, so the pickers keep showing the
        /// current scheme.
        /// </summary>
        void addNewColorScheme()
        {
            ColorScheme d = new ColorScheme(Guid.Empty.ToString(), "New Color Scheme", System.Drawing.Color.White, System.Drawing.Color.LightGray, System.Drawing.Color.Blue, System.Drawing.Color.DarkBlue, System.Drawing.Color.Blue, System.Drawing.Color.Blue, System.Drawing.Color.LightGray, System.Drawing.Color.LightGray);

            colorSchemes.Add(d);
            ListBoxItem item = new ListBoxItem();
            item.Content = d.name;
            item.Tag = d;
            colorSchemesListBox.Items.Add(item);
        }
        /// <summary>
        /// Converts a System.Drawing bitmap into a WPF BitmapImage by re-encoding it as PNG in
        /// memory. A null bitmap gives a BitmapImage that was never initialised.
        /// </summary>
        System.Windows.Media.Imaging.BitmapImage BitmapToImageSource(System.Drawing.Bitmap bitmap)
        {

            System.Windows.Media.Imaging.BitmapImage image = new System.Windows.Media.Imaging.BitmapImage();
            if (bitmap != null)
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    bitmap.Save(memory, ImageFormat.Png);
                    // Save leaves the stream at its end; it has to be rewound or the decoder would
                    // read nothing.
                    memory.Position = 0;
                    image.BeginInit();
                    image.StreamSource = memory;
                    // OnLoad decodes the whole stream during EndInit. This is what allows the
                    // using block to dispose the stream straight after.
                    image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    image.EndInit();
                }
            }
            return image;
        }

        private void deleteColorSchemeButton_Click(object sender, RoutedEventArgs e)
        {
            // deleteColorScheme works on the list box's selected item.
            deleteColorScheme(null);
        }

        private void newColorSchemeButton_Click(object sender, RoutedEventArgs e)
        {
            addNewColorScheme();
        }

        /// <summary>
        /// Copies the picker's RGB into the selected scheme's first primary gradient colour, then
        /// redraws the primary sample. Nothing happens while no scheme is selected.
        /// </summary>
        private void primaryGradient1_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {


            if (colorSchemesListBox.SelectedItem != null)
            {
                ((ColorScheme)((ListBoxItem)colorSchemesListBox.SelectedItem).Tag).primaryGradientColor1 =
                    System.Drawing.Color.FromArgb(primaryGradient1.SelectedColor.Value.R, primaryGradient1.SelectedColor.Value.G, primaryGradient1.SelectedColor.Value.B);
                primarySampleImage.Source = BitmapToImageSource(makePriarySample((ColorScheme)((ListBoxItem)colorSchemesListBox.SelectedItem).Tag));
                // Passes this picker's recent-colour list on so that all eight scheme pickers show
                // the same history.
                updateRecentlyUsedColors(primaryGradient1.RecentColors);
            }

        }

        /// <summary>
        /// Same as the handler above, for the second primary gradient colour.
        /// </summary>
        private void primaryGradient2_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {

            if (colorSchemesListBox.SelectedItem != null)
            {
                ((ColorScheme)((ListBoxItem)colorSchemesListBox.SelectedItem).Tag).primaryGradientColor2 =
                    System.Drawing.Color.FromArgb(primaryGradient2.SelectedColor.Value.R, primaryGradient2.SelectedColor.Value.G, primaryGradient2.SelectedColor.Value.B);
                primarySampleImage.Source = BitmapToImageSource(makePriarySample((ColorScheme)((ListBoxItem)colorSchemesListBox.SelectedItem).Tag));
                updateRecentlyUsedColors(primaryGradient2.RecentColors);
            }
        }

        /// <summary>
        /// Same pattern for the primary text colour.
        /// </summary>
        private void primaryTextColor_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {

            if (colorSchemesListBox.SelectedItem != null)
            {
                ((ColorScheme)((ListBoxItem)colorSchemesListBox.SelectedItem).Tag).primaryTextColor =
                    System.Drawing.Color.FromArgb(primaryTextColor.SelectedColor.Value.R, primaryTextColor.SelectedColor.Value.G, primaryTextColor.SelectedColor.Value.B);
                primarySampleImage.Source = BitmapToImageSource(makePriarySample((ColorScheme)((ListBoxItem)colorSchemesListBox.SelectedItem).Tag));
                updateRecentlyUsedColors(primaryTextColor.RecentColors);
            }
        }

        /// <summary>
        /// Same pattern for the primary border colour.
        /// </summary>
        private void primaryBoarderColor_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {

            if (colorSchemesListBox.SelectedItem != null)
            {
                ((ColorScheme)((ListBoxItem)colorSchemesListBox.SelectedItem).Tag).primaryBoarderColor =
                    System.Drawing.Color.FromArgb(primaryBoarderColor.SelectedColor.Value.R, primaryBoarderColor.SelectedColor.Value.G, primaryBoarderColor.SelectedColor.Value.B);
                primarySampleImage.Source = BitmapToImageSource(makePriarySample((ColorScheme)((ListBoxItem)colorSchemesListBox.SelectedItem).Tag));
                updateRecentlyUsedColors(primaryBoarderColor.RecentColors);
            }
        }

        /// <summary>
        /// Same pattern for the second secondary gradient colour, redrawing the secondary sample
        /// instead.
        /// </summary>
        private void secondaryGradient2_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {

            if (colorSchemesListBox.SelectedItem != null)
            {
                ((ColorScheme)((ListBoxItem)colorSchemesListBox.SelectedItem).Tag).secondaryGradientColor2 =
                    System.Drawing.Color.FromArgb(secondaryGradient2.SelectedColor.Value.R, secondaryGradient2.SelectedColor.Value.G, secondaryGradient2.SelectedColor.Value.B);
                secondarySampleImage.Source = BitmapToImageSource(makeSecondarySample((ColorScheme)((ListBoxItem)colorSchemesListBox.SelectedItem).Tag));
                updateRecentlyUsedColors(secondaryGradient2.RecentColors);
            }
        }

        /// <summary>
        /// Same pattern for the first secondary gradient colour.
        /// </summary>
        private void secondaryGradient1_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {

            if (colorSchemesListBox.SelectedItem != null)
            {
                ((ColorScheme)((ListBoxItem)colorSchemesListBox.SelectedItem).Tag).secondaryGradientColor1 =
                    System.Drawing.Color.FromArgb(secondaryGradient1.SelectedColor.Value.R, secondaryGradient1.SelectedColor.Value.G, secondaryGradient1.SelectedColor.Value.B);
                secondarySampleImage.Source = BitmapToImageSource(makeSecondarySample((ColorScheme)((ListBoxItem)colorSchemesListBox.SelectedItem).Tag));
                updateRecentlyUsedColors(secondaryGradient1.RecentColors);
            }
        }

        /// <summary>
        /// Same pattern for the secondary text colour.
        /// </summary>
        private void secondaryTextColor_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {

            if (colorSchemesListBox.SelectedItem != null)
            {
                ((ColorScheme)((ListBoxItem)colorSchemesListBox.SelectedItem).Tag).secondaryTextColor =
                    System.Drawing.Color.FromArgb(secondaryTextColor.SelectedColor.Value.R, secondaryTextColor.SelectedColor.Value.G, secondaryTextColor.SelectedColor.Value.B);
                secondarySampleImage.Source = BitmapToImageSource(makeSecondarySample((ColorScheme)((ListBoxItem)colorSchemesListBox.SelectedItem).Tag));
                updateRecentlyUsedColors(secondaryTextColor.RecentColors);
            }
        }

        /// <summary>
        /// Same pattern for the secondary border colour.
        /// </summary>
        private void secondaryBoarderColor_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {

            if (colorSchemesListBox.SelectedItem != null)
            {
                ((ColorScheme)((ListBoxItem)colorSchemesListBox.SelectedItem).Tag).secondaryBoarderColor =
                    System.Drawing.Color.FromArgb(secondaryBoarderColor.SelectedColor.Value.R, secondaryBoarderColor.SelectedColor.Value.G, secondaryBoarderColor.SelectedColor.Value.B);
                secondarySampleImage.Source = BitmapToImageSource(makeSecondarySample((ColorScheme)((ListBoxItem)colorSchemesListBox.SelectedItem).Tag));
                updateRecentlyUsedColors(secondaryBoarderColor.RecentColors);
            }
        }

        /// <summary>
        /// Assigns one collection instance to all eight scheme pickers, so after the first call
        /// they share it and a colour added by any of them appears in all. The four grid colour
        /// pickers are not included.
        /// </summary>
        private void updateRecentlyUsedColors(System.Collections.ObjectModel.ObservableCollection<Xceed.Wpf.Toolkit.ColorItem> recent)
        {
            secondaryBoarderColor.RecentColors = recent;
            primaryBoarderColor.RecentColors = recent;
            secondaryTextColor.RecentColors = recent;
            primaryTextColor.RecentColors = recent;
            secondaryGradient1.RecentColors = recent;
            primaryGradient1.RecentColors = recent;
            secondaryGradient2.RecentColors = recent;
            primaryGradient2.RecentColors = recent;
           


        }

        /// <summary>
        /// Keeps the scheme's name and its list label in step with the box. Loading a scheme sets
        /// this box too, which writes the same name back.
        /// </summary>
        private void colorSchemeNameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (colorSchemesListBox.SelectedItem != null)
            {
                ((ColorScheme)((ListBoxItem)colorSchemesListBox.SelectedItem).Tag).name =colorSchemeNameTextBox.Text;
                ((ListBoxItem)colorSchemesListBox.SelectedItem).Content = colorSchemeNameTextBox.Text;
            }
        }

        /// <summary>
        /// Starts the file dialog in the bundled Source logo folder. If the user cancels, an empty
        /// name comes back and the text box is left as it was.
        /// </summary>
        private void buttonSourceBrowse_Click(object sender, RoutedEventArgs e)
        {
            string initialDirectory = Path.Combine(new string[] { Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Images", "Themes","Default", "Logos", "Source" });
            string filename = browseForImageFile(initialDirectory);
            if (!String.IsNullOrEmpty(filename))
            {
                textBoxDefaultSourceImage.Text = filename;
            }
        }

        private void buttonVideoBrowse_Click(object sender, RoutedEventArgs e)
        {
            // Same as above, starting in the bundled Resolution logo folder.
            string initialDirectory = Path.Combine(new string[] { Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Images", "Themes", "Default", "Logos", "Resolution" });
            string filename = browseForImageFile(initialDirectory);
            if (!String.IsNullOrEmpty(filename))
            {
                textBoxDefaultVideoImage.Text = filename;
            }
        }

        private void buttonAudioBrowse_Click(object sender, RoutedEventArgs e)
        {
            // Same as above, starting in the bundled Audio logo folder.
            string initialDirectory = Path.Combine(new string[] { Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Images", "Themes", "Default", "Logos", "Audio" });
            string filename = browseForImageFile(initialDirectory);
            if (!String.IsNullOrEmpty(filename))
            {
                textBoxDefaultAudioImage.Text = filename;
            }
        }

        private void buttonTheaterBrowse_Click(object sender, RoutedEventArgs e)
        {
            
            // The theatre logo has no bundled folder, so the dialog starts in the user's documents
            // folder.
            string filename = browseForImageFile(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            if (!String.IsNullOrEmpty(filename))
            {
                textBoxDefaultTheaterLogoImage.Text = filename;
            }
        }
        /// <summary>
        /// Shows a Windows Forms open dialog limited to jpg, jpeg, png and bmp files that exist. It
        /// returns the chosen path, or an empty string when the dialog is not confirmed with OK.
        /// </summary>
        string browseForImageFile(string initialDirectory)
        {
            
            string filename = "";
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.FileName = "";
            dialog.Filter = "Image Files (*.jpg,*.jpeg,*.png,*.bmp)|*.jpg;*.jpeg;*.png;*.bmp";
            dialog.CheckFileExists = true;
            // An empty or missing start folder falls back to the user's documents folder.
            if (initialDirectory.Length > 0 && System.IO.Directory.Exists(initialDirectory))
            {
                dialog.InitialDirectory = initialDirectory;
            }
            else
            {
                dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            if (System.Windows.Forms.DialogResult.OK == result)
            {
                filename = dialog.FileName;
            }
            return filename;
        }

        /// <summary>
        /// A 1x1 placeholder bitmap is returned when the file does not exist, so callers always get
        /// an image. A file is copied and closed at once, so it is not kept locked.
        /// </summary>
        System.Drawing.Image getImage(string filename)
        {
            // Placeholder returned when no file exists; see the summary above.
            System.Drawing.Image i = new System.Drawing.Bitmap(1, 1);
            if (File.Exists(filename))
            {
                // The placeholder is disposed before it is replaced, so it is not left waiting for
                // finalisation.
                i.Dispose();
                using (System.Drawing.Image file = System.Drawing.Image.FromFile(filename))
                {
                    i = new System.Drawing.Bitmap(file);
                }
            }
            return i;
        }

        /// <summary>
        /// Stores the typed path in settings at once and shows a preview only for an existing file;
        /// any other text clears the preview. The preview is loaded through getImage, so the file
        /// is not kept open.
        /// </summary>
        private void textBoxDefaultTheaterLogoImage_TextChanged(object sender, TextChangedEventArgs e)
        {
            settings.theaterLogoImagePath = textBoxDefaultTheaterLogoImage.Text;
            if (File.Exists(textBoxDefaultTheaterLogoImage.Text))
            {
                theaterLogoPreview.Source = BitmapToImageSource((System.Drawing.Bitmap)(getImage(textBoxDefaultTheaterLogoImage.Text)));
            }
            else
            {
                theaterLogoPreview.Source = null;
            }
        }

        private void textBoxDefaultAudioImage_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The text is tried first as a full path and then as a file name inside the bundled
            // Audio logo folder. This lets settings store either form. Text that cannot be part of
            // a path, such as a pasted path in quotes, is not looked for in the folder.
            string audio = Path.Combine(new string[] { Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Images", "Themes", "Default", "Logos", "Audio", textBoxDefaultAudioImage.Text.IndexOfAny(Path.GetInvalidPathChars()) < 0 ? textBoxDefaultAudioImage.Text : "" });
            // The text is stored as typed, not as the path that was resolved. A bare name such as
            // "x.png" is first checked against the process's current directory, then inside the
            // Audio folder. A rooted path makes Path.Combine return that path alone, so both
            // checks test the same file. Empty text resolves to the folder itself, which
            // File.Exists rejects, so the preview is cleared.
            settings.defaultAudioImage = textBoxDefaultAudioImage.Text;
            if (File.Exists(textBoxDefaultAudioImage.Text))
            {
                audioImagePreview.Source = BitmapToImageSource((System.Drawing.Bitmap)(getImage(textBoxDefaultAudioImage.Text)));
            }
            else if(File.Exists(audio))
            {
                audioImagePreview.Source = BitmapToImageSource((System.Drawing.Bitmap)(getImage(audio)));
            }
            else
            {
                audioImagePreview.Source = null;
            }
        }

        private void textBoxDefaultVideoImage_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same two-step lookup as the audio image, using the bundled Resolution folder.
            string video = Path.Combine(new string[] { Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Images", "Themes", "Default", "Logos", "Resolution", textBoxDefaultVideoImage.Text.IndexOfAny(Path.GetInvalidPathChars()) < 0 ? textBoxDefaultVideoImage.Text : "" });
            settings.defaultResolutionImage = textBoxDefaultVideoImage.Text;
            if (File.Exists(textBoxDefaultVideoImage.Text))
            {
                videoImagePreview.Source = BitmapToImageSource((System.Drawing.Bitmap)(getImage(textBoxDefaultVideoImage.Text)));
            }
            else if(File.Exists(video))
            {
                videoImagePreview.Source = BitmapToImageSource((System.Drawing.Bitmap)(getImage(video)));
            }
            else
            {
                videoImagePreview.Source = null;
            }
        }

        private void textBoxDefaultSourceImage_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same two-step lookup, using the bundled Source folder.
            string source = Path.Combine(new string[] { Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Images", "Themes", "Default", "Logos", "Source", textBoxDefaultSourceImage.Text.IndexOfAny(Path.GetInvalidPathChars()) < 0 ? textBoxDefaultSourceImage.Text : "" });

            settings.defaultSourceImage = textBoxDefaultSourceImage.Text;
            if (File.Exists(textBoxDefaultSourceImage.Text))
            {
                sourceImagePreview.Source = BitmapToImageSource((System.Drawing.Bitmap)(getImage(textBoxDefaultSourceImage.Text)));
            }
            else if(File.Exists(source))
            {
                sourceImagePreview.Source = BitmapToImageSource((System.Drawing.Bitmap)(getImage(source)));
            }   
            else
            {
                sourceImagePreview.Source = null;
            }
        }

        /// <summary>
        /// Lets the user pick a .ticx layout file, starting in the documents folder. The choice is
        /// written to settings and to the text box, and it is the text box value that
        /// saveTheaterInfo saves. If the user cancels, both stay unchanged.
        /// </summary>
        private void buttonLayoutBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            string filename = "";
            dialog.FileName = "";
            dialog.Filter = "Ticket Layout File (*.ticx)|*.ticx";
            dialog.CheckFileExists = true;
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            if (System.Windows.Forms.DialogResult.OK == result)
            {
                filename = dialog.FileName;
                settings.defaultLayout = filename;
                textBoxDefaultLayout.Text = filename;
            }
        }

        /// <summary>
        /// This checkbox and checkBoxDontMaintainRatio always hold opposite values. Checking this
        /// one sets the other to false. That fires its Unchecked handler, which sets this one to
        /// true. Because this one is already true, no further event fires and the chain stops.
        /// </summary>
        private void checkBoxMaintainRatio_Checked(object sender, RoutedEventArgs e)
        {
            settings.maintainPrintAspect = true;
            checkBoxDontMaintainRatio.IsChecked = false;
        }

        /// <summary>
        /// Mirror of the handler above: the other checkbox becomes true, and its Checked handler
        /// sets this one to false, which it already is.
        /// </summary>
        private void checkBoxMaintainRatio_Unchecked(object sender, RoutedEventArgs e)
        {
            settings.maintainPrintAspect = false;
            checkBoxDontMaintainRatio.IsChecked = true;
        }

        /// <summary>
        /// Only flips the partner checkbox; settings.maintainPrintAspect is set by the partner's
        /// own handlers.
        /// </summary>
        private void checkBoxDontMaintainRatio_Unchecked(object sender, RoutedEventArgs e)
        {
            checkBoxMaintainRatio.IsChecked = true;
        }

        /// <summary>
        /// Same, in the other direction.
        /// </summary>
        private void checkBoxDontMaintainRatio_Checked(object sender, RoutedEventArgs e)
        {
            checkBoxMaintainRatio.IsChecked = false;
        }

        /// <summary>
        /// Selection becomes null while populatePrintLayouts clears and rebuilds the list, so the
        /// details are loaded only for a real layout.
        /// </summary>
        private void pageLayoutListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(pageLayoutListBox.SelectedItem != null)
            {
                populatePrintLayoutDetails(((Img)pageLayoutListBox.SelectedItem).layout);
            }
        }

        /// <summary>
        /// Copies one layout into the detail controls while printLayoutDetailsLoaded is false, so
        /// the change handlers fired by each assignment do not write anything back. A read-only
        /// layout gets the whole detail panel and the delete button disabled.
        /// </summary>
        void populatePrintLayoutDetails(PageLayout p)
        {
            printLayoutDetailsLoaded = false;
            if (p.readOnly)
            {
                layoutDetails.IsEnabled = false;
                DeletePageLayoutButton.IsEnabled = false;
            }
            else
            {
                layoutDetails.IsEnabled = true;
                DeletePageLayoutButton.IsEnabled = true;
            }
            selectedPrintName.Text = p.Name;

            // Layout values are floats; the spinners take decimals.
            numericPrintMarginLeft.Value = Convert.ToDecimal(p.LeftMargin);
            numericPrintMarginRight.Value = Convert.ToDecimal(p.RightMargin);
            numericPrintMarginTop.Value = Convert.ToDecimal(p.TopMargin);
            numericPrintMarginBottom.Value = Convert.ToDecimal(p.BottomMargin);

            numericPrintTicketHeight.Value = Convert.ToDecimal(p.TicketHeight);
            numericPrintTicketWidth.Value = Convert.ToDecimal(p.TicketWidth);

            numericPrintPageWidth.Value = Convert.ToDecimal(p.PageWidth);
            numericPrintPageHeight.Value = Convert.ToDecimal(p.PageHeight);

            // Rows and Columns hold the start offset of each row and column, so their counts are
            // the grid size.
            numericPrintRowCount.Value = p.Rows.Count;
            numericPrintColumnCount.Value = p.Columns.Count;

            // The gap is read from the first two offsets: Rows [0, 2.5, 5] gives 2.5. With one row
            // the gap falls back to TicketHeight, so a later rebuild with more rows places them
            // one ticket height apart.
            if(p.Rows.Count > 1)
            {
                numericPrintRowSeperation.Value = Convert.ToDecimal(p.Rows[1]- p.Rows[0]);
            }
            else
            {
                numericPrintRowSeperation.Value = Convert.ToDecimal(p.TicketHeight);
            }
            // Same rule for columns, falling back to TicketWidth.
            if (p.Columns.Count > 1)
            {
                numericPrintColumnSeperation.Value = Convert.ToDecimal(p.Columns[1] - p.Columns[0]);
            }
            else
            {
                numericPrintColumnSeperation.Value = Convert.ToDecimal(p.TicketWidth);
            }
          
            // Only these two orientations are mapped to the combo box; any other value leaves its
            // selection as it was.
            switch (p.Orientation)
            {
                case System.Drawing.RotateFlipType.RotateNoneFlipNone:
                    {
                        comboBoxPrintOrientation.SelectedIndex = 0;
                        break;
                    }
                case System.Drawing.RotateFlipType.Rotate90FlipNone:
                    {
                        comboBoxPrintOrientation.SelectedIndex = 1;
                        break;
                    }
            }
            // Redraws the detail preview for the layout being loaded.
            imagePrintPreview.Source = BitmapToImageSource((System.Drawing.Bitmap)p.getPreviewImage(null , 110, true, settings,-1));
            // From here on, control changes are written into the selected layout.
            printLayoutDetailsLoaded = true;
        }

        /// <summary>
        /// Writes every detail control back into the selected layout and marks it changed. Rows and
        /// Columns are rebuilt as evenly spaced offsets that start at 0. Any exception, such as no
        /// selection or an empty spinner, is swallowed. In that case the fields already written
        /// keep their new values and hasChanged is not set.
        /// </summary>
        void updateSelectedPrintLyout()
        {
            if (printLayoutDetailsLoaded)
            {
                try
                {
                    ((Img)pageLayoutListBox.SelectedItem).layout.Name = selectedPrintName.Text;

                    ((Img)pageLayoutListBox.SelectedItem).layout.LeftMargin = (float)numericPrintMarginLeft.Value;
                    ((Img)pageLayoutListBox.SelectedItem).layout.RightMargin = (float)numericPrintMarginRight.Value;
                    ((Img)pageLayoutListBox.SelectedItem).layout.TopMargin = (float)numericPrintMarginTop.Value;
                    ((Img)pageLayoutListBox.SelectedItem).layout.BottomMargin = (float)numericPrintMarginBottom.Value;

                    ((Img)pageLayoutListBox.SelectedItem).layout.PageHeight = (float)numericPrintPageHeight.Value;
                    ((Img)pageLayoutListBox.SelectedItem).layout.PageWidth = (float)numericPrintPageWidth.Value;

                    ((Img)pageLayoutListBox.SelectedItem).layout.TicketHeight = (float)numericPrintTicketHeight.Value;
                    ((Img)pageLayoutListBox.SelectedItem).layout.TicketWidth = (float)numericPrintTicketWidth.Value;

                    // Index 0 and 1 map to the two orientations; any other index, such as -1 for
                    // no selection, keeps the current orientation.
                    switch (comboBoxPrintOrientation.SelectedIndex)
                    {
                        case 0:
                            ((Img)pageLayoutListBox.SelectedItem).layout.Orientation = System.Drawing.RotateFlipType.RotateNoneFlipNone;
                            break;
                        case 1:
                            ((Img)pageLayoutListBox.SelectedItem).layout.Orientation = System.Drawing.RotateFlipType.Rotate90FlipNone;
                            break;
                    }
                    ((Img)pageLayoutListBox.SelectedItem).layout.Rows.Clear();
                    ((Img)pageLayoutListBox.SelectedItem).layout.Columns.Clear();
                    

                    // Example: 3 rows with a 2.5 gap gives Rows [0, 2.5, 5]; 1 column gives
                    // Columns [0]. A count of 0 leaves the list empty.
                    float x = 0;
                    float y = 0;
                    int rows = (int)numericPrintRowCount.Value;
                    float rowSep = (float)numericPrintRowSeperation.Value;
                    int columns = (int)numericPrintColumnCount.Value;
                    float colSep = (float)numericPrintColumnSeperation.Value;
                    for (int i = 0; i < rows; i++)
                    {
                        ((Img)pageLayoutListBox.SelectedItem).layout.Rows.Add(y);
                        y = y + rowSep;
                    }
                    for (int i = 0; i < columns; i++)
                    {
                        ((Img)pageLayoutListBox.SelectedItem).layout.Columns.Add(x);
                        x = x + colSep;
                    }

                    ((Img)pageLayoutListBox.SelectedItem).layout.hasChanged = true;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Writes the form back into the layout, then redraws the preview so it shows the new
        /// values.
        /// </summary>
        private void numericPrintPageHeight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            updateSelectedPrintLyout();
            if (pageLayoutListBox.SelectedItem != null)
            {
                imagePrintPreview.Source = BitmapToImageSource((System.Drawing.Bitmap)((Img)pageLayoutListBox.SelectedItem).layout.getPreviewImage(null, 110, true, settings, -1));
            }
        }

        /// <summary>
        /// Creates an editable layout with fixed starting values. The page is 8.5 by 11, the ticket
        /// 2 by 6, every margin 0.5, and there is one row and one column at offset 0. It is flagged
        /// as changed so that Save writes it into the user's PageLayouts folder.
        /// </summary>
        private void NewPageLayoutButton_Click(object sender, RoutedEventArgs e)
        {

            PageLayout pl = new PageLayout();
            pl.Name = "New Page Layout";
            pl.PageWidth = 8.5f;
            pl.PageHeight = 11f;
            pl.Orientation = System.Drawing.RotateFlipType.RotateNoneFlipNone;
            pl.TicketHeight = 2f;
            pl.TicketWidth = 6f;
            pl.TopMargin = .5f;
            pl.BottomMargin = .5f;
            pl.RightMargin = .5f;
            pl.LeftMargin = .5f;
            pl.Rows.Clear();
            pl.Columns.Clear();
            pl.Rows.Add(0);
            pl.Columns.Add(0);
            pl.hasChanged = true;
            Guid n = Guid.NewGuid();
            pl.filename = Path.Combine(docDir, "PageLayouts", n.ToString() + ".xml");
            // A new Guid is drawn until the name does not match an existing file.
            while (File.Exists(pl.filename))
            {
                n = Guid.NewGuid();
                pl.filename = Path.Combine(docDir, "PageLayouts", n.ToString() + ".xml");
            }
            layouts.Add(pl);
            // The list is rebuilt in the same order as layouts, so the last item is the new
            // layout, which is then selected.
            populatePrintLayouts(layouts);
            if(pageLayoutListBox.Items.Count > 0)
            {
                pageLayoutListBox.SelectedIndex = pageLayoutListBox.Items.Count - 1;
            }
        }

        /// <summary>
        /// Stores the new orientation and redraws the preview in the same way as the page height
        /// handler.
        /// </summary>
        private void comboBoxPrintOrientation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            updateSelectedPrintLyout();
            if (pageLayoutListBox.SelectedItem != null)
            {
                imagePrintPreview.Source = BitmapToImageSource((System.Drawing.Bitmap)((Img)pageLayoutListBox.SelectedItem).layout.getPreviewImage(null, 110, true, settings,-1));
            }
        }

        private void DeletePageLayoutButton_Click(object sender, RoutedEventArgs e)
        {
            // After a delete the rebuilt list may have no selection.
            if (pageLayoutListBox.SelectedItem == null)
            {
                return;
            }
            // The delete happens only when the user confirms with OK.
            if(MessageBox.Show("Are you sure you want to delete "+((Img)pageLayoutListBox.SelectedItem).layout.Name + " ?","", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.OK)
            {
                // Finds the selected layout's index by comparing file names. List items and
                // layouts share one order, so the same index removes the right entry from layouts.
                for (int i = 0; i < pageLayoutListBox.Items.Count; i++)
                {
                    if (((Img)pageLayoutListBox.Items[i]).layout.filename == ((Img)pageLayoutListBox.SelectedItem).layout.filename)
                    {
                        // The file is deleted at once, not when Save is pressed, so Cancel does
                        // not bring it back.
                        File.Delete(((Img)pageLayoutListBox.SelectedItem).layout.filename);
                        layouts.RemoveAt(i);
                        // Rebuilding selects the default layout again, or nothing when the deleted
                        // one was the default.
                        populatePrintLayouts(layouts);
                        break;
                    }
                }
            }
            
        }

        /// <summary>
        /// Makes an editable copy of the selected layout through the PageLayout copy constructor,
        /// even when the source is a read-only bundled layout. The copy gets a "Copy of" name and a
        /// new Guid file name in the user's PageLayouts folder.
        /// </summary>
        private void CopyPageLayoutButton_Click(object sender, RoutedEventArgs e)
        {
            // After a delete the rebuilt list may have no selection.
            if (pageLayoutListBox.SelectedItem == null)
            {
                return;
            }
            PageLayout pl = new PageLayout(((Img)pageLayoutListBox.SelectedItem).layout);
            pl.readOnly = false;
            pl.Name = "Copy of "+pl.Name;
            pl.filename = Path.Combine(docDir, "PageLayouts", Guid.NewGuid().ToString() + ".xml");
            // This handler does not set hasChanged. savePageLayouts writes the copy only once that
            // flag is true, for example after an edit through updateSelectedPrintLyout.
            layouts.Add(pl);
            populatePrintLayouts(layouts);
            if (pageLayoutListBox.Items.Count > 0)
            {
                pageLayoutListBox.SelectedIndex = pageLayoutListBox.Items.Count - 1;
            }
        }

        private void buttonSetDefaultPageLayout_Click(object sender, RoutedEventArgs e)
        {
            // After a delete the rebuilt list may have no selection.
            if (pageLayoutListBox.SelectedItem == null)
            {
                return;
            }
            // The default is recorded by file name, both in the field that saveTheaterInfo writes
            // and in settings, which populatePrintLayouts reads.
            defaultPageLayout = ((Img)pageLayoutListBox.SelectedItem).layout.filename;
            settings.defaultPrintLayout = defaultPageLayout;
            // The rebuild moves the "(Default)" mark to this layout and selects it.
            populatePrintLayouts(layouts);
        }

        private void selectedPrintName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // While a layout is being loaded, the printLayoutDetailsLoaded flag stops this
            // write-back.
            updateSelectedPrintLyout();
        }

        /// <summary>
        /// Grid size is read from its control when saving, so nothing needs to happen here.
        /// </summary>
        private void numericGridSize_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            
        }

        /// <summary>
        /// Grid colour is also read from its control when saving.
        /// </summary>
        private void gridColor_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {
            
        }

        /// <summary>
        /// Starts srm.exe from the program folder with arguments to uninstall the preview handler.
        /// The runas verb asks Windows for elevation, and a Verb only takes effect when
        /// UseShellExecute is true. The call does not wait for the process, and any failure,
        /// including a declined elevation prompt, is ignored.
        /// </summary>
        private void Button_UnregisterFilePreview_Click(object sender, RoutedEventArgs e)
        {
            string appDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string exe = Path.Combine(appDir, "srm.exe");
            try
            {
                System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(exe);
                info.Arguments = " uninstall TicxPreviewHandler.dll";
                info.UseShellExecute = true;
                info.Verb = "runas";
                System.Diagnostics.Process.Start(info);
            }
            catch
            {
                
            }
        }

        private void Button_RegisterFilePreview_Click(object sender, RoutedEventArgs e)
        {
            // Same steps as the unregister button, with install arguments.
            registerFilePreview();
        }

        /// <summary>
        /// Warns that elevation is needed, then starts srm.exe elevated to install the preview
        /// handler with the -codebase option. It does not wait for the result, and start-up
        /// failures are ignored without a message.
        /// </summary>
        void registerFilePreview()
        {
            string appDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string exe = Path.Combine(appDir, "srm.exe");
            MessageBox.Show("TicketMaker will attempt to register the file preview shell extension. This requires administrative privileges.");

            try
            {
                System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(exe);
                info.Arguments = " install  TicxPreviewHandler.dll -codebase";
                info.UseShellExecute = true;
                info.Verb = "runas";
                System.Diagnostics.Process.Start(info);
            }
            catch
            {
            }
        }
    }
}
