using System.Windows;
using System.Windows.Controls;

namespace TicketPrinter
{
    /// <summary>
    /// Interaction logic for PrintOptionsDialog2.xaml
    /// </summary>
    public partial class PrintOptionsDialog2 : Window
    {
        /// <summary>
        /// Shows an empty window with no behavior of its own.
        /// </summary>
        public PrintOptionsDialog2()
        {
            InitializeComponent();
        }
    }
}
