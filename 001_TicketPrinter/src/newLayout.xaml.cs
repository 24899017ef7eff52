using System;
using System.Windows;
using System.Windows.Controls;

namespace TicketPrinter
{
    /// <summary>
    /// Interaction logic for newLayoutWindow.xaml
    /// </summary>
    public partial class newLayoutWindow : System.Windows.Window
    {
        /// <summary>
        /// Set by the parameterless constructor to a new layout, or by the other to the caller's
        /// instance, which is changed in place on OK.
        /// </summary>
        public TicketLayout ticket { get; set; }
        /// <summary>
        /// Pixels per inch for the conversions below; 400 until the DPI box reports another value.
        /// </summary>
        decimal dpi = 400;

        public newLayoutWindow()
        {
            ticket = new TicketLayout();
            InitializeComponent();
        }
        public newLayoutWindow(TicketLayout _ticket)
        {
            // Runs before the fields are set so the controls exist; each assignment fires its
            // ValueChanged handler, which updates the paired inch box.
            InitializeComponent();
            this.ticket = _ticket;
            // The ticket's own dpi, so the inch boxes and the DPI box's handler keep its pixels.
            this.dpi = ticket.designDpi;
            this.authorTextBox.Text = ticket.Author;
            this.heightUpDown.Value = ticket.height;
            this.widthUpDown.Value = ticket.width;
            this.nameTextBox.Text = ticket.Name;
            this.dpiUpDown.Value = ticket.designDpi;
        }

        public void okButton_Click(object sender, RoutedEventArgs e)
        {
            // OK is refused, with a message, until all numeric fields hold a value.
            if (heightUpDown.Value == null || widthUpDown.Value == null || dpiUpDown.Value == null)
            {
                MessageBox.Show("Please enter the height, width and DPI.");
                return;
            }
            ticket.Author = authorTextBox.Text;
            ticket.height = heightUpDown.Value.Value;
            ticket.width = widthUpDown.Value.Value;
            ticket.Name = nameTextBox.Text;
            ticket.designDpi = dpiUpDown.Value.Value;
            this.DialogResult = true;
            Close();
        }

        private void heightUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {

            if (this.heightUpDown.Value != null)
            {
                // At 400 dpi, 800 px shows as 2 inches.
                this.numericHeight_Inches.Value = (decimal?)this.heightUpDown.Value / dpi;
            }
            else
            {
                this.numericHeight_Inches.Value = null;
            }
        }

        private void widthUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (this.widthUpDown.Value != null)
            {
                this.numericWidth_Inches.Value = (decimal?)this.widthUpDown.Value / dpi;
            }
            else
            {
                this.numericWidth_Inches.Value = null;
            }
        }

        private void numericWidth_Inches_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (this.numericWidth_Inches.Value != null)
            {
                // Rounds to whole pixels: 2.001 in at 400 dpi gives 800 px. Setting the pixel box
                // fires its handler, which resets the inch box to 800 / 400 = 2, so the inch value
                // snaps to whole pixels.
                this.widthUpDown.Value = (int)Math.Round(this.numericWidth_Inches.Value.Value * dpi);
            }
            else
            {
                this.widthUpDown.Value = null;
            }
        }

        private void numericHeight_Inches_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (this.numericHeight_Inches.Value != null)
            {
                this.heightUpDown.Value = (int)Math.Round(this.numericHeight_Inches.Value.Value * dpi);
            }
            else
            {
                this.heightUpDown.Value = null;
            }
        }

        private void dpiUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (this.dpiUpDown.Value != null)
            {
                this.dpi = this.dpiUpDown.Value.Value;
                // Keeps the inch sizes and rescales the pixel counts, e.g. 2 in goes from 800 px
                // to 600 px at 300 dpi. An empty inch box stays empty.
                if (this.numericWidth_Inches.Value != null)
                {
                    this.widthUpDown.Value = (int)Math.Round(this.numericWidth_Inches.Value.Value * dpi);
                }
                if (this.numericHeight_Inches.Value != null)
                {
                    this.heightUpDown.Value = (int)Math.Round(this.numericHeight_Inches.Value.Value * dpi);
                }
            }
        }

    }
}
