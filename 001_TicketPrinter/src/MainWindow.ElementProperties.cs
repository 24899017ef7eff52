/*
 * Property-panel and canvas handlers for the ticket designer copy values from WPF controls into
 * currentlySelectedElement, the shared TicketElement that most handlers edit in place, and then
 * call refresh(true) to redraw. Most handlers first compare the control's value with the element's
 * current value, and they write and redraw only on a real change, so a focus loss or a repeated
 * event causes no redraw. Mouse drags over overlayImage become scaled ticket-pixel deltas that
 * pass through snapTest and identifyElement, while hovering goes to edgeDetect. Pixel spinners
 * mirror their values into inch spinners by dividing by dpi, and the expander handlers resize the
 * window and clear the overlay on collapse.
 */
namespace TicketPrinter
{
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Acts only while isexpanded is set. With the left button held, the offset from the
        /// mouse-down point is converted to ticket pixels and applied as a move or a resize. With
        /// the button released, the position goes to edgeDetect in overlay coordinates.
        /// </summary>
        private void overlayImage_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (isexpanded)
            {
                if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                    // Any exception in the drag step ends this event with no change to the
                    // element, for example a null SelectedItem that makes the Tag access throw.
                    try
                    {
                        // These are the display-to-ticket scale factors, and the larger one is
                        // used for both axes. Example: a 1200x600 ticket shown at 400x250 gives
                        // scaleX 3 and scaleY 2.4, so scale is 3.
                        float scaleX = (float)ticket.width / (float)overlayImage.ActualWidth;
                        float scaleY = (float)ticket.height / (float)overlayImage.ActualHeight;
                        float scale = System.Math.Max(scaleX, scaleY);
                        double mouseX = e.GetPosition(overlayImage).X;
                        double mouseY = e.GetPosition(overlayImage).Y;
                        // The element is read from the list box selection on every move event, so
                        // the drag always edits the listed selection and overwrites
                        // currentlySelectedElement with it.
                        currentlySelectedElement = (TicketElement)((System.Windows.Controls.ListBoxItem)ticketElementsListBox.SelectedItem).Tag;
                        // Deltas are measured from mouseDownX/mouseDownY, the press position, not
                        // from the previous move event, and the int cast truncates them toward
                        // zero. With scale 3, a move from x 100 to 110.5 gives 31.5, which is kept
                        // as 31.
                        double deltaX = (int)((mouseX - (double)mouseDownX) * (double)scale);
                        double deltaY = (int)((mouseY - (double)mouseDownY) * (double)scale);
                        // snapTest receives the element, the unsnapped ticket-pixel deltas and the
                        // configured snapDistance. Its whole result is passed on to
                        // identifyElement along with the two axis flags.
                        var snaptest = snapTest(currentlySelectedElement, deltaX, deltaY, settings.snapDistance);
                        System.Windows.Point snaptopoint = snaptest.snapToPoint;
                        // A negative snapToPoint coordinate means no snap on that axis. Zero or
                        // more turns snapping on for that axis.
                        bool snaptox = snaptopoint.X >= 0.0;
                        bool snaptoy = snaptopoint.Y >= 0.0;
                        // A resize mode already held in mouseFunction is kept for the whole drag.
                        // Any other value becomes move.
                        if (mouseFunction != mouseMoveFunction.resizeBottom && mouseFunction != mouseMoveFunction.resizeTop && mouseFunction != mouseMoveFunction.resizeLeft && mouseFunction != mouseMoveFunction.resizeRight)
                        {
                            mouseFunction = mouseMoveFunction.move;
                        }
                        // The deltas are cast to int again here, but the casts above already made
                        // them whole numbers, so no value changes.
                        identifyElement(currentlySelectedElement, mouseFunction, (int)deltaX, (int)deltaY, snaptox, snaptoy, snaptest);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // Hover coordinates stay in overlay pixels, so edgeDetect receives them
                    // without the ticket scale used for drags.
                    double x = e.GetPosition(overlayImage).X;
                    double y = e.GetPosition(overlayImage).Y;
                    edgeDetect(currentlySelectedElement, x, y);
                }
            }
        }

        /// <summary>
        /// Writes the first gradient color only when it differs from the picker, so leaving the
        /// picker without a change causes no redraw. SelectedColor is nullable, and its .Value
        /// throws when the picker holds no color.
        /// </summary>
        private void primaryGradient1_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (currentlySelectedElement != null)
            {
                // The WPF media color is rebuilt as a System.Drawing.Color from its four ARGB
                // bytes. System.Drawing.Color equality also compares how a color was created, so a
                // named color with the same ARGB still counts as changed.
                if (currentlySelectedElement.gradientColor1 != System.Drawing.Color.FromArgb(primaryGradient1.SelectedColor.Value.A, primaryGradient1.SelectedColor.Value.R, primaryGradient1.SelectedColor.Value.G, primaryGradient1.SelectedColor.Value.B))
                {
                    currentlySelectedElement.gradientColor1 = System.Drawing.Color.FromArgb(primaryGradient1.SelectedColor.Value.A, primaryGradient1.SelectedColor.Value.R, primaryGradient1.SelectedColor.Value.G, primaryGradient1.SelectedColor.Value.B);
                    refresh(true);
                }
            }
        }

        /// <summary>
        /// Uses the same compare-then-write step as primaryGradient1_LostFocus, applied to the
        /// second gradient color.
        /// </summary>
        private void primaryGradient2_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (currentlySelectedElement != null)
            {
                if (currentlySelectedElement.gradientColor2 != System.Drawing.Color.FromArgb(primaryGradient2.SelectedColor.Value.A, primaryGradient2.SelectedColor.Value.R, primaryGradient2.SelectedColor.Value.G, primaryGradient2.SelectedColor.Value.B))
                {
                    currentlySelectedElement.gradientColor2 = System.Drawing.Color.FromArgb(primaryGradient2.SelectedColor.Value.A, primaryGradient2.SelectedColor.Value.R, primaryGradient2.SelectedColor.Value.G, primaryGradient2.SelectedColor.Value.B);
                    refresh(true);
                }
            }
        }

        /// <summary>
        /// Runs applyBindings(null) first. Then, if a showtime is picked, it stores the showtime
        /// and replaces ticket with the object that TicketGenerator.bindShowtime returns. Without a
        /// picked date, the showtime step is skipped and the stored showtime stays as it was. One
        /// redraw covers both steps.
        /// </summary>
        private void ApplyBindingsMenu_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            applyBindings(null);
            if (datetimepickerShowtime.Value.HasValue)
            {
                showtime = datetimepickerShowtime.Value.Value;
                ticket = TicketGenerator.bindShowtime(ticket, showtime);
            }
            refresh(true);
        }

        private void ApplyTheaterInfoMenu_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The ticket reference is replaced by the returned object, so later handlers work on
            // the rebound ticket.
            ticket = TicketGenerator.bindStandardSettings(ticket, settings);
            refresh(true);
        }

        private void exitMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Mirrors the pixel value into the inch spinner by dividing by dpi. For example, 600 with
        /// a dpi of 300 shows 2. An empty pixel spinner empties the inch spinner. The division is
        /// done in decimal, so a zero dpi throws DivideByZeroException.
        /// </summary>
        private void numericXpos_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            if (numericXpos.Value.HasValue)
            {
                numericXpos_Inches.Value = (decimal)numericXpos.Value.Value / dpi;
            }
            else
            {
                numericXpos_Inches.Value = null;
            }
        }

        /// <summary>
        /// Uses the same pixel-to-inch mirroring as numericXpos_ValueChanged, applied to the Y
        /// position.
        /// </summary>
        private void numericYpos_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            if (numericYpos.Value.HasValue)
            {
                numericYpos_Inches.Value = (decimal)numericYpos.Value.Value / dpi;
            }
            else
            {
                numericYpos_Inches.Value = null;
            }
        }

        /// <summary>
        /// Converts height to inches as the X and Y handlers do, but inside a try block, so any
        /// exception raised while setting the inch spinner is written to the console instead of
        /// leaving the event.
        /// </summary>
        private void numericHeight_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                if (numericHeight.Value.HasValue)
                {
                    decimal inches = (decimal)numericHeight.Value.Value / dpi;
                    System.Console.WriteLine("pixels: " + inches);
                    numericHeight_Inches.Value = inches;
                }
                else
                {
                    numericHeight_Inches.Value = null;
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("something is wrong here: " + ex.Message);
            }
        }

        /// <summary>
        /// Converts width to inches in the same way as the X and Y handlers, with the same behavior
        /// for an empty spinner.
        /// </summary>
        private void numericWidth_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            if (numericWidth.Value.HasValue)
            {
                numericWidth_Inches.Value = (decimal)numericWidth.Value.Value / dpi;
            }
            else
            {
                numericWidth_Inches.Value = null;
            }
        }

        private void numericXpos_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void numericYpos_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void numericHeight_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void numericWidth_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Copies the picker color into textColor only on a real color change, using the same
        /// compare-then-write step as the gradient pickers.
        /// </summary>
        private void textColorPicker_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (currentlySelectedElement != null)
            {
                if (currentlySelectedElement.textColor != System.Drawing.Color.FromArgb(textColorPicker.SelectedColor.Value.A, textColorPicker.SelectedColor.Value.R, textColorPicker.SelectedColor.Value.G, textColorPicker.SelectedColor.Value.B))
                {
                    currentlySelectedElement.textColor = System.Drawing.Color.FromArgb(textColorPicker.SelectedColor.Value.A, textColorPicker.SelectedColor.Value.R, textColorPicker.SelectedColor.Value.G, textColorPicker.SelectedColor.Value.B);
                    refresh(true);
                }
            }
        }

        private void showRefreshStatus(bool show)
        {
        }

        private void copyElementButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Duplicates the selected element under the name "Copy of " followed by its name and
            // adds it to ticket.elements before the redraw. An element must be selected: with
            // currentlySelectedElement null, the name access throws.
            TicketElement ticketElement = new TicketElement(currentlySelectedElement, "Copy of " + currentlySelectedElement.name, 0, 0);
            ticket.elements.Add(ticketElement);
            refresh(true);
        }

        private void LayerCheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Each layer check box carries its layer number as a boxed int in Tag, and the
            // unboxing cast throws if Tag holds anything else. Checking the box adds that layer to
            // activeLayers.
            int item = (int)((System.Windows.Controls.CheckBox)sender).Tag;
            activeLayers.Add(item);
            refresh(true);
        }

        private void LayerCheckBox_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Removes the box's layer number from activeLayers and redraws, reversing
            // LayerCheckBox_Checked.
            int item = (int)((System.Windows.Controls.CheckBox)sender).Tag;
            activeLayers.Remove(item);
            refresh(true);
        }

        private void numericLayer_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Applies the spinner to zorder only when the spinner has a value that differs from
            // the current one. In that case, populateLayers is called before refresh(true).
            if (currentlySelectedElement != null && numericLayer.Value.HasValue && currentlySelectedElement.zorder != numericLayer.Value.Value)
            {
                currentlySelectedElement.zorder = numericLayer.Value.Value;
                populateLayers();
                refresh(true);
            }
        }

        private void textboxName_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Name edits are committed on focus loss, and updateElementName rejects duplicates.
            updateElementName();
        }

        /// <summary>
        /// Unlike the gradient and text-color pickers, the border color reacts to every
        /// SelectedColorChanged event. It still writes and redraws only when the color built from
        /// ARGB differs from boarderColor.
        /// </summary>
        private void boarderColorPicker_SelectedColorChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<System.Nullable<System.Windows.Media.Color>> e)
        {
            if (currentlySelectedElement != null)
            {
                if (currentlySelectedElement.boarderColor != System.Drawing.Color.FromArgb(boarderColorPicker.SelectedColor.Value.A, boarderColorPicker.SelectedColor.Value.R, boarderColorPicker.SelectedColor.Value.G, boarderColorPicker.SelectedColor.Value.B))
                {
                    currentlySelectedElement.boarderColor = System.Drawing.Color.FromArgb(boarderColorPicker.SelectedColor.Value.A, boarderColorPicker.SelectedColor.Value.R, boarderColorPicker.SelectedColor.Value.G, boarderColorPicker.SelectedColor.Value.B);
                    refresh(true);
                }
            }
        }

        /// <summary>
        /// To remove a side, checkallboarders(set: false) runs first when cornerRadius is positive.
        /// Entries are then lowercased in place so that the exact-match Contains and Remove find
        /// "top" however it was stored; for example, "Top" becomes "top" and is then removed.
        /// Remove drops only the first match, and the redraw happens only if something was removed.
        /// </summary>
        private void checkBoxBoarderTop_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (currentlySelectedElement != null)
            {
                if (currentlySelectedElement.cornerRadius > 0)
                {
                    checkallboarders(set: false);
                }
                for (int i = 0; i < currentlySelectedElement.boarderSides.Count; i++)
                {
                    // Lowercasing runs before the lookup on every call, so mixed-case entries
                    // match the lowercase literals used below.
                    currentlySelectedElement.boarderSides[i] = currentlySelectedElement.boarderSides[i].ToLower();
                }
                if (currentlySelectedElement.boarderSides.Contains("top"))
                {
                    currentlySelectedElement.boarderSides.Remove("top");
                    refresh(true);
                }
            }
        }

        /// <summary>
        /// Adding a side mirrors the unchecked handler: checkallboarders(set: true) runs when
        /// cornerRadius is positive, every entry is lowercased, and "top" is added only if absent,
        /// so this handler never adds it a second time. The redraw happens only on an add.
        /// </summary>
        private void checkBoxBoarderTop_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (currentlySelectedElement != null)
            {
                if (currentlySelectedElement.cornerRadius > 0)
                {
                    checkallboarders(set: true);
                }
                for (int i = 0; i < currentlySelectedElement.boarderSides.Count; i++)
                {
                    currentlySelectedElement.boarderSides[i] = currentlySelectedElement.boarderSides[i].ToLower();
                }
                if (!currentlySelectedElement.boarderSides.Contains("top"))
                {
                    currentlySelectedElement.boarderSides.Add("top");
                    refresh(true);
                }
            }
        }

        /// <summary>
        /// Bottom-side counterpart of checkBoxBoarderTop_Unchecked, with the same corner-radius
        /// step, lowercasing and remove-only-if-present rule.
        /// </summary>
        private void checkBoxBoarderBottom_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (currentlySelectedElement != null)
            {
                if (currentlySelectedElement.cornerRadius > 0)
                {
                    checkallboarders(set: false);
                }
                for (int i = 0; i < currentlySelectedElement.boarderSides.Count; i++)
                {
                    currentlySelectedElement.boarderSides[i] = currentlySelectedElement.boarderSides[i].ToLower();
                }
                if (currentlySelectedElement.boarderSides.Contains("bottom"))
                {
                    currentlySelectedElement.boarderSides.Remove("bottom");
                    refresh(true);
                }
            }
        }

        /// <summary>
        /// Bottom-side counterpart of checkBoxBoarderTop_Checked: adds "bottom" only when it is
        /// absent and redraws only then.
        /// </summary>
        private void checkBoxBoarderBottom_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (currentlySelectedElement != null)
            {
                if (currentlySelectedElement.cornerRadius > 0)
                {
                    checkallboarders(set: true);
                }
                for (int i = 0; i < currentlySelectedElement.boarderSides.Count; i++)
                {
                    currentlySelectedElement.boarderSides[i] = currentlySelectedElement.boarderSides[i].ToLower();
                }
                if (!currentlySelectedElement.boarderSides.Contains("bottom"))
                {
                    currentlySelectedElement.boarderSides.Add("bottom");
                    refresh(true);
                }
            }
        }

        /// <summary>
        /// Left-side counterpart of checkBoxBoarderTop_Unchecked, removing "left" after the
        /// lowercasing pass.
        /// </summary>
        private void checkBoxBoarderLeft_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (currentlySelectedElement != null)
            {
                if (currentlySelectedElement.cornerRadius > 0)
                {
                    checkallboarders(set: false);
                }
                for (int i = 0; i < currentlySelectedElement.boarderSides.Count; i++)
                {
                    currentlySelectedElement.boarderSides[i] = currentlySelectedElement.boarderSides[i].ToLower();
                }
                if (currentlySelectedElement.boarderSides.Contains("left"))
                {
                    currentlySelectedElement.boarderSides.Remove("left");
                    refresh(true);
                }
            }
        }

        /// <summary>
        /// Left-side counterpart of checkBoxBoarderTop_Checked, adding "left" once.
        /// </summary>
        private void checkBoxBoarderLeft_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (currentlySelectedElement != null)
            {
                if (currentlySelectedElement.cornerRadius > 0)
                {
                    checkallboarders(set: true);
                }
                for (int i = 0; i < currentlySelectedElement.boarderSides.Count; i++)
                {
                    currentlySelectedElement.boarderSides[i] = currentlySelectedElement.boarderSides[i].ToLower();
                }
                if (!currentlySelectedElement.boarderSides.Contains("left"))
                {
                    currentlySelectedElement.boarderSides.Add("left");
                    refresh(true);
                }
            }
        }

        /// <summary>
        /// Right-side counterpart of checkBoxBoarderTop_Unchecked, removing "right" after the
        /// lowercasing pass.
        /// </summary>
        private void checkBoxBoarderRigt_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (currentlySelectedElement != null)
            {
                if (currentlySelectedElement.cornerRadius > 0)
                {
                    checkallboarders(set: false);
                }
                for (int i = 0; i < currentlySelectedElement.boarderSides.Count; i++)
                {
                    currentlySelectedElement.boarderSides[i] = currentlySelectedElement.boarderSides[i].ToLower();
                }
                if (currentlySelectedElement.boarderSides.Contains("right"))
                {
                    currentlySelectedElement.boarderSides.Remove("right");
                    refresh(true);
                }
            }
        }

        /// <summary>
        /// Right-side counterpart of checkBoxBoarderTop_Checked, adding "right" once.
        /// </summary>
        private void checkBoxBoarderRigt_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (currentlySelectedElement != null)
            {
                if (currentlySelectedElement.cornerRadius > 0)
                {
                    checkallboarders(set: true);
                }
                for (int i = 0; i < currentlySelectedElement.boarderSides.Count; i++)
                {
                    currentlySelectedElement.boarderSides[i] = currentlySelectedElement.boarderSides[i].ToLower();
                }
                if (!currentlySelectedElement.boarderSides.Contains("right"))
                {
                    currentlySelectedElement.boarderSides.Add("right");
                    refresh(true);
                }
            }
        }

        private void checkBoxItalic_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // textStyle holds FontStyle values as separate entries rather than one combined flag
            // value. Each style toggle checks Contains first, so adds do not duplicate a style and
            // only real changes redraw.
            if (currentlySelectedElement != null && currentlySelectedElement.textStyle.Contains(System.Drawing.FontStyle.Italic))
            {
                currentlySelectedElement.textStyle.Remove(System.Drawing.FontStyle.Italic);
                refresh(true);
            }
        }

        private void checkBoxItalic_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Adds Italic only when it is absent, so a repeated Checked event neither duplicates
            // it nor redraws.
            if (currentlySelectedElement != null && !currentlySelectedElement.textStyle.Contains(System.Drawing.FontStyle.Italic))
            {
                currentlySelectedElement.textStyle.Add(System.Drawing.FontStyle.Italic);
                refresh(true);
            }
        }

        private void checkBoxStrikeout_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Removes Strikeout only when it is present, and redraws only in that case.
            if (currentlySelectedElement != null && currentlySelectedElement.textStyle.Contains(System.Drawing.FontStyle.Strikeout))
            {
                currentlySelectedElement.textStyle.Remove(System.Drawing.FontStyle.Strikeout);
                refresh(true);
            }
        }

        private void checkBoxStrikeout_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Adds Strikeout once, with the same guard as the italic handler.
            if (currentlySelectedElement != null && !currentlySelectedElement.textStyle.Contains(System.Drawing.FontStyle.Strikeout))
            {
                currentlySelectedElement.textStyle.Add(System.Drawing.FontStyle.Strikeout);
                refresh(true);
            }
        }

        private void checkBoxBold_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Adds Bold once, redrawing only when it was missing.
            if (currentlySelectedElement != null && !currentlySelectedElement.textStyle.Contains(System.Drawing.FontStyle.Bold))
            {
                currentlySelectedElement.textStyle.Add(System.Drawing.FontStyle.Bold);
                refresh(true);
            }
        }

        private void checkBoxBold_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Removes Bold only when it is present.
            if (currentlySelectedElement != null && currentlySelectedElement.textStyle.Contains(System.Drawing.FontStyle.Bold))
            {
                currentlySelectedElement.textStyle.Remove(System.Drawing.FontStyle.Bold);
                refresh(true);
            }
        }

        private void checkBoxUnderline_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Removes Underline only when it is present.
            if (currentlySelectedElement != null && currentlySelectedElement.textStyle.Contains(System.Drawing.FontStyle.Underline))
            {
                currentlySelectedElement.textStyle.Remove(System.Drawing.FontStyle.Underline);
                refresh(true);
            }
        }

        private void checkBoxUnderline_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Adds Underline once, redrawing only when it was missing.
            if (currentlySelectedElement != null && !currentlySelectedElement.textStyle.Contains(System.Drawing.FontStyle.Underline))
            {
                currentlySelectedElement.textStyle.Add(System.Drawing.FontStyle.Underline);
                refresh(true);
            }
        }

        /// <summary>
        /// Syncs only the strikeout style from its check box into textStyle and does not redraw.
        /// IsChecked is a nullable bool, so an indeterminate box makes .Value throw. Removing an
        /// absent style leaves the collection unchanged.
        /// </summary>
        private void updateElementTextStyle()
        {
            if (currentlySelectedElement != null)
            {
                if (checkBoxStrikeout.IsChecked.Value)
                {
                    if (!currentlySelectedElement.textStyle.Contains(System.Drawing.FontStyle.Strikeout))
                    {
                        currentlySelectedElement.textStyle.Add(System.Drawing.FontStyle.Strikeout);
                    }
                }
                else
                {
                    currentlySelectedElement.textStyle.Remove(System.Drawing.FontStyle.Strikeout);
                }
            }
        }

        private void Expander_Collapsed(object sender, System.Windows.RoutedEventArgs e)
        {
            // The isexpanded flag stops a repeated Collapsed event from shrinking the window
            // twice.
            if (isexpanded)
            {
                ((System.Windows.Controls.Expander)sender).Height = topOffset;
                // The window shrinks by the gap between the expanded height of 344, set in
                // Expander_Expanded, and topOffset. Example: a window 900 high with topOffset 40
                // drops to 900 - 344 + 40 = 596.
                Height = Height - 344.0 + topOffset;
                isexpanded = false;
                if (ticket != null)
                {
                    // The overlay is cleared by a queued dispatcher call using a new 32bpp ARGB
                    // bitmap the size of the ticket, whose pixels start fully transparent. The
                    // bitmap is disposed as soon as BitmapToImageSource returns, so the source it
                    // produces must not rely on it afterwards. Clearing is skipped when no ticket
                    // is loaded.
                    Dispatcher.BeginInvoke((System.Delegate)new System.Action(delegate
                    {
                        using (System.Drawing.Bitmap clear = new System.Drawing.Bitmap(ticket.width, ticket.height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
                        {
                            overlayImage.Source = BitmapToImageSource(clear);
                        }
                    }));
                }
            }
        }

        private void Expander_Expanded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Expanding sets the expander height to 344 and sets isexpanded, which
            // overlayImage_MouseMove requires before it handles any mouse input.
            if (!isexpanded)
            {
                ((System.Windows.Controls.Expander)sender).Height = 344.0;
                // Adds back 344 minus topOffset, exactly what the collapse removed, so the
                // 596-high window from the collapse example returns to 900.
                Height = Height + 344.0 - topOffset;
                isexpanded = true;
            }
        }

        private void updateElementName()
        {
            // Runs only when the text box differs from the current name, which also keeps the
            // element from matching its own entry in the scan below. Both outcomes redraw.
            if (currentlySelectedElement != null && currentlySelectedElement.name != textboxName.Text)
            {
                bool nameExists = false;
                // The case-sensitive scan covers the element behind every list item's Tag. For
                // example, renaming "Title" to "Price" while "Price" exists shows a message and
                // puts "Title" back in the box.
                foreach (System.Windows.Controls.ListBoxItem item in (System.Collections.IEnumerable)ticketElementsListBox.Items)
                {
                    if (textboxName.Text == ((TicketElement)item.Tag).name)
                    {
                        nameExists = true;
                    }
                }
                if (!nameExists)
                {
                    currentlySelectedElement.name = textboxName.Text;
                }
                else
                {
                    System.Windows.MessageBox.Show("Element name must be unique.");
                    // Putting the current name back into the text box makes the box and the
                    // element agree again.
                    textboxName.Text = currentlySelectedElement.name;
                }
                refresh(true);
            }
        }

        private void updateElementText()
        {
            // Stores the new text only when it differs, then calls HandleImageSelection before the
            // redraw, so that step sees the updated textString.
            if (currentlySelectedElement != null && currentlySelectedElement.textString != textBoxTextValue.Text)
            {
                currentlySelectedElement.textString = textBoxTextValue.Text;
                HandleImageSelection();
                refresh(true);
            }
        }

        private void updateElementBoarderThickness()
        {
            // An empty spinner or an unchanged thickness causes no redraw.
            if (currentlySelectedElement != null && boarderThicknessUpDown.Value.HasValue && currentlySelectedElement.boarderThickness != boarderThicknessUpDown.Value.Value)
            {
                currentlySelectedElement.boarderThickness = boarderThicknessUpDown.Value.Value;
                refresh(true);
            }
        }

        private void updateElementFont()
        {
            // The comparison ignores case, and the stored font name is always lowercased: picking
            // "Arial" stores "arial", and picking it again changes nothing. A null SelectedItem
            // makes the Content access throw.
            if (currentlySelectedElement != null && currentlySelectedElement.textFont.ToLower() != ((string)((System.Windows.Controls.ComboBoxItem)fontComboBox.SelectedItem).Content).ToLower())
            {
                currentlySelectedElement.textFont = ((string)((System.Windows.Controls.ComboBoxItem)fontComboBox.SelectedItem).Content).ToLower();
                refresh(true);
            }
        }

        private void updateElementFontSize()
        {
            // An empty spinner changes nothing.
            if (currentlySelectedElement != null && numericFontSize.Value.HasValue && currentlySelectedElement.textSize != numericFontSize.Value)
            {
                currentlySelectedElement.textSize = numericFontSize.Value.Value;
                refresh(true);
            }
        }

        private void updateElementImageHorizontalAlignment()
        {
            // Maps the lowercased combo text to "left", "center" or "right" and stores that
            // lowercase form only when the stored alignment differs, ignoring case. Any other text
            // returns with no change. The stored alignment is lowercased for the comparison, so it
            // must not be null here.
            if (currentlySelectedElement != null)
            {
                string text = ((string)((System.Windows.Controls.ComboBoxItem)imageHorizontalAlignmentComboBox.SelectedItem).Content).ToLower();
                if (text != "left")
                {
                    if (text != "center")
                    {
                        if (text != "right")
                        {
                            return;
                        }
                        // Because the stored value is lowercased before the check, "Right" already
                        // counts as right and is not rewritten.
                        if (currentlySelectedElement.imageHorizontalAlignment.ToLower() != "right")
                        {
                            currentlySelectedElement.imageHorizontalAlignment = "right";
                            refresh(true);
                        }
                    }
                    else
                    {
                        if (currentlySelectedElement.imageHorizontalAlignment.ToLower() == "center")
                        {
                            return;
                        }
                        currentlySelectedElement.imageHorizontalAlignment = "center";
                        refresh(true);
                    }
                }
                else
                {
                    if (currentlySelectedElement.imageHorizontalAlignment.ToLower() == "left")
                    {
                        return;
                    }
                    currentlySelectedElement.imageHorizontalAlignment = "left";
                    refresh(true);
                }
            }
        }

        private void updateElementImageVerticalAlignment()
        {
            // Uses the same three-way mapping as the horizontal version, with "top", "center" and
            // "bottom". Here a null imageVerticalAlignment is checked first and always counts as a
            // change, so it gets set and redrawn.
            if (currentlySelectedElement != null)
            {
                string text = ((string)((System.Windows.Controls.ComboBoxItem)imageVerticalAlignmentComboBox.SelectedItem).Content).ToLower();
                if (text != "top")
                {
                    if (text != "center")
                    {
                        if (text != "bottom")
                        {
                            return;
                        }
                        // A null stored value goes straight to the write here instead of reaching
                        // ToLower.
                        if (currentlySelectedElement.imageVerticalAlignment == null || currentlySelectedElement.imageVerticalAlignment.ToLower() != "bottom")
                        {
                            currentlySelectedElement.imageVerticalAlignment = "bottom";
                            refresh(true);
                        }
                    }
                    else
                    {
                        if (currentlySelectedElement.imageVerticalAlignment != null && !(currentlySelectedElement.imageVerticalAlignment.ToLower() != "center"))
                        {
                            return;
                        }
                        currentlySelectedElement.imageVerticalAlignment = "center";
                        refresh(true);
                    }
                }
                else
                {
                    if (currentlySelectedElement.imageVerticalAlignment != null && !(currentlySelectedElement.imageVerticalAlignment.ToLower() != "top"))
                    {
                        return;
                    }
                    currentlySelectedElement.imageVerticalAlignment = "top";
                    refresh(true);
                }
            }
        }

        private void updateElementImageRotation()
        {
            // Maps the combo text "0", "90", "180" or "270" to the matching RotateFlipType without
            // a flip, and redraws only when imageRotation differs; for example, "90" sets
            // Rotate90FlipNone. Any other text leaves the rotation unchanged.
            if (currentlySelectedElement != null)
            {
                string text = ((string)((System.Windows.Controls.ComboBoxItem)imageRotationComboBox.SelectedItem).Content).ToLower();
                if (text != "0")
                {
                    if (text != "90")
                    {
                        if (text != "180")
                        {
                            if (text != "270")
                            {
                                return;
                            }
                            // Only an actual change of rotation triggers the write and redraw, and
                            // the other branches return early for the same reason.
                            if (currentlySelectedElement.imageRotation != System.Drawing.RotateFlipType.Rotate270FlipNone)
                            {
                                currentlySelectedElement.imageRotation = System.Drawing.RotateFlipType.Rotate270FlipNone;
                                refresh(true);
                            }
                        }
                        else
                        {
                            if (currentlySelectedElement.imageRotation == System.Drawing.RotateFlipType.Rotate180FlipNone)
                            {
                                return;
                            }
                            currentlySelectedElement.imageRotation = System.Drawing.RotateFlipType.Rotate180FlipNone;
                            refresh(true);
                        }
                    }
                    else
                    {
                        if (currentlySelectedElement.imageRotation == System.Drawing.RotateFlipType.Rotate90FlipNone)
                        {
                            return;
                        }
                        currentlySelectedElement.imageRotation = System.Drawing.RotateFlipType.Rotate90FlipNone;
                        refresh(true);
                    }
                }
                else
                {
                    if (currentlySelectedElement.imageRotation == System.Drawing.RotateFlipType.RotateNoneFlipNone)
                    {
                        return;
                    }
                    currentlySelectedElement.imageRotation = System.Drawing.RotateFlipType.RotateNoneFlipNone;
                    refresh(true);
                }
            }
        }

        private void updateElementTextRotation()
        {
            // Text-rotation counterpart of updateElementImageRotation, using the same four values
            // and the same change check on textRotation.
            if (currentlySelectedElement != null)
            {
                string text = ((string)((System.Windows.Controls.ComboBoxItem)textRotationComboBox.SelectedItem).Content).ToLower();
                if (text != "0")
                {
                    if (text != "90")
                    {
                        if (text != "180")
                        {
                            if (text != "270")
                            {
                                return;
                            }
                            if (currentlySelectedElement.textRotation != System.Drawing.RotateFlipType.Rotate270FlipNone)
                            {
                                currentlySelectedElement.textRotation = System.Drawing.RotateFlipType.Rotate270FlipNone;
                                refresh(true);
                            }
                        }
                        else
                        {
                            if (currentlySelectedElement.textRotation == System.Drawing.RotateFlipType.Rotate180FlipNone)
                            {
                                return;
                            }
                            currentlySelectedElement.textRotation = System.Drawing.RotateFlipType.Rotate180FlipNone;
                            refresh(true);
                        }
                    }
                    else
                    {
                        if (currentlySelectedElement.textRotation == System.Drawing.RotateFlipType.Rotate90FlipNone)
                        {
                            return;
                        }
                        currentlySelectedElement.textRotation = System.Drawing.RotateFlipType.Rotate90FlipNone;
                        refresh(true);
                    }
                }
                else
                {
                    if (currentlySelectedElement.textRotation == System.Drawing.RotateFlipType.RotateNoneFlipNone)
                    {
                        return;
                    }
                    currentlySelectedElement.textRotation = System.Drawing.RotateFlipType.RotateNoneFlipNone;
                    refresh(true);
                }
            }
        }

        private void updateElementTextVerticalAlignment()
        {
            // Maps "top", "center" and "bottom" onto textVerticalAlignment, stores the lowercase
            // form and redraws only on a case-insensitive change. Unlike the image version, there
            // is no null check, so ToLower needs the stored value to be set.
            if (currentlySelectedElement != null)
            {
                string text = ((string)((System.Windows.Controls.ComboBoxItem)textVerticalAlignmentComboBox.SelectedItem).Content).ToLower();

                if (text != "top")
                {
                    if (text != "center")
                    {
                        if (text != "bottom")
                        {
                            return;
                        }
                        if (currentlySelectedElement.textVerticalAlignment.ToLower() != "bottom")
                        {
                            currentlySelectedElement.textVerticalAlignment = "bottom";
                            refresh(true);
                        }
                    }
                    else
                    {
                        if (currentlySelectedElement.textVerticalAlignment.ToLower() == "center")
                        {
                            return;
                        }
                        currentlySelectedElement.textVerticalAlignment = "center";
                        refresh(true);
                    }
                }
                else
                {
                    if (currentlySelectedElement.textVerticalAlignment.ToLower() == "top")
                    {
                        return;
                    }
                    currentlySelectedElement.textVerticalAlignment = "top";
                    refresh(true);
                }
            }
        }
    }
}
