/*
 * Builds the main window's entire interface in code: a menu bar, a collapsible layout editor of
 * element properties, the element list, a zoomable preview made of stacked images, a layers list
 * and a film search panel. InitializeComponent creates each control, hooks its events to the
 * window's handlers, adds it to a panel, and gives it captions or items. It then positions each
 * control through the static helpers, which turn size arrays into grid rows and columns and put
 * each control in a cell. The internal fields keep the controls so the handlers can read and set
 * them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;

namespace TicketPrinter
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The window's content, split by InitializeComponent into four rows and four columns; the
        /// menu and the layout editor each span all four columns.
        /// </summary>
        internal Grid maingrid;
        internal MenuItem importbindingsMenuItem;
        internal MenuItem recentlyUsedMenuItem;
        internal MenuItem UndoMenu;
        internal MenuItem TicketDetailsMenu;
        internal MenuItem ApplyTheaterInfoMenu;
        internal MenuItem ApplyBindingsMenu;
        internal MenuItem ColorSchemesMenu;
        internal MenuItem menu_showeditor;
        internal MenuItem menu_showgrid;
        internal MenuItem menu_snaptogrid;
        internal MenuItem menu_snaptoelement;
        internal Expander layouteditexpander;
        internal Grid elementPropertiesGrid;
        internal ComboBox bindinglistcombobox;
        internal Slider gradientTransparencySlider;
        internal ColorPicker primaryGradient1;
        internal ColorPicker primaryGradient2;
        internal ComboBox gradientDirectionComboBox;
        internal IntegerUpDown numericCornerRadius;
        internal Slider gradientFocusSlider;
        internal Slider gradientScaleSlider;
        internal Button buttonApplyCornerRadius;
        internal Slider textTransparencySlider;
        internal TextBox textBoxTextValue;
        internal ColorPicker textColorPicker;
        internal CheckBox checkBoxBold;
        internal CheckBox checkBoxUnderline;
        internal CheckBox checkBoxItalic;
        internal ComboBox fontComboBox;
        internal IntegerUpDown numericFontSize;
        internal ComboBox textRotationComboBox;
        internal ComboBox textVerticalAlignmentComboBox;
        internal ComboBox textHorizontalAlignmentComboBox;
        internal CheckBox checkBoxStrikeout;
        internal CheckBox checkBoxIncrement;
        internal Button buttonApplyText;
        internal CheckBox checkBoxWrapText;
        internal IntegerUpDown numericWidth;
        internal Button buttonApplyWidth;
        /// <summary>
        /// Shares row 4 of the editor's column 1 with numericWidth and buttonApplyWidth: the pixel
        /// box covers offsets 2 to 62, this box 66 to 134, and the button 138 to 188 of the
        /// 190-pixel column.
        /// </summary>
        internal DecimalUpDown numericWidth_Inches;
        internal IntegerUpDown numericLayer;
        internal Button buttonApplyLayer;
        internal Button buttonApplyHeight;
        internal IntegerUpDown numericHeight;
        internal DecimalUpDown numericHeight_Inches;
        internal Button buttonApplyYpos;
        internal IntegerUpDown numericYpos;
        internal DecimalUpDown numericYpos_Inches;
        internal Button buttonApplyXpos;
        internal IntegerUpDown numericXpos;
        internal DecimalUpDown numericXpos_Inches;
        internal IntegerUpDown numericZorder;
        internal Button buttonApplyZorder;
        internal TextBox textboxName;
        internal CheckBox checkBoxBoarderTop;
        internal CheckBox checkBoxBoarderBottom;
        internal CheckBox checkBoxBoarderLeft;
        internal CheckBox checkBoxBoarderRigt;
        internal IntegerUpDown boarderThicknessUpDown;
        internal ColorPicker boarderColorPicker;
        internal ComboBox imageSelectionComboBox;
        internal Slider imageTransparencySlider;
        internal ComboBox imageRotationComboBox;
        internal ComboBox imageHorizontalAlignmentComboBox;
        internal ComboBox imageVerticalAlignmentComboBox;
        internal Image elementImagePreview;
        internal ComboBox colorSchemeComboBox;
        internal Button buttonApplyName;
        internal ListBox ticketElementsListBox;
        internal Button addElementButton;
        internal Button deleteElementButton;
        internal Button copyElementButton;
        internal Grid previewgrid;
        internal Grid movieSearchGrid;
        internal ListBox tmdbMoviesListBox;
        internal Button MovieSearchButton;
        internal TextBox MovieSearchTextBox;
        internal DateTimePicker datetimepickerShowtime;
        internal Label statusLabel;
        internal Image posterPreview;
        internal ComboBox customBindingSelectCombobox;
        internal Button refreshButton;
        internal Button releadLayoutButton;
        internal Label labelRegistration;
        /// <summary>
        /// Holds previewimagegrid, whose three images all sit in its single cell; overlayImage is
        /// added last, so it draws over ticketImage and gridImage and carries the mouse handlers.
        /// </summary>
        internal ScrollViewer scrollview;
        internal Grid previewimagegrid;
        internal Image ticketImage;
        internal Image gridImage;
        internal Image overlayImage;
        internal ListBox layersListBox;
        internal Button deleteLayerButton;
        internal Button newLayerButton;
        internal Slider scaleslider;

        #region private::enum

        /// <summary>
        /// Members after none take the values 1 to 5 in declared order, so a default-initialized
        /// value reads as none.
        /// </summary>
        private enum mouseMoveFunction
        {
            none = 0,
            move,
            resizeLeft,
            resizeRight,
            resizeTop,
            resizeBottom
        }
        #endregion

        /// <summary>
        /// Place only sets attached row, column and margin values, so the order of Place calls
        /// doesn't matter. The order that matters is within each panel's Children, where later
        /// children draw over earlier ones in the same cell. For maingrid, the widths {200, 0, 170,
        /// 290} in a 1250-pixel window leave the preview column about 590 pixels, and MinWidth 900
        /// keeps it near 240 or more.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "Ticket Printer";
            Width = 1250;
            Height = 600;
            // Tall enough for the open editor above the preview (Window_SizeChanged).
            MinWidth = 900;
            MinHeight = 480;
            Initialized += Window_Initialized;
            SizeChanged += Window_SizeChanged;
            Closing += Window_Closing;

            CommandBindings.Add(new CommandBinding(ApplicationCommands.New, NewCommand_Executed));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Open, OpenCommand_Executed));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, SaveCommand_Executed));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.SaveAs, SaveAsCommand_Executed));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Print, PrintCommand_Executed));

            maingrid = new Grid();
            Content = maingrid;
            // Rows: menu, editor, then the element list, preview, layers and film panel side by
            // side, with their buttons in the bottom row.
            SetRowsAndColumns(maingrid, new double[] { -1, -1, 0, 32 }, new double[] { 200, 0, 170, 290 });

            #region Menu

            var mainMenu = new Menu();

            importbindingsMenuItem = new MenuItem();
            importbindingsMenuItem.Click += importbindingsMenuItem_Click;

            var exportPngMenuItem = new MenuItem();
            exportPngMenuItem.Click += exportPngMenuItem_Click;

            var printMenuItem = new MenuItem();
            printMenuItem.Click += printMenuItem_Click;

            recentlyUsedMenuItem = new MenuItem();

            var exitMenuItem = new MenuItem();
            exitMenuItem.Click += exitMenuItem_Click;

            UndoMenu = new MenuItem();
            UndoMenu.Click += UndoMenu_Click;

            var settingsMenuItem = new MenuItem();
            settingsMenuItem.Click += settingsMenuItem_Click;

            TicketDetailsMenu = new MenuItem();
            TicketDetailsMenu.Click += TicketDetailsMenu_Click;

            ApplyTheaterInfoMenu = new MenuItem();
            ApplyTheaterInfoMenu.Click += ApplyTheaterInfoMenu_Click;

            ApplyBindingsMenu = new MenuItem();
            ApplyBindingsMenu.Click += ApplyBindingsMenu_Click;

            ColorSchemesMenu = new MenuItem();

            menu_showeditor = new MenuItem { IsCheckable = true };
            menu_showeditor.Checked += MenuItemShowEditor_Checked;
            menu_showeditor.Unchecked += MenuItemShowEditor_Unchecked;

            menu_showgrid = new MenuItem { IsCheckable = true };
            menu_showgrid.Checked += MenuItemShowGrid_Checked;
            menu_showgrid.Unchecked += MenuItemShowGrid_Unchecked;

            menu_snaptogrid = new MenuItem { IsCheckable = true };
            menu_snaptogrid.Checked += MenuItemSnapToGrid_Checked;
            menu_snaptogrid.Unchecked += MenuItemSnapToGrid_Unchecked;

            menu_snaptoelement = new MenuItem { IsCheckable = true };
            menu_snaptoelement.Checked += MenuItemSnapToElement_Checked;
            menu_snaptoelement.Unchecked += MenuItemSnapToElement_Unchecked;

            var checkForUpdatesMenuItem = new MenuItem();
            checkForUpdatesMenuItem.Click += checkForUpdatesMenuItem_Click;

            var donateMenuItem = new MenuItem();
            donateMenuItem.Click += donateMenuItem_Click;

            var registerMenuItem = new MenuItem();
            registerMenuItem.Click += registerMenuItem_Click;

            // The file commands bound above; each item takes its caption from its command.
            var newMenuItem = new MenuItem { Command = ApplicationCommands.New };
            var openMenuItem = new MenuItem { Command = ApplicationCommands.Open };
            var saveMenuItem = new MenuItem { Command = ApplicationCommands.Save };
            var saveAsMenuItem = new MenuItem { Command = ApplicationCommands.SaveAs };

            importbindingsMenuItem.Header = "Import Custom Bindings...";
            exportPngMenuItem.Header = "Export as PNG...";
            printMenuItem.Header = "Print...";
            recentlyUsedMenuItem.Header = "Recent Files";
            exitMenuItem.Header = "Exit";
            UndoMenu.Header = "Undo";
            settingsMenuItem.Header = "Settings...";
            TicketDetailsMenu.Header = "Ticket Details...";
            ApplyTheaterInfoMenu.Header = "Apply Theater Info";
            ApplyBindingsMenu.Header = "Apply Bindings";
            ColorSchemesMenu.Header = "Color Schemes";
            menu_showeditor.Header = "Show Editor";
            menu_showgrid.Header = "Show Grid";
            menu_snaptogrid.Header = "Snap to Grid";
            menu_snaptoelement.Header = "Snap to Elements";
            checkForUpdatesMenuItem.Header = "Check for Updates";
            donateMenuItem.Header = "Donate";
            registerMenuItem.Header = "Register";

            foreach (var item in new[] {
                SubMenu("_File", newMenuItem, openMenuItem, saveMenuItem, saveAsMenuItem, importbindingsMenuItem, exportPngMenuItem, printMenuItem, recentlyUsedMenuItem, exitMenuItem),
                SubMenu("_Edit", UndoMenu, settingsMenuItem, TicketDetailsMenu, ApplyTheaterInfoMenu, ApplyBindingsMenu, ColorSchemesMenu),
                SubMenu("_View", menu_showeditor, menu_showgrid, menu_snaptogrid, menu_snaptoelement),
                SubMenu("_Help", checkForUpdatesMenuItem, donateMenuItem, registerMenuItem) })
            {
                mainMenu.Items.Add(item);
            }
            Place(mainMenu, 0, 0, 0, 0, 4);
            maingrid.Children.Add(mainMenu);
            #endregion

            #region Element properties

            // Starts closed at topOffset high; the expander handlers set its height.
            layouteditexpander = new Expander { Header = "Layout Editor", Height = topOffset };
            layouteditexpander.Collapsed += Expander_Collapsed;
            layouteditexpander.Expanded += Expander_Expanded;

            elementPropertiesGrid = new Grid();
            layouteditexpander.Content = elementPropertiesGrid;

            bindinglistcombobox = new ComboBox();
            bindinglistcombobox.SelectionChanged += bindinglistcombobox_SelectionChanged;

            gradientTransparencySlider = new Slider();
            gradientTransparencySlider.ValueChanged += GradientTransparencySlider_ValueChanged;
            gradientTransparencySlider.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(GradientTransparencySlider_DragStarted));
            gradientTransparencySlider.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(GradientTransparencySlider_DragCompleted));

            primaryGradient1 = new ColorPicker();
            primaryGradient1.LostFocus += primaryGradient1_LostFocus;

            primaryGradient2 = new ColorPicker();
            primaryGradient2.LostFocus += primaryGradient2_LostFocus;

            gradientDirectionComboBox = new ComboBox();
            gradientDirectionComboBox.SelectionChanged += gradientDirectionComboBox_SelectionChanged;

            numericCornerRadius = new IntegerUpDown();
            numericCornerRadius.LostFocus += numericCornerRadius_LostFocus;

            gradientFocusSlider = new Slider();
            gradientFocusSlider.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(GradientFocusSlider_DragStarted));
            gradientFocusSlider.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(GradientFocusSlider_DragCompleted));
            gradientFocusSlider.ValueChanged += GradientFocusSlider_ValueChanged;

            gradientScaleSlider = new Slider();
            gradientScaleSlider.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(GradientScaleSlider_DragStarted));
            gradientScaleSlider.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(GradientScaleSlider_DragCompleted));
            gradientScaleSlider.ValueChanged += GradientScaleSlider_ValueChanged;

            buttonApplyCornerRadius = new Button();

            textTransparencySlider = new Slider();
            textTransparencySlider.ValueChanged += TextTransparencySlider_ValueChanged;
            textTransparencySlider.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(TextTransparencySlider_DragStarted));
            textTransparencySlider.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(TextTransparencySlider_DragCompleted));

            textBoxTextValue = new TextBox();
            textBoxTextValue.LostFocus += textBoxTextValue_LostFocus;

            textColorPicker = new ColorPicker();
            textColorPicker.LostFocus += textColorPicker_LostFocus;

            checkBoxBold = new CheckBox();
            checkBoxBold.Checked += checkBoxBold_Checked;
            checkBoxBold.Unchecked += checkBoxBold_Unchecked;

            checkBoxUnderline = new CheckBox();
            checkBoxUnderline.Unchecked += checkBoxUnderline_Unchecked;
            checkBoxUnderline.Checked += checkBoxUnderline_Checked;

            checkBoxItalic = new CheckBox();
            checkBoxItalic.Unchecked += checkBoxItalic_Unchecked;
            checkBoxItalic.Checked += checkBoxItalic_Checked;

            fontComboBox = new ComboBox();
            fontComboBox.SelectionChanged += fontComboBox_SelectionChanged;

            numericFontSize = new IntegerUpDown();
            numericFontSize.LostFocus += numericFontSize_LostFocus;

            textRotationComboBox = new ComboBox();
            textRotationComboBox.SelectionChanged += textRotationComboBox_SelectionChanged;

            textVerticalAlignmentComboBox = new ComboBox();
            textVerticalAlignmentComboBox.SelectionChanged += textVerticalAlignmentComboBox_SelectionChanged;

            textHorizontalAlignmentComboBox = new ComboBox();
            textHorizontalAlignmentComboBox.SelectionChanged += textHorizontalAlignmentComboBox_SelectionChanged;

            checkBoxStrikeout = new CheckBox();
            checkBoxStrikeout.Unchecked += checkBoxStrikeout_Unchecked;
            checkBoxStrikeout.Checked += checkBoxStrikeout_Checked;

            checkBoxIncrement = new CheckBox();
            checkBoxIncrement.Checked += checkBoxIncrement_Checked;
            checkBoxIncrement.Unchecked += checkBoxIncrement_Unchecked;

            buttonApplyText = new Button();

            checkBoxWrapText = new CheckBox();
            checkBoxWrapText.Unchecked += checkBoxWrapText_Unchecked;
            checkBoxWrapText.Checked += checkBoxWrapText_Checked;

            numericWidth = new IntegerUpDown();
            numericWidth.ValueChanged += numericWidth_ValueChanged;
            numericWidth.LostFocus += numericWidth_LostFocus;

            buttonApplyWidth = new Button();
            buttonApplyWidth.Click += buttonApplyWidth_Click;

            numericWidth_Inches = new DecimalUpDown();
            numericWidth_Inches.ValueChanged += numericWidth_Inches_ValueChanged;

            numericLayer = new IntegerUpDown();
            numericLayer.ValueChanged += numericXpos_ValueChanged;
            numericLayer.LostFocus += numericLayer_LostFocus;

            buttonApplyLayer = new Button();

            buttonApplyHeight = new Button();
            buttonApplyHeight.Click += buttonApplyHeight_Click;

            numericHeight = new IntegerUpDown();
            numericHeight.ValueChanged += numericHeight_ValueChanged;
            numericHeight.LostFocus += numericHeight_LostFocus;

            numericHeight_Inches = new DecimalUpDown();
            numericHeight_Inches.ValueChanged += numericHeight_Inches_ValueChanged;

            buttonApplyYpos = new Button();
            buttonApplyYpos.Click += buttonApplyYpos_Click;

            numericYpos = new IntegerUpDown();
            numericYpos.ValueChanged += numericYpos_ValueChanged;
            numericYpos.LostFocus += numericYpos_LostFocus;

            numericYpos_Inches = new DecimalUpDown();
            numericYpos_Inches.ValueChanged += numericYpos_Inches_ValueChanged;

            buttonApplyXpos = new Button();
            buttonApplyXpos.Click += buttonApplyXpos_Click;

            numericXpos = new IntegerUpDown();
            numericXpos.ValueChanged += numericXpos_ValueChanged;
            numericXpos.LostFocus += numericXpos_LostFocus;

            numericXpos_Inches = new DecimalUpDown();
            numericXpos_Inches.ValueChanged += numericXpos_Inches_ValueChanged;

            numericZorder = new IntegerUpDown();
            numericZorder.ValueChanged += numericZorder_ValueChanged;
            numericZorder.LostFocus += numericZorder_LostFocus;

            buttonApplyZorder = new Button();

            textboxName = new TextBox();
            textboxName.LostFocus += textboxName_LostFocus;

            checkBoxBoarderTop = new CheckBox();
            checkBoxBoarderTop.Checked += checkBoxBoarderTop_Checked;
            checkBoxBoarderTop.Unchecked += checkBoxBoarderTop_Unchecked;

            checkBoxBoarderBottom = new CheckBox();
            checkBoxBoarderBottom.Unchecked += checkBoxBoarderBottom_Unchecked;
            checkBoxBoarderBottom.Checked += checkBoxBoarderBottom_Checked;

            checkBoxBoarderLeft = new CheckBox();
            checkBoxBoarderLeft.Checked += checkBoxBoarderLeft_Checked;
            checkBoxBoarderLeft.Unchecked += checkBoxBoarderLeft_Unchecked;

            checkBoxBoarderRigt = new CheckBox();
            checkBoxBoarderRigt.Unchecked += checkBoxBoarderRigt_Unchecked;
            checkBoxBoarderRigt.Checked += checkBoxBoarderRigt_Checked;

            boarderThicknessUpDown = new IntegerUpDown();
            boarderThicknessUpDown.LostFocus += boarderThicknessUpDown_LostFocus;

            boarderColorPicker = new ColorPicker();
            boarderColorPicker.SelectedColorChanged += boarderColorPicker_SelectedColorChanged;

            imageSelectionComboBox = new ComboBox();
            imageSelectionComboBox.SelectionChanged += imageSelectionComboBox_SelectionChanged;
            imageSelectionComboBox.DropDownClosed += imageSelectionComboBox_DropDownClosed;

            imageTransparencySlider = new Slider();
            imageTransparencySlider.ValueChanged += ImageTransparencySlider_ValueChanged;
            imageTransparencySlider.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(ImageTransparencySlider_DragStarted));
            imageTransparencySlider.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(ImageTransparencySlider_DragCompleted));

            imageRotationComboBox = new ComboBox();
            imageRotationComboBox.SelectionChanged += imageRotationComboBox_SelectionChanged;

            imageHorizontalAlignmentComboBox = new ComboBox();
            imageHorizontalAlignmentComboBox.SelectionChanged += imageHorizontalAlignmentComboBox_SelectionChanged;

            imageVerticalAlignmentComboBox = new ComboBox();
            imageVerticalAlignmentComboBox.SelectionChanged += imageVerticalAlignmentComboBox_SelectionChanged;

            elementImagePreview = new Image();

            colorSchemeComboBox = new ComboBox();
            colorSchemeComboBox.SelectionChanged += colorSchemeComboBox_SelectionChanged;

            buttonApplyName = new Button();

            AddChildren(elementPropertiesGrid,
                bindinglistcombobox, gradientTransparencySlider, primaryGradient1, primaryGradient2,
                gradientDirectionComboBox, numericCornerRadius, gradientFocusSlider, gradientScaleSlider,
                buttonApplyCornerRadius, textTransparencySlider, textBoxTextValue, textColorPicker,
                checkBoxBold, checkBoxUnderline, checkBoxItalic, fontComboBox, numericFontSize,
                textRotationComboBox, textVerticalAlignmentComboBox, textHorizontalAlignmentComboBox,
                checkBoxStrikeout, checkBoxIncrement, buttonApplyText, checkBoxWrapText,
                numericWidth, buttonApplyWidth, numericWidth_Inches, numericLayer, buttonApplyLayer,
                buttonApplyHeight, numericHeight, numericHeight_Inches, buttonApplyYpos,
                numericYpos, numericYpos_Inches, buttonApplyXpos, numericXpos, numericXpos_Inches,
                numericZorder, buttonApplyZorder, textboxName,
                checkBoxBoarderTop, checkBoxBoarderBottom, checkBoxBoarderLeft, checkBoxBoarderRigt,
                boarderThicknessUpDown, boarderColorPicker, imageSelectionComboBox, imageTransparencySlider,
                imageRotationComboBox, imageHorizontalAlignmentComboBox, imageVerticalAlignmentComboBox,
                elementImagePreview, colorSchemeComboBox, buttonApplyName);

            // Four groups side by side, each a column of captions and a column of controls: the
            // element's place, its background and border, its text, and its picture. Controls
            // that share a row sit at offsets within the cell.
            SetRowsAndColumns(elementPropertiesGrid, new double[] { 27, 27, 27, 27, 27, 27, 27, 27, 27, 27, 27 }, new double[] { 85, 190, 85, 190, 75, 190, 75, 0 });

            AddLabels(elementPropertiesGrid, 0, "Name", "Binding", "X (px, in)", "Y (px, in)", "Width", "Height", "Layer", "Order", "Color scheme");
            Place(textboxName, 0, 1, 0, 132);
            Place(buttonApplyName, 0, 1, 136, 50);
            Place(bindinglistcombobox, 1, 1);
            Place(numericXpos, 2, 1, 0, 60);
            Place(numericXpos_Inches, 2, 1, 64, 68);
            Place(buttonApplyXpos, 2, 1, 136, 50);
            Place(numericYpos, 3, 1, 0, 60);
            Place(numericYpos_Inches, 3, 1, 64, 68);
            Place(buttonApplyYpos, 3, 1, 136, 50);
            Place(numericWidth, 4, 1, 0, 60);
            Place(numericWidth_Inches, 4, 1, 64, 68);
            Place(buttonApplyWidth, 4, 1, 136, 50);
            Place(numericHeight, 5, 1, 0, 60);
            Place(numericHeight_Inches, 5, 1, 64, 68);
            Place(buttonApplyHeight, 5, 1, 136, 50);
            Place(numericLayer, 6, 1, 0, 60);
            Place(buttonApplyLayer, 6, 1, 64, 50);
            Place(numericZorder, 7, 1, 0, 60);
            Place(buttonApplyZorder, 7, 1, 64, 50);
            Place(colorSchemeComboBox, 8, 1);

            AddLabels(elementPropertiesGrid, 2, "Color 1", "Color 2", "Direction", "Opacity", "Focus", "Scale", "Corner radius", "Border", "", "Border width", "Border color");
            Place(primaryGradient1, 0, 3);
            Place(primaryGradient2, 1, 3);
            Place(gradientDirectionComboBox, 2, 3);
            Place(gradientTransparencySlider, 3, 3);
            Place(gradientFocusSlider, 4, 3);
            Place(gradientScaleSlider, 5, 3);
            Place(numericCornerRadius, 6, 3, 0, 60);
            Place(buttonApplyCornerRadius, 6, 3, 64, 50);
            Place(checkBoxBoarderTop, 7, 3, 0, 90);
            Place(checkBoxBoarderBottom, 7, 3, 94, 90);
            Place(checkBoxBoarderLeft, 8, 3, 0, 90);
            Place(checkBoxBoarderRigt, 8, 3, 94, 90);
            Place(boarderThicknessUpDown, 9, 3, 0, 60);
            Place(boarderColorPicker, 10, 3);

            AddLabels(elementPropertiesGrid, 4, "Text", "Color", "Font", "Size", "Style", "", "Rotation", "Vertical", "Horizontal", "Opacity");
            Place(textBoxTextValue, 0, 5, 0, 132);
            Place(buttonApplyText, 0, 5, 136, 50);
            Place(textColorPicker, 1, 5);
            Place(fontComboBox, 2, 5);
            Place(numericFontSize, 3, 5, 0, 60);
            Place(checkBoxBold, 4, 5, 0, 90);
            Place(checkBoxItalic, 4, 5, 94, 90);
            Place(checkBoxUnderline, 5, 5, 0, 90);
            Place(checkBoxStrikeout, 5, 5, 94, 90);
            Place(textRotationComboBox, 6, 5);
            Place(textVerticalAlignmentComboBox, 7, 5);
            Place(textHorizontalAlignmentComboBox, 8, 5);
            Place(textTransparencySlider, 9, 5);
            Place(checkBoxWrapText, 10, 5, 0, 90);
            Place(checkBoxIncrement, 10, 5, 94, 90);

            AddLabels(elementPropertiesGrid, 6, "Picture", "Opacity", "Rotation", "Vertical", "Horizontal");
            Place(imageSelectionComboBox, 0, 7);
            Place(imageTransparencySlider, 1, 7);
            Place(imageRotationComboBox, 2, 7);
            Place(imageVerticalAlignmentComboBox, 3, 7);
            Place(imageHorizontalAlignmentComboBox, 4, 7);
            Place(elementImagePreview, 5, 6, 0, 0, 2);
            Grid.SetRowSpan(elementImagePreview, 6);

            // Apply buttons without a handler apply the box beside them by taking its focus.
            foreach (Button button in new[] { buttonApplyName, buttonApplyText, buttonApplyLayer, buttonApplyXpos, buttonApplyYpos, buttonApplyHeight, buttonApplyWidth, buttonApplyZorder, buttonApplyCornerRadius })
            {
                button.Content = "Apply";
            }
            checkBoxBoarderTop.Content = "Top";
            checkBoxBoarderBottom.Content = "Bottom";
            checkBoxBoarderLeft.Content = "Left";
            checkBoxBoarderRigt.Content = "Right";
            checkBoxBold.Content = "Bold";
            checkBoxItalic.Content = "Italic";
            checkBoxUnderline.Content = "Underline";
            checkBoxStrikeout.Content = "Strikeout";
            checkBoxWrapText.Content = "Wrap";
            checkBoxIncrement.Content = "Increment";

            // The values run from 0 to 1 (for the opacities 1 is opaque).
            foreach (Slider slider in new[] { gradientTransparencySlider, gradientFocusSlider, gradientScaleSlider, textTransparencySlider, imageTransparencySlider })
            {
                slider.Maximum = 1;
                slider.SmallChange = 0.01;
                slider.LargeChange = 0.1;
            }

            // The items are the captions the selection handlers read; the binding items carry the
            // binding names in Tag.
            foreach (string name in TicketGenerator.bindingNames)
            {
                bindinglistcombobox.Items.Add(new ComboBoxItem { Content = name, Tag = name });
            }
            AddItems(gradientDirectionComboBox, "Vertical", "Horizontal", "Forward Diagonal", "Backward Diagonal");
            foreach (System.Drawing.FontFamily family in System.Drawing.FontFamily.Families)
            {
                fontComboBox.Items.Add(new ComboBoxItem { Content = family.Name });
            }
            AddItems(textRotationComboBox, "0", "90", "180", "270");
            AddItems(imageRotationComboBox, "0", "90", "180", "270");
            AddItems(textHorizontalAlignmentComboBox, "Left", "Center", "Right");
            AddItems(imageHorizontalAlignmentComboBox, "Left", "Center", "Right");
            AddItems(textVerticalAlignmentComboBox, "Top", "Center", "Bottom");
            AddItems(imageVerticalAlignmentComboBox, "Top", "Center", "Bottom");
            AddItems(imageSelectionComboBox, "None", "QR Code", "Linear Barcode", "Custom Image");
            AddItems(colorSchemeComboBox, "None", "Primary", "Secondary");

            Place(layouteditexpander, 1, 0, 0, 0, 4);
            maingrid.Children.Add(layouteditexpander);
            #endregion

            #region Ticket elements

            ticketElementsListBox = new ListBox();
            ticketElementsListBox.SelectionChanged += ticketElementsListBox_SelectionChanged;

            addElementButton = new Button();
            addElementButton.Click += addElementButton_Click;

            deleteElementButton = new Button();
            deleteElementButton.Click += deleteElementButton_Click;

            copyElementButton = new Button();
            copyElementButton.Click += copyElementButton_Click;

            previewgrid = new Grid();

            AddChildren(maingrid, ticketElementsListBox, addElementButton, deleteElementButton, copyElementButton, previewgrid);
            addElementButton.Content = "Add";
            deleteElementButton.Content = "Delete";
            copyElementButton.Content = "Copy";
            Place(ticketElementsListBox, 2, 0);
            Place(addElementButton, 3, 0, 0, 60);
            Place(deleteElementButton, 3, 0, 64, 60);
            Place(copyElementButton, 3, 0, 128, 60);
            Place(previewgrid, 2, 1);
            #endregion

            #region Movie search

            movieSearchGrid = new Grid();

            tmdbMoviesListBox = new ListBox();
            tmdbMoviesListBox.SelectionChanged += tmdbMoviesListBox_SelectionChanged;

            MovieSearchButton = new Button();
            MovieSearchButton.Click += MovieSearchButton_Click;

            MovieSearchTextBox = new TextBox();

            datetimepickerShowtime = new DateTimePicker();
            datetimepickerShowtime.MouseLeave += datetimepickerShowtime_ValueChanged;

            statusLabel = new Label();

            posterPreview = new Image();

            customBindingSelectCombobox = new ComboBox();
            customBindingSelectCombobox.SelectionChanged += customBindingSelectCombobox_SelectionChanged;

            refreshButton = new Button();
            refreshButton.Click += refreshButton_Click;

            releadLayoutButton = new Button();
            releadLayoutButton.Click += releadLayoutButton_Click;

            labelRegistration = new Label();

            var previewButton = new Button();
            previewButton.Click += previewButton_Click;

            AddChildren(movieSearchGrid,
                tmdbMoviesListBox, MovieSearchButton, MovieSearchTextBox, datetimepickerShowtime,
                statusLabel, posterPreview, customBindingSelectCombobox, refreshButton,
                releadLayoutButton, labelRegistration, previewButton);

            MovieSearchButton.Content = "Search";
            refreshButton.Content = "Refresh";
            releadLayoutButton.Content = "Reload";
            previewButton.Content = "Print Preview";
            SetRowsAndColumns(movieSearchGrid, new double[] { 30, 0, 160, 30, 30, 30, 30, 30 }, new double[] { 75, 0, 70 });
            AddLabels(movieSearchGrid, 0, "Film", "", "", "Showtime", "Custom data");
            Place(MovieSearchTextBox, 0, 1);
            Place(MovieSearchButton, 0, 2);
            Place(tmdbMoviesListBox, 1, 0, 0, 0, 3);
            Place(posterPreview, 2, 0, 0, 0, 3);
            Place(datetimepickerShowtime, 3, 1, 0, 0, 2);
            Place(customBindingSelectCombobox, 4, 1, 0, 0, 2);
            Place(refreshButton, 5, 0, 0, 80, 3);
            Place(releadLayoutButton, 5, 0, 84, 80, 3);
            Place(previewButton, 5, 0, 168, 100, 3);
            Place(statusLabel, 6, 0, 0, 0, 3);
            Place(labelRegistration, 7, 0, 0, 0, 3);

            Place(movieSearchGrid, 2, 3);
            Grid.SetRowSpan(movieSearchGrid, 2);
            maingrid.Children.Add(movieSearchGrid);
            #endregion

            #region Preview

            scrollview = new ScrollViewer();
            scrollview.SizeChanged += scrollview_SizeChanged;

            previewimagegrid = new Grid();
            scrollview.Content = previewimagegrid;

            ticketImage = new Image();
            // Hidden until the Show Grid menu is ticked.
            gridImage = new Image { Visibility = Visibility.Hidden };

            overlayImage = new Image();
            overlayImage.MouseDown += overlayImage_MouseDown;
            overlayImage.MouseUp += overlayImage_MouseUp;
            overlayImage.MouseMove += overlayImage_MouseMove;

            AddChildren(previewimagegrid, ticketImage, gridImage, overlayImage);

            layersListBox = new ListBox();
            deleteLayerButton = new Button();
            newLayerButton = new Button();

            scaleslider = new Slider();
            scaleslider.ValueChanged += scaleslider_ValueChanged;

            AddChildren(maingrid, scrollview, layersListBox, deleteLayerButton, newLayerButton, scaleslider);
            newLayerButton.Content = "New Layer";
            deleteLayerButton.Content = "Delete Layer";
            // The preview's zoom in percent of the visible area.
            scaleslider.Minimum = 10;
            scaleslider.Maximum = 400;
            scaleslider.Value = 100;
            Place(scrollview, 2, 1);
            Place(scaleslider, 3, 1);
            Place(layersListBox, 2, 2);
            Place(newLayerButton, 3, 2, 0, 78);
            Place(deleteLayerButton, 3, 2, 82, 80);
            #endregion
        }

        /// <summary>
        /// Children keep the argument order, which in a Grid sets the drawing order of controls
        /// that share a cell.
        /// </summary>
        private static void AddChildren(Panel panel, params UIElement[] children)
        {
            foreach (UIElement child in children)
                panel.Children.Add(child);
        }

        /// <summary>
        /// Gives the grid a row for each height and a column for each width: a size above 0 is in
        /// pixels, 0 takes the space left, and below 0 fits the content.
        /// </summary>
        private static void SetRowsAndColumns(Grid grid, double[] heights, double[] widths)
        {
            // For example, eleven 27s give elementPropertiesGrid eleven 27-pixel rows, so the
            // tallest group needs 297 pixels.
            foreach (double height in heights)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridSize(height) });
            }
            foreach (double width in widths)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridSize(width) });
            }
        }

        /// <summary>
        /// The grid length that SetRowsAndColumns makes of a size.
        /// </summary>
        private static GridLength GridSize(double size)
        {
            if (size > 0)
            {
                return new GridLength(size);
            }
            if (size == 0)
            {
                // Every 0 gets weight 1, so several 0 sizes in one grid would split the leftover
                // space equally.
                return new GridLength(1, GridUnitType.Star);
            }
            // Any negative size ends here; the menu and editor rows pass -1 so they take their
            // content's height.
            return GridLength.Auto;
        }

        /// <summary>
        /// Puts the control in a cell of its grid, spanning columnSpan columns, with a 2-pixel
        /// margin. A width above 0 fixes its width and sets it at the left offset in the cell, so
        /// several controls can share a cell.
        /// </summary>
        private static void Place(FrameworkElement child, int row, int column, double left = 0, double width = 0, int columnSpan = 1)
        {
            Grid.SetRow(child, row);
            Grid.SetColumn(child, column);
            Grid.SetColumnSpan(child, columnSpan);
            // The left offset adds to the 2-pixel margin: Place(numericXpos_Inches, 2, 1, 64, 68)
            // gives a left margin of 66 and a width of 68.
            child.Margin = new Thickness(left + 2, 2, 2, 2);
            // A width of 0 leaves the control stretching across its spanned columns, less the
            // margins.
            if (width > 0)
            {
                child.Width = width;
                // Without Left alignment, a control with a fixed width would be centered in the
                // space inside its margins, and the offset would not place it.
                child.HorizontalAlignment = HorizontalAlignment.Left;
            }
        }

        /// <summary>
        /// Puts each text as a caption in the grid's column, the first text in row 0; an empty
        /// text leaves its row's cell free.
        /// </summary>
        private static void AddLabels(Grid grid, int column, params string[] texts)
        {
            for (int row = 0; row < texts.Length; row++)
            {
                // Each caption's row is its index. The empty string in the border group leaves row
                // 8 free for the Left and Right border checkboxes.
                if (texts[row].Length > 0)
                {
                    TextBlock label = new TextBlock { Text = texts[row], VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
                    Grid.SetRow(label, row);
                    Grid.SetColumn(label, column);
                    grid.Children.Add(label);
                }
            }
        }

        /// <summary>
        /// Adds a ComboBoxItem for each caption, in order.
        /// </summary>
        private static void AddItems(ComboBox box, params string[] captions)
        {
            foreach (string caption in captions)
            {
                // The item index follows the caption order; for example, Vertical is 0 in
                // gradientDirectionComboBox.
                box.Items.Add(new ComboBoxItem { Content = caption });
            }
        }

        /// <summary>
        /// A menu item with the header that holds the items.
        /// </summary>
        private static MenuItem SubMenu(string header, params MenuItem[] items)
        {
            // An underscore in the header, as in "_File", marks the next letter as the access key.
            MenuItem menu = new MenuItem { Header = header };
            foreach (MenuItem item in items)
            {
                // The menu keeps the argument order of the items.
                menu.Items.Add(item);
            }
            return menu;
        }
    }
}
