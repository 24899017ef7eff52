/*
 * Rectangle edges as single bits that combine by OR; All sets all four.
 */
namespace TicketMaker.Extensions {
    public enum RectangleEdgeFilter {
        None   = 0,
        Top    = 1,
        Bottom = 2,
        Left   = 4,
        Right  = 8,

        All    = 15
    }
}
