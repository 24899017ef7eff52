using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using MoviePosterCommon;
using TicketPrinter;
using WatTmdb.V3;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The film panel's search and binding, and the page rendering the print page handler
    /// (MainWindow.pd_PrintBatchPageT) is built on, through the classes that touch no WPF type.
    /// </summary>
    public class FilmAndPrintTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "FilmAndPrintTests-" + Guid.NewGuid());
        private readonly string defaultCatalogue = Tmdb.CatalogueFile;

        public FilmAndPrintTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Tmdb.CatalogueFile = defaultCatalogue;
            Directory.Delete(folder, true);
        }

        [Fact]
        public void FilmFoundInCatalogueBindsItsTitleAndPoster()
        {
            Directory.CreateDirectory(Path.Combine(folder, "images"));
            using (Bitmap poster = new Bitmap(20, 30))
            {
                using (Graphics g = Graphics.FromImage(poster))
                {
                    g.Clear(Color.Red);
                }
                poster.Save(Path.Combine(folder, "images", "poster.png"), ImageFormat.Png);
            }
            File.WriteAllText(Path.Combine(folder, "catalogue.xml"),
                "<catalogue>" +
                "<film><id>7</id><imdb_id>tt0000007</imdb_id><title>Harbour Lights</title><runtime>95</runtime><poster>images/poster.png</poster></film>" +
                "<film><id>8</id><imdb_id>tt0000008</imdb_id><title>Desert Clock</title><runtime>88</runtime></film>" +
                "</catalogue>");
            Tmdb.CatalogueFile = Path.Combine(folder, "catalogue.xml");

            // As the film panel does it: search, take the chosen result's details, make the
            // display object with its extra art, and bind each element.
            Tmdb api = new Tmdb(APIKEYS.themoviedb, "en");
            TmdbMovieSearch search = api.SearchMovie("harbour", 1);
            TmdbMovie film = api.GetMovieInfo(search.results.Single().id);
            PosterDisplayObject movie = new PosterDisplayObject(film, ImageGetter.getExtraMovieArt(film.imdb_id, APIKEYS.fanartTV, "en"), "en");

            TicketElement title = new TicketElement("title");
            title.fieldBinding = "title";
            TicketElement posterElement = new TicketElement("poster");
            posterElement.fieldBinding = "poster";
            posterElement.width = 40;
            posterElement.height = 60;
            TicketGenerator.bindFields(title, movie, DateTime.Now, new Settings(), new List<string>());
            TicketGenerator.bindFields(posterElement, movie, DateTime.Now, new Settings(), new List<string>());

            Assert.Equal("Harbour Lights", title.textString);
            Assert.Equal(Color.Red.ToArgb(), ((Bitmap)posterElement.image).GetPixel(20, 30).ToArgb());
        }

        [Fact]
        public void PagesHoldRowsTimesColumnsTicketsNumberedOnAcrossPages()
        {
            // A 2 x 2 layout read from its file, as the page handler reads the selected layout.
            PageLayout saved = new PageLayout();
            saved.filename = Path.Combine(folder, "twobytwo.xml");
            saved.Columns = new List<float> { 0, 3 };
            saved.Rows = new List<float> { 0, 2 };
            saved.saveToFile(saved.filename);
            PageLayout p = PageLayout.loadFromFile(saved.filename);

            TicketLayout ticket = new TicketLayout();
            ticket.width = 300;
            ticket.height = 100;
            ticket.elements.Add(new TicketElement("background"));
            TicketElement number = new TicketElement("number");
            number.fieldBinding = "ticket number";
            number.isIncrmental = true;
            TicketGenerator.bindTicketNumber(number, 1000);
            ticket.elements.Add(number);

            // The handler's loop over two pages: one ticket per slot until six are drawn, each
            // numbered on before it is drawn.
            TicketLayout optimizedticket = TicketGenerator.optimizeTicket(ticket.height, ticket.width, ticket.elements, 1.0);
            int ticketsToPrint = 6;
            int ticketsPrinted = 0;
            List<List<string>> pages = new List<List<string>>();
            while (ticketsPrinted < ticketsToPrint)
            {
                List<string> page = new List<string>();
                foreach (float c in p.Columns)
                {
                    foreach (float r in p.Rows)
                    {
                        if (ticketsPrinted < ticketsToPrint)
                        {
                            using (Bitmap t = TicketGenerator.createTicket(TicketGenerator.incrementLayout(optimizedticket, 1), 1.0, new List<int>()))
                            {
                                Assert.Equal(new Size(300, 100), t.Size);
                            }
                            page.Add(optimizedticket.elements.Single(e => e.isIncrmental).textString);
                            ticketsPrinted++;
                        }
                    }
                }
                pages.Add(page);
            }

            Assert.Equal(p.Rows.Count * p.Columns.Count, pages[0].Count);
            Assert.Equal(new[] { "1001", "1002", "1003", "1004" }, pages[0]);
            Assert.Equal(new[] { "1005", "1006" }, pages[1]);
            Assert.Equal("1000", number.textString);
        }
    }
}
