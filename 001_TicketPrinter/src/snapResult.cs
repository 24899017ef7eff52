/*
 * Carries four edge flags, all false by default, and two points, snapToPoint and snapSize,
 * starting at (0, 0).
 */
using System.Windows;

namespace TicketPrinter
{
    internal class snapResult
    {
        public bool snapTop;
        public bool snapBottom;
        public bool snapLeft;
        public bool snapRight;
        public Point snapToPoint = new Point(0d, 0d);
        public Point snapSize = new Point(0d, 0d);
    }
}
