using System.Drawing;

namespace TicketPrinter
{
    /// <summary>
    /// Draws a Code 128 barcode: black bars on white, from the symbol values Code128Content gives.
    /// </summary>
    public static class Code128Rendering
    {
        /// <summary>
        /// The bar and space widths of each symbol value 0-106, in modules, starting with a bar.
        /// Every symbol is 11 modules wide; the stop symbol (106) has a seventh, closing bar and is
        /// 13 modules wide.
        /// </summary>
        private static readonly string[] patterns = new string[]
        {
            "212222", "222122", "222221", "121223", "121322", "131222", "122213", "122312", "132212", "221213",
            "221312", "231212", "112232", "122132", "122231", "113222", "123122", "123221", "223211", "221132",
            "221231", "213212", "223112", "312131", "311222", "321122", "321221", "312212", "322112", "322211",
            "212123", "212321", "232121", "111323", "131123", "131321", "112313", "132113", "132311", "211313",
            "231113", "231311", "112133", "112331", "132131", "113123", "113321", "133121", "313121", "211331",
            "231131", "213113", "213311", "213131", "311123", "311321", "331121", "312113", "312311", "332111",
            "314111", "221411", "431111", "111224", "111422", "121124", "121421", "141122", "141221", "112214",
            "112412", "122114", "122411", "142112", "142211", "241211", "221114", "413111", "241112", "134111",
            "111242", "121142", "121241", "114212", "124112", "124211", "411212", "421112", "421211", "212141",
            "214121", "412121", "111143", "111341", "131141", "114113", "114311", "411113", "411311", "113141",
            "114131", "311141", "411131", "211412", "211214", "211232", "2331112"
        };

        /// <summary>
        /// The width of the quiet zone on each side, in modules.
        /// </summary>
        private const int quietZoneModules = 10;

        /// <summary>
        /// Makes the barcode image of a text. Each module is barWeight pixels wide; with
        /// addQuietZone, 10 white modules are left on each side. The bars are a quarter of the
        /// image's width tall.
        /// </summary>
        public static Image MakeBarcodeImage(string InputData, int barWeight, bool addQuietZone)
        {
            int[] codes = new Code128Content(InputData).Codes;

            // Every code is 11 modules except the stop code, which is 13.
            int modules = codes.Length * 11 + 2 + (addQuietZone ? 2 * quietZoneModules : 0);
            int width = modules * barWeight;
            int height = width / 4;

            Bitmap barcode = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(barcode))
            {
                g.Clear(Color.White);
                int x = addQuietZone ? quietZoneModules * barWeight : 0;
                foreach (int code in codes)
                {
                    string pattern = patterns[code];
                    for (int i = 0; i < pattern.Length; i++)
                    {
                        int barWidth = (pattern[i] - '0') * barWeight;
                        // Even positions are bars, odd positions are spaces.
                        if (i % 2 == 0)
                        {
                            g.FillRectangle(Brushes.Black, x, 0, barWidth, height);
                        }
                        x += barWidth;
                    }
                }
            }
            return barcode;
        }
    }
}
