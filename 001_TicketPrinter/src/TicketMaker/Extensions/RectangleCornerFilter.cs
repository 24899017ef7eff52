/*
 * Rectangle corners as single bits that combine by OR; All is 1+2+4+8 = 15.
 */
namespace TicketMaker.Extensions {
    public enum RectangleCornerFilter {
        None        =   0,
        TopLeft     =   1,
        TopRight    =   2,
        BottomLeft  =   4,
        BottomRight =   8,

        All         =  15
    }
}
