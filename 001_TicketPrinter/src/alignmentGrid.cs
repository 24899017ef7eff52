/*
 * Holds an integer height and width, both 0 until set, and two integer lists.
 */
using System.Collections.Generic;

namespace TicketPrinter
{
    public class alignmentGrid
    {
        public int height { get; set; } = 0;
        public int width { get; set; } = 0;
        public List<int> horizontal = new List<int>();
        public List<int> vertical = new List<int>();
    }
}
