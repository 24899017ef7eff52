/*
 * Writes the program's stored files to a per-test temp folder and reads them back. It covers the
 * .ticx archive of a TicketLayout with its element pictures, settings.xml through Settings.save
 * and importSettings, ticketnumber.xml, colors.xml, PageLayout XML files and the page preview
 * bitmap. Element settings are compared as "name=value" strings built by reflection over
 * TicketElement's public properties. Files with unreadable values are written by hand to check
 * that bad values fall back to the defaults of a new object while readable ones still load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using TicketPrinter;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The ticket model's files: the .ticx file (and 002's preview of it), settings.xml,
    /// ticketnumber.xml, colors.xml and the page layouts, each written and read in a temp folder.
    /// </summary>
    public class TicketModelTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "TicketModelTests_" + Guid.NewGuid().ToString("N"));

        public TicketModelTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Every setting of the element that the .ticx file keeps (all but its pictures), as
        /// "name=value", colours by their ARGB value.
        /// </summary>
        static List<string> settingsOf(TicketElement element)
        {
            // Pictures are left out because they are compared by pixel. Colours become ARGB
            // integers because Color equality also compares how the colour was named, and lists
            // become comma-joined text.
            return typeof(TicketElement).GetProperties().Where(p => p.Name != "image" && p.Name != "rawimage").Select(p =>
            {
                object value = p.GetValue(element);
                if (value is Color)
                {
                    value = ((Color)value).ToArgb();
                }
                else if (value is IEnumerable && !(value is string))
                {
                    value = string.Join(",", ((IEnumerable)value).Cast<object>());
                }
                // The invariant culture makes floats such as 0.5 print with a dot on any machine.
                return p.Name + "=" + Convert.ToString(value, CultureInfo.InvariantCulture);
            }).ToList();
        }

        static Bitmap filled(Color color)
        {
            // A 4 x 3 solid picture; its colour is checked at (1, 1).
            Bitmap picture = new Bitmap(4, 3);
            using (Graphics g = Graphics.FromImage(picture))
            {
                g.Clear(color);
            }
            return picture;
        }

        [Fact]
        public void TicxSavedAndOpenedKeepsElementsPictureAndShowsPreview()
        {
            TicketLayout ticket = new TicketLayout();
            ticket.Name = "Premiere";
            ticket.Author = "Box Office";
            ticket.width = 300;
            ticket.height = 100;
            ticket.designDpi = 150;
            // Every setting differs from a new element's, colours with and without alpha.
            TicketElement logo = new TicketElement("Logo")
            {
                height = 30, width = 40, xpos = 10, ypos = 20, zorder = 2, fieldBinding = "title",
                gradientColor1 = Color.FromArgb(128, 10, 20, 30), gradientColor2 = Color.Transparent,
                gradientdirection = LinearGradientMode.ForwardDiagonal, gradientTransparency = 0.5f,
                textString = "Gala", textFont = "Courier New", textSize = 9, textColor = Color.FromArgb(10, 20, 30),
                textStyle = new List<FontStyle> { FontStyle.Bold, FontStyle.Italic }, textRotation = RotateFlipType.Rotate90FlipNone,
                textTransparency = 0.75f, textWrap = true, textVerticalAlignment = "Top", textHorizontalAlignment = "Right",
                colorSchemeBinding = "primary", boarderSides = new List<string> { "Top" }, boarderThickness = 5,
                boarderColor = Color.FromArgb(64, 255, 0, 0), isIncrmental = true, roundedCorners = new List<string>(),
                cornerRadius = 4, gradientFocus = 0.25f, gradientScale = 0.75f, imageFile = "logo.png", useImageBinding = true,
                imageRotation = RotateFlipType.Rotate180FlipNone, imageTransparency = 0.5f, imageVerticalAlignment = "Bottom",
                imageHorizontalAlignment = "Left"
            };
            // No name=value pair of logo matches a new element's, so a setting the file drops
            // shows up as a difference instead of passing by falling back to its default.
            Assert.Empty(settingsOf(logo).Intersect(settingsOf(new TicketElement(""))));
            logo.rawimage = filled(Color.Red);
            // Another picture of the same name, from another folder.
            TicketElement otherLogo = new TicketElement(logo, "Other logo", 50, 20);
            otherLogo.rawimage = filled(Color.Blue);
            TicketElement code = new TicketElement("Code");
            code.textString = "TICKET 42";
            code.imageFile = "QR";
            ticket.elements.Add(logo);
            ticket.elements.Add(otherLogo);
            ticket.elements.Add(code);
            string file = Path.Combine(folder, "premiere.ticx");

            // The layout is written and then read back into a new object, so every compared value
            // has passed through the file.
            ticket.saveToFile(file);
            TicketLayout opened = TicketLayout.loadFromFile(file);

            Assert.Equal(new object[] { "Premiere", "Box Office", 300, 100, 150 }, new object[] { opened.Name, opened.Author, opened.width, opened.height, opened.designDpi });
            Assert.Equal(new[] { "Logo", "Other logo", "Code" }, opened.elements.ConvertAll(e => e.name));
            Assert.Equal(settingsOf(logo), settingsOf(opened.elements[0]));
            Assert.Equal(settingsOf(otherLogo), settingsOf(opened.elements[1]));
            Assert.Equal(Color.Red.ToArgb(), ((Bitmap)opened.elements[0].rawimage).GetPixel(1, 1).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), ((Bitmap)opened.elements[1].rawimage).GetPixel(1, 1).ToArgb());
            // The fitted image must be rebuilt on load, not only rawimage.
            Assert.NotNull(opened.elements[0].image);
            // The QR picture is not stored; it is made again from the element's text.
            Assert.Equal("TICKET 42", opened.elements[2].textString);
            Assert.NotNull(opened.elements[2].rawimage);
            Assert.NotNull(opened.elements[2].image);

            // The shell's calls to 002's preview handler show the file's preview.bmp.
            TicxPreviewHandler.TicxPreviewHandler handler = new TicxPreviewHandler.TicxPreviewHandler();
            handler.Initialize(file);
            Control control = handler.ShowPreview(Color.White);
            // The preview appears as the background image of the control named "panelImages", at
            // the layout's 300 x 100 size.
            Image shown = control.Controls["panelImages"].BackgroundImage;
            Assert.Equal(new Size(300, 100), shown.Size);
        }

        [Fact]
        public void TicxUnreadableValuesKeepDefaults()
        {
            string file = Path.Combine(folder, "broken.ticx");
            // Written by hand so layout.xml can hold values no save writes: text in number fields,
            // a colour that cannot be read, and an enum name that does not exist.
            using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry("layout.xml").Open()))
            {
                writer.Write("<TicketLayout><Name>Broken</Name><width>wide</width><Elements><Element><name>A</name><textSize>big</textSize><textColor>not a colour</textColor><gradientdirection>Sideways</gradientdirection><xpos>7</xpos></Element></Elements></TicketLayout>");
            }

            // Loading must not fail on these values; each one keeps the default of a new
            // TicketLayout or TicketElement, while Name and xpos 7 still load, so reading
            // continues past a bad field.
            TicketLayout opened = TicketLayout.loadFromFile(file);

            TicketLayout fresh = new TicketLayout();
            TicketElement defaults = new TicketElement("A");
            TicketElement a = opened.elements[0];
            Assert.Equal("Broken", opened.Name);
            Assert.Equal(fresh.width, opened.width);
            Assert.Equal(7, a.xpos);
            Assert.Equal(defaults.textSize, a.textSize);
            Assert.Equal(defaults.textColor, a.textColor);
            Assert.Equal(defaults.gradientdirection, a.gradientdirection);
        }

        [Fact]
        public void SettingsSavedAndImportedComeBackEqual()
        {
            TicketPrinter.Settings settings = new TicketPrinter.Settings();
            settings.defaultTheaterName = "The Rex";
            settings.defaultAdmissionPrice = "7.50";
            settings.defaultPrintLayout = "four-up.xml";
            settings.maintainPrintAspect = false;
            settings.showGrid = true;
            settings.gridSpacing = 25;
            settings.lastTicketNumber = 1042;
            settings.snapDistance = 4;
            settings.gridcolor = Color.FromArgb(12, 34, 56);
            settings.snaplinecolor = Color.FromArgb(200, 100, 0);
            settings.snapToGrid = true;
            settings.snapToElement = false;
            string file = Path.Combine(folder, "settings.xml");

            // save writes the file that importSettings reads, so the two must agree on element
            // names and value formats; colours are compared by ARGB value.
            settings.save(file);
            TicketPrinter.Settings imported = TicketGenerator.importSettings(file);

            Assert.Equal(new object[] { "The Rex", "7.50", "four-up.xml", false, true, 25, 1042, 4, true, false },
                new object[] { imported.defaultTheaterName, imported.defaultAdmissionPrice, imported.defaultPrintLayout, imported.maintainPrintAspect, imported.showGrid, imported.gridSpacing, imported.lastTicketNumber, imported.snapDistance, imported.snapToGrid, imported.snapToElement });
            Assert.Equal(Color.FromArgb(12, 34, 56).ToArgb(), imported.gridcolor.ToArgb());
            Assert.Equal(Color.FromArgb(200, 100, 0).ToArgb(), imported.snaplinecolor.ToArgb());
        }

        [Fact]
        public void ImportSettingsUnreadableValuesKeepDefaultsAndMissingFileGivesDefaults()
        {
            string file = Path.Combine(folder, "settings.xml");
            // As saveTheaterInfo writes an empty spinner and check box.
            File.WriteAllText(file, "<Settings><GridSpacing></GridSpacing><SnapDistance>far</SnapDistance><MaintainPrintAspect></MaintainPrintAspect><GridColor>#zz</GridColor><TheaterName>Odeon</TheaterName></Settings>");
            TicketPrinter.Settings defaults = new TicketPrinter.Settings();

            // Empty values, text in number fields and a malformed colour each keep the default
            // while TheaterName still loads; a missing file gives a default Settings instead of an
            // error.
            TicketPrinter.Settings imported = TicketGenerator.importSettings(file);
            TicketPrinter.Settings missing = TicketGenerator.importSettings(Path.Combine(folder, "none.xml"));

            Assert.Equal("Odeon", imported.defaultTheaterName);
            Assert.Equal(new object[] { defaults.gridSpacing, defaults.snapDistance, defaults.maintainPrintAspect, defaults.gridcolor },
                new object[] { imported.gridSpacing, imported.snapDistance, imported.maintainPrintAspect, imported.gridcolor });
            Assert.Equal(defaults.defaultTheaterName, missing.defaultTheaterName);
            Assert.Equal(defaults.gridSpacing, missing.gridSpacing);
        }

        [Fact]
        public void ImportTicketNumberReadsSettingsTicketNumber()
        {
            string file = Path.Combine(folder, "ticketnumber.xml");
            File.WriteAllText(file, "<Settings><TicketNumber>123460</TicketNumber></Settings>");

            // The value is read from the TicketNumber element under Settings.
            Assert.Equal(123460, TicketGenerator.importTicketNumber(file));
        }

        [Fact]
        public void ImportColorSchemesReadsColorsXml()
        {
            string file = Path.Combine(folder, "colors.xml");
            // The document saveColorSchemes writes.
            File.WriteAllText(file, "<ColorSchemes><ColorSceme><Name>Gala</Name><PrimaryGradientColor1>#010203</PrimaryGradientColor1><PrimaryGradientColor2>#040506</PrimaryGradientColor2><SecondaryGradientColor1>#070809</SecondaryGradientColor1><SecondaryGradientColor2>#0A0B0C</SecondaryGradientColor2><PrimaryTextColor>#0D0E0F</PrimaryTextColor><SecondaryTextColor>#101112</SecondaryTextColor><PrimaryBoarderColor>#131415</PrimaryBoarderColor><SecondaryBoarderColor>#161718</SecondaryBoarderColor></ColorSceme><ColorSceme><Name>Plain</Name></ColorSceme></ColorSchemes>");

            // Schemes come back in file order, one per ColorSceme element; "Plain" has only a name
            // and must still load.
            List<ColorScheme> schemes = TicketGenerator.importColorSchemes(file);

            Assert.Equal(new[] { "Gala", "Plain" }, schemes.ConvertAll(s => s.name));
            ColorScheme gala = schemes[0];
            // Colours given as #RRGGBB are compared on their low 24 bits, so the alpha set on load
            // does not matter; #0A0B0C must give 0x0A0B0C.
            Assert.Equal(new[] { 0x010203, 0x040506, 0x070809, 0x0A0B0C, 0x0D0E0F, 0x101112, 0x131415, 0x161718 },
                new[] { gala.primaryGradientColor1, gala.primaryGradientColor2, gala.secondaryGradientColor1, gala.secondaryGradientColor2, gala.primaryTextColor, gala.secondaryTextColor, gala.primaryBoarderColor, gala.secondaryBoarderColor }.Select(c => c.ToArgb() & 0xFFFFFF));
        }

        [Fact]
        public void PageLayoutSavedAndLoadedKeepsRowsColumnsOrientation()
        {
            PageLayout layout = new PageLayout();
            layout.filename = Path.Combine(folder, "two-up.xml");
            layout.Name = "Two up";
            layout.Orientation = RotateFlipType.Rotate90FlipNone;
            // Rows and Columns are float offsets in inches; 2.5 checks that fractions come back.
            layout.Rows = new List<float> { 0, 2.5f };
            layout.Columns = new List<float> { 0, 3, 6 };

            layout.saveToFile(layout.filename);
            PageLayout loaded = PageLayout.loadFromFile(layout.filename);

            Assert.Equal("Two up", loaded.Name);
            Assert.Equal(RotateFlipType.Rotate90FlipNone, loaded.Orientation);
            Assert.Equal(new List<float> { 0, 2.5f }, loaded.Rows);
            Assert.Equal(new List<float> { 0, 3, 6 }, loaded.Columns);
        }

        [Fact]
        public void PageLayoutSavesToTheGivenPathAndReportsAFailure()
        {
            PageLayout layout = new PageLayout();
            layout.Name = "Elsewhere";
            string file = Path.Combine(folder, "given.xml");

            // The target path is passed in while filename is left unset; saveToFile returns true
            // on success and false when the folder does not exist, without throwing.
            Assert.True(layout.saveToFile(file));
            Assert.Equal("Elsewhere", PageLayout.loadFromFile(file).Name);
            Assert.False(layout.saveToFile(Path.Combine(folder, "missing", "layout.xml")));
        }

        [Fact]
        public void ImportPageLayoutsMarksReadOnlyAndMissingFolderGivesNone()
        {
            string layouts = Path.Combine(folder, "PageLayouts");
            Directory.CreateDirectory(layouts);
            foreach (string name in new[] { "a", "b" })
            {
                PageLayout layout = new PageLayout();
                layout.Name = name;
                layout.filename = Path.Combine(layouts, name + ".xml");
                layout.saveToFile(layout.filename);
            }

            // The second argument sets readOnly on every layout read, shipped layouts as against
            // the user's own; names are sorted because file order is not fixed.
            List<PageLayout> shipped = TicketGenerator.importPageLayouts(layouts, true);
            List<PageLayout> own = TicketGenerator.importPageLayouts(layouts, false);

            Assert.Equal(new[] { "a", "b" }, shipped.Select(l => l.Name).OrderBy(n => n));
            Assert.All(shipped, l => Assert.True(l.readOnly));
            Assert.All(own, l => Assert.False(l.readOnly));
            // A folder that does not exist gives an empty list.
            Assert.Empty(TicketGenerator.importPageLayouts(Path.Combine(folder, "missing"), true));
        }

        [Fact]
        public void PreviewImageFillsOnlyTheFirstQuantitySlots()
        {
            // An 8.5 x 11 page drawn 110 high is 10 pixels an inch; the 6 x 2 ticket is 60 x 20
            // pixels, in rows 0 and 3 inches down.
            PageLayout layout = new PageLayout();
            layout.Rows = new List<float> { 0, 3 };
            Bitmap ticket = new Bitmap(60, 20);
            using (Graphics g = Graphics.FromImage(ticket))
            {
                g.Clear(Color.Red);
            }

            // The last argument is the quantity, 1, so only the first slot is filled: (30, 10)
            // lies in the ticket at y 0 to 20, and (30, 40) in the empty slot at y 30 to 50.
            Bitmap page = (Bitmap)layout.getPreviewImage(ticket, 110, true, new TicketPrinter.Settings(), 1);

            Assert.Equal(Color.Red.ToArgb(), page.GetPixel(30, 10).ToArgb());
            Assert.Equal(Color.White.ToArgb(), page.GetPixel(30, 40).ToArgb());
        }
    }
}
