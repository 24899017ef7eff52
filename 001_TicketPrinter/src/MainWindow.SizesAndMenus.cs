/*
 * Edits the selected ticket element and the window around it. It sets the element's image to none,
 * a QR code, a linear barcode or a chosen file. Inch boxes are converted into pixel boxes, and
 * Apply buttons copy those pixel values to the element. It also sets stacking order, corner radius
 * and text wrap, and handles preview zoom, undo, snap and grid toggles and CSV import of custom
 * bindings. Most edits act on currentlySelectedElement and end with refresh(true), while preview
 * image updates are queued on the window's Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using md = System.Drawing;
using System.Windows.Media;
using MoviePosterCommon;
using System.IO;
using CommandLine;
using System.Xml.Serialization;
using WatTmdb.V3;
using Registration;
using WatTmdb;
using System.Windows.Controls.Primitives;
using System.Resources;
using Microsoft.VisualBasic.FileIO;
using Microsoft.WindowsAPICodePack.Shell;
using System.IO.Compression;
using Point = System.Windows.Point;

namespace TicketPrinter
{
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Turns the choice in imageSelectionComboBox into the selected element's image fields:
        /// image holds the picture fitted to the element's width and height, rawimage an unscaled
        /// picture for the preview, and imageFile marks generated pictures as "QR" or "BARCODE".
        /// The choice is the text after the last ": " of the selected value, lowercased, so "Item:
        /// QR Code" becomes "qr code"; an unmatched choice does nothing. Any exception, including
        /// one from having no selection, is swallowed by the outer catch.
        /// </summary>
        private void HandleImageSelection()
        {
            try
            {
                string selectedItem = imageSelectionComboBox.SelectedValue.ToString().ToLower().Split(new string[] { ": " }, StringSplitOptions.None).Last();
                switch (selectedItem)
                {
                    // An empty imageFile and null images mark the element as having no picture.
                    case "none":
                        currentlySelectedElement.imageFile = "";
                        currentlySelectedElement.image = null;
                        currentlySelectedElement.rawimage = null;
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            elementImagePreview.Source = null;
                        }));
                        break;
                    case "qr code":
                        QRCoder.QRCodeGenerator _qrCode = new QRCoder.QRCodeGenerator();
                        // Encodes the element's textString as it is at this moment, at error
                        // correction level Q, the second highest of QR's four levels.
                        QRCoder.QRCode qr = new QRCoder.QRCode(_qrCode.CreateQrCode(currentlySelectedElement.textString, QRCoder.QRCodeGenerator.ECCLevel.Q, false));
                        // GetGraphic(20) draws each QR module 20 pixels wide, so a 25-module code
                        // becomes a 500-pixel square plus any quiet-zone border; FixedSize then
                        // fits that into the element's box on white.
                        currentlySelectedElement.image = TicketGenerator.FixedSize(qr.GetGraphic(20), currentlySelectedElement.width, currentlySelectedElement.height, md.Color.White);
                        // A second GetGraphic call gives a separate unscaled bitmap for rawimage
                        // and the preview.
                        currentlySelectedElement.rawimage = qr.GetGraphic(20);
                        // Marked only once the picture is made, so a failure leaves the element as
                        // it was.
                        currentlySelectedElement.imageFile = "QR";
                        // The preview update runs later on the Dispatcher, outside this method's
                        // try, and reads currentlySelectedElement at that time rather than now.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            elementImagePreview.Source = BitmapToImageSource((md.Bitmap)currentlySelectedElement.rawimage);
                        }));
                        break;
                    case "linear barcode":
                        // The renderer makes a new bitmap on each call, which rawimage keeps. The
                        // fitted copy is made from it.
                        md.Image barcode = Code128Rendering.MakeBarcodeImage(currentlySelectedElement.textString, 2, true);
                        currentlySelectedElement.image = TicketGenerator.FixedSize(barcode, currentlySelectedElement.width, currentlySelectedElement.height, md.Color.White);
                        currentlySelectedElement.rawimage = barcode;
                        currentlySelectedElement.imageFile = "BARCODE";
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            elementImagePreview.Source = BitmapToImageSource((md.Bitmap)currentlySelectedElement.rawimage);
                        }));
                        break;
                    case "custom image":
                        // Stays empty unless the element's current image file still exists, in
                        // which case the file dialog opens in that file's folder.
                        string startfolder = "";
                        try
                        {
                            if (File.Exists(currentlySelectedElement.imageFile))
                            {
                                FileInfo fileinfo = new FileInfo(currentlySelectedElement.imageFile);
                                if (Directory.Exists(fileinfo.DirectoryName))
                                {
                                    startfolder = fileinfo.DirectoryName;
                                }
                            }
                        }
                        catch { }
                        openImageFile(startfolder);
                        // Shows whatever rawimage holds once openImageFile has returned.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            elementImagePreview.Source = BitmapToImageSource((md.Bitmap)currentlySelectedElement.rawimage);
                        }));
                        break;
                }
            }
            catch { }

        }

        private void MenuItemShowGrid_Checked(object sender, RoutedEventArgs e)
        { // grid back ground
            this.Dispatcher.BeginInvoke(new Action(() => {
                gridImage.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// Both grid handlers only switch gridImage's visibility through the Dispatcher.
        /// </summary>
        private void MenuItemShowGrid_Unchecked(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() => {
                // Hidden rather than Collapsed keeps the grid image's layout space, so the preview
                // does not shift when the grid is turned off.
                gridImage.Visibility = Visibility.Hidden;
            }));
        }

        /// <summary>
        /// Only fills the pixel box; the element keeps its old xpos until buttonApplyXpos_Click
        /// copies the value over.
        /// </summary>
        private void numericXpos_Inches_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {

            if (numericXpos_Inches.Value.HasValue)
            {
                // The spinner works in pixels, so inches are multiplied by dpi and rounded to a
                // whole pixel: 2.5 in at 96 dpi gives 240, and 0.01 in gives 0.96 and becomes 1.
                // Clearing the inch box also clears the pixel box.
                numericXpos.Value = (int?)Math.Round(numericXpos_Inches.Value.GetValueOrDefault() * dpi);
            }
            else
            {
                numericXpos.Value = null;

            }

        }

        private void numericYpos_Inches_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {

            if (numericYpos_Inches.Value.HasValue)
            {
                // Math.Round's default sends a half to the even neighbour: at 96 dpi, 1/64 in
                // gives 1.5 and becomes 2, while 1/192 in gives 0.5 and becomes 0.
                numericYpos.Value = (int?)Math.Round(numericYpos_Inches.Value.GetValueOrDefault() * dpi);
            }
            else
            {
                numericYpos.Value = null;

            }

        }

        /// <summary>
        /// Works like the other inch boxes, but also logs the converted pixel value, and any
        /// exception goes to the console instead of the caller.
        /// </summary>
        private void numericHeight_Inches_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                if (numericHeight_Inches.Value.HasValue)
                {

                    // Same inch-to-pixel conversion as the position boxes, rounded to a whole
                    // pixel.
                    int h = (int)Math.Round(numericHeight_Inches.Value.GetValueOrDefault() * dpi);
                    numericHeight.Value = h;
                    Console.WriteLine("inches: " + h);
                }
                else
                {
                    numericHeight.Value = null;

                }
            }
            catch (Exception exc)
            {
                Console.WriteLine("something is wrong here: " + exc.Message);
            }
        }

        private void numericWidth_Inches_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (numericWidth_Inches.Value.HasValue)
            {
                numericWidth.Value = (int?)Math.Round(numericWidth_Inches.Value.GetValueOrDefault() * dpi);
            }
            else
            {
                numericWidth.Value = null;

            }
        }

        private void buttonApplyHeight_Click(object sender, RoutedEventArgs e)
        {
            if (currentlySelectedElement != null)
            {
                // An empty box changes nothing. Refresh and re-identification run only on a real
                // change.
                if (numericHeight.Value.HasValue && currentlySelectedElement.height != numericHeight.Value.Value)
                {
                    currentlySelectedElement.height = numericHeight.Value.Value;
                    // The element is redrawn before identifyElement runs on it; all four apply
                    // handlers keep this order.
                    refresh(true);
                    identifyElement(currentlySelectedElement);
                }
            }
        }

        /// <summary>
        /// Same rule as the height apply: an empty box and unchanged widths do nothing.
        /// </summary>
        private void buttonApplyWidth_Click(object sender, RoutedEventArgs e)
        {
            if (currentlySelectedElement != null)
            {
                if (numericWidth.Value.HasValue && currentlySelectedElement.width != numericWidth.Value.Value)
                {

                    currentlySelectedElement.width = numericWidth.Value.Value;
                    refresh(true);
                    identifyElement(currentlySelectedElement);
                }
            }
        }

        /// <summary>
        /// Takes its value from numericXpos, which the inch box also fills, with the same guard and
        /// order as the size buttons.
        /// </summary>
        private void buttonApplyXpos_Click(object sender, RoutedEventArgs e)
        {
            if (currentlySelectedElement != null)
            {
                if (numericXpos.Value.HasValue && currentlySelectedElement.xpos != numericXpos.Value.Value)
                {
                    currentlySelectedElement.xpos = numericXpos.Value.Value;
                    refresh(true);
                    identifyElement(currentlySelectedElement);
                }
            }

        }

        private void buttonApplyYpos_Click(object sender, RoutedEventArgs e)
        {
            if (currentlySelectedElement != null)
            {
                if (numericYpos.Value.HasValue && currentlySelectedElement.ypos != numericYpos.Value.Value)
                {
                    currentlySelectedElement.ypos = numericYpos.Value.Value;
                    refresh(true);
                    identifyElement(currentlySelectedElement);
                }
            }
        }

        /// <summary>
        /// Reading IsChecked instead of a constant gives the new state in both the Checked and the
        /// Unchecked handler, and the settings are written to settingsLocation on every toggle.
        /// </summary>
        private void MenuItemSnapToElement_Checked(object sender, RoutedEventArgs e)
        {
            settings.snapToElement = menu_snaptoelement.IsChecked;
            settings.save(settingsLocation);

        }

        private void MenuItemSnapToElement_Unchecked(object sender, RoutedEventArgs e)
        {
            settings.snapToElement = menu_snaptoelement.IsChecked;
            settings.save(settingsLocation);
        }

        /// <summary>
        /// Same pattern as the element-snap handlers, for the grid-snap flag.
        /// </summary>
        private void MenuItemSnapToGrid_Unchecked(object sender, RoutedEventArgs e)
        {
            settings.snapToGrid = menu_snaptogrid.IsChecked;
            settings.save(settingsLocation);

        }

        private void MenuItemSnapToGrid_Checked(object sender, RoutedEventArgs e)
        {
            settings.snapToGrid = menu_snaptogrid.IsChecked;
            settings.save(settingsLocation);

        }

        /// <summary>
        /// Sets the expander directly, without going through the Dispatcher as the grid handlers
        /// do.
        /// </summary>
        private void MenuItemShowEditor_Checked(object sender, RoutedEventArgs e)
        {
            layouteditexpander.IsExpanded = true;
        }

        private void MenuItemShowEditor_Unchecked(object sender, RoutedEventArgs e)
        {
            layouteditexpander.IsExpanded = false;
        }

        /// <summary>
        /// The list order of ticket.elements is the stacking order, so moving the element in the
        /// list changes what it draws over. Without a selected element (IndexOf gives -1) or with
        /// an empty box, nothing moves.
        /// </summary>
        private void numericZorder_LostFocus(object sender, RoutedEventArgs e)
        {
            int index = ticket.elements.IndexOf(currentlySelectedElement);
            if (index < 0 || !numericZorder.Value.HasValue)
            {
                return;
            }

            // Kept before RemoveAt so the same element can be inserted again.
            TicketElement t = ticket.elements[index];
            ticket.elements.RemoveAt(index);
            int v = numericZorder.Value.Value;
            // Count is taken after the removal, so the clamp puts the element on top: with 5
            // elements, moving the one at 1 to 9 leaves 4 after removal, v becomes 4, the element
            // goes last and the box shows 4.
            if (v >= ticket.elements.Count)
            {
                v = ticket.elements.Count;
                numericZorder.Value = v;
            }
            ticket.elements.Insert(v, t);

            refresh(true);
        }

        /// <summary>
        /// Does nothing, so values passed through while typing or spinning do not reorder the list;
        /// the move waits for numericZorder_LostFocus.
        /// </summary>
        private void numericZorder_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
        }

        /// <summary>
        /// The last history entry stands for the current state, so dropping it and rebuilding
        /// ticket from the new last entry goes back one step: [A, B, C] becomes [A, B] with ticket
        /// built from B. With one entry or none there is nothing earlier, and nothing happens.
        /// </summary>
        private void UndoMenu_Click(object sender, RoutedEventArgs e)
        {
            if (ticketChangeHistory.Count > 1)
            {
                ticketChangeHistory.RemoveAt(ticketChangeHistory.Count - 1);
                ticket = new TicketLayout(ticketChangeHistory[ticketChangeHistory.Count - 1]);
                refresh(false);

                firstundo = false;
                // The selection referred to the layout before the undo, so it is dropped and the
                // details panel emptied.
                currentlySelectedElement = null;
                populateElementDetails(null);
                if (ticket != null)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // A fresh ticket-sized 32-bit ARGB bitmap replaces the overlay, clearing
                        // whatever the old overlay showed.
                        overlayImage.Source = BitmapToImageSource(new md.Bitmap(ticket.width, ticket.height, md.Imaging.PixelFormat.Format32bppArgb));
                    }));


                }
            }
        }

        /// <summary>
        /// Applied when the box loses focus and only on a real change. A positive radius unchecks
        /// all four borders, while a radius of 0 leaves them as they are: going from 0 to 8 clears
        /// the borders, and going back from 8 to 0 does not restore them.
        /// </summary>
        private void numericCornerRadius_LostFocus(object sender, RoutedEventArgs e)
        {
            if (currentlySelectedElement != null)
            {
                if (numericCornerRadius.Value.HasValue && currentlySelectedElement.cornerRadius != numericCornerRadius.Value.Value)
                {
                    currentlySelectedElement.cornerRadius = numericCornerRadius.Value.Value;
                    if (currentlySelectedElement.cornerRadius > 0)
                    {
                        checkallboarders(false);

                    }
                    refresh(true);
                }
            }

        }

        /// <summary>
        /// Sets the four border check boxes to the same state; their handlers then add or remove
        /// each side, and each handler's own call here changes nothing more.
        /// </summary>
        private void checkallboarders(bool set)
        {
            checkBoxBoarderTop.IsChecked = set;
            checkBoxBoarderBottom.IsChecked = set;
            checkBoxBoarderLeft.IsChecked = set;
            checkBoxBoarderRigt.IsChecked = set;
        }


        /// <summary>
        /// The slider is a percentage of the visible scroll area: at 150 with an 800 by 600 area,
        /// the preview grid becomes 1200 by 900 and the scroll bars show; at 100 or below it fits
        /// and the bars are hidden.
        /// </summary>
        private void scaleslider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The null check lets the event pass harmlessly before previewimagegrid is set; other
            // failures end in the empty catch.
            if (previewimagegrid != null)
            {
                try
                {
                    if (scaleslider.Value > 100)
                    {
                        scrollview.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                        scrollview.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                    }
                    else
                    {
                        scrollview.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                        scrollview.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    }
                    previewimagegrid.Height = scrollview.ActualHeight * scaleslider.Value / 100;
                    previewimagegrid.Width = scrollview.ActualWidth * scaleslider.Value / 100;
                }
                catch { }
            }
        }

        /// <summary>
        /// Repeats the slider's sizing with the new ActualWidth and ActualHeight, so the zoom
        /// percentage holds when the window is resized.
        /// </summary>
        private void scrollview_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                if (scaleslider.Value > 100)
                {
                    scrollview.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                    scrollview.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                }
                else
                {
                    scrollview.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    scrollview.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                }
                previewimagegrid.Height = scrollview.ActualHeight * scaleslider.Value / 100;
                previewimagegrid.Width = scrollview.ActualWidth * scaleslider.Value / 100;
            }
            catch
            {

            }
        }


        /// <summary>
        /// Reads a CSV whose first three rows describe columns 1 onward: row 0 gives the binding
        /// names, row 1 their types and row 2 their descriptions, and column 0 of these rows is not
        /// read. Each later row becomes one customBinding named by its first cell, with one field
        /// per column. A missing file changes nothing; otherwise customBindings and
        /// customBindingSelectCombobox are replaced. Quoted cells keep their commas, since
        /// TextFieldParser handles quoted fields by default.
        /// </summary>
        void importCustomBindings(string filename)
        {
            if (File.Exists(filename))
            {
                using (TextFieldParser parser = new TextFieldParser(filename))
                {
                    parser.TextFieldType = FieldType.Delimited;
                    parser.SetDelimiters(",");
                    List<List<string>> allfields = new List<List<string>>();
                    while (!parser.EndOfData)
                    {
                        string[] fields = parser.ReadFields();
                        List<string> row = new List<string>();
                        foreach (string field in fields)
                        {
                            row.Add(field);
                        }
                        allfields.Add(row);
                    }
                    List<customBindingField> availableBindings = new List<customBindingField>();
                    // Columns past the shortest header row have no binding and are left out.
                    int headerColumns = allfields.Count > 2 ? Math.Min(allfields[0].Count, Math.Min(allfields[1].Count, allfields[2].Count)) : 0;
                    if (allfields.Count > 2)
                    {
                        if (allfields[0].Count > 1)
                        {
                            // Header rows of 5, 4 and 5 cells give headerColumns 4, so columns 1
                            // to 3 become bindings; fewer than three rows give 0 and no bindings.
                            for (int f = 1; f < headerColumns; f++)
                            {
                                customBindingField newCustom = new customBindingField();
                                newCustom.binding = allfields[0][f];
                                // This header pass knows three type names; any other, datetime
                                // included, leaves the type at its default.
                                switch (allfields[1][f].ToLower())
                                {
                                    case "string": newCustom.type = customBindingType.String; break;
                                    case "imageurl": newCustom.type = customBindingType.ImageURL; break;
                                    case "localimage": newCustom.type = customBindingType.LocalImage; break;
                                }
                                newCustom.description = allfields[2][f];
                                newCustom.value = "";
                                availableBindings.Add(newCustom);
                            }
                        }
                    }
                    // Relabels every binding-list item whose Tag starts with the binding name,
                    // ignoring case, as "Tag (description)"; because it is a prefix match, a
                    // binding named "title" would also relabel an item tagged "title2".
                    foreach (var alc in availableBindings)
                    {
                        foreach (ComboBoxItem item in bindinglistcombobox.Items)
                        {

                            if (((string)item.Tag).ToLower().StartsWith(alc.binding.ToLower()))
                            {
                                item.Content = ((string)item.Tag) + " (" + alc.description + ")";
                            }
                        }
                    }

                    // Built afresh, so a second import replaces the first one's rows instead of
                    // adding to them.
                    customBindings = new List<customBinding>();
                    if (allfields.Count > 3)
                    {
                        for (int i = 3; i < allfields.Count; i++)
                        {
                            // Rows with only a name or only one cell are skipped. Cells of a value
                            // row past the header rows have no binding and are left out.
                            if (allfields[i].Count > 1)
                            {
                                customBinding cb = new customBinding();
                                cb.description = allfields[i][0];
                                cb.fields = new List<customBindingField>();
                                for (int a = 1; a < allfields[i].Count && a < headerColumns; a++)
                                {
                                    customBindingField cbf = new customBindingField();
                                    cbf.binding = allfields[0][a];
                                    // The type is read again from row 1 for every value cell, and
                                    // this pass also knows datetime.
                                    switch (allfields[1][a].ToLower())
                                    {
                                        case "string": cbf.type = customBindingType.String; break;
                                        case "imageurl": cbf.type = customBindingType.ImageURL; break;
                                        case "localimage": cbf.type = customBindingType.LocalImage; break;
                                        case "datetime": cbf.type = customBindingType.Datetime; break;
                                    }
                                    cbf.description = allfields[2][a];
                                    // Only the value comes from this row; the name, type and
                                    // description come from the header rows of the same column.
                                    cbf.value = allfields[i][a];
                                    cb.fields.Add(cbf);
                                }
                                customBindings.Add(cb);
                            }

                        }
                    }
                    // Each item carries its customBinding in Tag, which
                    // customBindingSelectCombobox_SelectionChanged reads back.
                    customBindingSelectCombobox.Items.Clear();
                    foreach (customBinding cb in customBindings)
                    {
                        ComboBoxItem item = new ComboBoxItem();
                        item.Content = cb.description;
                        item.Tag = cb;
                        customBindingSelectCombobox.Items.Add(item);
                    }
                    Console.WriteLine("Done Importing Custom CSV");
                }
            }

        }

        /// <summary>
        /// Opens in the user's Documents folder and stores the chosen path in customBindingsFile
        /// before importing; cancelling leaves both the path and the bindings unchanged.
        /// </summary>
        private void importbindingsMenuItem_Click(object sender, RoutedEventArgs e)
        {// import custom bindings
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            openFileDialog1.FileName = "";
            openFileDialog1.Filter = "Comma Seperated Values (*.csv)|*.csv";
            openFileDialog1.CheckFileExists = true;
            openFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            System.Windows.Forms.DialogResult dlgresult = openFileDialog1.ShowDialog();
            if (System.Windows.Forms.DialogResult.OK == dlgresult)
            {
                customBindingsFile = openFileDialog1.FileName;
                importCustomBindings(customBindingsFile);
            }
        }

        /// <summary>
        /// Copies the combo box selection into selectedCustomBinding by reading the customBinding
        /// that importCustomBindings stored in the item's Tag. No selection, as after the items are
        /// cleared, sets it to null.
        /// </summary>
        private void customBindingSelectCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((ComboBox)sender).SelectedItem != null)
            {
                selectedCustomBinding = (customBinding)((ComboBoxItem)((ComboBox)sender).SelectedItem).Tag;
            }
            else
            {
                selectedCustomBinding = null;
            }
        }

        /// <summary>
        /// Writes the wrap flag straight to the element and redraws; with no element selected the
        /// check box changes nothing.
        /// </summary>
        private void checkBoxWrapText_Checked(object sender, RoutedEventArgs e)
        {
            if (currentlySelectedElement != null)
            {
                currentlySelectedElement.textWrap = true;
                refresh(true);
            }
        }

        private void checkBoxWrapText_Unchecked(object sender, RoutedEventArgs e)
        {
            if (currentlySelectedElement != null)
            {
                currentlySelectedElement.textWrap = false;
                refresh(true);
            }
        }
    }
}
