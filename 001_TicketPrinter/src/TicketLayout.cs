using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Xml;

namespace TicketPrinter
{
    /// <summary>
    /// A ticket design: its name, author, size in pixels at designDpi, and its elements. Within a
    /// layer (zorder) list order is stacking order, the first element drawn first. Saved as a
    /// .ticx file: a zip archive with layout.xml, each custom picture under its element's place
    /// and imageFile name, and preview.bmp.
    /// </summary>
    public class TicketLayout
    {
        public string Name { get; set; }
        public string Author { get; set; }
        public int height { get; set; }
        public int width { get; set; }
        public int designDpi { get; set; }
        public List<TicketElement> elements { get; set; }
        /// <summary>
        /// The last preview drawn by the main window, handed to the print dialog.
        /// </summary>
        public Bitmap previewBitmap { get; set; }

        /// <summary>
        /// An empty 6 x 2 inch ticket at 400 dpi.
        /// </summary>
        public TicketLayout()
        {
            Name = "New Ticket";
            Author = "";
            designDpi = 400;
            width = 2400;
            height = 800;
            elements = new List<TicketElement>();
        }

        /// <summary>
        /// Copies the layout with a new TicketElement for each element, so editing the copy's
        /// elements leaves the source unchanged. Pictures are shared, as TicketElement's copy
        /// constructor shares them.
        /// </summary>
        public TicketLayout(TicketLayout source)
        {
            Name = source.Name;
            Author = source.Author;
            designDpi = source.designDpi;
            width = source.width;
            height = source.height;
            previewBitmap = source.previewBitmap;
            elements = new List<TicketElement>();
            foreach (TicketElement element in source.elements)
            {
                elements.Add(new TicketElement(element, element.name, element.xpos, element.ypos));
            }
        }

        /// <summary>
        /// Writes the layout as a .ticx zip archive, replacing any file of that name. Each custom
        /// picture is stored as PNG under its element's place in the list and its imageFile name
        /// ("2/logo.png"); QR and barcode pictures are not stored, as loadFromFile makes them
        /// again from the text.
        /// </summary>
        public void saveToFile(string file)
        {
            XmlDocument doc = new XmlDocument();
            XmlNode root = doc.AppendChild(doc.CreateNode(XmlNodeType.Element, "TicketLayout", null));
            Settings.addNode(root, "Name", Name);
            Settings.addNode(root, "Author", Author);
            Settings.addNode(root, "height", height.ToString());
            Settings.addNode(root, "width", width.ToString());
            Settings.addNode(root, "designDpi", designDpi.ToString());
            XmlNode xElements = root.AppendChild(doc.CreateNode(XmlNodeType.Element, "Elements", null));
            foreach (TicketElement element in elements)
            {
                XmlNode e = xElements.AppendChild(doc.CreateNode(XmlNodeType.Element, "Element", null));
                Settings.addNode(e, "name", element.name);
                Settings.addNode(e, "height", element.height.ToString());
                Settings.addNode(e, "width", element.width.ToString());
                Settings.addNode(e, "xpos", element.xpos.ToString());
                Settings.addNode(e, "ypos", element.ypos.ToString());
                Settings.addNode(e, "zorder", element.zorder.ToString());
                Settings.addNode(e, "fieldBinding", element.fieldBinding);
                Settings.addNode(e, "gradientColor1", colorToText(element.gradientColor1));
                Settings.addNode(e, "gradientColor2", colorToText(element.gradientColor2));
                Settings.addNode(e, "gradientdirection", element.gradientdirection.ToString());
                Settings.addNode(e, "gradientTransparency", element.gradientTransparency.ToString(CultureInfo.InvariantCulture));
                Settings.addNode(e, "textString", element.textString);
                Settings.addNode(e, "textFont", element.textFont);
                Settings.addNode(e, "textSize", element.textSize.ToString());
                Settings.addNode(e, "textColor", colorToText(element.textColor));
                XmlNode styles = e.AppendChild(doc.CreateNode(XmlNodeType.Element, "textStyle", null));
                foreach (FontStyle style in element.textStyle)
                {
                    Settings.addNode(styles, "Style", style.ToString());
                }
                Settings.addNode(e, "textRotation", element.textRotation.ToString());
                Settings.addNode(e, "textTransparency", element.textTransparency.ToString(CultureInfo.InvariantCulture));
                Settings.addNode(e, "textWrap", element.textWrap.ToString());
                Settings.addNode(e, "textVerticalAlignment", element.textVerticalAlignment);
                Settings.addNode(e, "textHorizontalAlignment", element.textHorizontalAlignment);
                Settings.addNode(e, "colorSchemeBinding", element.colorSchemeBinding);
                XmlNode sides = e.AppendChild(doc.CreateNode(XmlNodeType.Element, "boarderSides", null));
                foreach (string side in element.boarderSides)
                {
                    Settings.addNode(sides, "Side", side);
                }
                Settings.addNode(e, "boarderThickness", element.boarderThickness.ToString());
                Settings.addNode(e, "boarderColor", colorToText(element.boarderColor));
                Settings.addNode(e, "isIncrmental", element.isIncrmental.ToString());
                XmlNode corners = e.AppendChild(doc.CreateNode(XmlNodeType.Element, "roundedCorners", null));
                foreach (string corner in element.roundedCorners)
                {
                    Settings.addNode(corners, "Corner", corner);
                }
                Settings.addNode(e, "cornerRadius", element.cornerRadius.ToString());
                Settings.addNode(e, "gradientFocus", element.gradientFocus.ToString(CultureInfo.InvariantCulture));
                Settings.addNode(e, "gradientScale", element.gradientScale.ToString(CultureInfo.InvariantCulture));
                Settings.addNode(e, "imageFile", element.imageFile);
                Settings.addNode(e, "useImageBinding", element.useImageBinding.ToString());
                Settings.addNode(e, "imageRotation", element.imageRotation.ToString());
                Settings.addNode(e, "imageTransparency", element.imageTransparency.ToString(CultureInfo.InvariantCulture));
                Settings.addNode(e, "imageVerticalAlignment", element.imageVerticalAlignment);
                Settings.addNode(e, "imageHorizontalAlignment", element.imageHorizontalAlignment);
            }

            using (FileStream stream = new FileStream(file, FileMode.Create))
            using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                using (Stream entry = zip.CreateEntry("layout.xml").Open())
                {
                    doc.Save(entry);
                }
                for (int i = 0; i < elements.Count; i++)
                {
                    TicketElement element = elements[i];
                    if (element.rawimage != null && element.imageFile != "" && element.imageFile != "QR" && element.imageFile != "BARCODE")
                    {
                        addPicture(zip, i + "/" + element.imageFile, element.rawimage, ImageFormat.Png);
                    }
                }
                addPicture(zip, "preview.bmp", TicketGenerator.createTicket(this, 1, new List<int>()), ImageFormat.Bmp);
            }
        }

        /// <summary>
        /// An opaque or named colour as ColorTranslator.ToHtml writes it ("#0A141E", "Red",
        /// "Transparent"); any other as #AARRGGBB, so its alpha is kept.
        /// </summary>
        static string colorToText(Color color)
        {
            return color.A == 255 || color.IsNamedColor ? ColorTranslator.ToHtml(color) : "#" + color.ToArgb().ToString("X8");
        }

        /// <summary>
        /// Reads a colour as colorToText writes it.
        /// </summary>
        static Color colorFromText(string text)
        {
            return text.Length == 9 && text[0] == '#' ? Color.FromArgb(Convert.ToInt32(text.Substring(1), 16)) : ColorTranslator.FromHtml(text);
        }

        /// <summary>
        /// Stores picture as the entry name. The picture is encoded in memory first, because
        /// GDI+ cannot write PNG to a stream it cannot seek, as a zip entry is.
        /// </summary>
        static void addPicture(ZipArchive zip, string name, Image picture, ImageFormat format)
        {
            MemoryStream memory = new MemoryStream();
            picture.Save(memory, format);
            using (Stream entry = zip.CreateEntry(name).Open())
            {
                memory.WriteTo(entry);
            }
        }

        /// <summary>
        /// Reads a .ticx file written by saveToFile. A value that cannot be read keeps the
        /// default of a new layout or element, and unknown XML elements are ignored. Custom
        /// pictures come back from their entries, fitted to the element on a transparent
        /// background; QR and barcode pictures are made again from the element's text on white,
        /// as the editor makes them. A missing file or one that is not a zip archive throws.
        /// </summary>
        public static TicketLayout loadFromFile(string file)
        {
            TicketLayout layout = new TicketLayout();
            using (ZipArchive zip = ZipFile.OpenRead(file))
            {
                XmlDocument doc = new XmlDocument();
                using (Stream entry = zip.GetEntry("layout.xml").Open())
                {
                    doc.Load(entry);
                }
                foreach (XmlNode child in doc.SelectSingleNode("TicketLayout"))
                {
                    try
                    {
                        switch (child.Name.ToLower())
                        {
                            case "name": layout.Name = child.InnerText; break;
                            case "author": layout.Author = child.InnerText; break;
                            case "height": layout.height = Convert.ToInt32(child.InnerText); break;
                            case "width": layout.width = Convert.ToInt32(child.InnerText); break;
                            case "designdpi": layout.designDpi = Convert.ToInt32(child.InnerText); break;
                            case "elements":
                                foreach (XmlNode xElement in child)
                                {
                                    layout.elements.Add(readElement(xElement, zip, layout.elements.Count + "/"));
                                }
                                break;
                            default: break;
                        }
                    }
                    catch { }
                }
            }
            return layout;
        }

        /// <summary>
        /// Makes one element from its XML node and restores its picture from the entry under
        /// folder, the element's place in the list.
        /// </summary>
        static TicketElement readElement(XmlNode node, ZipArchive zip, string folder)
        {
            TicketElement element = new TicketElement("");
            foreach (XmlNode child in node)
            {
                try
                {
                    switch (child.Name.ToLower())
                    {
                        case "name": element.name = child.InnerText; break;
                        case "height": element.height = Convert.ToInt32(child.InnerText); break;
                        case "width": element.width = Convert.ToInt32(child.InnerText); break;
                        case "xpos": element.xpos = Convert.ToInt32(child.InnerText); break;
                        case "ypos": element.ypos = Convert.ToInt32(child.InnerText); break;
                        case "zorder": element.zorder = Convert.ToInt32(child.InnerText); break;
                        case "fieldbinding": element.fieldBinding = child.InnerText; break;
                        case "gradientcolor1": element.gradientColor1 = colorFromText(child.InnerText); break;
                        case "gradientcolor2": element.gradientColor2 = colorFromText(child.InnerText); break;
                        case "gradientdirection": element.gradientdirection = (LinearGradientMode)Enum.Parse(typeof(LinearGradientMode), child.InnerText); break;
                        case "gradienttransparency": element.gradientTransparency = Convert.ToSingle(child.InnerText, CultureInfo.InvariantCulture); break;
                        case "textstring": element.textString = child.InnerText; break;
                        case "textfont": element.textFont = child.InnerText; break;
                        case "textsize": element.textSize = Convert.ToInt32(child.InnerText); break;
                        case "textcolor": element.textColor = colorFromText(child.InnerText); break;
                        case "textstyle":
                            List<FontStyle> styles = new List<FontStyle>();
                            foreach (XmlNode style in child)
                            {
                                styles.Add((FontStyle)Enum.Parse(typeof(FontStyle), style.InnerText));
                            }
                            element.textStyle = styles;
                            break;
                        case "textrotation": element.textRotation = (RotateFlipType)Enum.Parse(typeof(RotateFlipType), child.InnerText); break;
                        case "texttransparency": element.textTransparency = Convert.ToSingle(child.InnerText, CultureInfo.InvariantCulture); break;
                        case "textwrap": element.textWrap = Convert.ToBoolean(child.InnerText); break;
                        case "textverticalalignment": element.textVerticalAlignment = child.InnerText; break;
                        case "texthorizontalalignment": element.textHorizontalAlignment = child.InnerText; break;
                        case "colorschemebinding": element.colorSchemeBinding = child.InnerText; break;
                        case "boardersides":
                            element.boarderSides = new List<string>();
                            foreach (XmlNode side in child)
                            {
                                element.boarderSides.Add(side.InnerText);
                            }
                            break;
                        case "boarderthickness": element.boarderThickness = Convert.ToInt32(child.InnerText); break;
                        case "boardercolor": element.boarderColor = colorFromText(child.InnerText); break;
                        case "isincrmental": element.isIncrmental = Convert.ToBoolean(child.InnerText); break;
                        case "roundedcorners":
                            element.roundedCorners = new List<string>();
                            foreach (XmlNode corner in child)
                            {
                                element.roundedCorners.Add(corner.InnerText);
                            }
                            break;
                        case "cornerradius": element.cornerRadius = Convert.ToInt32(child.InnerText); break;
                        case "gradientfocus": element.gradientFocus = Convert.ToSingle(child.InnerText, CultureInfo.InvariantCulture); break;
                        case "gradientscale": element.gradientScale = Convert.ToSingle(child.InnerText, CultureInfo.InvariantCulture); break;
                        case "imagefile": element.imageFile = child.InnerText; break;
                        case "useimagebinding": element.useImageBinding = Convert.ToBoolean(child.InnerText); break;
                        case "imagerotation": element.imageRotation = (RotateFlipType)Enum.Parse(typeof(RotateFlipType), child.InnerText); break;
                        case "imagetransparency": element.imageTransparency = Convert.ToSingle(child.InnerText, CultureInfo.InvariantCulture); break;
                        case "imageverticalalignment": element.imageVerticalAlignment = child.InnerText; break;
                        case "imagehorizontalalignment": element.imageHorizontalAlignment = child.InnerText; break;
                        default: break;
                    }
                }
                catch { }
            }

            if (element.imageFile == "QR" || element.imageFile == "BARCODE")
            {
                TicketGenerator.remakeCodeImage(element);
            }
            else if (element.imageFile != "" && zip.GetEntry(folder + element.imageFile) != null)
            {
                // GDI+ reads the picture from its stream while in use, so the copy in memory is
                // left open.
                MemoryStream picture = new MemoryStream();
                using (Stream entry = zip.GetEntry(folder + element.imageFile).Open())
                {
                    entry.CopyTo(picture);
                }
                element.rawimage = Image.FromStream(picture);
                element.image = TicketGenerator.FixedSize(element.rawimage, element.width, element.height, Color.Transparent);
            }
            return element;
        }
    }
}
