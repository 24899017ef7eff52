/*
 * Exercises TicketGenerator's drawing and binding with small layouts built in memory and pictures
 * saved to a per-instance temp folder, which the constructor creates and Dispose deletes. Helpers
 * make a one-colour element, save a solid PNG, compare colours within a tolerance, and scan an
 * area for a dark pixel. Drawing tests read single pixels of createTicket's bitmap at points
 * chosen inside or outside particular elements. Binding tests call the bind methods and check
 * which elements changed and which kept their starting text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using MoviePosterCommon;
using TicketPrinter;
using WatTmdb.V3;
using Xunit;

namespace Tests
{
    /// <summary>
    /// TicketGenerator: drawing tickets and elements, fitting pictures, numbering tickets for
    /// printing, and the bindings. Pictures are made in a temp folder.
    /// </summary>
    public class TicketGeneratorTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so every test gets its own GUID-named folder
        /// for its picture files.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "TicketGeneratorTests_" + Guid.NewGuid().ToString("N"));

        public TicketGeneratorTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// A plain element: no border, no text, no rounding, one colour.
        /// </summary>
        static TicketElement plain(string name, int x, int y, int width, int height, Color color)
        {
            TicketElement element = new TicketElement(name);
            element.xpos = x;
            element.ypos = y;
            element.width = width;
            element.height = height;
            element.gradientColor1 = color;
            element.gradientColor2 = color;
            // Equal gradient colours, an empty border list and empty text let the element draw as
            // plain fill.
            element.boarderSides = new List<string>();
            element.textString = "";
            return element;
        }

        /// <summary>
        /// Saves a solid width x height PNG under name in folder and returns its full path, for
        /// bindings that take a file path.
        /// </summary>
        static string picture(string folder, string name, Color color, int width, int height)
        {
            string file = Path.Combine(folder, name);
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(color);
                }
                bitmap.Save(file, ImageFormat.Png);
            }
            return file;
        }

        static void assertNear(Color expected, Color actual)
        {
            // Each of R, G and B must differ by less than 30, so blended edges and gradients still
            // match; for example Red accepts (230, 20, 10) but not (220, 0, 0).
            Assert.True(Math.Abs(expected.R - actual.R) < 30 && Math.Abs(expected.G - actual.G) < 30 && Math.Abs(expected.B - actual.B) < 30,
                "expected " + expected + " but was " + actual);
        }

        static bool hasDarkPixel(Bitmap bitmap, Rectangle area)
        {
            // Stops at the first pixel with brightness below 0.3; this finds text strokes without
            // knowing where the font places them.
            for (int x = area.Left; x < area.Right; x++)
            {
                for (int y = area.Top; y < area.Bottom; y++)
                {
                    if (bitmap.GetPixel(x, y).GetBrightness() < 0.3)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        [Fact]
        public void CreateTicketDrawsEachElementInPlaceAndOnlyTheActiveLayers()
        {
            TicketLayout layout = new TicketLayout();
            layout.width = 300;
            layout.height = 100;
            TicketElement band = plain("band", 10, 10, 100, 40, Color.Red);
            band.gradientColor2 = Color.Blue;
            band.gradientFocus = 1;
            band.gradientScale = 1;
            band.boarderSides = new List<string> { "Top" };
            band.boarderColor = Color.Lime;
            band.boarderThickness = 4;
            TicketElement text = plain("text", 120, 10, 80, 40, Color.Transparent);
            text.textString = "HELLO";
            text.textSize = 20;
            TicketElement hidden = plain("hidden", 210, 10, 60, 60, Color.Yellow);
            hidden.zorder = 1;
            TicketElement under = plain("under", 200, 0, 100, 100, Color.Red);
            // The higher layer lies on top although it comes first in the list.
            layout.elements.AddRange(new[] { hidden, band, text, under });

            // The layer list {0} limits drawing to zorder 0, so the yellow layer-1 element is left
            // out and (240, 40) shows the red element beneath it.
            Bitmap ticket = TicketGenerator.createTicket(layout, 1, new List<int> { 0 });

            Assert.Equal(new Size(300, 100), ticket.Size);
            assertNear(Color.Lime, ticket.GetPixel(60, 11));
            // With focus 1 and scale 1 the band runs from red at its left edge to blue at its
            // right: x 13 is near red, x 106 near blue; (60, 11) falls in the 4-pixel lime top
            // border.
            assertNear(Color.Red, ticket.GetPixel(13, 40));
            assertNear(Color.Blue, ticket.GetPixel(106, 40));
            // The band ends at y 50, so (60, 55) shows the untouched white background.
            Assert.Equal(Color.White.ToArgb(), ticket.GetPixel(60, 55).ToArgb());
            // Text is checked only for some dark pixel in its box, since where the glyphs land
            // depends on the font.
            Assert.True(hasDarkPixel(ticket, new Rectangle(120, 10, 80, 40)));
            assertNear(Color.Red, ticket.GetPixel(240, 40));

            // An empty layer list draws all layers, and scale 0.5 gives 150 x 50; pixel (120, 20)
            // maps to layout point (240, 40), yellow because layer 1 is drawn above layer 0
            // although it comes first in the list.
            Bitmap all = TicketGenerator.createTicket(layout, 0.5, new List<int>());
            Assert.Equal(new Size(150, 50), all.Size);
            assertNear(Color.Yellow, all.GetPixel(120, 20));
        }

        [Fact]
        public void RoundedCornersAndAllBordersFollowTheCurve()
        {
            TicketLayout layout = new TicketLayout();
            layout.width = 100;
            layout.height = 100;
            TicketElement round = plain("round", 0, 0, 100, 100, Color.Red);
            round.cornerRadius = 30;
            round.roundedCorners = new List<string> { "TopLeft" };
            // The side names come in four letter cases and the assertions need them all to take
            // effect, so side matching ignores case.
            round.boarderSides = new List<string> { "top", "BOTTOM", "Left", "right" };
            round.boarderColor = Color.Blue;
            round.boarderThickness = 4;
            layout.elements.Add(round);

            Bitmap ticket = TicketGenerator.createTicket(layout, 1, new List<int>());

            // (2, 2) lies outside the 30-pixel top-left arc, so it stays white.
            Assert.Equal(Color.White.ToArgb(), ticket.GetPixel(2, 2).ToArgb());
            // (98, 98) is inside the bottom and right borders at the square corner; (50, 1) is
            // inside the top border.
            assertNear(Color.Blue, ticket.GetPixel(98, 98));
            assertNear(Color.Blue, ticket.GetPixel(50, 1));
            assertNear(Color.Red, ticket.GetPixel(50, 50));
        }

        [Fact]
        public void ElementImageIsPlacedByItsAlignmentAndTurnedByItsRotation()
        {
            // A 30 x 10 picture, its left third red and the rest blue, kept fitted to the element
            // as the editor keeps it.
            Bitmap picture = new Bitmap(30, 10);
            using (Graphics g = Graphics.FromImage(picture))
            {
                g.Clear(Color.Blue);
                g.FillRectangle(Brushes.Red, 0, 0, 10, 10);
            }
            TicketElement bottom = plain("bottom", 0, 0, 60, 60, Color.White);
            bottom.rawimage = picture;
            bottom.image = TicketGenerator.FixedSize(picture, 60, 60, Color.Transparent);
            // The 30 x 10 picture scaled to 60 wide becomes 60 x 20; bottom alignment places it at
            // y 40 to 60, with red at x 0 to 20.
            bottom.imageVerticalAlignment = "bottom";
            TicketElement turned = plain("turned", 70, 0, 90, 30, Color.White);
            turned.rawimage = picture;
            turned.image = TicketGenerator.FixedSize(picture, 90, 30, Color.Transparent);
            turned.imageHorizontalAlignment = "Right";
            // Turned by 90 degrees, the picture is 10 x 30 with its red third on top; it fits the
            // 30-pixel height unscaled, and right alignment puts it at x 150 to 160 (70 + 90 -
            // 10).
            turned.imageRotation = RotateFlipType.Rotate90FlipNone;
            TicketLayout layout = new TicketLayout();
            layout.width = 160;
            layout.height = 60;
            layout.elements.AddRange(new[] { bottom, turned });

            Bitmap ticket = TicketGenerator.createTicket(layout, 1, new List<int>());

            // Fitted to 60 x 20 at the bottom.
            assertNear(Color.Red, ticket.GetPixel(5, 50));
            assertNear(Color.White, ticket.GetPixel(30, 30));
            // Turned, it is 10 wide and 30 tall at the right, whole: red on top, blue below.
            assertNear(Color.Red, ticket.GetPixel(155, 5));
            assertNear(Color.Blue, ticket.GetPixel(155, 25));
            assertNear(Color.White, ticket.GetPixel(140, 15));
        }

        [Fact]
        public void FixedSizeKeepsProportionsAndCentres()
        {
            Bitmap wide = new Bitmap(100, 50);
            using (Graphics g = Graphics.FromImage(wide))
            {
                g.Clear(Color.Red);
            }

            // The scale is the smaller of 40/100 and 40/50, which is 0.4, giving 40 x 20 centred
            // at y 10 to 30; the bands above and below take the given blue.
            Bitmap fitted = (Bitmap)TicketGenerator.FixedSize(wide, 40, 40, Color.Blue);

            Assert.Equal(new Size(40, 40), fitted.Size);
            assertNear(Color.Red, fitted.GetPixel(20, 20));
            assertNear(Color.Blue, fitted.GetPixel(20, 5));
            assertNear(Color.Blue, fitted.GetPixel(20, 35));
        }

        [Fact]
        public void MakeValidFileNameDropsSeparators()
        {
            // The slash is dropped and the space kept, so "Late/ Show" becomes "Late Show".
            Assert.Equal("Late Show", TicketGenerator.MakeValidFileName("Late/ Show"));
        }

        [Fact]
        public void OptimizedTicketNumbersConsecutiveTicketsAndLeavesTheSourceAlone()
        {
            TicketElement background = plain("background", 0, 0, 200, 60, Color.LightGray);
            TicketElement number = plain("number", 10, 10, 100, 40, Color.Transparent);
            number.fieldBinding = "ticket number";
            number.isIncrmental = true;
            TicketGenerator.bindTicketNumber(number, 1000);
            List<TicketElement> elements = new List<TicketElement> { background, number };

            // optimizeTicket takes height before width; the copy it returns is numbered while the
            // source element must still read "1000", and its element count must stay 2.
            TicketLayout optimized = TicketGenerator.optimizeTicket(60, 200, elements, 1.0);
            List<string> printed = new List<string>();
            for (int i = 0; i < 3; i++)
            {
                // Every pass adds 1 to the optimized layout before drawing, so the three numbers
                // read are 1001, 1002 and 1003; (150, 55) checks that the background is still
                // drawn.
                Bitmap ticket = TicketGenerator.createTicket(TicketGenerator.incrementLayout(optimized, 1), 1.0, new List<int>());
                printed.Add(optimized.elements[1].textString);
                assertNear(Color.LightGray, ticket.GetPixel(150, 55));
            }

            Assert.Equal(new[] { "1001", "1002", "1003" }, printed);
            Assert.Equal(2, optimized.elements.Count);
            Assert.Equal("1000", number.textString);
        }

        [Fact]
        public void IncrementKeepsLeadingZerosAndRemakesTheBarcode()
        {
            TicketLayout layout = new TicketLayout();
            TicketElement code = new TicketElement("code");
            code.textString = "No. 0099";
            code.isIncrmental = true;
            code.imageFile = "BARCODE";
            TicketElement words = new TicketElement("words");
            words.textString = "Row 7";
            layout.elements.Add(code);
            layout.elements.Add(words);

            // The number keeps its four-digit width: "No. 0099" becomes "No. 0100", while the
            // non-incremental "Row 7" stays as it is.
            TicketGenerator.incrementLayout(layout, 1);

            Assert.Equal("No. 0100", code.textString);
            // The barcode is expected to be rebuilt from the new text with MakeBarcodeImage(text,
            // 2, true), so the middle rows must match pixel for pixel.
            Bitmap expected = (Bitmap)Code128Rendering.MakeBarcodeImage("No. 0100", 2, true);
            Bitmap made = (Bitmap)code.rawimage;
            Assert.Equal(expected.Size, made.Size);
            for (int x = 0; x < expected.Width; x++)
            {
                Assert.Equal(expected.GetPixel(x, expected.Height / 2), made.GetPixel(x, made.Height / 2));
            }
            // image is refitted to the element's size, while rawimage keeps the barcode's own
            // size.
            Assert.Equal(new Size(code.width, code.height), code.image.Size);
            Assert.Equal("Row 7", words.textString);
        }

        [Fact]
        public void BindFieldsFillsFilmTextAndPosterOnly()
        {
            TmdbMovie film = new TmdbMovie();
            film.title = "Night Train";
            film.runtime = 95;
            film.poster_path = picture(folder, "poster.png", Color.Red, 20, 30);
            PosterDisplayObject movie = new PosterDisplayObject(film, null, "en");
            TicketElement title = new TicketElement("title");
            title.fieldBinding = "title";
            TicketElement poster = new TicketElement("poster");
            poster.fieldBinding = "poster";
            TicketElement theater = new TicketElement("theater");
            theater.fieldBinding = "theater name";

            foreach (TicketElement element in new[] { title, poster, theater })
            {
                // Every element gets the same call; "theater name" is not filled from the film and
                // keeps its starting "SAMPLE TEXT".
                TicketGenerator.bindFields(element, movie, DateTime.Now, new Settings(), new List<string>());
            }

            Assert.Equal("Night Train", title.textString);
            Assert.Null(title.image);
            Assert.Equal(new Size(poster.width, poster.height), poster.image.Size);
            // rawimage keeps the file's 20 x 30 size, image is fitted to the element, and
            // imageFile keeps only the file name.
            Assert.Equal(new Size(20, 30), poster.rawimage.Size);
            Assert.Equal("poster.png", poster.imageFile);
            Assert.Equal("SAMPLE TEXT", theater.textString);
        }

        [Fact]
        public void BindUserFieldsFillsByBindingNameAndType()
        {
            // "Custom 1" differs in case from the element's "custom 1", so matching ignores case;
            // "custom 4" has no field at all.
            List<customBindingField> fields = new List<customBindingField>
            {
                new customBindingField { binding = "Custom 1", type = customBindingType.String, value = "Row 5" },
                new customBindingField { binding = "custom 2", type = customBindingType.LocalImage, value = picture(folder, "seat.png", Color.Blue, 10, 10) },
                new customBindingField { binding = "custom 3", type = customBindingType.Datetime, value = "2024-05-01 19:30" }
            };
            TicketElement text = new TicketElement("text");
            text.fieldBinding = "custom 1";
            TicketElement image = new TicketElement("image");
            image.fieldBinding = "custom 2";
            TicketElement date = new TicketElement("date");
            date.fieldBinding = "custom 3";
            TicketElement other = new TicketElement("other");
            other.fieldBinding = "custom 4";

            foreach (TicketElement element in new[] { text, image, date, other })
            {
                TicketGenerator.bindUserFields(element, fields);
            }

            Assert.Equal("Row 5", text.textString);
            Assert.NotNull(image.image);
            // The Datetime value is parsed and written in the current culture's "g" format, so the
            // expected text is built the same way.
            Assert.Equal(new DateTime(2024, 5, 1, 19, 30, 0).ToString("g"), date.textString);
            Assert.Equal("SAMPLE TEXT", other.textString);
            Assert.Null(other.image);
        }

        [Fact]
        public void BindStandardSettingsFillsTheatreFieldsOfTheLayout()
        {
            Settings settings = new Settings();
            settings.defaultTheaterName = "Roxy";
            settings.defaultAdmissionPrice = "$5";
            settings.theaterLogoImagePath = picture(folder, "roxy.png", Color.Green, 8, 8);
            TicketLayout layout = new TicketLayout();
            foreach (string binding in new[] { "theater name", "price", "theater logo", "title" })
            {
                TicketElement element = new TicketElement(binding);
                element.fieldBinding = binding;
                layout.elements.Add(element);
            }

            // Only the theatre bindings are filled: name, price, and the logo loaded from
            // theaterLogoImagePath; "title" keeps its starting text.
            TicketGenerator.bindStandardSettings(layout, settings);

            Assert.Equal("Roxy", layout.elements[0].textString);
            Assert.Equal("$5", layout.elements[1].textString);
            Assert.NotNull(layout.elements[2].image);
            Assert.Equal("SAMPLE TEXT", layout.elements[3].textString);
        }

        [Fact]
        public void BindShowtimeAndTicketNumberFillOnlyTheirElements()
        {
            DateTime showtime = new DateTime(2024, 12, 24, 20, 15, 0);
            TicketLayout layout = new TicketLayout();
            foreach (string binding in new[] { "show date", "show time", "ticket number" })
            {
                TicketElement element = new TicketElement(binding);
                element.fieldBinding = binding;
                layout.elements.Add(element);
            }

            // Short date and short time go into their own elements; bindTicketNumber is then
            // called on all three but must change only "ticket number", or the date and time would
            // read "77".
            TicketGenerator.bindShowtime(layout, showtime);
            foreach (TicketElement element in layout.elements)
            {
                TicketGenerator.bindTicketNumber(element, 77);
            }

            Assert.Equal(showtime.ToShortDateString(), layout.elements[0].textString);
            Assert.Equal(showtime.ToShortTimeString(), layout.elements[1].textString);
            Assert.Equal("77", layout.elements[2].textString);
        }

        [Fact]
        public void MissingPictureLeavesNoPicture()
        {
            TicketElement missing = new TicketElement("missing");
            missing.fieldBinding = "custom 1";
            missing.image = new Bitmap(2, 2);
            // The element starts with a 2 x 2 image so the test can see it cleared: a LocalImage
            // path to a missing file must leave image and rawimage null without throwing.
            TicketGenerator.bindUserFields(missing, new List<customBindingField>
            {
                new customBindingField { binding = "custom 1", type = customBindingType.LocalImage, value = Path.Combine(folder, "gone.png") }
            });
            Assert.Null(missing.image);
            Assert.Null(missing.rawimage);
        }
    }
}
