/*
 * Modal window whose OK button closes it with DialogResult true and whose Cancel button closes it
 * with false, so the opener can tell which was pressed.
 */
using System.Windows;

namespace TicketPrinter
{
    /// <summary>
    /// Interaction logic for newTicketWindow.xaml
    /// </summary>
    public partial class newTicketWindow : Window
    {
        public newTicketWindow()
        {
            InitializeComponent();
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
