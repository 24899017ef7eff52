using System.Drawing;

namespace TicketPrinter
{
    /// <summary>
    /// A named set of colours. Elements whose colorSchemeBinding is "primary" or "secondary" take
    /// that half's gradient, text and border colours when the scheme is chosen.
    /// </summary>
    public class ColorScheme
    {
        public string guid;
        public string name;
        public Color primaryGradientColor1;
        public Color primaryGradientColor2;
        public Color secondaryGradientColor1;
        public Color secondaryGradientColor2;
        public Color primaryTextColor;
        public Color secondaryTextColor;
        public Color primaryBoarderColor;
        public Color secondaryBoarderColor;

        /// <summary>
        /// The colours come in the order saveColorSchemes writes them.
        /// </summary>
        public ColorScheme(string guid, string name, Color primaryGradientColor1, Color primaryGradientColor2, Color secondaryGradientColor1, Color secondaryGradientColor2, Color primaryTextColor, Color secondaryTextColor, Color primaryBoarderColor, Color secondaryBoarderColor)
        {
            this.guid = guid;
            this.name = name;
            this.primaryGradientColor1 = primaryGradientColor1;
            this.primaryGradientColor2 = primaryGradientColor2;
            this.secondaryGradientColor1 = secondaryGradientColor1;
            this.secondaryGradientColor2 = secondaryGradientColor2;
            this.primaryTextColor = primaryTextColor;
            this.secondaryTextColor = secondaryTextColor;
            this.primaryBoarderColor = primaryBoarderColor;
            this.secondaryBoarderColor = secondaryBoarderColor;
        }
    }
}
