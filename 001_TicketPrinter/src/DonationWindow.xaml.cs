/*
 * Opens two things from a small WPF window. The donation button builds a donation query string and
 * passes it to Process.Start. The registration button opens a separate RegistrationWindow.
 */
using System.Windows;

namespace TicketPrinter
{
    /// <summary>
    /// Interaction logic for DonationWindow.xaml
    /// </summary>
    public partial class DonationWindow : Window
    {
        public DonationWindow()
        {
            InitializeComponent();
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            string url = @"";
            string business = @"donations@tickets.example";
            string item_name = @"TicketMaker";
            string lc = @"US";
            string currency_code = @"USD";
            // Parameters are appended in this fixed order and are not URL-escaped. Any value put
            // here must already be URL-safe text.
            url += @"https://www.paypal.com/cgi-bin/webscr?cmd=_donations&business=";
            url += business;
            url += @"&lc=";
            url += lc;
            url += @"&item_name=";
            url += item_name;
            url += @"&currency_code=";
            url += currency_code;
            url += @"&bn=PP%2dDonationsBF";
            System.Diagnostics.Process.Start(url);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void buttonShowRegistration_Click(object sender, RoutedEventArgs e)
        {
            // Show rather than ShowDialog is used, so this handler returns at once and both
            // windows stay usable. Each click opens another instance.
            RegistrationWindow w = new RegistrationWindow();
            w.Show();

        }
    }
}
