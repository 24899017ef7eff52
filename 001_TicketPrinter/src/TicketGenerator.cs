using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using QRCoder;
using TicketMaker.Extensions;

namespace TicketPrinter
{
    /// <summary>
    /// Draws tickets and their elements with System.Drawing, prepares layouts for printing, and
    /// binds film, theatre, showtime, ticket number and custom data into elements. The import
    /// methods are in TicketGenerator.Import.cs.
    /// </summary>
    public static partial class TicketGenerator
    {
        /// <summary>
        /// The binding names the bind methods know, lower case, in the order the editor's binding
        /// combo box lists them. An element's fieldBinding holds one of them.
        /// </summary>
        public static readonly List<string> bindingNames = new List<string>
        {
            "none",
            "title", "tagline", "overview", "release date", "runtime", "imdb id", "poster", "backdrop", "logo",
            "theater name", "theater address", "theater logo", "admission", "price", "seating",
            "audio text", "audio image", "video text", "video image", "source text", "source image",
            "ticket number", "show date", "show time",
            "custom 1", "custom 2", "custom 3", "custom 4", "custom 5"
        };

        #region Rendering

        /// <summary>
        /// Draws the ticket on white, width x height, then scales it by scale. Elements are drawn
        /// by layer (zorder), then in list order, so higher layers and later elements lie on top,
        /// as the editor's hitTest finds them. With layers given, only elements whose zorder is
        /// among them are drawn; an empty list draws every element.
        /// </summary>
        public static Bitmap createTicket(TicketLayout layout, double scale, List<int> layers)
        {
            Bitmap ticket = new Bitmap(layout.width, layout.height);
            using (Graphics g = Graphics.FromImage(ticket))
            {
                g.Clear(Color.White);
            }
            foreach (TicketElement element in layout.elements.OrderBy(e => e.zorder))
            {
                if (layers.Count == 0 || layers.Contains(element.zorder))
                {
                    ticket = addTicketElement(ticket, element);
                }
            }
            if (scale == 1)
            {
                return ticket;
            }
            Bitmap scaled = new Bitmap(ticket, (int)(layout.width * scale), (int)(layout.height * scale));
            ticket.Dispose();
            return scaled;
        }

        /// <summary>
        /// Draws the element onto the ticket at xpos, ypos: the gradient inside the element's
        /// shape (rounded at the corners in roundedCorners when cornerRadius is above 0), then the
        /// image, the text and the border, all kept inside that shape. Returns the same bitmap.
        /// </summary>
        public static Bitmap addTicketElement(Bitmap ticket, TicketElement element)
        {
            Bitmap part = new Bitmap(element.width, element.height);
            using (Graphics g = Graphics.FromImage(part))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                Rectangle area = new Rectangle(0, 0, element.width, element.height);
                GraphicsPath shape = roundedRectangle(area, element.cornerRadius, cornersOf(element.roundedCorners));

                // Transparency 1 is opaque and 0 invisible. At the focus (0 to 1 across the
                // element) the blend holds gradientScale of the second colour, falling off to the
                // first colour at both ends.
                using (LinearGradientBrush brush = new LinearGradientBrush(area, withOpacity(element.gradientColor1, element.gradientTransparency), withOpacity(element.gradientColor2, element.gradientTransparency), element.gradientdirection))
                {
                    brush.SetBlendTriangularShape(element.gradientFocus, element.gradientScale);
                    brush.WrapMode = WrapMode.TileFlipXY;
                    g.FillPath(brush, shape);
                }
                g.SetClip(shape);

                if (element.image != null)
                {
                    drawImage(g, element);
                }
                if (!string.IsNullOrEmpty(element.textString))
                {
                    drawText(g, element);
                }
                drawBoarder(g, element, shape);
            }
            addOverlay(ticket, part, element.xpos, element.ypos);
            part.Dispose();
            return ticket;
        }

        /// <summary>
        /// Draws overlay onto image with its top left corner at x, y, at the overlay's own size.
        /// Returns the same image.
        /// </summary>
        public static Image addOverlay(Image image, Image overlay, int x, int y)
        {
            using (Graphics g = Graphics.FromImage(image))
            {
                g.DrawImage(overlay, x, y, overlay.Width, overlay.Height);
            }
            return image;
        }

        /// <summary>
        /// Draws a line width pixels wide from x1, y1 to x2, y2 onto image.
        /// </summary>
        public static void DrawLine(Image image, Color color, int width, int x1, int y1, int x2, int y2)
        {
            using (Graphics g = Graphics.FromImage(image))
            using (Pen pen = new Pen(color, width))
            {
                g.DrawLine(pen, x1, y1, x2, y2);
            }
        }

        /// <summary>
        /// Returns a new Width x Height image with the picture scaled to fit inside it, keeping its
        /// proportions, centred, and the rest filled with background.
        /// </summary>
        public static Image FixedSize(Image imgPhoto, int Width, int Height, Color background)
        {
            float percent = Math.Min((float)Width / imgPhoto.Width, (float)Height / imgPhoto.Height);
            int destWidth = (int)(imgPhoto.Width * percent);
            int destHeight = (int)(imgPhoto.Height * percent);

            Bitmap fitted = new Bitmap(Width, Height);
            using (Graphics g = Graphics.FromImage(fitted))
            {
                g.Clear(background);
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(imgPhoto, new Rectangle((Width - destWidth) / 2, (Height - destHeight) / 2, destWidth, destHeight), new Rectangle(0, 0, imgPhoto.Width, imgPhoto.Height), GraphicsUnit.Pixel);
            }
            return fitted;
        }

        /// <summary>
        /// Returns name without the characters a file name may not hold.
        /// </summary>
        public static string MakeValidFileName(string name)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c.ToString(), "");
            }
            return name;
        }

        /// <summary>
        /// Draws the element's picture (the unfitted rawimage where there is one), turned by
        /// imageRotation, fitted inside the element keeping its proportions, faded by
        /// imageTransparency and placed by its alignments.
        /// </summary>
        private static void drawImage(Graphics g, TicketElement element)
        {
            using (Image picture = (Image)(element.rawimage ?? element.image).Clone())
            using (ImageAttributes attributes = new ImageAttributes())
            {
                picture.RotateFlip(element.imageRotation);
                ColorMatrix matrix = new ColorMatrix();
                matrix.Matrix33 = element.imageTransparency;
                attributes.SetColorMatrix(matrix);
                float fit = Math.Min((float)element.width / picture.Width, (float)element.height / picture.Height);
                int width = (int)(picture.Width * fit);
                int height = (int)(picture.Height * fit);
                int x = offset(alignmentOf(element.imageHorizontalAlignment), element.width - width);
                int y = offset(alignmentOf(element.imageVerticalAlignment), element.height - height);
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(picture, new Rectangle(x, y, width, height), 0, 0, picture.Width, picture.Height, GraphicsUnit.Pixel, attributes);
            }
        }

        /// <summary>
        /// Draws the element's text in its font, size, combined styles and colour, faded by
        /// textTransparency. The text is laid out in a box the element's size (height x width when
        /// turned by 90 or 270), aligned in it, on one line unless textWrap, and the box is then
        /// turned by textRotation.
        /// </summary>
        private static void drawText(Graphics g, TicketElement element)
        {
            bool sideways = element.textRotation == RotateFlipType.Rotate90FlipNone || element.textRotation == RotateFlipType.Rotate270FlipNone;
            FontStyle style = FontStyle.Regular;
            foreach (FontStyle s in element.textStyle)
            {
                style |= s;
            }

            using (Bitmap text = sideways ? new Bitmap(element.height, element.width) : new Bitmap(element.width, element.height))
            {
                using (Graphics tg = Graphics.FromImage(text))
                using (Font font = new Font(element.textFont, element.textSize, style))
                using (SolidBrush brush = new SolidBrush(withOpacity(element.textColor, element.textTransparency)))
                using (StringFormat format = new StringFormat())
                {
                    tg.TextRenderingHint = TextRenderingHint.AntiAlias;
                    format.Alignment = alignmentOf(element.textHorizontalAlignment);
                    format.LineAlignment = alignmentOf(element.textVerticalAlignment);
                    if (!element.textWrap)
                    {
                        format.FormatFlags = StringFormatFlags.NoWrap;
                    }
                    tg.DrawString(element.textString, font, brush, new RectangleF(0, 0, text.Width, text.Height), format);
                }
                text.RotateFlip(element.textRotation);
                g.DrawImage(text, 0, 0, text.Width, text.Height);
            }
        }

        /// <summary>
        /// Draws the border boarderThickness wide inside the element on the sides named in
        /// boarderSides (any case). With rounded corners and all four sides, the border follows
        /// the rounded shape.
        /// </summary>
        private static void drawBoarder(Graphics g, TicketElement element, GraphicsPath shape)
        {
            RectangleEdgeFilter edges = edgesOf(element.boarderSides);
            int t = element.boarderThickness;
            if (edges == RectangleEdgeFilter.None || t <= 0)
            {
                return;
            }
            if (element.cornerRadius > 0 && edges == RectangleEdgeFilter.All)
            {
                // The pen is centred on the outline and the clip keeps its inner half.
                using (Pen pen = new Pen(element.boarderColor, t * 2))
                {
                    g.DrawPath(pen, shape);
                }
                return;
            }
            using (SolidBrush brush = new SolidBrush(element.boarderColor))
            {
                if ((edges & RectangleEdgeFilter.Top) != 0)
                {
                    g.FillRectangle(brush, 0, 0, element.width, t);
                }
                if ((edges & RectangleEdgeFilter.Bottom) != 0)
                {
                    g.FillRectangle(brush, 0, element.height - t, element.width, t);
                }
                if ((edges & RectangleEdgeFilter.Left) != 0)
                {
                    g.FillRectangle(brush, 0, 0, t, element.height);
                }
                if ((edges & RectangleEdgeFilter.Right) != 0)
                {
                    g.FillRectangle(brush, element.width - t, 0, t, element.height);
                }
            }
        }

        /// <summary>
        /// The outline of area with the given corners rounded by radius; a plain rectangle when
        /// radius is 0 or less.
        /// </summary>
        private static GraphicsPath roundedRectangle(Rectangle area, int radius, RectangleCornerFilter corners)
        {
            GraphicsPath path = new GraphicsPath();
            if (radius <= 0)
            {
                path.AddRectangle(area);
                return path;
            }
            int d = radius * 2;
            if ((corners & RectangleCornerFilter.TopLeft) != 0)
            {
                path.AddArc(area.X, area.Y, d, d, 180, 90);
            }
            else
            {
                path.AddLine(area.X, area.Y, area.X, area.Y);
            }
            if ((corners & RectangleCornerFilter.TopRight) != 0)
            {
                path.AddArc(area.Right - d, area.Y, d, d, 270, 90);
            }
            else
            {
                path.AddLine(area.Right, area.Y, area.Right, area.Y);
            }
            if ((corners & RectangleCornerFilter.BottomRight) != 0)
            {
                path.AddArc(area.Right - d, area.Bottom - d, d, d, 0, 90);
            }
            else
            {
                path.AddLine(area.Right, area.Bottom, area.Right, area.Bottom);
            }
            if ((corners & RectangleCornerFilter.BottomLeft) != 0)
            {
                path.AddArc(area.X, area.Bottom - d, d, d, 90, 90);
            }
            else
            {
                path.AddLine(area.X, area.Bottom, area.X, area.Bottom);
            }
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// The corners named in the list ("topleft", "topright", "bottomleft", "bottomright", any
        /// case).
        /// </summary>
        private static RectangleCornerFilter cornersOf(List<string> corners)
        {
            RectangleCornerFilter filter = RectangleCornerFilter.None;
            foreach (string corner in corners)
            {
                switch (corner.ToLower())
                {
                    case "topleft": filter |= RectangleCornerFilter.TopLeft; break;
                    case "topright": filter |= RectangleCornerFilter.TopRight; break;
                    case "bottomleft": filter |= RectangleCornerFilter.BottomLeft; break;
                    case "bottomright": filter |= RectangleCornerFilter.BottomRight; break;
                }
            }
            return filter;
        }

        /// <summary>
        /// The sides named in the list ("top", "bottom", "left", "right", any case).
        /// </summary>
        private static RectangleEdgeFilter edgesOf(List<string> sides)
        {
            RectangleEdgeFilter filter = RectangleEdgeFilter.None;
            foreach (string side in sides)
            {
                switch (side.ToLower())
                {
                    case "top": filter |= RectangleEdgeFilter.Top; break;
                    case "bottom": filter |= RectangleEdgeFilter.Bottom; break;
                    case "left": filter |= RectangleEdgeFilter.Left; break;
                    case "right": filter |= RectangleEdgeFilter.Right; break;
                }
            }
            return filter;
        }

        /// <summary>
        /// "left" and "top" give Near, "right" and "bottom" Far, anything else Center (any case).
        /// </summary>
        private static StringAlignment alignmentOf(string alignment)
        {
            switch (alignment.ToLower())
            {
                case "left":
                case "top":
                    return StringAlignment.Near;
                case "right":
                case "bottom":
                    return StringAlignment.Far;
                default:
                    return StringAlignment.Center;
            }
        }

        /// <summary>
        /// Where something starts inside a space: 0 for Near, half the free room for Center, all
        /// of it for Far.
        /// </summary>
        private static int offset(StringAlignment alignment, int freeRoom)
        {
            if (alignment == StringAlignment.Near)
            {
                return 0;
            }
            return alignment == StringAlignment.Far ? freeRoom : freeRoom / 2;
        }

        /// <summary>
        /// The colour with its alpha multiplied by opacity (0 to 1).
        /// </summary>
        private static Color withOpacity(Color color, float opacity)
        {
            return Color.FromArgb((int)(color.A * opacity), color);
        }

        #endregion

        #region Printing

        /// <summary>
        /// Makes a layout for printing many tickets of height x width scaled by scale. Each run of
        /// elements that are not incremental is drawn once into a picture that fills the ticket;
        /// incremental elements stay as copies, so incrementLayout numbers them without changing
        /// the source elements. The elements are taken in createTicket's drawing order, and the
        /// result, all on layer 0, is drawn in list order.
        /// </summary>
        public static TicketLayout optimizeTicket(int height, int width, List<TicketElement> elements, double scale)
        {
            TicketLayout layout = new TicketLayout();
            layout.height = (int)(height * scale);
            layout.width = (int)(width * scale);
            Bitmap layer = null;
            foreach (TicketElement element in elements.OrderBy(e => e.zorder))
            {
                if (!element.isIncrmental)
                {
                    if (layer == null)
                    {
                        layer = new Bitmap(width, height);
                    }
                    addTicketElement(layer, element);
                    continue;
                }
                if (layer != null)
                {
                    layout.elements.Add(layerElement(layer, layout));
                    layer = null;
                }
                TicketElement copy = new TicketElement(element, element.name, (int)(element.xpos * scale), (int)(element.ypos * scale));
                copy.zorder = 0;
                copy.width = (int)(element.width * scale);
                copy.height = (int)(element.height * scale);
                copy.textSize = (int)(element.textSize * scale);
                if (scale != 1 && copy.image != null)
                {
                    copy.image = FixedSize(copy.image, copy.width, copy.height, Color.Transparent);
                }
                layout.elements.Add(copy);
            }
            if (layer != null)
            {
                layout.elements.Add(layerElement(layer, layout));
            }
            return layout;
        }

        /// <summary>
        /// An element that covers the whole layout and shows only the picture, scaled to the
        /// layout's size: no gradient, text or border.
        /// </summary>
        private static TicketElement layerElement(Bitmap layer, TicketLayout layout)
        {
            TicketElement element = new TicketElement("background");
            element.width = layout.width;
            element.height = layout.height;
            element.gradientColor1 = Color.Transparent;
            element.gradientColor2 = Color.Transparent;
            element.boarderSides = new List<string>();
            element.textString = "";
            element.image = new Bitmap(layer, layout.width, layout.height);
            layer.Dispose();
            return element;
        }

        /// <summary>
        /// Adds step to the last number in the text of every incremental element, keeping its
        /// leading zeros ("No. 0099" becomes "No. 0100"), and makes a QR code or barcode picture
        /// again from the new text. Changes the layout in place and returns it, so calling it
        /// before each ticket numbers the tickets one after another. Text without a number stays.
        /// </summary>
        public static TicketLayout incrementLayout(TicketLayout layout, int step)
        {
            foreach (TicketElement element in layout.elements)
            {
                if (!element.isIncrmental)
                {
                    continue;
                }
                Match number = Regex.Match(element.textString, @"\d+", RegexOptions.RightToLeft);
                if (!number.Success)
                {
                    continue;
                }
                string next = (long.Parse(number.Value) + step).ToString(new string('0', number.Length));
                element.textString = element.textString.Substring(0, number.Index) + next + element.textString.Substring(number.Index + number.Length);
                remakeCodeImage(element);
            }
            return layout;
        }

        /// <summary>
        /// Makes the picture of a QR code ("QR" imageFile) or barcode ("BARCODE") again from the
        /// element's text, fitted on white. Other elements stay as they are.
        /// </summary>
        internal static void remakeCodeImage(TicketElement element)
        {
            if (element.imageFile == "QR")
            {
                QRCodeData qr = new QRCodeGenerator().CreateQrCode(element.textString, QRCodeGenerator.ECCLevel.Q, false);
                element.rawimage = new QRCode(qr).GetGraphic(20);
                element.image = FixedSize(element.rawimage, element.width, element.height, Color.White);
            }
            else if (element.imageFile == "BARCODE")
            {
                element.rawimage = Code128Rendering.MakeBarcodeImage(element.textString, 2, true);
                element.image = FixedSize(element.rawimage, element.width, element.height, Color.White);
            }
        }

        #endregion

        #region Bindings

        /// <summary>
        /// Fills the element with the film field its fieldBinding names: title, tagline,
        /// overview, release date, runtime and imdb id as text; poster, backdrop and logo as
        /// pictures. Bindings listed in skipBindings and bindings of other kinds are left alone;
        /// the showtime and theatre fields are bound by bindShowtime and bindStandardSettings.
        /// </summary>
        public static TicketElement bindFields(TicketElement element, MoviePosterCommon.PosterDisplayObject movie, DateTime showtime, Settings settings, List<string> skipBindings)
        {
            if (skipBindings.Contains(element.fieldBinding))
            {
                return element;
            }
            switch (element.fieldBinding)
            {
                case "title": element.textString = movie.title; break;
                case "tagline": element.textString = movie.tagline; break;
                case "overview": element.textString = movie.overview; break;
                case "release date": element.textString = movie.releasedate; break;
                case "runtime": element.textString = movie.runtime; break;
                case "imdb id": element.textString = movie.imdbid; break;
                case "poster": setPicture(element, movie.poster); break;
                case "backdrop": setPicture(element, movie.backdrop); break;
                case "logo": setPicture(element, movie.logo); break;
            }
            return element;
        }

        /// <summary>
        /// Fills the element from the custom field whose binding name is its fieldBinding (any
        /// case): String as text, ImageURL and LocalImage as the picture at that address or file,
        /// Datetime as the date and time in short form (the value as it is when it is no date).
        /// </summary>
        public static TicketElement bindUserFields(TicketElement element, List<customBindingField> fields)
        {
            foreach (customBindingField field in fields)
            {
                if (element.fieldBinding != field.binding.ToLower())
                {
                    continue;
                }
                switch (field.type)
                {
                    case customBindingType.String:
                        element.textString = field.value;
                        break;
                    case customBindingType.ImageURL:
                    case customBindingType.LocalImage:
                        setPicture(element, field.value);
                        break;
                    case customBindingType.Datetime:
                        DateTime date;
                        element.textString = DateTime.TryParse(field.value, out date) ? date.ToString("g") : field.value;
                        break;
                }
            }
            return element;
        }

        /// <summary>
        /// Binds the theatre settings into every element of the layout.
        /// </summary>
        public static TicketLayout bindStandardSettings(TicketLayout layout, Settings settings)
        {
            foreach (TicketElement element in layout.elements)
            {
                bindStandardSettings(element, settings);
            }
            return layout;
        }

        /// <summary>
        /// Fills the element with the theatre setting its fieldBinding names: name, address,
        /// admission, price, seating, audio, video and source texts, or the theatre logo and the
        /// audio, video and source pictures. Those three are a file path, a URL, or a file name in
        /// the program's Images/Themes/Default/Logos/Audio, Resolution or Source folder.
        /// </summary>
        public static TicketElement bindStandardSettings(TicketElement element, Settings settings)
        {
            switch (element.fieldBinding)
            {
                case "theater name": element.textString = settings.defaultTheaterName; break;
                case "theater address": element.textString = settings.defaultTheaterAddress; break;
                case "theater logo": setPicture(element, settings.theaterLogoImagePath); break;
                case "admission": element.textString = settings.defaultAdmissionText; break;
                case "price": element.textString = settings.defaultAdmissionPrice; break;
                case "seating": element.textString = settings.defaultSeatingText; break;
                case "audio text": element.textString = settings.defaultAudioText; break;
                case "audio image": setPicture(element, bundledLogo(settings.defaultAudioImage, "Audio")); break;
                case "video text": element.textString = settings.defaultResolutionText; break;
                case "video image": setPicture(element, bundledLogo(settings.defaultResolutionImage, "Resolution")); break;
                case "source text": element.textString = settings.defaultSourceText; break;
                case "source image": setPicture(element, bundledLogo(settings.defaultSourceImage, "Source")); break;
            }
            return element;
        }

        /// <summary>
        /// Puts the number into an element bound to "ticket number".
        /// </summary>
        public static TicketElement bindTicketNumber(TicketElement element, int number)
        {
            if (element.fieldBinding == "ticket number")
            {
                element.textString = number.ToString();
            }
            return element;
        }

        /// <summary>
        /// Binds the showtime into every element of the layout.
        /// </summary>
        public static TicketLayout bindShowtime(TicketLayout layout, DateTime showtime)
        {
            foreach (TicketElement element in layout.elements)
            {
                bindShowtime(element, showtime);
            }
            return layout;
        }

        /// <summary>
        /// Puts the showtime's short date into an element bound to "show date" and its short time
        /// into one bound to "show time".
        /// </summary>
        public static TicketElement bindShowtime(TicketElement element, DateTime showtime)
        {
            if (element.fieldBinding == "show date")
            {
                element.textString = showtime.ToShortDateString();
            }
            else if (element.fieldBinding == "show time")
            {
                element.textString = showtime.ToShortTimeString();
            }
            return element;
        }

        /// <summary>
        /// Sets the element's picture from a file path or an http(s) URL: rawimage holds the
        /// picture, image the picture fitted into the element, imageFile its file name. A picture
        /// that cannot be had clears them.
        /// </summary>
        private static void setPicture(TicketElement element, string source)
        {
            Image picture = loadPicture(source);
            element.rawimage = picture;
            element.image = picture == null ? null : FixedSize(picture, element.width, element.height, Color.Transparent);
            element.imageFile = picture == null ? "" : Path.GetFileName(source);
        }

        /// <summary>
        /// Reads a picture from an http(s) URL or a file, into memory so the file is not kept
        /// open. Returns null for an empty source, a missing file or a failed download.
        /// </summary>
        private static Image loadPicture(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return null;
            }
            if (source.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || source.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        return Image.FromStream(new MemoryStream(client.DownloadData(source)));
                    }
                }
                catch (WebException)
                {
                    return null;
                }
            }
            if (!File.Exists(source))
            {
                return null;
            }
            return Image.FromStream(new MemoryStream(File.ReadAllBytes(source)));
        }

        /// <summary>
        /// The name itself when it is a URL or an existing file, otherwise the file of that name
        /// in the program's Images/Themes/Default/Logos/folder folder (as SettingsWindow looks it
        /// up).
        /// </summary>
        private static string bundledLogo(string name, string folder)
        {
            if (name.Contains("://") || File.Exists(name))
            {
                return name;
            }
            return Path.Combine(new string[] { Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Images", "Themes", "Default", "Logos", folder, name });
        }

        #endregion
    }
}
