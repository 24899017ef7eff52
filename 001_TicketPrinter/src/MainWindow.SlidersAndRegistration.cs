/*
 * Turns editor control values into changes on the selected ticket element, builds a print preview
 * and a printed page from a page layout, and checks license and update status. Combo box handlers
 * map the selected label onto a property of currentlySelectedElement, and slider handlers hold
 * back updates while a drag is underway and apply the final value when it ends; most of these
 * updaters then call refresh(true) to redraw. The test print loads a page layout, renders tickets
 * into one page bitmap and shows it as a preview, while the print-page handler draws every cell of
 * the layout onto printer graphics. Registration code reads a license from the registry, falls
 * back to a license file, posts the status label through the dispatcher, then either shows the
 * donation window or calls the license manager's CheckIn. Update code asks whether a newer version
 * exists, offers to download it, and saves it asynchronously with WebClient.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Shell;
using Registration;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace TicketPrinter
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region EditBoxEvents
        /// <summary>
        /// Maps the horizontal alignment combo's label onto the selected element, and redraws only
        /// when the stored value actually changes, so choosing the alignment already in effect
        /// triggers no refresh. Does nothing when no element is selected, or when the label matches
        /// none of the three cases.
        /// </summary>
        private void updateElementTextHorizontalAlignment()
        {
            if (currentlySelectedElement != null)
            {
                // Expects the selected item to be a ComboBoxItem whose Content is a string; the
                // text is lowercased so the labels match the case strings whatever their capitals.
                string selectedAlignment = ((string)((ComboBoxItem)this.textHorizontalAlignmentComboBox.SelectedItem).Content).ToLower();
                switch (selectedAlignment)
                {
                    case ("left"):
                        // The stored value is lowercased before comparing, so an element holding
                        // "Left" already counts as left and is not rewritten; whenever the value
                        // is rewritten, it is always lowercase.
                        if (currentlySelectedElement.textHorizontalAlignment.ToLower() != "left")
                        {
                            currentlySelectedElement.textHorizontalAlignment = "left";
                            refresh(true);
                        }
                        break;
                    case ("center"):
                        if (currentlySelectedElement.textHorizontalAlignment.ToLower() != "center")
                        {
                            currentlySelectedElement.textHorizontalAlignment = "center";
                            refresh(true);
                        }
                        break;
                    case ("right"):
                        if (currentlySelectedElement.textHorizontalAlignment.ToLower() != "right")
                        {
                            currentlySelectedElement.textHorizontalAlignment = "right";
                            refresh(true);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Same pattern as the alignment updater, but for the gradient: each of the four lowercased
        /// labels maps to one LinearGradientMode value, and refresh runs only when the mode
        /// changes. An unknown label leaves the mode untouched.
        /// </summary>
        private void updaeElementGradientDirection()
        {
            if (currentlySelectedElement != null)
            {
                string selectedValue = ((string)((ComboBoxItem)this.gradientDirectionComboBox.SelectedItem).Content).ToLower();
                switch (selectedValue)
                {
                    case ("vertical"):
                        if (currentlySelectedElement.gradientdirection != LinearGradientMode.Vertical)
                        {
                            currentlySelectedElement.gradientdirection = LinearGradientMode.Vertical;
                            refresh(true);
                        }
                        break;
                    case ("horizontal"):
                        if (currentlySelectedElement.gradientdirection != LinearGradientMode.Horizontal)
                        {
                            currentlySelectedElement.gradientdirection = LinearGradientMode.Horizontal;
                            refresh(true);
                        }
                        break;
                    // Labels with a space, such as "Forward Diagonal", match after lowercasing,
                    // since only the case changes and the space is kept.
                    case ("forward diagonal"):
                        if (currentlySelectedElement.gradientdirection != LinearGradientMode.ForwardDiagonal)
                        {
                            currentlySelectedElement.gradientdirection = LinearGradientMode.ForwardDiagonal;
                            refresh(true);
                        }
                        break;
                    case ("backward diagonal"):
                        if (currentlySelectedElement.gradientdirection != LinearGradientMode.BackwardDiagonal)
                        {
                            currentlySelectedElement.gradientdirection = LinearGradientMode.BackwardDiagonal;
                            refresh(true);
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Writes the color scheme binding on every matching selection, even when it is unchanged,
        /// and calls no refresh. "none" is stored as an empty string rather than as the word, while
        /// the other two labels are stored as written.
        /// </summary>
        private void updateElementColorScheme()
        {
            if (currentlySelectedElement != null)
            {
                string selectedValue = ((string)((ComboBoxItem)this.colorSchemeComboBox.SelectedItem).Content).ToLower();
                switch (selectedValue)
                {
                    case ("none"):
                        currentlySelectedElement.colorSchemeBinding = "";
                        break;
                    case ("primary"):
                        currentlySelectedElement.colorSchemeBinding = "primary";
                        break;
                    case ("secondary"):
                        currentlySelectedElement.colorSchemeBinding = "secondary";
                        break;
                }
            }
        }
        #endregion

        #region EditBoxEvents
        /// <summary>
        /// Handlers in this region only forward to the matching update method. Border thickness,
        /// font size and text are applied on LostFocus, so a typed value takes effect when focus
        /// leaves the control, while combo boxes apply on each selection change.
        /// </summary>
        private void boarderThicknessUpDown_LostFocus(object sender, RoutedEventArgs e)
        {
            this.updateElementBoarderThickness();
        }

        private void fontComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            updateElementFont();
        }

        private void numericFontSize_LostFocus(object sender, RoutedEventArgs e)
        {
            updateElementFontSize();
        }
        private void imageHorizontalAlignmentComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.updateElementImageHorizontalAlignment();
        }

        private void imageVerticalAlignmentComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.updateElementImageVerticalAlignment();
        }

        private void textRotationComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.updateElementTextRotation();
        }

        private void imageRotationComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.updateElementImageRotation();
        }

        private void textVerticalAlignmentComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.updateElementTextVerticalAlignment();
        }

        private void textHorizontalAlignmentComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.updateElementTextHorizontalAlignment();
        }

        private void gradientDirectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Forwards to the gradient updater under its name as written.
            this.updaeElementGradientDirection();
        }

        private void colorSchemeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.updateElementColorScheme();

        }
        #endregion
        #region ImageFunctions

        /// <summary>
        /// Opens the dialog to select an image file for the selected image
        /// </summary>
        private void openImageFile(string initialDirectory)
        {
            // Shows a WinForms open dialog; on OK the chosen image becomes the selected element's
            // image, fitted to the element's size, and the view is redrawn. A cancelled dialog
            // changes nothing.
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();

            openFileDialog1.FileName = "";
            // The filter shows JPEG and PNG files; the .svg branch below covers a file with that
            // extension if one is chosen anyway.
            openFileDialog1.Filter = "Image files (*.jpg, *.jpeg, *.jpe, *.png) | *.jpg; *.jpeg; *.jpe; *.png;";
            openFileDialog1.CheckFileExists = true;

            // Falls back to the user's Documents (Personal) folder when the given directory is
            // empty or does not exist.
            if (initialDirectory.Length > 0 && System.IO.Directory.Exists(initialDirectory))
            {
                openFileDialog1.InitialDirectory = initialDirectory;
            }
            else
            {
                openFileDialog1.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            System.Windows.Forms.DialogResult result = openFileDialog1.ShowDialog();
            if (System.Windows.Forms.DialogResult.OK == result)
            {
                string selectedFile = openFileDialog1.FileName;
                FileInfo fileinfo = new System.IO.FileInfo(selectedFile);
                // Only the file name without its folder is kept on the element, so the full path
                // is not stored.
                currentlySelectedElement.imageFile = fileinfo.Name;
                string filename = selectedFile;

                if (File.Exists(filename))
                {
                    // A 1x1 placeholder bitmap stands in for an .svg name so the element still
                    // receives an image object; any other extension is loaded with Image.FromFile.
                    System.Drawing.Image bitmapImage = new Bitmap(1, 1);
                    if (!fileinfo.Name.ToLower().EndsWith(".svg"))
                    {
                        bitmapImage = System.Drawing.Image.FromFile(filename);
                    }

                    currentlySelectedElement.imageFile = fileinfo.Name;
                    // image holds a copy fitted to the element's width and height with transparent
                    // fill, while rawimage keeps the bitmap as loaded.
                    currentlySelectedElement.image = TicketGenerator.FixedSize(bitmapImage, currentlySelectedElement.width, currentlySelectedElement.height, System.Drawing.Color.Transparent);
                    currentlySelectedElement.rawimage = bitmapImage;
                    refresh(true);
                }
            }
        }

        /// <summary>
        /// Clears the currently selected image
        /// </summary>
        private void clearImageButton_Click(object sender, RoutedEventArgs e)
        {
            // Expects an element to be selected, since currentlySelectedElement is used without a
            // null check. The file name is emptied and both image fields set to null before the
            // redraw.
            currentlySelectedElement.imageFile = "";
            currentlySelectedElement.image = null;
            currentlySelectedElement.rawimage = null;
            refresh(true);
        }
        #endregion

        /// <summary>
        /// Handles the size changed event of the dialog
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The preview grid takes the height left in the main grid after the layout editor
            // expander and topOffset; for example a main grid of 800, an expander of 300 and an
            // offset of 50 give a preview of 450.
            this.previewgrid.Height = this.maingrid.ActualHeight - this.layouteditexpander.ActualHeight - topOffset;
        }

        /// <summary>
        /// Generates a qr code image to be displayed on the ticket
        /// </summary>
        private void qrImageButton_Click(object sender, RoutedEventArgs e)
        {
            if (currentlySelectedElement != null)
            {
                // "QR" is stored as the image file name to mark the image as generated rather than
                // loaded from disk.
                currentlySelectedElement.imageFile = "QR";
                QRCoder.QRCodeGenerator qrGen = new QRCoder.QRCodeGenerator();
                // The element's textString is encoded at error correction level Q, which in the QR
                // standard lets roughly a quarter of the codewords be recovered if damaged.
                QRCoder.QRCode qrCode = new QRCoder.QRCode(qrGen.CreateQrCode(currentlySelectedElement.textString, QRCoder.QRCodeGenerator.ECCLevel.Q, false));

                // GetGraphic(20) renders 20 pixels per module; the fitted copy is padded with
                // white, so the margin around the code is white rather than transparent. rawimage
                // receives a second render at the same module size.
                currentlySelectedElement.image = TicketGenerator.FixedSize(qrCode.GetGraphic(20), currentlySelectedElement.width, currentlySelectedElement.height, System.Drawing.Color.White);
                currentlySelectedElement.rawimage = qrCode.GetGraphic(20);
                refresh(true);
            }
        }

        /// <summary>
        /// Handles the click event of the increment checkbox checked changed event
        /// </summary>
        private void checkBoxIncrement_Checked(object sender, RoutedEventArgs e)
        {
            if (currentlySelectedElement != null)
            {
                // Only the flag is set; no refresh follows, because the preview does not change
                // until tickets are generated.
                currentlySelectedElement.isIncrmental = true;
            }
        }

        /// <summary>
        /// Handles the click event of the increment checkbox checked changed event
        /// </summary>
        private void checkBoxIncrement_Unchecked(object sender, RoutedEventArgs e)
        {
            if (currentlySelectedElement != null)
            {
                currentlySelectedElement.isIncrmental = false;
            }
        }

        /// <summary>
        /// Handles the close event of the dialog
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The notification last shown, if any, is closed and temp files removed before
            // shutdown. Environment.Exit then ends the process even if other threads are still
            // running.
            growlNotifications?.Close();
            this.clearTempFiles(tempLocation);
            Application.Current.Shutdown();
            Environment.Exit(0);
        }

        /// <summary>
        /// Opens the print options dialog for the current ticket; on OK it renders one page of
        /// tickets into a bitmap and shows it as a preview instead of sending it to a printer. A
        /// cancelled dialog does nothing.
        /// </summary>
        private void printTestMenuItem_Click(object sender, RoutedEventArgs e)
        {
            PrintOptionsDialog printDialog = new PrintOptionsDialog(ticket);
            bool? result = printDialog.ShowDialog();
            if (result == true)
            {
                // The ticket is optimised at scale 1.0 once, before the page loop, numbered on from
                // the last ticket printed, and every cell is drawn from this copy.
                startBatch(sender, null);
                // Counters start from zero on each preview, so the chosen quantity is counted
                // afresh each time.
                ticketsPrinted = 0;
                ticketsOnPage = 0;
                selectedprintlayout = printDialog.selectedPageLayout;
                ticketsToPrint = printDialog.selectedPrintQuantity;

                // Layout sizes are multiplied by this value to get pixels, so they are treated as
                // inches; for example an 8.5 by 11 page becomes a 3400 by 4400 pixel bitmap.
                int dpi = 400;

                // Page layouts are read from the PageLayouts subfolder of the application's folder
                // under the local application data folder.
                String tempLocation = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SYSALIX_TicketMaker");


                //load the selected print layout, or default
                string layoutname = settings.defaultPrintLayout;

                // The chosen layout is used only if its file exists; otherwise the default name
                // from settings is loaded without an existence check.
                if (File.Exists(System.IO.Path.Combine(tempLocation, "PageLayouts", selectedprintlayout)))
                {
                    layoutname = selectedprintlayout;
                }
                PageLayout p = PageLayout.loadFromFile(System.IO.Path.Combine(tempLocation, "PageLayouts", layoutname));


                Bitmap tempbmp = new Bitmap((int)(p.PageWidth * dpi), (int)(p.PageHeight * dpi));
                // Page capacity is rows times columns; for example 3 column offsets and 4 row
                // offsets hold 12 tickets.
                int ticketsperpage = p.Rows.Count * p.Columns.Count;
                tempbmp.SetResolution(dpi, dpi);
                using (Graphics gfx = Graphics.FromImage(tempbmp))
                {
                    // These settings trade drawing quality for speed on the large page bitmap.
                    gfx.CompositingQuality = CompositingQuality.HighSpeed;
                    gfx.InterpolationMode = InterpolationMode.Low;
                    gfx.SmoothingMode = SmoothingMode.None;
                    gfx.CompositingMode = CompositingMode.SourceOver;

                    // Columns are the outer loop, so cells fill down the first column before
                    // moving to the next. Each column and row value is an offset in inches added
                    // to the page margin.
                    foreach (float c in p.Columns)
                    {
                        foreach (float r in p.Rows)
                        {
                            // Only one page bitmap is built, so at most ticketsperpage cells are
                            // drawn whatever the quantity; once ticketsToPrint is reached, the
                            // remaining cells stay blank.
                            if (ticketsPrinted < ticketsToPrint)
                            {
                                double width = p.TicketWidth * dpi;
                                double height = p.TicketHeight * dpi;

                                // Each cell is rendered at scale 1.0 from incrementLayout applied
                                // to optimizedticket with a step of 1, and an empty list is passed
                                // for the last argument.
                                Bitmap t = (Bitmap)TicketGenerator.createTicket(TicketGenerator.incrementLayout(optimizedticket, 1), 1.0, new List<int>());

                                // In the 90 degree orientation the bitmap is rotated and the
                                // cell's width and height are swapped; for example a 2 by 1 inch
                                // ticket then fills 400 by 800 pixels at 400 dpi.
                                if (p.Orientation == RotateFlipType.Rotate90FlipNone)
                                {
                                    t.RotateFlip(RotateFlipType.Rotate90FlipNone);

                                    double temp = width;

                                    width = height;
                                    height = temp;
                                }

                                using (t)
                                {
                                    // Each position is (margin + offset) times dpi on its own
                                    // axis; for example a left margin of 0.25 and a column offset
                                    // of 2.0 give x = 900 pixels.
                                    gfx.DrawImage(t, (float)((p.LeftMargin * dpi)
                                        + (c * dpi)), (float)((p.TopMargin * dpi)
                                        + (r * dpi)), (float)width, (float)height);
                                    t.Dispose();
                                    System.GC.Collect();
                                }
                                ticketsPrinted++;
                                // ticketsOnPage runs from 0 to ticketsperpage - 1 and wraps to 0
                                // after the last cell of the page.
                                if (ticketsOnPage + 1 < ticketsperpage)
                                {
                                    ticketsOnPage++;
                                }
                                else
                                {
                                    ticketsOnPage = 0;
                                }
                            }
                        }
                    }
                }

                this.showPrintPreview(tempbmp);
            }
        }

        /// <summary>
        /// Print-page handler that fills every cell of the default layout on the printer page.
        /// Measurements are multiplied by 100 because PrintPageEventArgs graphics use hundredths of
        /// an inch by default.
        /// </summary>
        void pd_PrintBatchPageTemp(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            //load the selected print layout, or default
            String tempLocation = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SYSALIX_TicketMaker");
            // Falls back to "default.xml" when the layout named in settings has no file, unlike
            // the preview, which falls back to the settings name itself.
            string layoutname = "default.xml";
            if (File.Exists(System.IO.Path.Combine(tempLocation, "PageLayouts", settings.defaultPrintLayout)))
            {
                layoutname = settings.defaultPrintLayout;
            }
            PageLayout p = PageLayout.loadFromFile(System.IO.Path.Combine(tempLocation, "PageLayouts", layoutname));

            e.Graphics.CompositingQuality = CompositingQuality.HighQuality;

            foreach (float c in p.Columns)
            {
                foreach (float r in p.Rows)
                {
                    double width = p.TicketWidth * 100f;
                    double height = p.TicketHeight * 100f;

                    // Unlike the preview, every cell is filled with no quantity limit, and each
                    // ticket comes from the live ticket rather than the optimized copy.
                    Bitmap t = (Bitmap)TicketGenerator.createTicket(TicketGenerator.incrementLayout(ticket, 1), 1.0, new List<int>());

                    if (p.Orientation == RotateFlipType.Rotate90FlipNone)
                    {
                        t.RotateFlip(RotateFlipType.Rotate90FlipNone);

                        double temp = width;

                        width = height;
                        height = temp;
                    }

                    using (t)
                    {
                        // For example a top margin of 0.5 and a row offset of 1.5 place the ticket
                        // at y = 200 hundredths of an inch.
                        e.Graphics.DrawImage(t, p.LeftMargin * 100f + c * 100f, p.TopMargin * 100f + r * 100f, (float)width, (float)height);
                        t.Dispose();
                        System.GC.Collect();
                    }
                }
            }
        }
        #region SliderEvents

        /// <summary>
        /// Each slider uses three handlers: DragStarted sets a flag, ValueChanged applies the value
        /// only while that flag is clear, and DragCompleted applies the final value once and clears
        /// the flag. Clicks on the track or key presses, which start no drag, go through
        /// ValueChanged directly, so dragging causes a single refresh rather than one per step.
        /// </summary>
        private void TextTransparencySlider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            Slider t = (Slider)sender;
            this.updateElementTextTransparancy(t.Value);
            // Cleared after the final value is applied, so later changes made without dragging
            // take effect again.
            textTransparancyDragStarted = false;
        }

        private void TextTransparencySlider_DragStarted(object sender, DragStartedEventArgs e)
        {
            textTransparancyDragStarted = true;
        }

        private void TextTransparencySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!textTransparancyDragStarted)
            {
                this.updateElementTextTransparancy(e.NewValue);
            }
        }

        private void updateElementTextTransparancy(double value)
        {
            // Logs the slider's current Value to the console; the value stored on the element is
            // the parameter.
            Console.WriteLine("text transparency changed: " + this.textTransparencySlider.Value);
            if (currentlySelectedElement != null)
            {
                // Stored as float on the element before the view is redrawn; without a selected
                // element the value is not kept anywhere.
                currentlySelectedElement.textTransparency = (float)value;
                refresh(true);
            }
        }
        private void GradientScaleSlider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            Slider t = (Slider)sender;
            this.updateElementGradientScale(t.Value);
            gragientScaleDragStarted = false;
        }

        private void GradientScaleSlider_DragStarted(object sender, DragStartedEventArgs e)
        {
            gragientScaleDragStarted = true;
        }

        private void GradientScaleSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!gragientScaleDragStarted)
            {
                this.updateElementGradientScale(e.NewValue);
            }
        }

        /// <summary>
        /// Stores the gradient scale as float on the selected element and redraws; with no element
        /// selected it does nothing.
        /// </summary>
        private void updateElementGradientScale(double value)
        {
            if (currentlySelectedElement != null)
            {
                currentlySelectedElement.gradientScale = (float)value;
                refresh(true);
            }
        }

        private void GradientFocusSlider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            Slider t = (Slider)sender;
            this.updateElementGradientFocus(t.Value);
            gragientFocusDragStarted = false;
        }

        private void GradientFocusSlider_DragStarted(object sender, DragStartedEventArgs e)
        {
            gragientFocusDragStarted = true;
        }

        private void GradientFocusSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!gragientFocusDragStarted)
            {
                this.updateElementGradientFocus(e.NewValue);
            }
        }

        /// <summary>
        /// Stores the gradient focus as float on the selected element and redraws; with no element
        /// selected it does nothing.
        /// </summary>
        private void updateElementGradientFocus(double value)
        {
            if (currentlySelectedElement != null)
            {
                currentlySelectedElement.gradientFocus = (float)value;
                refresh(true);
            }
        }

        private void ImageTransparencySlider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            Slider t = (Slider)sender;
            this.updateElementImageTransparancy(t.Value);
            imageTransparancyDragStarted = false;
        }

        private void ImageTransparencySlider_DragStarted(object sender, DragStartedEventArgs e)
        {
            imageTransparancyDragStarted = true;
        }

        private void ImageTransparencySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!imageTransparancyDragStarted)
            {
                this.updateElementImageTransparancy(e.NewValue);
            }
        }

        /// <summary>
        /// Stores the image transparency as float on the selected element and redraws, after
        /// logging the image slider's current value.
        /// </summary>
        private void updateElementImageTransparancy(double value)
        {
            Console.WriteLine("text transparency changed: " + this.imageTransparencySlider.Value);
            if (currentlySelectedElement != null)
            {
                currentlySelectedElement.imageTransparency = (float)value;
                refresh(true);
            }
        }
        private void GradientTransparencySlider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            Slider t = (Slider)sender;
            this.updateElementGradientTransparancy(t.Value);
            gradientTransparancyDragStarted = false;
        }

        private void GradientTransparencySlider_DragStarted(object sender, DragStartedEventArgs e)
        {
            gradientTransparancyDragStarted = true;
        }

        private void GradientTransparencySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!gradientTransparancyDragStarted)
            {
                this.updateElementGradientTransparancy(e.NewValue);
            }
        }

        /// <summary>
        /// Stores the gradient transparency as float on the selected element and redraws; with no
        /// element selected it does nothing.
        /// </summary>
        private void updateElementGradientTransparancy(double value)
        {
            if (currentlySelectedElement != null)
            {
                currentlySelectedElement.gradientTransparency = (float)value;
                refresh(true);
            }
        }

        private void ImageTransparencySlider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var selectedValue = this.ticketElementsListBox.SelectedItem;
        }
        #endregion

        /// <summary>
        /// Edits the ticket's details in a modal dialog; on OK the returned ticket replaces the
        /// current one, its design dpi is taken over, and the alignment grid is regenerated with
        /// the configured spacing and color. Cancelling leaves everything unchanged.
        /// </summary>
        private void TicketDetailsMenu_Click(object sender, RoutedEventArgs e)
        {
            newLayoutWindow dlg = new newLayoutWindow(ticket);
            dlg.ShowDialog();
            if (dlg.DialogResult == true)
            {
                this.ticket = dlg.ticket;
                this.dpi = (decimal)ticket.designDpi;
                this.AlignmentGrid = this.generateAlignmentGrid(this.ticket, settings.gridSpacing);
                this.initgridOverlay(this.AlignmentGrid, settings.gridcolor);
                if (this.menu_showgrid.IsChecked)
                {
                    // BeginInvoke queues the visibility change, so it runs after this handler
                    // returns, following the refresh below, and matches the show-grid menu's check
                    // state.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.gridImage.Visibility = Visibility.Visible;
                    }));
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.gridImage.Visibility = Visibility.Hidden;
                    }));
                }
                refresh(true);

                // The first element is selected only when the list has items; on an empty list the
                // selection is left as it is.
                if (this.ticketElementsListBox.Items.Count > 0)
                {
                    this.ticketElementsListBox.SelectedIndex = 0;
                }
                this.initIdentifierImgeOverlay(ticket);
            }
        }

        /// <summary>
        /// Text is applied when the box loses focus rather than on every keystroke.
        /// </summary>
        private void textBoxTextValue_LostFocus(object sender, RoutedEventArgs e)
        {
            updateElementText();
        }

        #region Donation
        private void donateMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Shown non-modally with Show, so the main window stays usable while it is open.
            DonationWindow dlg = new DonationWindow();
            dlg.Show();
        }

        private void registerMenuItem_Click(object sender, RoutedEventArgs e)
        {
            RegistrationWindow dlg = new RegistrationWindow();
            dlg.Show();
        }

        /// <summary>
        /// Checks the registry and the license file in the system folder to determine registration status
        /// </summary>
        private ProductLicense isRegistered()
        {
            // Looks for a license in the registry first, then in the license file in
            // systemLocation. A registry license counts as found unless its status is NotFound; a
            // file license counts only when Licensed, Trial, Expired or Banned, and is then copied
            // into the registry. With no registry hit and no file, a NotFound license is returned.
            ProductLicenseManager licensemanager;
            String productName = "BrabeVo";
            String projectName = "TicketMaker";
            ProductLicense checkedLicense = null;


            // The license manager is built from the public key XML read from an embedded resource.
            licensemanager = new ProductLicenseManager(
                Helpers.GetResourceString("TicketPrinter.RSAKeys.PublicKey.xml"));

            String licenseFolder = systemLocation;

            Microsoft.Win32.RegistryKey registrystructure;
            // Opens HKEY_CURRENT_USER\Software for writing; if the Registration subkey under it is
            // missing, registryLocation is null and the registry load is skipped.
            registrystructure = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true);
            String registrylocation = productName + "\\" + projectName + @"\Registration";
            Microsoft.Win32.RegistryKey registryLocation = registrystructure.OpenSubKey(registrylocation);
            bool hasActivated = false;

            if (registryLocation != null)
            {
                try
                {
                    checkedLicense = licensemanager.LoadLicenseFromRegistry(productName, projectName);
                    // A registry license reporting NotFound leaves hasActivated false, so the file
                    // check below still runs.
                    if (checkedLicense.Status != LicenseStatus.NotFound)
                    {
                        hasActivated = true;
                    }
                }
                catch (Exception e)
                {
                    // A failed registry load is only logged; the file check then runs as if no
                    // registry entry existed.
                    Console.WriteLine("Error loading license status from Registry: " + e.Message);
                }
            }
            //not found in registry, check for file
            if (!hasActivated)
            {
                if (File.Exists(System.IO.Path.Combine(licenseFolder, "TicketMaker.lic")))
                {
                    //has a registration file, get the current status
                    int trys = 0;
                    int maxtrys = 10;
                    // The file is read up to 10 times until it yields an accepted status; Invalid
                    // or NotFound results are retried.
                    while (trys < maxtrys && !hasActivated)
                    {
                        trys++;
                        checkedLicense = licensemanager.LoadLicenseFromFile(System.IO.Path.Combine(licenseFolder, "TicketMaker.lic"));

                        if (checkedLicense.Status == LicenseStatus.Licensed ||
                            checkedLicense.Status == LicenseStatus.Trial ||
                            checkedLicense.Status == LicenseStatus.Expired ||
                            checkedLicense.Status == LicenseStatus.Banned)
                        {
                            hasActivated = true;
                            //save to registry for future use
                            licensemanager.SaveLicenseToRegistry(productName, projectName, checkedLicense);
                        }
                        else
                        {
                            hasActivated = false;
                        }
                        // The pause follows every attempt, including a successful one, so a good
                        // first read still waits 500 ms and ten failed reads block the calling
                        // thread for about 5 seconds.
                        Thread.Sleep(500);
                    }
                }
                else
                {

                    //doesnt have license file
                    checkedLicense = new ProductLicense(LicenseStatus.NotFound, "Not Found");
                }
            }
            return checkedLicense;
        }

        public bool isUpdateAvailable()
        {
            bool isupdateavailable = false;
            try
            {
                // Passes this assembly's ProductVersion to the license manager's check; any
                // exception is logged and the method reports false.
                isupdateavailable = ProductLicenseManager.isUpdateAvailable(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion);
            }
            catch (Exception e)
            {
                Console.WriteLine("ERROR CHECKING FOR UPDATES: " +e.Message);
            }
            return isupdateavailable;
        }

        /// <summary>
        /// Asks the license manager for update details and, on any exception, asks
        /// ProductUpdateManager instead. The fallback call is not guarded, so an exception from it
        /// reaches the caller.
        /// </summary>
        public UpdateInfo getUpdateInfo()
        {
            UpdateInfo updateResult = new UpdateInfo();
            try
            {
                updateResult = ProductLicenseManager.getUpdateDetails();
            }
            catch
            {
                updateResult = ProductUpdateManager.getUpdateDetails();
            }
            return updateResult;
        }


        /// <summary>
        /// Checks to determine if the app needs to be updated, asks user if they want to update, or opens browser to update page
        /// </summary>
        private void checkForUpdates()
        {
            // An exception from showing the update message is swallowed silently, while other
            // failures in checking or fetching details are logged to the console.
            try
            {
                if (isUpdateAvailable())
                {
                    UpdateInfo newinfo = getUpdateInfo();
                    try
                    {
                        showUpdateMessage(newinfo);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error checking for updates: "+e.Message);
            }
        }

        /// <summary>
        /// Runs the license check, shows the status text, then either shows the donation window or
        /// checks in a licensed copy. Every exception, including one from a null license at the
        /// switch, ends in the console log below.
        /// </summary>
        private void registrationCheckIn()
        {

            try
            {
                license = isRegistered();

                // Each status posts its label text through the dispatcher, so the label is set on
                // the UI thread; Banned, Invalid and NotFound all show "Not Registered", and
                // Licensed clears the label.
                switch (license.Status)
                {
                    case (LicenseStatus.Trial):
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.updateRegistrationStatus("Trial Version");
                        }));
                        break;
                    case (LicenseStatus.Licensed):
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.updateRegistrationStatus("");
                        }));
                        break;
                    case (LicenseStatus.Expired):
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.updateRegistrationStatus("Registration Has Expired");
                        }));
                        break;
                    case (LicenseStatus.Banned):
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.updateRegistrationStatus("Not Registered");
                        }));
                        break;
                    case (LicenseStatus.Invalid):
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.updateRegistrationStatus("Not Registered");
                        }));
                        break;
                    case (LicenseStatus.NotFound):
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.updateRegistrationStatus("Not Registered");
                        }));
                        break;
                }

                // Any status other than Licensed opens the donation window modally, so this method
                // does not return until it is closed.
                if (license==null || license.Status != LicenseStatus.Licensed || license.Status == LicenseStatus.Trial)
                {
                    DonationWindow dlg = new DonationWindow();
                    dlg.ShowDialog();
                }
                else
                {
                    try
                    {
                        // The label is also cleared directly here; an exception from doing so is
                        // ignored.
                        this.updateRegistrationStatus("");
                    }
                    catch
                    {
                    }
                    try
                    {
                        String version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
                        ProductLicenseManager licensemanager = new ProductLicenseManager(
                            Helpers.GetResourceString("TicketPrinter.RSAKeys.PublicKey.xml"));
                        // Passes the registration code, machine hash, registrant names and email,
                        // the current local time and the product version; any failure is ignored
                        // so the check-in never stops this method.
                        licensemanager.CheckIn(license.LicenseInfo.RegistrationCode, license.LicenseInfo.machineHash,license.LicenseInfo.RegisteredToFirstName,license.LicenseInfo.RegisteredToLastName,license.LicenseInfo.RegisteredToEmail,DateTime.Now,version);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error checking registration: " + e.Message);
            }
        }

        public void updateRegistrationStatus(string registrationText)
        {
            // Sets the label directly, so callers off the UI thread must go through the
            // dispatcher, as registrationCheckIn does, since WPF controls may be touched only on
            // their owning thread.
            this.labelRegistration.Content = registrationText;
        }

        private void showUpdateMessage(UpdateInfo info)
        {
            // Without a version nothing is shown; a DownloadURL that is null or shorter than five
            // characters gets an information-only message, and a longer one offers a download.
            if (info.Version != null && info.Version.Length > 0)
            {
                if (info.DownloadURL == null || info.DownloadURL.Length < 5)
                {
                    System.Windows.MessageBox.Show("Version " + info.Version + " is now available for download. " + Environment.NewLine + info.releaseNotes + Environment.NewLine + "Please visit http://www.brabevo.com for more details on the newest release.", "Update Available");
                }
                else
                {
                    if (System.Windows.MessageBox.Show("Version " + info.Version + " is now available for download. " + Environment.NewLine + info.releaseNotes + Environment.NewLine + "Would you like to download the update now?", "Update Available", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        //download the update

                        // Do MS Vista+ file dialog
                        String fileDestination = "";
                        // A destination is chosen only where the newer common file dialog is
                        // supported; elsewhere fileDestination stays empty and nothing is
                        // downloaded.
                        if (CommonFileDialog.IsPlatformSupported)
                        {

                            // Create a new MS Vista+ OpenFileDialog
                            CommonOpenFileDialog cofd = new CommonOpenFileDialog();

                            cofd.EnsureReadOnly = true;
                            cofd.AllowNonFileSystemItems = false;
                            cofd.Multiselect = false;
                            cofd.EnsurePathExists = true;

                            string fileName = "";
                            // The default file name is the text after the last slash; for example
                            // ".../files/setup.zip" gives "setup.zip", and a URL without a slash
                            // gives the whole URL, since LastIndexOf returns -1 and 1 is added.
                            int last_slash_index = info.DownloadURL.LastIndexOf('/') + 1;
                            fileName = info.DownloadURL.Substring(last_slash_index);

                            // Sets the filename
                            cofd.DefaultFileName = fileName;
                            try
                            {
                                // The dialog opens in the Documents folder; a failure to set it is
                                // ignored and the dialog's own default is used.
                                cofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                            }
                            catch
                            {
                            }


                            // Sets caption
                            cofd.Title = "Download Location";
                            try
                            {
                                if (cofd.ShowDialog() == CommonFileDialogResult.Ok)
                                {
                                    // Create shell object from the selected path
                                    ShellObject shellObj = null;
                                    try
                                    {
                                        // If the shell object cannot be created, shellObj stays
                                        // null and the destination below becomes empty, so nothing
                                        // is downloaded.
                                        shellObj = cofd.FileAsShellObject;
                                    }
                                    catch
                                    {
                                        System.Windows.MessageBox.Show("Error: Could not create a ShellObject from the selected item");
                                    }
                                    // Set path: a picked file is the destination, and a picked
                                    // folder gets the update's own file name inside it.
                                    fileDestination = (shellObj is ShellContainer) ? System.IO.Path.Combine(shellObj.ParsingName, fileName) : (shellObj != null) ? shellObj.ParsingName : string.Empty;
                                }
                            }
                            catch (Exception e2)
                            {
                                System.Windows.MessageBox.Show("Couldnt Open File dialog. " + e2.Message);
                            }
                        }

                        // Nothing is downloaded without a destination, as when the dialog is
                        // cancelled.
                        if (fileDestination.Length > 0)
                        {
                            downloadFile(info.DownloadURL, fileDestination);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Starts an asynchronous download and returns at once; the second argument is used as the
        /// full path of the file written. If starting the download throws, the client is disposed
        /// here and an error message shown; otherwise UpdateDownloadCompleted disposes it.
        /// </summary>
        public void downloadFile(string sourceURL, string destinationFolder)
        {
            WebClient client = new WebClient();
            try
            {
                client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(UpdateDownloadCompleted);
                client.DownloadFileAsync(new Uri(sourceURL), destinationFolder);
            }
            catch
            {
                client.Dispose();
                System.Windows.MessageBox.Show("There was an error downloading, try again later.");
            }
        }

        private void UpdateDownloadCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            ((WebClient)sender).Dispose();
            // A failed or cancelled download shows the error message and stops before the success
            // message.
            if (e.Error != null || e.Cancelled)
            {
                System.Windows.MessageBox.Show("There was an error downloading, try again later.");
                return;
            }
            System.Windows.MessageBox.Show("The update file has been successfully downloaded. Please manually update." + Environment.NewLine + " Visit http://brabevo.com for information on the newest release." );
        }
        #endregion

        /// <summary>
        /// While the drop-down is open, handling is deferred: the flag records the open state, and
        /// the selection is handled immediately only when the list is closed and
        /// populateDetailsComplete is set, so selection changes made before details are populated
        /// are not applied.
        /// </summary>
        private void imageSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox imageSelectionCombobox = sender as ComboBox;
            handleImageSelectionChanged = imageSelectionCombobox.IsDropDownOpen;
            if (populateDetailsComplete && !handleImageSelectionChanged)
            {
                HandleImageSelection();
                refresh(true);
            }
        }

        private void imageSelectionComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // Applies a selection that changed while the drop-down was open, since the change
            // handler deferred it.
            if (handleImageSelectionChanged)
            {
                HandleImageSelection();
                refresh(true);
            }
            // Reset after each close, so a close with no change made while open does nothing.
            handleImageSelectionChanged = false;
        }
    }
}
