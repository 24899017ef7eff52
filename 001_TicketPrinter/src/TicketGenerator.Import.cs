/*
 * Turns the XML files the program writes back into objects: settings, the ticket number, colour
 * schemes and page layouts. Each reader starts from defaults, then overwrites only what it can
 * parse, so callers always get a usable object or list rather than an exception from the XML
 * readers. Failures are caught at two levels: one for the whole file, which keeps the defaults,
 * and one per element, which skips just that value. These methods share no state and can be called
 * in any order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;

namespace TicketPrinter
{
    public static partial class TicketGenerator
    {
        /// <summary>
        /// Reads settings.xml as SettingsWindow.saveTheaterInfo and Settings.save write it. Element
        /// names are matched without regard to case and unknown ones are ignored. A missing or
        /// unreadable file gives the defaults, and a value that cannot be read keeps its default.
        /// </summary>
        public static Settings importSettings(string file)
        {
            // Built before loading so a missing file, bad XML or a missing Settings root all
            // return these defaults.
            Settings settings = new Settings();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(file);
                // Only the element path is case-sensitive here; if there is no Settings root, the
                // null result makes the foreach throw, and the outer catch keeps the defaults.
                // When an element appears twice, the later one wins.
                foreach (XmlNode child in doc.SelectSingleNode("Settings"))
                {
                    // Guards each element on its own: a ShowGrid of "yes" makes Convert.ToBoolean
                    // throw, so showGrid stays false and the elements after it are still read.
                    try
                    {
                        switch (child.Name.ToLower())
                        {
                            case "defaultlayout": settings.defaultLayout = child.InnerText; break;
                            case "defaultprintlayout": settings.defaultPrintLayout = child.InnerText; break;
                            // Convert.ToBoolean accepts "True" and "False" in any case, which is
                            // what bool.ToString writes in Settings.save.
                            case "maintainprintaspect": settings.maintainPrintAspect = Convert.ToBoolean(child.InnerText); break;
                            case "showeditor": settings.showEditor = Convert.ToBoolean(child.InnerText); break;
                            case "showgrid": settings.showGrid = Convert.ToBoolean(child.InnerText); break;
                            // The settings window's spinner for the grid may write a decimal.
                            case "gridspacing": settings.gridSpacing = (int)Convert.ToDecimal(child.InnerText); break;
                            // An empty or non-numeric TicketNumber throws, so lastTicketNumber
                            // keeps 1.
                            case "ticketnumber": settings.lastTicketNumber = Convert.ToInt32(child.InnerText); break;
                            case "theatername": settings.defaultTheaterName = child.InnerText; break;
                            case "theateraddress": settings.defaultTheaterAddress = child.InnerText; break;
                            case "theaterlogoimage": settings.theaterLogoImagePath = child.InnerText; break;
                            case "defaultaudioformatimage": settings.defaultAudioImage = child.InnerText; break;
                            case "defaultaudioformattext": settings.defaultAudioText = child.InnerText; break;
                            case "defaultvideoresolutionimage": settings.defaultResolutionImage = child.InnerText; break;
                            case "defaultvideoresolutiontext": settings.defaultResolutionText = child.InnerText; break;
                            case "defaultsourceimage": settings.defaultSourceImage = child.InnerText; break;
                            case "defaultsourcetext": settings.defaultSourceText = child.InnerText; break;
                            case "standardadmissionprice": settings.defaultAdmissionPrice = child.InnerText; break;
                            case "standardadmission": settings.defaultAdmissionText = child.InnerText; break;
                            case "standardseating": settings.defaultSeatingText = child.InnerText; break;
                            // FromHtml reads back both the "#RRGGBB" form and the colour names
                            // that ColorTranslator.ToHtml writes.
                            case "gridcolor": settings.gridcolor = ColorTranslator.FromHtml(child.InnerText); break;
                            case "snappedcolor": settings.snappedcolor = ColorTranslator.FromHtml(child.InnerText); break;
                            case "snaplinecolor": settings.snaplinecolor = ColorTranslator.FromHtml(child.InnerText); break;
                            case "identifiercolor": settings.identifiercolor = ColorTranslator.FromHtml(child.InnerText); break;
                            case "snapdistance": settings.snapDistance = Convert.ToInt32(child.InnerText); break;
                            // Settings.save writes a null snapToGrid as "", which
                            // Convert.ToBoolean rejects, so the flag comes back as false rather
                            // than null.
                            case "snaptogrid": settings.snapToGrid = Convert.ToBoolean(child.InnerText); break;
                            case "snaptoelement": settings.snapToElement = Convert.ToBoolean(child.InnerText); break;
                            default: break;
                        }
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                // Only reports the error; any values set before the failure stay in the returned
                // settings.
                Console.WriteLine("ERROR Reading settings xml. " + ex.Message);
            }
            return settings;
        }

        /// <summary>
        /// Reads Settings/TicketNumber from ticketnumber.xml. A missing or unreadable number gives 0.
        /// </summary>
        public static int importTicketNumber(string file)
        {
            int ticketNumber = 0;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(file);
                // A missing TicketNumber element makes SelectSingleNode return null, and text such
                // as "12a" fails to convert; both cases land in the catch and return 0.
                ticketNumber = Convert.ToInt32(doc.SelectSingleNode("Settings/TicketNumber").InnerText);
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR Reading ticket number xml. " + ex.Message);
            }
            return ticketNumber;
        }

        /// <summary>
        /// Reads colors.xml as SettingsWindow.saveColorSchemes writes it: one ColorSceme element per
        /// scheme. Each scheme gets a new guid, and a colour that cannot be read keeps the default
        /// scheme's colour. A missing or unreadable file gives an empty list.
        /// </summary>
        public static List<ColorScheme> importColorSchemes(string file)
        {
            List<ColorScheme> schemes = new List<ColorScheme>();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(file);
                // The path is matched exactly, so a ColorScheme spelled differently in the file is
                // not found. No match gives an empty list.
                foreach (XmlNode node in doc.SelectNodes("ColorSchemes/ColorSceme"))
                {
                    // The guid is new on every import, so a scheme's id differs from one load of
                    // the file to the next. The colours here are the fallbacks used for any colour
                    // element that is missing or unreadable.
                    ColorScheme scheme = new ColorScheme(Guid.NewGuid().ToString(), "", Color.White, Color.LightGray, Color.Blue, Color.DarkBlue, Color.Blue, Color.Blue, Color.LightGray, Color.LightGray);
                    foreach (XmlNode child in node)
                    {
                        try
                        {
                            // Child names are lower-cased before matching, so PrimaryTextColor and
                            // primarytextcolor both set primaryTextColor.
                            switch (child.Name.ToLower())
                            {
                                case "name": scheme.name = child.InnerText; break;
                                case "primarygradientcolor1": scheme.primaryGradientColor1 = ColorTranslator.FromHtml(child.InnerText); break;
                                case "primarygradientcolor2": scheme.primaryGradientColor2 = ColorTranslator.FromHtml(child.InnerText); break;
                                case "secondarygradientcolor1": scheme.secondaryGradientColor1 = ColorTranslator.FromHtml(child.InnerText); break;
                                case "secondarygradientcolor2": scheme.secondaryGradientColor2 = ColorTranslator.FromHtml(child.InnerText); break;
                                case "primarytextcolor": scheme.primaryTextColor = ColorTranslator.FromHtml(child.InnerText); break;
                                case "secondarytextcolor": scheme.secondaryTextColor = ColorTranslator.FromHtml(child.InnerText); break;
                                case "primaryboardercolor": scheme.primaryBoarderColor = ColorTranslator.FromHtml(child.InnerText); break;
                                case "secondaryboardercolor": scheme.secondaryBoarderColor = ColorTranslator.FromHtml(child.InnerText); break;
                                default: break;
                            }
                        }
                        catch { }
                    }
                    // Added even when every child failed to parse, which gives a scheme with an
                    // empty name and all fallback colours.
                    schemes.Add(scheme);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR Reading colors xml. " + ex.Message);
            }
            return schemes;
        }

        /// <summary>
        /// Loads every .xml file of folder through PageLayout.loadFromFile and marks each layout
        /// readOnly as asked. A missing folder gives an empty list.
        /// </summary>
        public static List<PageLayout> importPageLayouts(string folder, bool readOnly)
        {
            List<PageLayout> layouts = new List<PageLayout>();
            // A missing folder is checked first so that GetFiles does not throw, and the empty
            // list is returned instead.
            if (Directory.Exists(folder))
            {
                // This loop has no try, so anything loadFromFile throws reaches the caller. The
                // files are taken in the order the file system returns them, without sorting.
                foreach (string file in Directory.GetFiles(folder, "*.xml"))
                {
                    PageLayout layout = PageLayout.loadFromFile(file);
                    // Set after loading, so the caller's choice overrides whatever readOnly value
                    // loadFromFile gave the layout.
                    layout.readOnly = readOnly;
                    layouts.Add(layout);
                }
            }
            return layouts;
        }
    }
}
