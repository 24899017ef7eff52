/*
 * Runs the ticket editor canvas of the main window. It handles mouse selection, resizing and
 * moving of ticket elements on an overlay image, snapping to a grid or to other elements, adding,
 * removing and reordering elements, field binding, PNG export, print preview and printing. Each
 * edit changes the shared ticket and then calls refresh, which stores a copy in
 * ticketChangeHistory and renders another copy on a background thread; the result reaches
 * previewBitmap and the image control through the Dispatcher. MouseDown records the start point,
 * the resize mode and the hit element, and MouseUp copies the geometry from
 * currentlySelectedElementChangePreview into the selected element. Overlay pixel positions become
 * ticket units when multiplied by the larger of the width and height ratios.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using System.Drawing.Imaging;
using System.Drawing;
using WatTmdb;
using WatTmdb.V3;
using System.Xml.Serialization;
using System.Threading;
using System.Windows.Threading;
using System.Drawing.Printing;
using System.Printing;
using System.Windows.Forms;
using Registration;
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using CommandLine;
using System.Windows.Controls.Primitives;

namespace TicketPrinter
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>

    public partial class MainWindow : Window
    {

        private void releadLayoutButton_Click(object sender, RoutedEventArgs e)
        {
            // Reloads the layout from the path held in layoutFile, replacing the ticket being
            // edited with what that file contains.
            this.openLayoutFromFile(this.layoutFile);
        }

        private void refreshButton_Click(object sender, RoutedEventArgs e)
        {
            // refresh does nothing while populateDetailsComplete is false, so the flag is forced
            // on here to make the button always start a render.
            this.populateDetailsComplete = true;
            this.refresh(true);
        }

        /// <summary>
        /// addtohistory is nullable, and only an explicit true stores a history entry; false and
        /// null both render without adding one.
        /// </summary>
        private void refresh(bool? addtohistory = true)
        {
            // Until the element details have been filled in, refresh is a no-op; this keeps
            // renders and history entries from being made while the controls are still being
            // populated.
            if (populateDetailsComplete)
            {
                if (addtohistory == true)
                {
                    // History gets its own TicketLayout copy, so later edits to ticket do not
                    // change entries already stored.
                    ticketChangeHistory.Add(new TicketLayout(ticket));
                }
                firstundo = true;
                // Rendering runs on a separate thread so the window stays responsive. Each refresh
                // starts its own thread on its own copy of the ticket, so later edits cannot change
                // it mid-render; quick edits' renders take turns on renderLock.
                TicketLayout snapshot = new TicketLayout(ticket);
                // renderCount is incremented here on the calling thread, and each render keeps its
                // own number so refreshAction can tell whether a newer refresh has started since.
                int render = ++renderCount;
                Thread t1 = new Thread(() => refreshAction(snapshot, render));

                t1.Start();
            }
        }


        private System.Drawing.Bitmap addWatermark(Bitmap ticketBitmap)
        {
            // Builds a temporary element that is never added to ticket.elements, so the watermark
            // only appears in the bitmap returned here.
            TicketElement waterMarkElement = new TicketElement("watermark");
            // Integer division sets the strip height, so a ticket 600 high gets a 30-unit strip
            // and anything under 20 gets height 0.
            waterMarkElement.height = ticket.height / 20;
            waterMarkElement.width = ticket.width;
            waterMarkElement.gradientColor1 = System.Drawing.Color.LightGray;
            waterMarkElement.gradientColor2 = System.Drawing.Color.LightGray;
            waterMarkElement.boarderSides = new List<string>();
            waterMarkElement.boarderThickness = 0;
            // Both gradient colours are the same light grey, so the strip is a flat grey band
            // drawn with 0.8 transparency and centred black text at size 30.
            waterMarkElement.gradientTransparency = 0.8F;
            waterMarkElement.textVerticalAlignment = "center";
            waterMarkElement.textHorizontalAlignment = "center";
            waterMarkElement.textColor = System.Drawing.Color.Black;
            waterMarkElement.textSize = 30;

            waterMarkElement.textString = "This ticket was created using ZenbeTix Cinema TicketMaker";

            // The strip is drawn onto the bitmap passed in, and the result of addTicketElement is
            // cast back to Bitmap for saving.
            return (Bitmap)TicketGenerator.addTicketElement(ticketBitmap, waterMarkElement);
        }

        /// <summary>
        /// Runs off the UI thread. Only the createTicket call happens here, under renderLock, and
        /// every control update is queued to the Dispatcher. The picture of a render that a later
        /// refresh has overtaken (render is no longer renderCount) is not shown.
        /// </summary>
        private void refreshAction(TicketLayout snapshot, int render)
        {
            // Each BeginInvoke queues its action on the UI thread, and the actions run in the
            // order they were queued.
            this.Dispatcher.BeginInvoke(new Action(() => { this.showProgress("Rendering Ticket, please wait."); }));
            Bitmap newPreview;
            lock (renderLock)
            {
                // Rendering uses the snapshot, the current previewScale and the active layers, so
                // only elements on those layers end up in the picture.
                newPreview = (Bitmap)TicketGenerator.createTicket(snapshot, this.previewScale, this.activeLayers);
            }
            this.Dispatcher.BeginInvoke(new Action(() => { if (render == renderCount) this.previewBitmap = newPreview; }));
            // The image control is set from the field previewBitmap, not from newPreview, so it
            // shows whatever previewBitmap holds when this queued action runs.
            this.Dispatcher.BeginInvoke(new Action(() => { this.ticketImage.Source = BitmapToImageSource(this.previewBitmap); }));
            // The element list is rebuilt after every render, so list items and their Tag elements
            // follow the latest state of the ticket.
            this.Dispatcher.BeginInvoke(new Action(() => { this.populateElementsList(); }));
            this.Dispatcher.BeginInvoke(new Action(() => { this.showProgress(""); }));
        }

        private void showProgress(string status)
        {
            // Passing an empty string clears the label; refreshAction does this once its other
            // queued UI updates have run.
            this.statusLabel.Content = status;
        }


        private void donateButton_Click(object sender, RoutedEventArgs e)
        {
            string business = "donate@cinema-tickets.example";
            string itemName = "TicketMaker";
            string language = "US";
            string currency = "USD";
            // The donation URL is put together from the fixed business, item, language and
            // currency values, with no escaping applied to them.
            string url = "https://www.paypal.com/cgi-bin/webscr?cmd=_donations&business=" + business + "&lc=" + language + "&item_name=" + itemName + "&currency_code=" + currency + "&bn=PP%2dDonationsBF";
            // Process.Start on a URL hands it to the shell, which opens it in the default browser.
            System.Diagnostics.Process.Start(url);
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
        }

        private void exportPngMenuItem_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.AddExtension = true;
            // The suggested file name comes from the ticket name with characters that are not
            // allowed in file names removed by MakeValidFileName.
            sfd.FileName = TicketGenerator.MakeValidFileName(this.ticket.Name);
            sfd.CheckFileExists = false;
            sfd.Filter = "PNG Image (*.png)|*.png";
            // The dialog opens in the user's Documents folder; CheckFileExists is off, so a new
            // file name is accepted.
            sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            DialogResult res = sfd.ShowDialog();
            if (System.Windows.Forms.DialogResult.OK == res)
            {
                String filename = sfd.FileName;
                Bitmap toSave;
                // When the license status is anything other than Valid, the saved image gets the
                // watermark strip.
                if (isRegistered().Status != LicenseStatus.Valid)
                {
                    // addWatermark draws onto previewBitmap, so the strip also stays in the
                    // preview bitmap in memory.
                    toSave = addWatermark(previewBitmap);
                }
                else
                {
                    toSave = previewBitmap;
                }

                // The saved image is the last preview render, so its pixel size follows
                // previewScale.
                toSave.Save(filename, ImageFormat.Png);
            }
        }

        private void overlayImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Canvas clicks are ignored while isexpanded is false.
            if (isexpanded == false)
            {
                return;
            }

            try
            {
                mouseDownX = e.GetPosition(this.overlayImage).X;
                mouseDownY = e.GetPosition(this.overlayImage).Y;

                // The resize mode is found from the element selected before this click, so
                // pressing near an edge of that element starts a resize even when hitTest then
                // picks another element.
                mouseFunction = this.edgeDetect(currentlySelectedElement, mouseDownX, mouseDownY);
                // If nothing is under the pointer, hitTest returns null, hit.name throws, and the
                // empty catch ends the handler with the selection unchanged.
                TicketElement hit = this.hitTest(e.GetPosition(this.overlayImage).X, e.GetPosition(this.overlayImage).Y);
                foreach (System.Windows.Controls.ListBoxItem item in ticketElementsListBox.Items)
                {
                    // List items are matched to the hit element by name, position and size rather
                    // than by reference.
                    if (
                        ((TicketElement)item.Tag).name == hit.name &&

                        ((TicketElement)item.Tag).xpos == hit.xpos &&
                        ((TicketElement)item.Tag).ypos == hit.ypos &&
                        ((TicketElement)item.Tag).width == hit.width &&
                        ((TicketElement)item.Tag).height == hit.height)
                    {
                        ticketElementsListBox.SelectedItem = item;
                        // currentlySelectedElement is read back from the list item's Tag, so later
                        // edits change the element object held by that list item.
                        currentlySelectedElement = (TicketElement)((System.Windows.Controls.ListBoxItem)ticketElementsListBox.SelectedItem).Tag;
                    }
                }
            }
            catch
            {
            }
        }

        private snapResult snapTest(TicketElement element, double x, double y, int snapDistance)
        {
            // Only the four snap flags and snapToPoint are filled in here. On an axis with no
            // snap, snapToPoint keeps -1; snapSize is always returned as (-1, -1).
            snapResult result = new snapResult();
            // During a resize only the moving edge may snap, so the fixed edge cannot decide
            // where the moving one goes.
            bool leftEdge = mouseFunction != MainWindow.mouseMoveFunction.resizeRight;
            bool rightEdge = mouseFunction != MainWindow.mouseMoveFunction.resizeLeft;
            bool topEdge = mouseFunction != MainWindow.mouseMoveFunction.resizeBottom;
            bool bottomEdge = mouseFunction != MainWindow.mouseMoveFunction.resizeTop;
            System.Windows.Point snapToPoint = new System.Windows.Point(-1.0, -1.0);
            System.Windows.Point snapSize = new System.Windows.Point(-1.0, -1.0);
            // IsChecked is a nullable bool, and the cast needs it to hold a value.
            if ((bool)menu_snaptogrid.IsChecked)
            {
                // Vertical grid lines only matter for horizontal change, so a top or bottom resize
                // skips them.
                if (mouseFunction != MainWindow.mouseMoveFunction.resizeTop && mouseFunction != MainWindow.mouseMoveFunction.resizeBottom)
                {
                    foreach (int line in AlignmentGrid.vertical)
                    {
                        if (leftEdge && line + snapDistance > element.xpos + x && line - snapDistance < element.xpos + x)
                        {
                            snapToPoint.X = line;
                            Console.WriteLine("SNAP LEFT EDGE TO x: " + snapToPoint.X);
                            result.snapLeft = true;
                        }
                        else if (rightEdge && line + snapDistance > element.xpos + element.width + x && line - snapDistance < element.xpos + element.width + x)
                        {
                            snapToPoint.X = line - element.width;
                            Console.WriteLine("SNAP RIGHT EDGE TO x: " + snapToPoint.X);
                            result.snapRight = true;
                        }
                    }
                }
                if (mouseFunction != MainWindow.mouseMoveFunction.resizeLeft && mouseFunction != MainWindow.mouseMoveFunction.resizeRight)
                {
                    // Horizontal grid lines follow the same rules on the Y axis, and are skipped
                    // for left and right resizes.
                    foreach (int line in AlignmentGrid.horizontal)
                    {
                        if (topEdge && line + snapDistance > element.ypos + y && line - snapDistance < element.ypos + y)
                        {
                            snapToPoint.Y = line;
                            Console.WriteLine("SNAP TOP EDGE TO y: " + snapToPoint.Y);
                            result.snapTop = true;
                        }
                        else if (bottomEdge && line + snapDistance > element.ypos + element.height + y && line - snapDistance < element.ypos + element.height + y)
                        {
                            // The bottom-edge snap sets Y so that ypos + height lands on the line.
                            snapToPoint.Y = line - element.height;
                            Console.WriteLine("SNAP BOTTOM EDGE TO y: " + snapToPoint.Y);
                            result.snapBottom = true;
                        }
                    }
                }
            }
            // Element snapping runs after grid snapping, so a match here overwrites a grid snap on
            // the same axis.
            if ((bool)this.menu_snaptoelement.IsChecked)
            {
                foreach (TicketElement other in this.ticket.elements)
                {
                    // Only elements on active layers are used, and elements are told apart by
                    // name, so another element with the same name is never a snap target.
                    if (this.activeLayers.Contains(other.zorder) && other.name != element.name)
                    {
                        if (this.mouseFunction != MainWindow.mouseMoveFunction.resizeTop && this.mouseFunction != MainWindow.mouseMoveFunction.resizeBottom)
                        {
                            // The first two cases put the elements side by side: this element's
                            // left edge against the other's right edge, or its right edge against
                            // the other's left edge.
                            if (leftEdge && other.xpos + other.width + snapDistance > element.xpos + x && other.xpos + other.width - snapDistance < element.xpos + x)
                            {
                                snapToPoint.X = other.xpos + other.width;
                                Console.WriteLine("SNAP LEFT EDGE TO x: " + snapToPoint.X);
                                result.snapLeft = true;
                            }
                            else if (rightEdge && other.xpos + snapDistance > element.xpos + element.width + x && other.xpos - snapDistance < element.xpos + element.width + x)
                            {
                                snapToPoint.X = other.xpos - element.width;
                                Console.WriteLine("SNAP RIGHT EDGE TO x: " + (snapToPoint.X + element.width));
                                result.snapRight = true;
                            }
                            else if (leftEdge && other.xpos + snapDistance > element.xpos + x && other.xpos - snapDistance < element.xpos + x)
                            {
                                snapToPoint.X = other.xpos;
                                Console.WriteLine("SNAP LEFT EDGE TO x: " + snapToPoint.X);
                                result.snapLeft = true;
                            }
                            else if (rightEdge && other.xpos + other.width + snapDistance > element.xpos + element.width + x && other.xpos + other.width - snapDistance < element.xpos + element.width + x)
                            {
                                snapToPoint.X = other.xpos + other.width - element.width;
                                Console.WriteLine("SNAP LEFT EDGE TO x: " + snapToPoint.X);
                                result.snapRight = true;
                            }
                        }
                        if (this.mouseFunction != MainWindow.mouseMoveFunction.resizeLeft && this.mouseFunction != MainWindow.mouseMoveFunction.resizeRight)
                        {
                            // Vertical snapping follows the same order: stacking edges first, then
                            // matching top or bottom edges.
                            if (topEdge && other.ypos + other.height + snapDistance > element.ypos + y && other.ypos + other.height - snapDistance < element.ypos + y)
                            {
                                snapToPoint.Y = other.ypos + other.height;
                                Console.WriteLine("SNAP TOP EDGE TO y: " + snapToPoint.Y);
                                result.snapTop = true;
                            }
                            else if (bottomEdge && other.ypos + snapDistance > element.ypos + element.height + y && other.ypos - snapDistance < element.ypos + element.height + y)
                            {
                                snapToPoint.Y = other.ypos - element.height;
                                Console.WriteLine("SNAP BOTTOM EDGE TO y: " + snapToPoint.Y);
                                result.snapBottom = true;
                            }
                            else if (topEdge && other.ypos + snapDistance > element.ypos + y && other.ypos - snapDistance < element.ypos + y)
                            {
                                snapToPoint.Y = other.ypos;
                                Console.WriteLine("SNAP TOP EDGE TO y: " + snapToPoint.Y);
                                result.snapTop = true;
                            }
                            else if (bottomEdge && other.ypos + other.height + snapDistance > element.ypos + element.height + y && other.ypos + other.height - snapDistance < element.ypos + element.height + y)
                            {
                                snapToPoint.Y = other.ypos + other.height - element.height;
                                Console.WriteLine("SNAP BOTTOM EDGE TO y: " + snapToPoint.Y);
                                result.snapBottom = true;
                            }
                        }
                    }
                }
            }
            // Elements later in ticket.elements overwrite earlier matches, so the last matching
            // element decides each axis.
            result.snapToPoint = snapToPoint;
            result.snapSize = snapSize;
            return result;
        }

        /// <summary>
        /// Snaps only to other active-layer elements within a fixed 20 units. Unlike snapTest, it
        /// ignores the grid, the menu toggles and mouseFunction.
        /// </summary>
        private snapResult elementsnapTest(TicketElement element, double x, double y)
        {
            snapResult result = new snapResult();
            System.Windows.Point snapToPoint = new System.Windows.Point(-1.0, -1.0);
            int snapDistance = 20;
            foreach (TicketElement other in this.ticket.elements)
            {
                if (this.activeLayers.Contains(other.zorder) && other.name != element.name)
                {
                    if (other.xpos + other.width + snapDistance > element.xpos + x && other.xpos + other.width - snapDistance < element.xpos + x)
                    {
                        // Side-by-side snaps leave a 1-unit gap. Example: other at x 100, width
                        // 50, gives X 151 and not 150.
                        snapToPoint.X = other.xpos + other.width + 1;
                        Console.WriteLine("SNAP LEFT EDGE TO x: " + snapToPoint.X);
                        result.snapLeft = true;
                    }
                    else if (other.xpos + snapDistance > element.xpos + element.width + x && other.xpos - snapDistance < element.xpos + element.width + x)
                    {
                        // The right edge is placed 1 unit left of the other element's left edge,
                        // so the two do not overlap.
                        snapToPoint.X = other.xpos - element.width - 1;
                        Console.WriteLine("SNAP RIGHT EDGE TO x: " + (snapToPoint.X + element.width));
                        result.snapRight = true;
                    }
                    else if (other.xpos + snapDistance > element.xpos + x && other.xpos - snapDistance < element.xpos + x)
                    {
                        // Aligned edges snap exactly, with no gap.
                        snapToPoint.X = other.xpos;
                        Console.WriteLine("SNAP LEFT EDGE TO x: " + snapToPoint.X);
                        result.snapLeft = true;
                    }
                    else if (other.xpos + other.width + snapDistance > element.xpos + element.width + x && other.xpos + other.width - snapDistance < element.xpos + element.width + x)
                    {
                        snapToPoint.X = other.xpos + other.width - element.width;
                        Console.WriteLine("SNAP LEFT EDGE TO x: " + snapToPoint.X);
                        result.snapRight = true;
                    }
                    if (other.ypos + other.height + snapDistance > element.ypos + y && other.ypos + other.height - snapDistance < element.ypos + y)
                    {
                        // Stacking below another element also leaves a 1-unit gap on Y.
                        snapToPoint.Y = other.ypos + other.height + 1;
                        Console.WriteLine("SNAP TOP EDGE TO y: " + snapToPoint.Y);
                        result.snapTop = true;
                    }
                    else if (other.ypos + snapDistance > element.ypos + element.height + y && other.ypos - snapDistance < element.ypos + element.height + y)
                    {
                        snapToPoint.Y = other.ypos - element.height - 1;
                        Console.WriteLine("SNAP BOTTOM EDGE TO y: " + snapToPoint.Y);
                        result.snapBottom = true;
                    }
                    else if (other.ypos + snapDistance > element.ypos + y && other.ypos - snapDistance < element.ypos + y)
                    {
                        snapToPoint.Y = other.ypos;
                        Console.WriteLine("SNAP TOP EDGE TO y: " + snapToPoint.Y);
                        result.snapTop = true;
                    }
                    else if (other.ypos + other.height + snapDistance > element.ypos + element.height + y && other.ypos + other.height - snapDistance < element.ypos + element.height + y)
                    {
                        snapToPoint.Y = other.ypos + other.height - element.height;
                        Console.WriteLine("SNAP BOTTOM EDGE TO y: " + snapToPoint.Y);
                        result.snapBottom = true;
                    }
                }
            }
            // snapSize is never set here, so callers reading it get its default value.
            result.snapToPoint = snapToPoint;
            return result;
        }

        /// <summary>
        /// Returns none without changing the cursor when e is null; otherwise it also sets the
        /// cursor to match the mode it returns.
        /// </summary>
        private MainWindow.mouseMoveFunction edgeDetect(TicketElement e, double x, double y)
        {
            MainWindow.mouseMoveFunction mouseMoveFunction = MainWindow.mouseMoveFunction.none;
            // Overlay pixels are converted to ticket units. Example: ticket 1000x500 on an overlay
            // 500x300 gives ratios 2 and 1.667, so scale is 2 and pixel x 50 means ticket x 100.
            float scaleX = (float)this.ticket.width / (float)this.overlayImage.ActualWidth;
            float scaleY = (float)this.ticket.height / (float)this.overlayImage.ActualHeight;
            float scale = Math.Max(scaleX, scaleY);
            // The grab band is 10 ticket units wide, not 10 screen pixels, so on screen it shrinks
            // as scale grows.
            int edgeBand = 10;
            if (e != null)
            {
                // Edges are tested in the order left, right, top, bottom, and a corner counts as
                // the left or right edge. The tests use strict comparisons, so points exactly on
                // the border fall through to none.
                if (x * scale > e.xpos && x * scale < e.xpos + edgeBand && (y * scale > e.ypos && y * scale < e.ypos + e.height))
                {
                    Mouse.SetCursor(System.Windows.Input.Cursors.SizeWE);
                    mouseMoveFunction = MainWindow.mouseMoveFunction.resizeLeft;
                }
                else if (x * scale > e.xpos + e.width - edgeBand && x * scale < e.xpos + e.width && (y * scale > e.ypos && y * scale < e.ypos + e.height))
                {
                    Mouse.SetCursor(System.Windows.Input.Cursors.SizeWE);
                    mouseMoveFunction = MainWindow.mouseMoveFunction.resizeRight;
                }
                else if (x * scale > e.xpos && x * scale < e.xpos + e.width && (y * scale > e.ypos && y * scale < e.ypos + edgeBand))
                {
                    Mouse.SetCursor(System.Windows.Input.Cursors.SizeNS);
                    mouseMoveFunction = MainWindow.mouseMoveFunction.resizeTop;
                }
                else if (x * scale > e.xpos && x * scale < e.xpos + e.width && (y * scale > e.ypos + e.height - edgeBand && y * scale < e.ypos + e.height))
                {
                    Mouse.SetCursor(System.Windows.Input.Cursors.SizeNS);
                    mouseMoveFunction = MainWindow.mouseMoveFunction.resizeBottom;
                }
                else
                {
                    Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);
                    mouseMoveFunction = MainWindow.mouseMoveFunction.none;
                }
            }
            return mouseMoveFunction;
        }

        /// <summary>
        /// Returns the topmost element under the point on an active layer, or null if there is
        /// none. Elements are sorted by zorder and the list is reversed, so higher layers win.
        /// OrderBy is stable, so among equal zorders the one later in the list wins. found keeps the
        /// first match.
        /// </summary>
        private TicketElement hitTest(double x, double y)
        {
            TicketElement hit = null;
            // Sorting by zorder and then reversing puts the highest layer first.
            List<TicketElement> topFirst = ticket.elements.OrderBy(o => o.zorder).ToList();
            topFirst.Reverse();
            float scaleX = (float)this.ticket.width / (float)this.overlayImage.ActualWidth;
            float scaleY = (float)this.ticket.height / (float)this.overlayImage.ActualHeight;
            // hitTest uses the same overlay-to-ticket scale as edgeDetect, so the two agree on
            // what lies under the pointer.
            float scale = Math.Max(scaleX, scaleY);
            bool found = false;
            foreach (TicketElement element in topFirst)
            {
                if (this.activeLayers.Contains(element.zorder) && (x * scale > element.xpos && x * scale < element.xpos + element.width && (y * scale > element.ypos && y * scale < element.ypos + element.height)) && !found)
                {
                    hit = element;
                    found = true;
                }
            }
            return hit;
        }
        private void deleteElementButton_Click(object sender, RoutedEventArgs e)
        {
            this.removeSelectedElement();
        }

        private void removeSelectedElement()
        {
            if (currentlySelectedElement != null)
            {
                // Remove works by reference equality unless TicketElement overrides Equals, and
                // removes only the first match.
                ticket.elements.Remove(currentlySelectedElement);
                refresh(true);
                // populateElementsList runs later through the Dispatcher, so index 0 here is
                // picked from the list as it was before that rebuild.
                if (this.ticketElementsListBox.Items.Count > 0)
                {
                    this.ticketElementsListBox.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Returns "New Element N" for the smallest N from 0 that is not taken. Example: with "New
        /// Element 0" and "New Element 2" present, the result is "New Element 1".
        /// </summary>
        private string getNewElementName()
        {
            int number = 0;
            string name = "New Element";
            List<string> names = new List<string>();
            foreach (TicketElement element in this.ticket.elements)
            {
                // Any name containing "New Element" is collected. Only exact "New Element N"
                // strings can block a candidate, so names such as "My New Element 0" never clash.
                if (element.name.Contains("New Element"))
                {
                    names.Add(element.name);
                }
            }
            bool found = false;
            while (!found)
            {
                string candidate = name + " " + number;
                if (!names.Contains(candidate))
                {
                    name = candidate;
                    found = true;
                }
                ++number;
            }
            return name;
        }

        private void addElementButton_Click(object sender, RoutedEventArgs e)
        {
            TicketElement element = new TicketElement(this.getNewElementName());
            // New elements go on the highest active layer so they are visible and can be hit at
            // once; Max throws if activeLayers is empty.
            element.zorder = this.activeLayers.Max();
            this.ticket.elements.Add(element);
            this.refresh(true);
        }

        private void settingsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The show-grid and show-editor check states are saved before the dialog and put back
            // after the reload, so confirming the settings leaves those two menu choices as they
            // were.
            bool grid = (bool)menu_showgrid.IsChecked;
            bool editor = (bool)menu_showeditor.IsChecked;
            SettingsWindow settingsWindow = new SettingsWindow();
            if (settingsWindow.ShowDialog() == true)
            {
                // The grid is rebuilt only when the dialog returns true, using the reloaded
                // gridSpacing and gridcolor.
                loadSettings(settingsLocation);
                AlignmentGrid = generateAlignmentGrid(ticket, settings.gridSpacing);
                initgridOverlay(AlignmentGrid, settings.gridcolor);
                menu_showgrid.IsChecked = grid;
                menu_showeditor.IsChecked = editor;
            }
        }

        private void printMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The print dialog gets the current preview render through the ticket's previewBitmap.
            ticket.previewBitmap = previewBitmap;
            PrintOptionsDialog printoptions = new PrintOptionsDialog(ticket);
            if (printoptions.ShowDialog() == true)
            {
                // The page counters go back to zero before each print or preview so the batch
                // starts from its first ticket.
                this.ticketsPrinted = 0;
                this.ticketsOnPage = 0;
                this.selectedprintlayout = printoptions.selectedPageLayout;
                this.ticketsToPrint = printoptions.selectedPrintQuantity;
                // The aspect choice is written into settings, so later print runs use it too.
                settings.maintainPrintAspect = printoptions.maintainAspect;
                if (printoptions.action == printAction.Print)
                {

                    this.selectedprintlayout = printoptions.selectedPageLayout;
                    this.ticketsToPrint = printoptions.selectedPrintQuantity;
                    // Printing is done by PrintBatch with the printer settings chosen in the
                    // dialog; the preview branch below builds its own PrintDocument.
                    PrintBatch(printoptions.selectedPrintQuantity, printoptions.printersettings);
                }
                if (printoptions.action == printAction.Preview)
                {
                    PrintDocument printDocument = new PrintDocument();
                    this.ticketsPrinted = 0;
                    this.ticketsOnPage = 0;
                    this.selectedprintlayout = printoptions.selectedPageLayout;
                    this.ticketsToPrint = printoptions.selectedPrintQuantity;
                    // The preview document asks for high resolution, no margins, portrait and a
                    // page origin not shifted by the margins, so tickets are placed against the
                    // physical page.
                    printDocument.DefaultPageSettings.PrinterResolution.Kind = PrinterResolutionKind.High;
                    printDocument.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                    int hardMarginX = (int)printDocument.DefaultPageSettings.HardMarginX;
                    printDocument.OriginAtMargins = false;
                    printDocument.DefaultPageSettings.Landscape = false;

                    // Each run, the preview's and a print started from its window, starts the
                    // batch again from its first ticket and numbers on from the last printed.
                    printDocument.BeginPrint += startBatch;
                    printDocument.EndPrint += endBatch;
                    printDocument.PrintPage += new PrintPageEventHandler(this.pd_PrintBatchPageT);
                    System.Windows.Forms.PrintPreviewDialog printPreviewDialog = new System.Windows.Forms.PrintPreviewDialog();
                    printPreviewDialog.Document = printDocument;
                    printPreviewDialog.ShowDialog();
                    // Both the dialog and the document are disposed once the modal preview closes,
                    // so a print started from the preview window has to finish before this point.
                    printPreviewDialog.Dispose();
                    printDocument.Dispose();
                }
            }
        }

        private void datetimepickerShowtime_ValueChanged(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (datetimepickerShowtime.Value.HasValue)
            {
                // Only the ticket-level showtime binding is updated here; there is no refresh, so
                // the preview changes on the next render.
                showtime = datetimepickerShowtime.Value.Value;
                ticket = TicketGenerator.bindShowtime(ticket, showtime);
            }
        }

        private void bindinglistcombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (currentlySelectedElement != null)

            {
                // Nothing is rebound unless the chosen binding, lowercased from the item's Tag,
                // differs from the element's current fieldBinding. Choosing the same entry again
                // does nothing.
                if (currentlySelectedElement.fieldBinding != ((string)((System.Windows.Controls.ComboBoxItem)this.bindinglistcombobox.SelectedItem).Tag).ToLower())
                {
                    currentlySelectedElement.fieldBinding = ((string)((System.Windows.Controls.ComboBoxItem)bindinglistcombobox.SelectedItem).Tag).ToLower();
                    // Only the "ticket number" binding marks the element as incremental; any other
                    // binding clears the flag.
                    if (currentlySelectedElement.fieldBinding == "ticket number")
                    {
                        currentlySelectedElement.isIncrmental = true;
                    }
                    else
                    {
                        currentlySelectedElement.isIncrmental = false;
                    }

                    if (selectedmovie != null)
                    {
                        string movieIMDB = this.selectedmovie.imdb_id;
                        // The movie object is rebuilt, including the extra art lookup, only when
                        // it has no IMDb id or the selected movie has a different one. This avoids
                        // a new lookup on every binding change.
                        if (movie.imdbid == null || movie.imdbid != this.selectedmovie.imdb_id)
                        {
                            movie = new MoviePosterCommon.PosterDisplayObject(this.selectedmovie,
                            MoviePosterCommon.ImageGetter.getExtraMovieArt(movieIMDB, APIKEYS.fanartTV, Properties.Settings.Default.language),
                            Properties.Settings.Default.language);
                        }

                        if (movie.imdbid == null || movieIMDB.Length < 3)
                        {
                            if (movie.logo == null || movie.logo.Length < 3)
                            {
                                movie = new MoviePosterCommon.PosterDisplayObject(this.selectedmovie,
                                   MoviePosterCommon.ImageGetter.getExtraMovieArt(movieIMDB, APIKEYS.fanartTV, Properties.Settings.Default.language),
                                   Properties.Settings.Default.language);
                            }
                        }

                        if (datetimepickerShowtime.Value.HasValue)
                        {
                            showtime = datetimepickerShowtime.Value.Value;
                        }
                        // Binding is applied in this order: movie fields, custom user fields,
                        // standard settings, ticket number and showtime. A later step can
                        // overwrite what an earlier one wrote.
                        TicketGenerator.bindFields(currentlySelectedElement, movie, showtime, settings, new List<string>());
                    }
                    if (selectedCustomBinding != null)
                    {
                        TicketGenerator.bindUserFields(currentlySelectedElement, selectedCustomBinding.fields);
                    }
                    currentlySelectedElement = TicketGenerator.bindStandardSettings(currentlySelectedElement, settings);
                    // The element is bound with settings.lastTicketNumber, so it shows the last
                    // stored number.
                    currentlySelectedElement = TicketGenerator.bindTicketNumber(currentlySelectedElement, settings.lastTicketNumber);
                    if (datetimepickerShowtime.Value.HasValue)

                    {
                        this.showtime = datetimepickerShowtime.Value.Value;
                        currentlySelectedElement = TicketGenerator.bindShowtime(currentlySelectedElement, showtime);
                    }
                    // The code image is rebuilt after all bindings, so it encodes the final bound
                    // text.
                    TicketGenerator.remakeCodeImage(currentlySelectedElement);

                    // The details panel is refilled before the render so the controls match the
                    // rebound element.
                    populateElementDetails(currentlySelectedElement);
                    refresh(true);
                }
            }
        }

        private void overlayImage_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Ignored while the canvas is not expanded, matching MouseDown.
            if (isexpanded == false)
            {
                return;
            }

            if (e.ChangedButton == MouseButton.Left)
            {
                try
                {
                    double mouseUpX = e.GetPosition(this.overlayImage).X;
                    double mouseUpY = e.GetPosition(this.overlayImage).Y;
                    // The mode chosen at MouseDown decides which fields are copied from
                    // currentlySelectedElementChangePreview; the other fields keep their values.
                    switch (mouseFunction)
                    {
                        case MainWindow.mouseMoveFunction.resizeBottom:
                            // A bottom resize changes only height, so the top edge stays where it
                            // was.
                            this.currentlySelectedElement.height = this.currentlySelectedElementChangePreview.height;

                            if (this.currentlySelectedElement.rawimage != null)
                            {
                                // Images are refitted from rawimage to the new width and height
                                // with a transparent fill, so repeated resizes always start from
                                // the original image.
                                this.currentlySelectedElement.image = TicketGenerator.FixedSize(currentlySelectedElement.rawimage, currentlySelectedElement.width, currentlySelectedElement.height, System.Drawing.Color.Transparent);
                            }

                            this.refresh(true);
                            break;
                        case MainWindow.mouseMoveFunction.resizeTop:
                            // A top resize copies both ypos and height from the preview, so the
                            // bottom edge can stay fixed while the top moves.
                            this.currentlySelectedElement.ypos = this.currentlySelectedElementChangePreview.ypos;
                            this.currentlySelectedElement.height = this.currentlySelectedElementChangePreview.height;
                            if (this.currentlySelectedElement.rawimage != null)
                            {
                                this.currentlySelectedElement.image = TicketGenerator.FixedSize(currentlySelectedElement.rawimage, currentlySelectedElement.width, currentlySelectedElement.height, System.Drawing.Color.Transparent);
                            }

                            this.refresh(true);
                            break;
                        case MainWindow.mouseMoveFunction.resizeLeft:
                            // A left resize copies both xpos and width from the preview, keeping
                            // the right edge in place.
                            this.currentlySelectedElement.xpos = this.currentlySelectedElementChangePreview.xpos;
                            this.currentlySelectedElement.width = this.currentlySelectedElementChangePreview.width;
                            if (this.currentlySelectedElement.rawimage != null)
                            {
                                this.currentlySelectedElement.image = TicketGenerator.FixedSize(currentlySelectedElement.rawimage, currentlySelectedElement.width, currentlySelectedElement.height, System.Drawing.Color.Transparent);
                            }

                            this.refresh(true);
                            break;
                        case MainWindow.mouseMoveFunction.resizeRight:
                            this.currentlySelectedElement.width = this.currentlySelectedElementChangePreview.width;
                            if (this.currentlySelectedElement.rawimage != null)
                            {
                                this.currentlySelectedElement.image = TicketGenerator.FixedSize(currentlySelectedElement.rawimage, currentlySelectedElement.width, currentlySelectedElement.height, System.Drawing.Color.Transparent);
                            }

                            this.refresh(true);
                            break;
                        default:
                            // A move is only committed when the pointer position differs between
                            // down and up, so a plain click adds no history entry.
                            if (this.mouseDownX != mouseUpX || this.mouseDownY != mouseUpY)
                            {
                                this.currentlySelectedElement.xpos = this.currentlySelectedElementChangePreview.xpos;
                                this.currentlySelectedElement.ypos = this.currentlySelectedElementChangePreview.ypos;
                                this.refresh(true);
                                break;
                            }
                            break;
                    }
                }
                catch
                {
                }
            }
            else
            {
                // Buttons other than left and right are ignored.
                if (e.ChangedButton != MouseButton.Right)
                    return;
                try
                {
                    TicketElement hit = this.hitTest(e.GetPosition(this.overlayImage).X, e.GetPosition(this.overlayImage).Y);
                    foreach (System.Windows.Controls.ListBoxItem item in this.ticketElementsListBox.Items)
                    {
                        // Unlike MouseDown, a null hit is checked here, so a right-click on empty
                        // space still opens the menu with the selection unchanged.
                        if (hit != null && ((TicketElement)item.Tag).name == hit.name && ((TicketElement)item.Tag).xpos == hit.xpos && (((TicketElement)item.Tag).ypos == hit.ypos && ((TicketElement)item.Tag).width == hit.width) && ((TicketElement)item.Tag).height == hit.height)
                        {
                            this.ticketElementsListBox.SelectedItem = item;
                            this.currentlySelectedElement = (TicketElement)((System.Windows.Controls.ListBoxItem)this.ticketElementsListBox.SelectedItem).Tag;
                        }
                    }
                    // A new context menu with five entries is built on every right-click and
                    // placed over the overlay image.
                    System.Windows.Controls.ContextMenu contextMenu = new System.Windows.Controls.ContextMenu();
                    System.Windows.Controls.MenuItem addMenuItem = new System.Windows.Controls.MenuItem();
                    addMenuItem.Header = "Add New Element";
                    addMenuItem.Click += new RoutedEventHandler(this.add_Click);
                    contextMenu.Items.Add(addMenuItem);
                    System.Windows.Controls.MenuItem copyMenuItem = new System.Windows.Controls.MenuItem();
                    copyMenuItem.Header = "Copy this Element";
                    copyMenuItem.Click += new RoutedEventHandler(this.copyElementButton_Click);
                    contextMenu.Items.Add(copyMenuItem);
                    System.Windows.Controls.MenuItem removeMenuItem = new System.Windows.Controls.MenuItem();
                    removeMenuItem.Header = "Remove This Element";
                    removeMenuItem.Click += new RoutedEventHandler(this.remove_Click);
                    contextMenu.Items.Add(removeMenuItem);
                    System.Windows.Controls.MenuItem sendBackwardMenuItem = new System.Windows.Controls.MenuItem();
                    sendBackwardMenuItem.Header = "Send Backward";
                    sendBackwardMenuItem.Click += new RoutedEventHandler(this.sendback_Click);
                    contextMenu.Items.Add(sendBackwardMenuItem);
                    System.Windows.Controls.MenuItem bringForwardMenuItem = new System.Windows.Controls.MenuItem();
                    bringForwardMenuItem.Header = "Bring Forward";
                    bringForwardMenuItem.Click += new RoutedEventHandler(this.bringforward_Click);
                    contextMenu.Items.Add(bringForwardMenuItem);
                    contextMenu.PlacementTarget = this.overlayImage;
                    contextMenu.IsOpen = true;
                }
                catch
                {
                }
            }
        }

        private void add_Click(object sender, RoutedEventArgs e)
        {
            TicketElement element = new TicketElement(this.getNewElementName());
            // Same as addElementButton_Click: a uniquely named element on the highest active
            // layer.
            element.zorder = this.activeLayers.Max();
            this.ticket.elements.Add(element);
            this.refresh(true);
        }

        private void remove_Click(object sender, RoutedEventArgs e)
        {
            this.removeSelectedElement();
        }

        private void sendback_Click(object sender, RoutedEventArgs e)
        {
            // Moves the element one place earlier in ticket.elements. Example: with 3 elements,
            // index 2 is reinserted at 1, and index 0 stays at 0. hitTest ignores list order
            // unless zorders are equal.
            int index = this.ticket.elements.IndexOf(this.currentlySelectedElement);
            TicketElement element = this.ticket.elements[index];
            this.ticket.elements.RemoveAt(index);
            int newIndex = index - 1;
            if (newIndex > index)
                --newIndex;
            // Clamping to 0 keeps the first element where it is.
            if (newIndex < 0)
                newIndex = 0;
            this.ticket.elements.Insert(newIndex, element);
            this.refresh(true);
        }

        /// <summary>
        /// Moves the element one place later in the list. After removal, index + 2 becomes index +
        /// 1 once decremented, and it is clamped to the end of the list. For example, in a list of
        /// 3 the element at index 1 is reinserted at index 2.
        /// </summary>
        private void bringforward_Click(object sender, RoutedEventArgs e)
        {
            // IndexOf finds the selected element by equality, so the selection must still be in
            // ticket.elements.
            int index = this.ticket.elements.IndexOf(this.currentlySelectedElement);
            TicketElement element = this.ticket.elements[index];
            this.ticket.elements.RemoveAt(index);
            int newIndex = index + 2;
            if (newIndex > index)
                --newIndex;
            if (newIndex > this.ticket.elements.Count)
                newIndex = this.ticket.elements.Count;
            this.ticket.elements.Insert(newIndex, element);
            this.refresh(true);
        }
    }
}
