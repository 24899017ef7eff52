/*
 * Edits one print page layout in a dialog window. The controls are filled from a PageLayout, and
 * change handlers copy the edited margins, page and ticket sizes and orientation back onto that
 * same object, then redraw the preview. Every preview is drawn by PageLayout.getPreviewImage and
 * converted to a WPF image source before it is shown. The printLayoutDetailsLoaded flag stops
 * those handlers from writing while the controls are still being filled. Save and Cancel only set
 * DialogResult and close the window, because edits are already applied as they happen.
 */
namespace TicketPrinter
{
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Forms;
using System.Printing;
using System.Drawing.Printing;
using System.IO;

    /// <summary>
    /// Interaction logic for SettingsPrintEditor.xaml
    /// </summary>
    public partial class SettingsPrintEditor : Window
    {
        List<ColorScheme> colorSchemes = new List<ColorScheme>();
        String lastUsedLayout = "";
        String docDir = "";
        Settings settings = new Settings();
        /// <summary>
        /// The layout being edited. Every handler reads and writes this one object, and
        /// NewPageLayoutButton_Click replaces it with a fresh layout.
        /// </summary>
        PageLayout selectedPrintLayout;
        int ticketnumber;
        /// <summary>
        /// False while populatePrintLayoutDetails assigns control values, so change handlers that
        /// fire during that fill do not copy half-loaded values back onto the layout.
        /// </summary>
        bool printLayoutDetailsLoaded = false;
         
        public SettingsPrintEditor(PageLayout page)
        {
            // Must run before populatePrintLayoutDetails, which writes into the named controls
            // that InitializeComponent creates.
            InitializeComponent();
            selectedPrintLayout = page;
            populatePrintLayoutDetails(page);
        }

        //set up save and cancel buttons (for popup closing methods) i.e. #ButtonSave, #ButtonCancel
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            // Saving only reports success. The field values were already written to
            // selectedPrintLayout by the change handlers.
            this.DialogResult = true;
            Close();
        }
        /// <summary>
        /// Converts a GDI+ bitmap for WPF by encoding it as PNG into memory and decoding that
        /// stream into a BitmapImage. A null bitmap gives an empty BitmapImage that was never
        /// initialised.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage BitmapToImageSource(Bitmap bitmap)
        {
            System.Windows.Media.Imaging.BitmapImage r = new System.Windows.Media.Imaging.BitmapImage();
            if (bitmap != null)
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                    // Rewinds to the start, otherwise the decoder would begin reading at the end
                    // of the PNG that was just written.
                    memory.Position = 0;
                    r.BeginInit();
                    r.StreamSource = memory;
                    // OnLoad makes EndInit read the whole stream immediately, so the MemoryStream
                    // can be disposed when the using block ends.
                    r.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    r.EndInit();
                }
            }
            return r;
        }
        /// <summary>
        /// Returns the chosen path, or an empty string if the dialog is not closed with OK. The
        /// dialog starts in the user's documents folder and accepts only existing files with the
        /// listed image extensions.
        /// </summary>
        private String browseForImageFile()
        {
            String retval = "";
            //open our first dialog.
            OpenFileDialog myDialog = new OpenFileDialog();

            myDialog.FileName = "";
            myDialog.Filter = "Image Files (*.jpg,*.jpeg,*.png,*.bmp)|*.jpg;*.jpeg;*.png;*.bmp";
            myDialog.CheckFileExists = true;
            myDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            System.Windows.Forms.DialogResult result = myDialog.ShowDialog();
            if (System.Windows.Forms.DialogResult.OK == result)
            {
                retval = myDialog.FileName;
            }
            return retval;
        }
        private System.Drawing.Image getImage(String filename)
        {
            // A missing file yields this 1×1 bitmap rather than null, so callers always receive an
            // image.
            System.Drawing.Image retval = new Bitmap(1, 1);
            if (System.IO.File.Exists(filename))
            {
                retval = System.Drawing.Image.FromFile(filename);
            }
            return retval;
        }
        private void populatePrintLayoutDetails(PageLayout p)
        {
            printLayoutDetailsLoaded = false;
            selectedPrintName.Text = p.Name;
            numericPrintMarginLeft.Value = Convert.ToDecimal(p.LeftMargin);
            numericPrintMarginRight.Value = Convert.ToDecimal(p.RightMargin);
            numericPrintMarginTop.Value = Convert.ToDecimal(p.TopMargin);
            numericPrintMarginBottom.Value = Convert.ToDecimal(p.BottomMargin);
            numericPrintTicketHeight.Value = Convert.ToDecimal(p.TicketHeight);
            numericPrintTicketWidth.Value = Convert.ToDecimal(p.TicketWidth);
            numericPrintPageWidth.Value = Convert.ToDecimal(p.PageWidth);
            numericPrintPageHeight.Value = Convert.ToDecimal(p.PageHeight);
            numericPrintRowCount.Value = p.Rows.Count;
            numericPrintColumnCount.Value = p.Columns.Count;
            // Row spacing is the gap between the first two row offsets. For example, rows at 0 and
            // 2.5 show 2.5. With one row or none, the ticket height is shown instead.
            if (p.Rows.Count > 1)
            {
                numericPrintRowSeperation.Value = Convert.ToDecimal(p.Rows[1] - p.Rows[0]);
            }
            else
            {
                numericPrintRowSeperation.Value = Convert.ToDecimal(p.TicketHeight);
            }
            if (p.Columns.Count > 1)
            {
                numericPrintColumnSeperation.Value = Convert.ToDecimal(p.Columns[1] - p.Columns[0]);
            }
            else
            {
                numericPrintColumnSeperation.Value = Convert.ToDecimal(p.TicketWidth);
            }
            // Any other orientation value leaves the combo box selection as it was.
            switch (p.Orientation)
            {
                case System.Drawing.RotateFlipType.RotateNoneFlipNone:
                    comboBoxPrintOrientation.SelectedIndex = 0;
                    break;
                case System.Drawing.RotateFlipType.Rotate90FlipNone:
                    comboBoxPrintOrientation.SelectedIndex = 1;
                    break;
            }
            imagePrintPreview.Source = BitmapToImageSource((Bitmap)p.getPreviewImage(null, 110, true, settings, -1));
            // Set last, after the preview is drawn, so later control changes are written back to
            // the layout.
            printLayoutDetailsLoaded = true;
        }
        private void updateSelectedPrintLyout()
        {
            if (printLayoutDetailsLoaded)
            {
                // The margin and size fields are copied in this order. If an exception occurs, the
                // catch discards it and the fields after the failing one keep their old values.
                try
                {
                    // An empty control keeps that field's current value, and the fields after it
                    // are still copied.
                    selectedPrintLayout.LeftMargin = (float)numericPrintMarginLeft.Value.GetValueOrDefault((decimal)selectedPrintLayout.LeftMargin);
                    selectedPrintLayout.RightMargin = (float)numericPrintMarginRight.Value.GetValueOrDefault((decimal)selectedPrintLayout.RightMargin);
                    selectedPrintLayout.TopMargin = (float)numericPrintMarginTop.Value.GetValueOrDefault((decimal)selectedPrintLayout.TopMargin);
                    selectedPrintLayout.BottomMargin = (float)numericPrintMarginBottom.Value.GetValueOrDefault((decimal)selectedPrintLayout.BottomMargin);
                    selectedPrintLayout.PageHeight = (float)numericPrintPageHeight.Value.GetValueOrDefault((decimal)selectedPrintLayout.PageHeight);
                    selectedPrintLayout.PageWidth = (float)numericPrintPageWidth.Value.GetValueOrDefault((decimal)selectedPrintLayout.PageWidth);
                    selectedPrintLayout.TicketHeight = (float)numericPrintTicketHeight.Value.GetValueOrDefault((decimal)selectedPrintLayout.TicketHeight);
                    selectedPrintLayout.TicketWidth = (float)numericPrintTicketWidth.Value.GetValueOrDefault((decimal)selectedPrintLayout.TicketWidth);
                    // Only indexes 0 and 1 map to an orientation. Any other index, such as -1 when
                    // nothing is selected, leaves Orientation unchanged.
                    switch (comboBoxPrintOrientation.SelectedIndex)
                    {
                        case 0:
                            selectedPrintLayout.Orientation = System.Drawing.RotateFlipType.RotateNoneFlipNone;
                            break;
                        case 1:
                            selectedPrintLayout.Orientation = System.Drawing.RotateFlipType.Rotate90FlipNone;
                            break;
                    }
                }
                catch
                {
                }
            }
        }
        private void numericPrintPageHeight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            updateSelectedPrintLyout();
            // Shared by every numeric control, so each keystroke in any field re-renders the whole
            // preview; each preview bitmap is disposed once converted.
            using (Bitmap preview = (Bitmap)selectedPrintLayout.getPreviewImage(null, 110, true, settings, -1))
            {
                imagePrintPreview.Source = BitmapToImageSource(preview);
            }
        }

        /// <summary>
        /// Builds a default layout: an 8.5 by 11 page, a 6 by 2 ticket, 0.5 margins and one row and
        /// one column at offset 0. With a single row and column, the separation boxes show the
        /// ticket height and width.
        /// </summary>
        private void NewPageLayoutButton_Click(object sender, RoutedEventArgs e)
        {
            PageLayout p = new PageLayout();
            p.Name = "New Print Layout";
            p.PageWidth = 8.5f;
            p.PageHeight = 11.0f;
            p.Orientation = System.Drawing.RotateFlipType.RotateNoneFlipNone;
            p.TicketHeight = 2;
            p.TicketWidth = 6;
            p.TopMargin = .5f;
            p.BottomMargin = .5f;
            p.RightMargin = .5f;
            p.LeftMargin = .5f;
            p.Rows.Clear();
            p.Columns.Clear();
            p.Rows.Add(0);
            p.Columns.Add(0);
            this.selectedPrintLayout = p;
            // Loading goes through the flag-guarded path, so the control assignments inside do not
            // write back onto the new layout mid-fill.
            populatePrintLayoutDetails(p);
        }

        private void comboBoxPrintOrientation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copies every edited field, not just the orientation, before the preview is redrawn.
            updateSelectedPrintLyout();
            imagePrintPreview.Source = BitmapToImageSource((Bitmap)selectedPrintLayout.getPreviewImage(null, 110, true, settings, -1));
        }

        private void DeletePageLayoutButton_Click(object sender, RoutedEventArgs e)
        {
            // Shows an OK/Cancel warning that names the selected layout and keeps the button the
            // user chose in mb.
            MessageBoxResult mb = System.Windows.MessageBox.Show("Are you sure you want to delete " + selectedPrintLayout.Name + " ?", "", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
        }
    }
}
