using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using md = System.Drawing;

namespace TicketPrinter
{
    public partial class MainWindow : Window
    {
        #region Editor state

        /// <summary>
        /// The layout being edited.
        /// </summary>
        private TicketLayout ticket;

        /// <summary>
        /// The element chosen in the list or on the preview; null when none is.
        /// </summary>
        private TicketElement currentlySelectedElement;

        /// <summary>
        /// A copy of the selected element placed and sized as the current drag would leave it;
        /// overlayImage_MouseUp copies its values back to the element.
        /// </summary>
        private TicketElement currentlySelectedElementChangePreview;

        /// <summary>
        /// What the current drag does, chosen by edgeDetect when the mouse goes down.
        /// </summary>
        private mouseMoveFunction mouseFunction = mouseMoveFunction.none;

        /// <summary>
        /// Where the mouse went down on the overlay, in overlay coordinates.
        /// </summary>
        private double mouseDownX;
        private double mouseDownY;

        /// <summary>
        /// True while the layout editor expander is open; only then does the overlay take the
        /// mouse.
        /// </summary>
        private bool isexpanded = false;

        /// <summary>
        /// Height of the collapsed editor expander (its header), which is also what the window
        /// size handler leaves for the menu above the preview.
        /// </summary>
        private double topOffset = 25;

        /// <summary>
        /// Pixels per inch of the ticket (ticket.designDpi), used by the inch boxes. Starts at 400,
        /// the dpi of a new TicketLayout.
        /// </summary>
        private decimal dpi = 400;

        /// <summary>
        /// The layers (zorder values) drawn in the preview and hit by the mouse. Layer 0 starts
        /// active, so an element can be added to an empty ticket.
        /// </summary>
        private List<int> activeLayers = new List<int> { 0 };

        /// <summary>
        /// Copies of the ticket taken by refresh, oldest first; the undo menu steps back through
        /// them.
        /// </summary>
        private List<TicketLayout> ticketChangeHistory = new List<TicketLayout>();

        /// <summary>
        /// False right after an undo, true again after the next refresh.
        /// </summary>
        private bool firstundo = true;

        /// <summary>
        /// False while populateElementDetails fills the editor controls, so that their change
        /// events neither render nor add undo steps.
        /// </summary>
        private bool populateDetailsComplete = true;

        /// <summary>
        /// Set when the image selection changes while the drop-down is open, so that closing it
        /// applies the chosen image.
        /// </summary>
        private bool handleImageSelectionChanged = false;

        /// <summary>
        /// Set while a slider's thumb is dragged, so that its value is applied once, on release.
        /// </summary>
        private bool textTransparancyDragStarted = false;
        private bool gragientScaleDragStarted = false;
        private bool gragientFocusDragStarted = false;
        private bool imageTransparancyDragStarted = false;
        private bool gradientTransparancyDragStarted = false;

        /// <summary>
        /// The last rendered preview of the ticket, previewScale times the ticket's size.
        /// </summary>
        private md.Bitmap previewBitmap;

        /// <summary>
        /// Counts the refreshes, so that only the newest render's picture is shown.
        /// </summary>
        private int renderCount;

        /// <summary>
        /// The scale at which the preview is rendered.
        /// </summary>
        private double previewScale = 1.0;

        /// <summary>
        /// The grid lines that a drag snaps to, made by generateAlignmentGrid.
        /// </summary>
        private alignmentGrid AlignmentGrid = new alignmentGrid();
        #endregion

        #region Element list and details

        /// <summary>
        /// Lists the ticket's elements by name in stacking order, each item's Tag holding its
        /// element, and selects the current element again. When there is no current element, or it
        /// is no longer in the ticket (deleted, or replaced by an undo), nothing is selected and
        /// the editor controls are cleared.
        /// </summary>
        private void populateElementsList()
        {
            TicketElement selected = currentlySelectedElement;
            ticketElementsListBox.Items.Clear();
            foreach (TicketElement element in ticket.elements)
            {
                ListBoxItem item = new ListBoxItem();
                item.Content = element.name;
                item.Tag = element;
                ticketElementsListBox.Items.Add(item);
                if (element == selected)
                {
                    ticketElementsListBox.SelectedItem = item;
                }
            }
            if (selected != null && !ticket.elements.Contains(selected))
            {
                currentlySelectedElement = null;
            }
            if (currentlySelectedElement == null)
            {
                populateElementDetails(null);
            }
        }

        /// <summary>
        /// The chosen element becomes the current one: its values fill the editor controls and,
        /// while the editor is open, its outline is drawn on the preview. An empty selection (the
        /// list being rebuilt) keeps the current element.
        /// </summary>
        private void ticketElementsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ticketElementsListBox.SelectedItem != null)
            {
                currentlySelectedElement = (TicketElement)((ListBoxItem)ticketElementsListBox.SelectedItem).Tag;
                populateElementDetails(currentlySelectedElement);
                if (isexpanded)
                {
                    identifyElement(currentlySelectedElement);
                }
            }
        }

        /// <summary>
        /// Shows the element's values in every editor control, or clears the controls when the
        /// element is null. Meanwhile populateDetailsComplete is false and currentlySelectedElement
        /// is null, so the controls' change handlers neither refresh nor edit an element. A combo
        /// box with no item matching the value shows nothing. The pixel boxes fill their inch
        /// boxes through their own change handlers.
        /// </summary>
        private void populateElementDetails(TicketElement element)
        {
            populateDetailsComplete = false;
            TicketElement selected = currentlySelectedElement;
            currentlySelectedElement = null;
            try
            {
                fillElementDetails(element);
            }
            finally
            {
                currentlySelectedElement = selected;
                populateDetailsComplete = true;
            }
        }

        /// <summary>
        /// The filling of populateElementDetails.
        /// </summary>
        private void fillElementDetails(TicketElement element)
        {
            if (element != null)
            {
                textboxName.Text = element.name;
                selectComboBoxItem(bindinglistcombobox, element.fieldBinding, true);
                numericXpos.Value = element.xpos;
                numericYpos.Value = element.ypos;
                numericWidth.Value = element.width;
                numericHeight.Value = element.height;
                numericLayer.Value = element.zorder;
                numericZorder.Value = ticket.elements.IndexOf(element);
                selectComboBoxItem(colorSchemeComboBox, string.IsNullOrEmpty(element.colorSchemeBinding) ? "none" : element.colorSchemeBinding);

                primaryGradient1.SelectedColor = toMediaColor(element.gradientColor1);
                primaryGradient2.SelectedColor = toMediaColor(element.gradientColor2);
                selectComboBoxItem(gradientDirectionComboBox, element.gradientdirection.ToString());
                gradientTransparencySlider.Value = element.gradientTransparency;
                gradientFocusSlider.Value = element.gradientFocus;
                gradientScaleSlider.Value = element.gradientScale;
                numericCornerRadius.Value = element.cornerRadius;

                // Stored side names may be in any case ("Top" in a new element).
                checkBoxBoarderTop.IsChecked = element.boarderSides.Contains("top", StringComparer.OrdinalIgnoreCase);
                checkBoxBoarderBottom.IsChecked = element.boarderSides.Contains("bottom", StringComparer.OrdinalIgnoreCase);
                checkBoxBoarderLeft.IsChecked = element.boarderSides.Contains("left", StringComparer.OrdinalIgnoreCase);
                checkBoxBoarderRigt.IsChecked = element.boarderSides.Contains("right", StringComparer.OrdinalIgnoreCase);
                boarderThicknessUpDown.Value = element.boarderThickness;
                boarderColorPicker.SelectedColor = toMediaColor(element.boarderColor);

                textBoxTextValue.Text = element.textString;
                textColorPicker.SelectedColor = toMediaColor(element.textColor);
                selectComboBoxItem(fontComboBox, element.textFont);
                numericFontSize.Value = element.textSize;
                checkBoxBold.IsChecked = element.textStyle.Contains(md.FontStyle.Bold);
                checkBoxItalic.IsChecked = element.textStyle.Contains(md.FontStyle.Italic);
                checkBoxUnderline.IsChecked = element.textStyle.Contains(md.FontStyle.Underline);
                checkBoxStrikeout.IsChecked = element.textStyle.Contains(md.FontStyle.Strikeout);
                selectComboBoxItem(textRotationComboBox, rotationText(element.textRotation));
                selectComboBoxItem(textVerticalAlignmentComboBox, element.textVerticalAlignment);
                selectComboBoxItem(textHorizontalAlignmentComboBox, element.textHorizontalAlignment);
                textTransparencySlider.Value = element.textTransparency;
                checkBoxWrapText.IsChecked = element.textWrap;
                checkBoxIncrement.IsChecked = element.isIncrmental;

                // imageFile holds "QR" or "BARCODE" for a generated picture, else a file name.
                string imageChoice = "Custom Image";
                if (string.IsNullOrEmpty(element.imageFile))
                {
                    imageChoice = "None";
                }
                else if (element.imageFile == "QR")
                {
                    imageChoice = "QR Code";
                }
                else if (element.imageFile == "BARCODE")
                {
                    imageChoice = "Linear Barcode";
                }
                selectComboBoxItem(imageSelectionComboBox, imageChoice);
                imageTransparencySlider.Value = element.imageTransparency;
                selectComboBoxItem(imageRotationComboBox, rotationText(element.imageRotation));
                selectComboBoxItem(imageVerticalAlignmentComboBox, element.imageVerticalAlignment);
                selectComboBoxItem(imageHorizontalAlignmentComboBox, element.imageHorizontalAlignment);
                elementImagePreview.Source = element.rawimage == null ? null : BitmapToImageSource((md.Bitmap)element.rawimage);
            }
            else
            {
                textboxName.Text = "";
                textBoxTextValue.Text = "";
                foreach (Xceed.Wpf.Toolkit.IntegerUpDown box in new[] { numericXpos, numericYpos, numericWidth, numericHeight, numericLayer, numericZorder, numericCornerRadius, boarderThicknessUpDown, numericFontSize })
                {
                    box.Value = null;
                }
                foreach (Xceed.Wpf.Toolkit.ColorPicker picker in new[] { primaryGradient1, primaryGradient2, textColorPicker, boarderColorPicker })
                {
                    picker.SelectedColor = null;
                }
                foreach (CheckBox box in new[] { checkBoxBoarderTop, checkBoxBoarderBottom, checkBoxBoarderLeft, checkBoxBoarderRigt, checkBoxBold, checkBoxItalic, checkBoxUnderline, checkBoxStrikeout, checkBoxWrapText, checkBoxIncrement })
                {
                    box.IsChecked = false;
                }
                foreach (ComboBox box in new[] { bindinglistcombobox, colorSchemeComboBox, gradientDirectionComboBox, fontComboBox, textRotationComboBox, textVerticalAlignmentComboBox, textHorizontalAlignmentComboBox, imageSelectionComboBox, imageRotationComboBox, imageVerticalAlignmentComboBox, imageHorizontalAlignmentComboBox })
                {
                    box.SelectedIndex = -1;
                }
                elementImagePreview.Source = null;
            }
        }

        /// <summary>
        /// Selects the first item whose caption (or Tag, when byTag) equals value, ignoring case
        /// and spaces, so "ForwardDiagonal" picks "Forward Diagonal". With no match, or a null
        /// value, nothing is selected.
        /// </summary>
        private static void selectComboBoxItem(ComboBox box, string value, bool byTag = false)
        {
            if (value != null)
            {
                foreach (ComboBoxItem item in box.Items)
                {
                    string text = (string)(byTag ? item.Tag : item.Content);
                    if (string.Equals(text.Replace(" ", ""), value.Replace(" ", ""), StringComparison.OrdinalIgnoreCase))
                    {
                        box.SelectedItem = item;
                        return;
                    }
                }
            }
            box.SelectedIndex = -1;
        }

        /// <summary>
        /// The caption of a rotation in the rotation combo boxes: "0", "90", "180" or "270".
        /// </summary>
        private static string rotationText(md.RotateFlipType rotation)
        {
            return ((int)rotation % 4 * 90).ToString();
        }

        /// <summary>
        /// The colour as the colour pickers hold it.
        /// </summary>
        private static System.Windows.Media.Color toMediaColor(md.Color colour)
        {
            return System.Windows.Media.Color.FromArgb(colour.A, colour.R, colour.G, colour.B);
        }

        /// <summary>
        /// Fills layersListBox with a check box for each zorder used in the ticket, lowest first,
        /// Tag holding the number, checked when the layer is active. A layer the list did not show
        /// before becomes active, so a ticket's layers and an element's new layer are drawn; a
        /// layer the user unchecked stays hidden.
        /// </summary>
        private void populateLayers()
        {
            List<int> shownLayers = new List<int>();
            foreach (CheckBox box in layersListBox.Items)
            {
                shownLayers.Add((int)box.Tag);
            }
            layersListBox.Items.Clear();
            foreach (int layer in ticket.elements.Select(o => o.zorder).Distinct().OrderBy(o => o))
            {
                if (!shownLayers.Contains(layer) && !activeLayers.Contains(layer))
                {
                    activeLayers.Add(layer);
                }
                CheckBox box = new CheckBox();
                box.Content = "Layer " + layer;
                box.Tag = layer;
                // Checked before the handlers are attached, so filling the list changes nothing.
                box.IsChecked = activeLayers.Contains(layer);
                box.Checked += LayerCheckBox_Checked;
                box.Unchecked += LayerCheckBox_Unchecked;
                layersListBox.Items.Add(box);
            }
        }
        #endregion

        #region Overlays

        /// <summary>
        /// Outlines the element on the overlay where it stands now.
        /// </summary>
        private void identifyElement(TicketElement element)
        {
            identifyElement(element, mouseMoveFunction.none, 0, 0, false, false, new snapResult());
        }

        /// <summary>
        /// Outlines on the overlay where the drag would leave the element: moved by dx, dy (in
        /// ticket pixels), or with the dragged edge moved by them. On an axis that snaps (snapX,
        /// snapY) the moved edge goes to the snap point instead, the outline is drawn in the
        /// snapped colour rather than the identifier colour, and a snap line crosses the ticket at
        /// that edge. A resize keeps at least one pixel of width and height. The result is kept in
        /// currentlySelectedElementChangePreview for overlayImage_MouseUp to apply.
        /// </summary>
        private void identifyElement(TicketElement element, mouseMoveFunction function, int dx, int dy, bool snapX, bool snapY, snapResult snap)
        {
            TicketElement preview = new TicketElement(element, element.name, element.xpos, element.ypos);
            int? lineX = null;
            int? lineY = null;
            switch (function)
            {
                case mouseMoveFunction.resizeLeft:
                    preview.xpos = element.xpos + dx;
                    if (snapX && snap.snapLeft)
                    {
                        preview.xpos = (int)snap.snapToPoint.X;
                        lineX = preview.xpos;
                    }
                    preview.width = Math.Max(1, element.xpos + element.width - preview.xpos);
                    break;
                case mouseMoveFunction.resizeRight:
                    preview.width = element.width + dx;
                    // The snap point is where the element's left edge would go with its right
                    // edge on the line, so the line is that point plus the width.
                    if (snapX && snap.snapRight)
                    {
                        preview.width = (int)snap.snapToPoint.X + element.width - element.xpos;
                        lineX = element.xpos + preview.width;
                    }
                    preview.width = Math.Max(1, preview.width);
                    break;
                case mouseMoveFunction.resizeTop:
                    preview.ypos = element.ypos + dy;
                    if (snapY && snap.snapTop)
                    {
                        preview.ypos = (int)snap.snapToPoint.Y;
                        lineY = preview.ypos;
                    }
                    preview.height = Math.Max(1, element.ypos + element.height - preview.ypos);
                    break;
                case mouseMoveFunction.resizeBottom:
                    preview.height = element.height + dy;
                    if (snapY && snap.snapBottom)
                    {
                        preview.height = (int)snap.snapToPoint.Y + element.height - element.ypos;
                        lineY = element.ypos + preview.height;
                    }
                    preview.height = Math.Max(1, preview.height);
                    break;
                default:
                    preview.xpos = element.xpos + dx;
                    preview.ypos = element.ypos + dy;
                    if (snapX)
                    {
                        preview.xpos = (int)snap.snapToPoint.X;
                        lineX = snap.snapLeft ? preview.xpos : preview.xpos + preview.width;
                    }
                    if (snapY)
                    {
                        preview.ypos = (int)snap.snapToPoint.Y;
                        lineY = snap.snapTop ? preview.ypos : preview.ypos + preview.height;
                    }
                    break;
            }

            // The overlay has the ticket's size and is shrunk with it on screen, so the lines are
            // drawn thicker on larger tickets to stay visible.
            int thickness = Math.Max(2, ticket.width / 400);
            using (md.Bitmap overlay = new md.Bitmap(ticket.width, ticket.height, md.Imaging.PixelFormat.Format32bppArgb))
            {
                using (md.Graphics gfx = md.Graphics.FromImage(overlay))
                {
                    using (md.Pen linePen = new md.Pen(settings.snaplinecolor, thickness))
                    {
                        if (lineX.HasValue)
                        {
                            gfx.DrawLine(linePen, lineX.Value, 0, lineX.Value, ticket.height);
                        }
                        if (lineY.HasValue)
                        {
                            gfx.DrawLine(linePen, 0, lineY.Value, ticket.width, lineY.Value);
                        }
                    }
                    md.Color outlineColour = (lineX.HasValue || lineY.HasValue) ? settings.snappedcolor : settings.identifiercolor;
                    using (md.Pen outlinePen = new md.Pen(outlineColour, thickness))
                    {
                        gfx.DrawRectangle(outlinePen, preview.xpos, preview.ypos, preview.width, preview.height);
                    }
                }
                overlayImage.Source = BitmapToImageSource(overlay);
            }
            currentlySelectedElementChangePreview = preview;
        }

        /// <summary>
        /// Grid lines every spacing pixels across the ticket, from 0 up to its far edges: vertical
        /// lines by x, horizontal lines by y. A spacing below 1 gives no lines.
        /// </summary>
        private alignmentGrid generateAlignmentGrid(TicketLayout layout, int spacing)
        {
            alignmentGrid grid = new alignmentGrid();
            grid.width = layout.width;
            grid.height = layout.height;
            if (spacing > 0)
            {
                for (int x = 0; x <= layout.width; x += spacing)
                {
                    grid.vertical.Add(x);
                }
                for (int y = 0; y <= layout.height; y += spacing)
                {
                    grid.horizontal.Add(y);
                }
            }
            return grid;
        }

        /// <summary>
        /// Draws the grid's lines in the colour on a clear picture of the grid's size and shows it
        /// in gridImage; whether it is visible is left to the show-grid menu.
        /// </summary>
        private void initgridOverlay(alignmentGrid grid, md.Color colour)
        {
            using (md.Bitmap gridBitmap = new md.Bitmap(grid.width, grid.height, md.Imaging.PixelFormat.Format32bppArgb))
            {
                using (md.Graphics gfx = md.Graphics.FromImage(gridBitmap))
                {
                    using (md.Pen pen = new md.Pen(colour, Math.Max(1, grid.width / 800)))
                    {
                        foreach (int x in grid.vertical)
                        {
                            gfx.DrawLine(pen, x, 0, x, grid.height);
                        }
                        foreach (int y in grid.horizontal)
                        {
                            gfx.DrawLine(pen, 0, y, grid.width, y);
                        }
                    }
                }
                gridImage.Source = BitmapToImageSource(gridBitmap);
            }
        }

        /// <summary>
        /// Clears the overlay: a fully transparent picture of the ticket's size.
        /// </summary>
        private void initIdentifierImgeOverlay(TicketLayout layout)
        {
            using (md.Bitmap overlay = new md.Bitmap(layout.width, layout.height, md.Imaging.PixelFormat.Format32bppArgb))
            {
                overlayImage.Source = BitmapToImageSource(overlay);
            }
        }

        /// <summary>
        /// Converts a GDI bitmap to a WPF image through a PNG stream. The OnLoad cache option
        /// decodes the image before the stream is disposed. A null bitmap returns an empty
        /// BitmapImage.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage BitmapToImageSource(md.Bitmap bitmap)
        {
            System.Windows.Media.Imaging.BitmapImage bitmapimage = new System.Windows.Media.Imaging.BitmapImage();

            if (bitmap != null)
            {
                using (System.IO.MemoryStream memory = new System.IO.MemoryStream())
                {
                    bitmap.Save(memory, md.Imaging.ImageFormat.Png);
                    memory.Position = 0;

                    bitmapimage.BeginInit();
                    bitmapimage.StreamSource = memory;
                    bitmapimage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    bitmapimage.EndInit();
                }
            }

            return bitmapimage;
        }
        #endregion
    }
}
