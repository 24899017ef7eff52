using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Animation;

namespace TicketPrinter
{
    /// <summary>
    /// Interaction logic for NotificationWindow.xaml
    /// </summary>
    /// 
    public partial class NotificationWindow : Window
    {
        public NotificationWindow(string header, string notification)
        {
            InitializeComponent();
            headertext.Text = header;
            contenttext.Text = notification;

            // Deferred so it runs after the caller has shown the window. Before that,
            // ActualWidth/ActualHeight are 0.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // WorkArea is already in device-independent units, the units of Left and Top.
                var desktopWorkingArea = System.Windows.SystemParameters.WorkArea;
                // Bottom edge of the work area, 100 units in from the right edge.
                this.Left = desktopWorkingArea.Right - this.ActualWidth - 100; 
                this.Top = desktopWorkingArea.Bottom - this.ActualHeight;
            }));
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            Close();
        }
    }
}
