using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TicketPrinter;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Code 128: the symbol values for a text, and the bars of the barcode image read back.
    /// </summary>
    public class Code128Tests
    {
        /// <summary>
        /// "a", then TAB before "b" (a SHIFT to set A), then TAB and LF (a change to set A), then
        /// "B" read in set A: start B, the values, checksum 6, stop.
        /// </summary>
        const string mixedText = "a\tb\t\nB";
        static readonly int[] mixedCodes = { 104, 65, 98, 73, 66, 101, 73, 74, 34, 6, 106 };

        /// <summary>
        /// The bar and space widths of the symbols in mixedCodes, from the Code 128 standard.
        /// </summary>
        static readonly Dictionary<string, int> symbols = new Dictionary<string, int>
        {
            { "211214", 104 }, { "121124", 65 }, { "411311", 98 }, { "142112", 73 }, { "121421", 66 },
            { "311141", 101 }, { "142211", 74 }, { "131123", 34 }, { "122213", 6 }, { "2331112", 106 }
        };

        [Fact]
        public void ContentGivesCodesWithShiftSetChangeAndChecksum()
        {
            Assert.Equal(mixedCodes, new Code128Content(mixedText).Codes);
        }

        [Fact]
        public void BarcodeBarsReadBackToTheCodes()
        {
            Bitmap barcode = (Bitmap)Code128Rendering.MakeBarcodeImage(mixedText, 2, true);

            // Run lengths along the middle row, in modules of 2 pixels.
            List<int> runs = new List<int>();
            int y = barcode.Height / 2;
            bool dark = false;
            int length = 0;
            for (int x = 0; x < barcode.Width; x++)
            {
                bool pixelDark = barcode.GetPixel(x, y).GetBrightness() < 0.5;
                if (pixelDark != dark)
                {
                    runs.Add(length / 2);
                    dark = pixelDark;
                    length = 0;
                }
                length++;
            }
            runs.Add(length / 2);

            // Quiet zones of 10 modules on both sides, then 6 runs a symbol and 7 for the stop.
            Assert.Equal(10, runs.First());
            Assert.Equal(10, runs.Last());
            List<int> bars = runs.Skip(1).Take(runs.Count - 2).ToList();
            List<int> codes = new List<int>();
            for (int i = 0; i < bars.Count; i += 6)
            {
                string pattern = string.Concat(bars.Skip(i).Take(bars.Count - i == 7 ? 7 : 6));
                Assert.True(symbols.ContainsKey(pattern), "unknown symbol " + pattern);
                codes.Add(symbols[pattern]);
                if (pattern.Length == 7)
                {
                    break;
                }
            }
            Assert.Equal(mixedCodes, codes);
        }
    }
}
