/*
 * Describes a printable sheet of tickets: page size, four margins, ticket size and orientation,
 * and the Columns and Rows offsets whose every pairing places one ticket. Sizes are in inches; the
 * print dialog compares them with paper sizes in hundredths of an inch. loadFromFile reads a
 * layout from XML, starting from the default constructor's values, and saveToFile writes the same
 * element names back. getPreviewImage renders a scaled picture of the sheet, with ticket copies
 * and guide lines, for the print dialog. The copy constructor gives an editable duplicate whose
 * offset lists are not shared with the source.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using System.Drawing.Drawing2D;
using System.Windows.Forms;



namespace TicketPrinter
{
    internal struct rcPair
    {
        public float start { get; set; }
        public float stop { get; set; }
    }

    public class PageLayout
    {
        
        /// <summary>
        /// Full path of the file the layout was loaded from. It is empty for a new layout or when
        /// loadFromFile found no file. The print dialog uses it to identify the selected layout and
        /// to match the saved default layout.
        /// </summary>
        public string filename { get; set; }
        public string Name { get; set; }
        public float PageWidth { get; set; }
        public float PageHeight { get; set; }
        public float TopMargin { get; set; }
        public float BottomMargin { get; set; }
        public float LeftMargin { get; set; }
        public float RightMargin { get; set; }
        public float TicketHeight { get; set; }
        public float TicketWidth { get; set; }
        /// <summary>
        /// Only RotateNoneFlipNone and Rotate90FlipNone survive a save and load. saveToFile writes
        /// an empty TicketOrientation for any other value, and loadFromFile reads that back as
        /// RotateNoneFlipNone.
        /// </summary>
        public RotateFlipType Orientation { get; set; }
        public bool hasChanged { get; set; }
        public bool readOnly { get; set; }
        /// <summary>
        /// Horizontal ticket positions measured from the left margin, not the page edge. Each
        /// column is paired with every entry of Rows, so the sheet holds Columns.Count times
        /// Rows.Count tickets. Rows are likewise measured from the top margin.
        /// </summary>
        public List<float> Columns { get; set; }
        public List<float> Rows { get; set; }

        /// <summary>
        /// Defaults to an 8.5 by 11 page with no margins and a single 6 by 2 ticket at the top-left
        /// corner, because Columns and Rows each start with one offset of 0.
        /// </summary>
        public PageLayout()
        {
            this.filename = "";
            this.Name = "";
            this.PageHeight = 11;
            this.PageWidth = 8.5f;
            this.TopMargin = 0;
            this.BottomMargin = 0;
            this.LeftMargin = 0;
            this.RightMargin = 0;
            this.Columns = new List<float>();
            Columns.Add(0);
            this.Orientation = RotateFlipType.RotateNoneFlipNone;
            this.TicketHeight = 2;
            this.TicketWidth = 6;
            this.Rows = new List<float>();
            this.Rows.Add(0);
            this.hasChanged = false;
            this.readOnly = false;

        }

        /// <summary>
        /// Offsets are copied into new lists, so editing the copy leaves p unchanged. The copy is
        /// marked unsaved and editable whatever the source's flags were.
        /// </summary>
        public PageLayout(PageLayout p)
        {
            this.filename = p.filename;
            this.Name = p.Name;
            this.PageHeight = p.PageHeight;
            this.PageWidth = p.PageWidth;
            this.TopMargin = p.TopMargin;
            this.BottomMargin = p.BottomMargin;
            this.LeftMargin = p.LeftMargin;
            this.RightMargin = p.RightMargin;
            this.Columns = new List<float>();
            foreach (float c in p.Columns)
            {
                this.Columns.Add(c);
            }
            this.Orientation = p.Orientation;
            this.TicketHeight = p.TicketHeight;
            this.TicketWidth = p.TicketWidth;
            this.Rows = new List<float>();
            foreach (float r in p.Rows)
            {
                this.Rows.Add(r);
            }
            this.hasChanged = true;
            this.readOnly = false;

        }

        /// <summary>
        /// Renders the page onto a white bitmap. When showticket is set, it stamps a ticket image
        /// at each position up to quantity, then draws aqua guides for the margins, columns and
        /// rows and a black border. A null ticketPreviewImage gives a gray placeholder labelled
        /// Ticket. A quantity of -1 or null fills every position.
        /// </summary>
        public Image getPreviewImage(Bitmap ticketPreviewImage, int height, Boolean showticket, Settings settings, int? quantity = -1)
        {
            if (height < 0)
            {
                height = 110;
            }


            // One pixels-per-inch factor drives every size and position below, so proportions are
            // kept. height is recomputed from it and can shrink by rounding: 500 pixels over an 11
            // inch page gives 45 per inch and a 495 pixel height.
            int dpi = (int)(height / this.PageHeight);

            int width = (int)(this.PageWidth * dpi);
            height = (int)(this.PageHeight * dpi);

            Image page = new Bitmap(width, height);

            // A white fill laid over the new bitmap through TicketGenerator.addOverlay gives the
            // page its background. The returned image replaces page.
            Bitmap overlay = new Bitmap(width, height);
            Graphics overlayGraphics = Graphics.FromImage(overlay);
            Brush transparantBrush = new SolidBrush(Color.White);
            overlayGraphics.FillRectangle(transparantBrush, new Rectangle(0, 0, width, height));
            
            page = TicketGenerator.addOverlay(page, overlay, 0, 0);
            overlayGraphics.Dispose();
            transparantBrush.Dispose();
            overlay.Dispose();

            if (showticket)
            {
                Bitmap ticket = new Bitmap((int)(this.TicketWidth * dpi), (int)(this.TicketHeight * dpi));

                if (ticketPreviewImage == null)
                {
                    Graphics g = Graphics.FromImage(ticket);

                    Brush gray = new SolidBrush(Color.Gray);
                    g.FillRectangle(gray, 0, 0, ticket.Width, ticket.Height);
                    using (Font font = new Font("Arial", 8))
                    using (Brush black = new SolidBrush(Color.Black))
                    {
                        g.DrawString("Ticket", font, black, 1, 1);
                    }
                    gray.Dispose();
                    g.Dispose();
                }
                else
                {
                    // A portrait source image is turned a quarter turn so its long side runs along
                    // the ticket width. RotateFlip changes the passed bitmap itself, so the
                    // caller's image stays rotated.
                    if (ticketPreviewImage.Width < ticketPreviewImage.Height)
                    {
                        ticketPreviewImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    }

                    Graphics g = Graphics.FromImage(ticket);

                    int imageWidth = (int)(this.TicketWidth * dpi);
                    int imageHeight = (int)(this.TicketHeight * dpi);

                    // With the setting on, the image is scaled by the smaller ratio and drawn from
                    // the top-left corner; with it off, it is stretched over the whole ticket.
                    // Example: a 60 by 20 pixel ticket and a 300 by 200 image give ratios 0.2 and
                    // 0.1, so the image is drawn at 30 by 20.
                    if (settings.maintainPrintAspect)
                    {
                        // Determine the scale ratio to remaintain aspect
                        decimal widthScale = (decimal)imageWidth / (decimal)ticketPreviewImage.Width;
                        decimal heightScale = (decimal)imageHeight / (decimal)ticketPreviewImage.Height;
                        decimal scale = Math.Min(widthScale, heightScale);

                        imageWidth = (int)((decimal)ticketPreviewImage.Width * scale);
                        imageHeight = (int)((decimal)ticketPreviewImage.Height * scale);
                    }

                    g.DrawImage(ticketPreviewImage, 0, 0, imageWidth, imageHeight);
                    g.Dispose();
                }

                // The ticket is drawn unrotated first. With Rotate90FlipNone, a 6 by 2 ticket then
                // occupies 2 inches across and 6 down on the page.
                ticket.RotateFlip(this.Orientation);

                // Positions are counted column by column, each column walking all rows. So with
                // two columns, three rows and a quantity of 4, the first column is filled plus the
                // first row of the second column.
                int ticketCount = 0;
                foreach (float column in Columns)
                {
                    foreach (float row in this.Rows)
                    {
                        ticketCount++;
                        // The loop continues rather than breaking, so the count keeps rising but
                        // nothing more is drawn. A null quantity makes the comparison false, which
                        // acts the same as -1.
                        if (ticketCount > quantity && quantity != -1)
                        {
                            continue;
                        }

                        // Offsets are relative to the margins, so each is shifted by LeftMargin or
                        // TopMargin before conversion to pixels.
                        page = TicketGenerator.addOverlay(page, ticket, (int)((column + this.LeftMargin) * dpi), (int)((row + this.TopMargin) * dpi));
                    }
                }
                ticket.Dispose();
                

            }

            TicketGenerator.DrawLine(page, Color.Aqua, 2, (int)(this.LeftMargin * dpi), 0, (int)(this.LeftMargin * dpi), height);
            TicketGenerator.DrawLine(page, Color.Aqua, 2, width - (int)(this.RightMargin * dpi), 0, width - (int)(this.RightMargin * dpi), height);
            TicketGenerator.DrawLine(page, Color.Aqua, 2, 0, (int)(this.TopMargin * dpi), width, (int)(this.TopMargin * dpi));
            TicketGenerator.DrawLine(page, Color.Aqua, 2, 0, height - (int)(this.BottomMargin * dpi), width, height - (int)(this.BottomMargin * dpi));

            // Column and row guides use the same margin-shifted positions as the tickets, marking
            // each ticket's left and top edges. Right and bottom margin guides above are measured
            // back from the far edges.
            foreach (float column in this.Columns)
            {
                TicketGenerator.DrawLine(page, Color.Aqua, 2, (int)((column + this.LeftMargin) * dpi), 0, (int)((column + this.LeftMargin) * dpi), height);
            }

            foreach (float row in this.Rows)
            {
                TicketGenerator.DrawLine(page, Color.Aqua, 2, 0, (int)((row + this.TopMargin) * dpi), width, (int)((row + this.TopMargin) * dpi));
            }

            // The border is drawn last, so it lies over the guides and tickets.
            TicketGenerator.DrawLine(page, Color.Black, 2, 0, 0, 0, height);
            TicketGenerator.DrawLine(page, Color.Black, 2, width, 0, width, height);
            TicketGenerator.DrawLine(page, Color.Black, 2, 0, height, width, height);
            TicketGenerator.DrawLine(page, Color.Black, 2, 0, 0, width, 0);

            return page;





        }

        /// <summary>
        /// Writes the layout as XML to file. Returns false when the document cannot be written,
        /// so the caller can tell the user.
        /// </summary>
        public bool saveToFile(string file)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.AppendChild(doc.CreateNode(XmlNodeType.Element, "PageLayout", null));
                XmlNode root = doc.SelectSingleNode("PageLayout");

                XmlNode nodeName = doc.CreateNode(XmlNodeType.Element, "Name", null);
                nodeName.InnerText = this.Name;
                root.AppendChild(nodeName);

                XmlNode height = doc.CreateNode(XmlNodeType.Element, "PageHeight", null);
                height.InnerText = this.PageHeight.ToString();
                root.AppendChild(height);

                XmlNode width = doc.CreateNode(XmlNodeType.Element, "PageWidth", null);
                width.InnerText = this.PageWidth.ToString();
                root.AppendChild(width);

                XmlNode topMargin = doc.CreateNode(XmlNodeType.Element, "TopMargin", null);
                topMargin.InnerText = this.TopMargin.ToString();
                root.AppendChild(topMargin);

                XmlNode bottomMargin = doc.CreateNode(XmlNodeType.Element, "BottomMargin", null);
                bottomMargin.InnerText = this.BottomMargin.ToString();
                root.AppendChild(bottomMargin);

                XmlNode rightMargin = doc.CreateNode(XmlNodeType.Element, "RightMargin", null);
                rightMargin.InnerText = this.RightMargin.ToString();
                root.AppendChild(rightMargin);

                XmlNode leftMargin = doc.CreateNode(XmlNodeType.Element, "LeftMargin", null);
                leftMargin.InnerText = this.LeftMargin.ToString();
                root.AppendChild(leftMargin);

                XmlNode ticketHeight = doc.CreateNode(XmlNodeType.Element, "TicketHeight", null);
                ticketHeight.InnerText = this.TicketHeight.ToString();
                root.AppendChild(ticketHeight);

                XmlNode ticketWidth = doc.CreateNode(XmlNodeType.Element, "TicketWidth", null);
                ticketWidth.InnerText = this.TicketWidth.ToString();
                root.AppendChild(ticketWidth);

                XmlNode ticketOrientation = doc.CreateNode(XmlNodeType.Element, "TicketOrientation", null);
                switch (this.Orientation)
                {
                    case RotateFlipType.RotateNoneFlipNone: ticketOrientation.InnerText = "Horizontal"; break;
                    case RotateFlipType.Rotate90FlipNone: ticketOrientation.InnerText = "Vertical"; break;
                    default: break;
                }
                root.AppendChild(ticketOrientation);



                // The container is appended, then looked up by name so each Row goes under it. The
                // values keep list order, which loadFromFile restores.
                root.AppendChild(doc.CreateNode(XmlNodeType.Element, "Rows", null));
                XmlNode xRows = root.SelectSingleNode("Rows");
                foreach (var row in this.Rows)
                {
                    XmlNode r = doc.CreateNode(XmlNodeType.Element, "Row", null);
                    r.InnerText = row.ToString();
                    xRows.AppendChild(r);
                }

                root.AppendChild(doc.CreateNode(XmlNodeType.Element, "Columns", null));
                XmlNode xCols = root.SelectSingleNode("Columns");
                foreach (var col in this.Columns)
                {
                    XmlNode r = doc.CreateNode(XmlNodeType.Element, "Column", null);
                    r.InnerText = col.ToString();
                    xCols.AppendChild(r);
                }

                // The file is written only here, at the end. Any exception from building or
                // saving, such as an unwritable path, is caught below and reported as false.
                doc.Save(file);
            }
            catch
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// Always returns a layout. If the file does not exist, it has the defaults; otherwise it
        /// has the defaults overridden by each recognised child of the PageLayout root. Names are
        /// matched case-insensitively and unknown elements are ignored. hasChanged is false on
        /// return, even if some values fell back to defaults.
        /// </summary>
        public static PageLayout loadFromFile(string file)
        {
            PageLayout layout = new PageLayout();

            if (File.Exists(file))
            {
                layout.filename = new FileInfo(file).FullName;

                // Clearing the default offsets means a file without Rows or Columns elements
                // yields empty lists, and so a layout with no ticket positions.
                layout.Columns.Clear();
                layout.Rows.Clear();
                try
                {
                    System.Xml.XmlDocument doc = new XmlDocument();
                    doc.Load(file);
                    // If the file has no PageLayout root, this loop throws. The outer catch then
                    // reports the error to the console, and the method returns whatever had been
                    // set.
                    foreach (XmlNode child in doc.SelectSingleNode("PageLayout"))
                    {
                        switch (child.Name.ToLower())
                        {

                            
                            case "name": layout.Name = child.InnerText; break;

                            case "ticketorientation":
                                switch (child.InnerText.ToLower())
                                {
                                    case "horizontal": layout.Orientation = RotateFlipType.RotateNoneFlipNone; break;
                                    case "vertical": layout.Orientation = RotateFlipType.Rotate90FlipNone; break;
                                    default: layout.Orientation = RotateFlipType.RotateNoneFlipNone; break;
                                }
                                break;

                            case "ticketheight":
                                try
                                {
                                    layout.TicketHeight = (float)Convert.ToDouble(child.InnerText);
                                }
                                catch { }
                                break;
                            case "ticketwidth":
                                try
                                {
                                    layout.TicketWidth = (float)Convert.ToDouble(child.InnerText);
                                }
                                catch { }
                                break;
                            case "pageheight":
                                try
                                {
                                    layout.PageHeight = (float)Convert.ToDouble(child.InnerText);
                                }
                                catch { }
                                break;
                            case "pagewidth":
                                try
                                {
                                    layout.PageWidth = (float)Convert.ToDouble(child.InnerText);
                                }
                                catch { }
                                break;
                            case "topmargin":
                                try
                                {
                                    layout.TopMargin = (float)Convert.ToDouble(child.InnerText);
                                }
                                catch { }
                                break;
                            case "bottommargin":
                                try
                                {
                                    layout.BottomMargin = (float)Convert.ToDouble(child.InnerText);
                                }
                                catch { }
                                break;
                            case "leftmargin":
                                try
                                {
                                    layout.LeftMargin = (float)Convert.ToDouble(child.InnerText);
                                }
                                catch { }
                                break;
                            case "rightmargin":
                                try
                                {
                                    layout.RightMargin = (float)Convert.ToDouble(child.InnerText);
                                }
                                catch { }
                                break;
                            case "rows":
                                try
                                {
                                    // One try covers the whole list. Offsets read before a bad
                                    // value are kept; the bad value and everything after it are
                                    // dropped.
                                    foreach (XmlNode offset in child)
                                    {
                                        layout.Rows.Add((float)Convert.ToDouble(offset.InnerText));
                                    }
                                }
                                catch { }
                                break;
                            case "columns":
                                try
                                {
                                    foreach (XmlNode offset in child)
                                    {
                                        layout.Columns.Add((float)Convert.ToDouble(offset.InnerText));
                                    }
                                }
                                catch { }
                                break;



                            default: break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Malformed XML lands here. The error is only written to the console, and the
                    // partly filled layout is still returned.
                    Console.WriteLine("ERROR Reading pageLayout xml. " + ex.Message);
                }
                
            }
            layout.hasChanged = false;
            return layout;

        }



    }
}
