/*
 * Print setup window. It loads saved settings and the page layouts from the program's PageLayouts
 * folder and the user's, shows each as a thumbnail, and previews the chosen layout filled with the
 * current ticket image. Picking a printer lists its paper sizes, and picking a paper narrows the
 * layouts to those that fit. Changing the quantity or the stretch checkbox redraws the preview and
 * the page count. Print and Preview close with DialogResult true only once a layout is selected;
 * the caller then reads action, selectedPageLayout, selectedPrintQuantity, maintainAspect,
 * printersettings and pagesettings.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using TicketPrinter;
using System.Drawing;
using System.Drawing.Imaging;
using System.Printing;

namespace TicketPrinter
{
    /// <summary>
    /// Interaction logic for PrintOptionsDialog.xaml
    /// </summary>
    public partial class PrintOptionsDialog : Window
    {
        Bitmap ticketPreviewImage = null;
        /// <summary>
        /// Holds the selected layout's filename, not its display name, or null when nothing is
        /// selected.
        /// </summary>
        public string selectedPageLayout = null;
        public printAction action;
        public int selectedPrintQuantity;
        public bool maintainAspect;
        Settings settings = new Settings();
        List<PageLayout> allLayouts = new List<PageLayout>();
        /// <summary>
        /// Per-user local application data folder that holds settings.xml and the user's own
        /// PageLayouts folder.
        /// </summary>
        private string docDir = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "SYSALIX_TicketMaker");
        public PrinterSettings printersettings = new PrinterSettings();
        public PageSettings pagesettings = new PageSettings();

        public PrintOptionsDialog(TicketLayout ticket)
        {
            InitializeComponent();
            ticketPreviewImage = ticket.previewBitmap;

            

            docDir = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "SYSALIX_TicketMaker");
            if (File.Exists(Path.Combine(docDir, "settings.xml")))
            {
                settings = TicketGenerator.importSettings(Path.Combine(docDir, "settings.xml"));
            }
            else
            {
                settings = new Settings();
            }

            // The stretch checkbox is the inverse of maintainPrintAspect: checked means the ticket
            // image fills the whole ticket area.
            ticketQuantityUpDown.Value = settings.printQuantity;
            maintainAspect = settings.maintainPrintAspect;
            checkboxstretch.IsChecked = !settings.maintainPrintAspect;

            string exeDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // Layouts shipped beside the executable come first, then the user's own. The full list
            // stays in allLayouts, so later paper filtering can bring any of them back.
            allLayouts = TicketGenerator.importPageLayouts(Path.Combine(exeDir, "PageLayouts"), true);
            allLayouts.AddRange(TicketGenerator.importPageLayouts(Path.Combine(docDir, "PageLayouts"), false));

            populatePrintLayouts(allLayouts);

            // Every installed printer is listed, and the one whose name matches the default print
            // queue is selected. That printer's paper names are also written to the console.
            foreach (String fPrinterName in PrinterSettings.InstalledPrinters)
            {
                string item = fPrinterName.ToString();
                System.Printing.PrintQueue defaultPrinter = System.Printing.LocalPrintServer.GetDefaultPrintQueue();
                printers_combobox.Items.Add(item);
                if (defaultPrinter.FullName == item)
                {
                    printers_combobox.SelectedItem = item;
                    PrinterSettings ps = new PrinterSettings();
                    ps.PrinterName = defaultPrinter.FullName; 
                    
                    foreach (PaperSize size in ps.PaperSizes)
                    {
                        System.Console.WriteLine(size.PaperName);
                    }
                    System.Console.WriteLine("");
                }
            }
            
        }

        private void populatePrintLayouts(List<PageLayout> layouts)
        {
            pageLayoutListBox.Items.Clear();

            foreach (PageLayout l in layouts)
            {
                System.Windows.Controls.Image overview = new System.Windows.Controls.Image();
                // Thumbnails are drawn 110 pixels tall with no ticket, so they show only the page
                // outline, margins and grid.
                overview.Source = BitmapToImageSource((Bitmap)l.getPreviewImage(null, 110, false, settings, -1));
                Img pl = new Img(l.Name + " (" + l.PageWidth + "x" + l.PageHeight + ")", overview, l);

                pageLayoutListBox.Items.Add(pl);
                // Reselects the saved default layout by comparing file paths. With no match,
                // nothing is selected.
                if (settings.defaultPrintLayout == pl.layout.filename)
                {
                    pageLayoutListBox.SelectedItem = pl;
                }
            }
        }

        /// <summary>
        /// Encodes the GDI+ bitmap as PNG in memory for WPF. OnLoad makes EndInit decode the whole
        /// stream, so the stream can be disposed when the using block ends. A null bitmap yields an
        /// empty image.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage BitmapToImageSource(System.Drawing.Bitmap bitmap)
        {
            System.Windows.Media.Imaging.BitmapImage bitmapimage = new System.Windows.Media.Imaging.BitmapImage();

            if (bitmap != null)
            {
                using (System.IO.MemoryStream memory = new System.IO.MemoryStream())
                {
                    bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                    memory.Position = 0;

                    bitmapimage.BeginInit();
                    bitmapimage.StreamSource = memory;
                    bitmapimage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    bitmapimage.EndInit();
                }
            }

            return bitmapimage;

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void pageLayoutListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (pageLayoutListBox.SelectedItem != null)
            {
                this.selectedPageLayout = ((Img)pageLayoutListBox.SelectedItem).layout.filename;
                updatePrintPreview();
            }
            else
            {
                selectedPageLayout = null;
            }

            updatePagesRequired();

        }

        private void updatePrintPreview()
        {

            if (pageLayoutListBox.SelectedItem != null)
            {
                // The pixel height comes from the Image control's height, the current quantity
                // limits how many tickets appear, and the shared settings decide aspect handling.
                Bitmap layoutpreview = (Bitmap)((Img)pageLayoutListBox.SelectedItem).layout.getPreviewImage(ticketPreviewImage, Convert.ToInt32(this.PreviewImage.Height), true, settings, ticketQuantityUpDown.Value);

                // The bitmap is converted, then disposed, inside the dispatched call, after its
                // PNG copy has been taken.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    PreviewImage.Source = BitmapToImageSource(layoutpreview);
                    layoutpreview.Dispose();
                }));

            }


            

            
        }

        private void printButton_Click(object sender, RoutedEventArgs e)
        {
            if (pageLayoutListBox.SelectedItem != null)
            {
                this.action = printAction.Print;
                this.DialogResult = true;
                this.Close();
            }
            else
            {
               MessageBox.Show("Please select a page layout.");
            }
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.action = printAction.Cancel;
            this.DialogResult = false;
            this.Close();
        }

        private void updatePagesRequired()
        {
            if (pageLayoutListBox.SelectedItem != null)
            {
                // Tickets per page is rows times columns. For example, 25 tickets on a 3 by 4
                // layout gives 25 divided by 12, rounded up to 3 pages.
                int numtix = ((Img)pageLayoutListBox.SelectedItem).layout.Rows.Count * ((Img)pageLayoutListBox.SelectedItem).layout.Columns.Count;
                int pagesRequired = (int)Math.Ceiling((decimal)selectedPrintQuantity / (decimal)numtix);

                string label = "";
                if (pagesRequired == 1)
                {
                    label = pagesRequired + " Page Required.";
                }
                else
                {
                    label = pagesRequired + " Pages Required.";
                }


                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    labelPagesRequired.Content = label;
                }));

            }
        }

        private void ticketQuantityUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            selectedPrintQuantity = ticketQuantityUpDown.Value.GetValueOrDefault();
            updatePagesRequired();
            updatePrintPreview();
        }

        private void printers_combobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            paper_combobox.Items.Clear();
            // Builds fresh settings for the chosen printer from its defaults, forced to portrait.
            // It then lists the paper sizes, keeping each PaperSize in the item's Tag, and
            // preselects the printer's current paper.
            string printername = (string)printers_combobox.SelectedItem;
            printersettings = new PrinterSettings();
            printersettings.PrinterName = printername;
            pagesettings = printersettings.DefaultPageSettings;
            pagesettings.Landscape = false;
            
            
            string currentPaper = pagesettings.PaperSize.PaperName;
            
            foreach (PaperSize size in printersettings.PaperSizes)
            {
                ComboBoxItem i = new ComboBoxItem();
                i.Content = size.PaperName;
                i.Tag = size;
                paper_combobox.Items.Add(i);
                if (currentPaper == size.PaperName)
                {
                    paper_combobox.SelectedItem = i;
                }
            }
            System.Console.WriteLine("");
        }

        private void paper_combobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (paper_combobox.SelectedItem != null)
            {
                // Rebuilds the list from allLayouts rather than from the shown items, so moving to
                // a larger paper brings back layouts that a smaller one had hidden.
                pagesettings.PaperSize = (PaperSize)((ComboBoxItem)paper_combobox.SelectedItem).Tag;

                List<PageLayout> availableLayouts = new List<PageLayout>();
                foreach (PageLayout layout in allLayouts)
                {
                    if (fitsPaper(pagesettings.PaperSize, layout))
                    {
                        availableLayouts.Add(layout);
                    }
                }
                populatePrintLayouts(availableLayouts);
            }
        }

        /// <summary>
        /// PaperSize dimensions are in hundredths of an inch, so layout sizes are multiplied by
        /// 100; Letter at 850 by 1100 fits an 8.5 by 11 layout exactly. Width is compared only with
        /// width, and height only with height, so a rotated fit is not checked.
        /// </summary>
        private bool fitsPaper(PaperSize paper, PageLayout layout)
        {
            Boolean result = false;
            if ((paper.Width >= layout.PageWidth * 100) && (paper.Height >= layout.PageHeight*100))
            {
                result = true;
            }
            return result;
        }

        private void printPreviewButton_Click(object sender, RoutedEventArgs e)
        {
            // Preview needs a selection just as Print does; the two differ only in the action the
            // caller receives.
            if (pageLayoutListBox.SelectedItem == null)
            {
                MessageBox.Show("Please select a page layout.");
                return;
            }
            this.action = printAction.Preview;
            this.DialogResult = true;
            this.Close();
        }

        private void checkboxstretch_Unchecked(object sender, RoutedEventArgs e)
        {
            // The change applies to this dialog's settings object and its preview; the caller
            // reads maintainAspect.
            maintainAspect = true;
            settings.maintainPrintAspect = maintainAspect;          
            updatePrintPreview();
        }

        private void checkboxstretch_Checked(object sender, RoutedEventArgs e)
        {
            maintainAspect = false;
            settings.maintainPrintAspect = maintainAspect;
            updatePrintPreview();
        }

        
    }
}
