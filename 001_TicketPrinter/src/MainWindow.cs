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
        /// Fields for the controls that InitializeComponent creates; the handlers reach the
        /// controls only through these.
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
        internal Button buttonApply_Copy13;
        internal Slider textTransparencySlider;
        internal TextBox textBoxTextValue;
        internal ColorPicker primaryGradient3;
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
        internal Button buttonApply_Copy;
        internal CheckBox checkBoxWrapText;
        internal IntegerUpDown numericWidth;
        internal Button buttonApply_Copy5;
        internal DecimalUpDown numericWidth_Inches;
        internal IntegerUpDown numericLayer;
        internal Button buttonApply_Copy1;
        internal Button buttonApply_Copy4;
        internal IntegerUpDown numericHeight;
        internal DecimalUpDown numericHeight_Inches;
        internal Button buttonApply_Copy3;
        internal IntegerUpDown numericYpos;
        internal DecimalUpDown numericYpos_Inches;
        internal Button buttonApply_Copy2;
        internal IntegerUpDown numericXpos;
        internal DecimalUpDown numericXpos_Inches;
        internal IntegerUpDown numericZorder;
        internal Button buttonApply_Copy6;
        internal TextBox textboxName;
        internal CheckBox checkBoxBoarderTop;
        internal CheckBox checkBoxBoarderBottom;
        internal CheckBox checkBoxBoarderLeft;
        internal CheckBox checkBoxBoarderRigt;
        internal IntegerUpDown boarderThicknessUpDown;
        internal ColorPicker boarderColorPicker;
        internal ComboBox imageSelectionComboBox;
        internal Slider ImageTransparencySlider1;
        internal ComboBox imageRotationComboBox;
        internal ComboBox imageHorizontalAlignmentComboBox;
        internal ComboBox imageVerticalAlignmentComboBox;
        internal Image elementImagePreview;
        internal ComboBox colorSchemeComboBox;
        internal Button buttonApply;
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
        /// What a drag on the overlay image does, chosen when the mouse goes down; none means a
        /// mouse move changes nothing.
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
        /// Builds the window in code: command bindings first, then each control is created and
        /// given its handlers before it is added to its panel, so every handler is attached by the
        /// time the control can raise events.
        /// </summary>
        private void InitializeComponent()
        {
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

            #region Menu

            var mainMenu = new Menu();

            importbindingsMenuItem = new MenuItem();
            importbindingsMenuItem.Click += importbindingsMenuItem_Click;

            var menuItem2 = new MenuItem();
            menuItem2.Click += MenuItem_Click_2;

            var menuItem4 = new MenuItem();
            menuItem4.Click += MenuItem_Click_4;

            recentlyUsedMenuItem = new MenuItem();

            var menuItem5 = new MenuItem();
            menuItem5.Click += MenuItem_Click_5;

            UndoMenu = new MenuItem();
            UndoMenu.Click += UndoMenu_Click;

            var menuItem3 = new MenuItem();
            menuItem3.Click += MenuItem_Click_3;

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
            menu_showgrid.Checked += MenuItem_Checked;
            menu_showgrid.Unchecked += MenuItem_Unchecked;

            menu_snaptogrid = new MenuItem { IsCheckable = true };
            menu_snaptogrid.Checked += MenuItemSnapToGrid_Checked;
            menu_snaptogrid.Unchecked += MenuItemSnapToGrid_Unchecked;

            menu_snaptoelement = new MenuItem { IsCheckable = true };
            menu_snaptoelement.Checked += MenuItemSnapToElement_Checked;
            menu_snaptoelement.Unchecked += MenuItemSnapToElement_Unchecked;

            var menuItem = new MenuItem();
            menuItem.Click += MenuItem_Click;

            var menuItem6 = new MenuItem();
            menuItem6.Click += MenuItem_Click_6;

            var menuItem7 = new MenuItem();
            menuItem7.Click += MenuItem_Click_7;

            foreach (var item in new[] {
                importbindingsMenuItem, menuItem2, menuItem4, recentlyUsedMenuItem, menuItem5, UndoMenu, menuItem3,
                TicketDetailsMenu, ApplyTheaterInfoMenu, ApplyBindingsMenu, ColorSchemesMenu,
                menu_showeditor, menu_showgrid, menu_snaptogrid, menu_snaptoelement,
                menuItem, menuItem6, menuItem7 })
            {
                mainMenu.Items.Add(item);
            }
            maingrid.Children.Add(mainMenu);
            #endregion

            #region Element properties

            layouteditexpander = new Expander();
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

            buttonApply_Copy13 = new Button();

            textTransparencySlider = new Slider();
            textTransparencySlider.ValueChanged += TextTransparencySlider_ValueChanged;
            textTransparencySlider.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(TextTransparencySlider_DragStarted));
            textTransparencySlider.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(TextTransparencySlider_DragCompleted));

            textBoxTextValue = new TextBox();
            textBoxTextValue.LostFocus += textBoxTextValue_LostFocus;

            primaryGradient3 = new ColorPicker();
            primaryGradient3.LostFocus += primaryGradient3_LostFocus;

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

            buttonApply_Copy = new Button();

            checkBoxWrapText = new CheckBox();
            checkBoxWrapText.Unchecked += checkBoxWrapText_Unchecked;
            checkBoxWrapText.Checked += checkBoxWrapText_Checked;

            numericWidth = new IntegerUpDown();
            numericWidth.ValueChanged += numericWidth_ValueChanged;
            numericWidth.LostFocus += numericWidth_LostFocus;

            buttonApply_Copy5 = new Button();
            buttonApply_Copy5.Click += buttonApply_Copy5_Click;

            numericWidth_Inches = new DecimalUpDown();
            numericWidth_Inches.ValueChanged += numericWidth_Inches_ValueChanged;

            numericLayer = new IntegerUpDown();
            numericLayer.ValueChanged += numericXpos_ValueChanged;
            numericLayer.LostFocus += numericLayer_LostFocus;

            buttonApply_Copy1 = new Button();

            buttonApply_Copy4 = new Button();
            buttonApply_Copy4.Click += buttonApply_Copy4_Click;

            numericHeight = new IntegerUpDown();
            numericHeight.ValueChanged += numericHeight_ValueChanged;
            numericHeight.LostFocus += numericHeight_LostFocus;

            numericHeight_Inches = new DecimalUpDown();
            numericHeight_Inches.ValueChanged += numericHeight_Inches_ValueChanged;

            buttonApply_Copy3 = new Button();
            buttonApply_Copy3.Click += buttonApply_Copy3_Click;

            numericYpos = new IntegerUpDown();
            numericYpos.ValueChanged += numericYpos_ValueChanged;
            numericYpos.LostFocus += numericYpos_LostFocus;

            numericYpos_Inches = new DecimalUpDown();
            numericYpos_Inches.ValueChanged += numericYpos_Inches_ValueChanged;

            buttonApply_Copy2 = new Button();
            buttonApply_Copy2.Click += buttonApply_Copy2_Click;

            numericXpos = new IntegerUpDown();
            numericXpos.ValueChanged += numericXpos_ValueChanged;
            numericXpos.LostFocus += numericXpos_LostFocus;

            numericXpos_Inches = new DecimalUpDown();
            numericXpos_Inches.ValueChanged += numericXpos_Inches_ValueChanged;

            numericZorder = new IntegerUpDown();
            numericZorder.ValueChanged += numericZorder_ValueChanged;
            numericZorder.LostFocus += numericZorder_LostFocus;

            buttonApply_Copy6 = new Button();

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

            ImageTransparencySlider1 = new Slider();
            ImageTransparencySlider1.ValueChanged += ImageTransparencySlider_ValueChanged;
            ImageTransparencySlider1.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(ImageTransparencySlider_DragStarted));
            ImageTransparencySlider1.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(ImageTransparencySlider_DragCompleted));

            imageRotationComboBox = new ComboBox();
            imageRotationComboBox.SelectionChanged += imageRotationComboBox_SelectionChanged;

            imageHorizontalAlignmentComboBox = new ComboBox();
            imageHorizontalAlignmentComboBox.SelectionChanged += imageHorizontalAlignmentComboBox_SelectionChanged;

            imageVerticalAlignmentComboBox = new ComboBox();
            imageVerticalAlignmentComboBox.SelectionChanged += imageVerticalAlignmentComboBox_SelectionChanged;

            elementImagePreview = new Image();

            colorSchemeComboBox = new ComboBox();
            colorSchemeComboBox.SelectionChanged += colorSchemeComboBox_SelectionChanged;

            buttonApply = new Button();

            AddChildren(elementPropertiesGrid,
                bindinglistcombobox, gradientTransparencySlider, primaryGradient1, primaryGradient2,
                gradientDirectionComboBox, numericCornerRadius, gradientFocusSlider, gradientScaleSlider,
                buttonApply_Copy13, textTransparencySlider, textBoxTextValue, primaryGradient3,
                checkBoxBold, checkBoxUnderline, checkBoxItalic, fontComboBox, numericFontSize,
                textRotationComboBox, textVerticalAlignmentComboBox, textHorizontalAlignmentComboBox,
                checkBoxStrikeout, checkBoxIncrement, buttonApply_Copy, checkBoxWrapText,
                numericWidth, buttonApply_Copy5, numericWidth_Inches, numericLayer, buttonApply_Copy1,
                buttonApply_Copy4, numericHeight, numericHeight_Inches, buttonApply_Copy3,
                numericYpos, numericYpos_Inches, buttonApply_Copy2, numericXpos, numericXpos_Inches,
                numericZorder, buttonApply_Copy6, textboxName,
                checkBoxBoarderTop, checkBoxBoarderBottom, checkBoxBoarderLeft, checkBoxBoarderRigt,
                boarderThicknessUpDown, boarderColorPicker, imageSelectionComboBox, ImageTransparencySlider1,
                imageRotationComboBox, imageHorizontalAlignmentComboBox, imageVerticalAlignmentComboBox,
                elementImagePreview, colorSchemeComboBox, buttonApply);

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
            previewButton.Click += Button_Click_1;

            AddChildren(movieSearchGrid,
                tmdbMoviesListBox, MovieSearchButton, MovieSearchTextBox, datetimepickerShowtime,
                statusLabel, posterPreview, customBindingSelectCombobox, refreshButton,
                releadLayoutButton, labelRegistration, previewButton);

            maingrid.Children.Add(movieSearchGrid);
            #endregion

            #region Preview

            scrollview = new ScrollViewer();
            scrollview.SizeChanged += scrollview_SizeChanged;

            previewimagegrid = new Grid();
            scrollview.Content = previewimagegrid;

            ticketImage = new Image();
            gridImage = new Image();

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
            #endregion
        }

        /// <summary>
        /// Adds the children in the order given, so in a Grid the later ones draw on top; in the
        /// preview the overlay image goes last so it lies above the ticket and grid images and gets
        /// the mouse.
        /// </summary>
        private static void AddChildren(Panel panel, params UIElement[] children)
        {
            foreach (UIElement child in children)
                panel.Children.Add(child);
        }
    }
}
