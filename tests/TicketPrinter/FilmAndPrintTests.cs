/*
 * Runs the film lookup from search to binding against a local catalogue instead of the default
 * one. The test writes an XML catalogue and a poster image into a temp folder and points the
 * static Tmdb.CatalogueFile at it. It then searches, fetches details, builds a PosterDisplayObject
 * and binds title and poster elements through TicketGenerator.bindFields.
 */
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
    /// The film panel's search and binding, through the classes that touch no WPF type.
    /// </summary>
    public class FilmAndPrintTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "FilmAndPrintTests-" + Guid.NewGuid());
        private readonly string defaultCatalogue = Tmdb.CatalogueFile;

        public FilmAndPrintTests()
        {
            Directory.CreateDirectory(folder);
        }

        /// <summary>
        /// Puts the static catalogue path back before deleting the folder, so later tests do not
        /// read a catalogue file that no longer exists.
        /// </summary>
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
            // Two films, only the first with a poster path relative to the catalogue's folder; the
            // search for "harbour" must match just the first title, because Single() throws on
            // zero or several results.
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
            // Size is set before binding because the bound poster is fitted to the element's width
            // and height.
            posterElement.width = 40;
            posterElement.height = 60;
            TicketGenerator.bindFields(title, movie, DateTime.Now, new Settings(), new List<string>());
            TicketGenerator.bindFields(posterElement, movie, DateTime.Now, new Settings(), new List<string>());

            Assert.Equal("Harbour Lights", title.textString);
            // The 20 x 30 red poster fitted into 40 x 60 is scaled by 2; pixel (20, 30) is its
            // centre, so it must be red.
            Assert.Equal(Color.Red.ToArgb(), ((Bitmap)posterElement.image).GetPixel(20, 30).ToArgb());
        }
    }
}
