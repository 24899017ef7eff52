using System.Drawing;
using System.Xml;

namespace TicketPrinter
{
    /// <summary>
    /// The program's settings: theatre defaults that the bindings fill in, the default ticket and
    /// page layouts, print options, and the editor's grid, snap and outline settings.
    /// </summary>
    public class Settings
    {
        public string defaultTheaterName = "";
        public string defaultTheaterAddress = "";
        public string theaterLogoImagePath = "";
        public string defaultAdmissionText = "Admit One";
        public string defaultAdmissionPrice = "";
        public string defaultSeatingText = "General Admission";
        public string defaultAudioText = "";
        public string defaultAudioImage = "";
        public string defaultResolutionText = "";
        public string defaultResolutionImage = "";
        public string defaultSourceText = "";
        public string defaultSourceImage = "";

        /// <summary>
        /// The .ticx file opened at start-up when no other file is given.
        /// </summary>
        public string defaultLayout = "";
        /// <summary>
        /// The file name of the page layout used for printing.
        /// </summary>
        public string defaultPrintLayout = "";
        public bool maintainPrintAspect = true;
        public int printQuantity = 1;
        public decimal printWidth = 1;
        public int lastTicketNumber = 1;

        public bool showEditor = true;
        public bool showGrid = false;
        public int gridSpacing = 50;
        public int snapDistance = 10;
        public bool? snapToGrid = false;
        public bool? snapToElement = true;
        public Color gridcolor = Color.LightGray;
        public Color identifiercolor = Color.Red;
        public Color snappedcolor = Color.Lime;
        public Color snaplinecolor = Color.Blue;

        /// <summary>
        /// Writes the settings as the XML that SettingsWindow.saveTheaterInfo writes, with the snap
        /// choices besides, which TicketGenerator.importSettings reads. Any failure is swallowed
        /// and the existing file is left as it was.
        /// </summary>
        public void save(string file)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                XmlNode root = doc.AppendChild(doc.CreateNode(XmlNodeType.Element, "Settings", null));
                addNode(root, "DefaultLayout", defaultLayout);
                addNode(root, "DefaultPrintLayout", defaultPrintLayout);
                addNode(root, "LastUsedLayout", "");
                addNode(root, "PrinterName", "");
                addNode(root, "MaintainPrintAspect", maintainPrintAspect.ToString());
                addNode(root, "ShowEditor", showEditor.ToString());
                addNode(root, "ShowGrid", showGrid.ToString());
                addNode(root, "GridSpacing", gridSpacing.ToString());
                addNode(root, "TicketNumber", lastTicketNumber.ToString());
                addNode(root, "TheaterName", defaultTheaterName);
                addNode(root, "TheaterAddress", defaultTheaterAddress);
                addNode(root, "TheaterLogoImage", theaterLogoImagePath);
                addNode(root, "DefaultAudioFormatImage", defaultAudioImage);
                addNode(root, "DefaultAudioFormatText", defaultAudioText);
                addNode(root, "DefaultVideoResolutionImage", defaultResolutionImage);
                addNode(root, "DefaultVideoResolutionText", defaultResolutionText);
                addNode(root, "DefaultSourceImage", defaultSourceImage);
                addNode(root, "DefaultSourceText", defaultSourceText);
                addNode(root, "StandardAdmissionPrice", defaultAdmissionPrice);
                addNode(root, "StandardAdmission", defaultAdmissionText);
                addNode(root, "StandardSeating", defaultSeatingText);
                addNode(root, "GridColor", ColorTranslator.ToHtml(gridcolor));
                addNode(root, "SnappedColor", ColorTranslator.ToHtml(snappedcolor));
                addNode(root, "SnapLineColor", ColorTranslator.ToHtml(snaplinecolor));
                addNode(root, "IdentifierColor", ColorTranslator.ToHtml(identifiercolor));
                addNode(root, "SnapDistance", snapDistance.ToString());
                addNode(root, "SnapToGrid", snapToGrid.ToString());
                addNode(root, "SnapToElement", snapToElement.ToString());
                doc.Save(file);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Appends an element holding text to parent. TicketLayout writes its XML with it too.
        /// </summary>
        internal static void addNode(XmlNode parent, string name, string text)
        {
            XmlNode node = parent.OwnerDocument.CreateNode(XmlNodeType.Element, name, null);
            node.InnerText = text;
            parent.AppendChild(node);
        }
    }
}
