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
            // PresentationSource.FromVisual gives null and ActualWidth/ActualHeight are 0.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                var desktopWorkingArea = System.Windows.SystemParameters.WorkArea;
                var dpiMatrix = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
                var pixelWorkingArea = dpiMatrix.Transform(new System.Windows.Point(desktopWorkingArea.Right, desktopWorkingArea.Bottom));
                // Bottom edge of the work area, 100 units in from the right edge.
                this.Left = pixelWorkingArea.X - this.ActualWidth - 100; 
                this.Top = pixelWorkingArea.Y - this.ActualHeight;
            }));
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            Close();
        }
    }
}
