// Stand-in for WatTmdb, a client of an online film database whose server cannot be had. It
// answers from a local film catalogue (an XML file, Tmdb.CatalogueFile; the one shipped sits in
// FilmCatalogue beside this assembly). Only the members that TicketPrinter's movie search and
// start options use.
//
// Catalogue format: <catalogue> holding <film> elements, each with <id> (int), <imdb_id>, <title>,
// <tagline>, <overview>, <release_date>, <runtime> (minutes), <poster>, <backdrop> and <logo>.
// A picture is a URL, an absolute path, or a path relative to the catalogue file's folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace WatTmdb.V3
{
    /// <summary>
    /// One film found by a search.
    /// </summary>
    public class MovieResult
    {
        public int id { get; set; }
        public string title { get; set; }
        public string release_date { get; set; }
        public string poster_path { get; set; }
    }

    /// <summary>
    /// The films a search found.
    /// </summary>
    public class TmdbMovieSearch
    {
        public List<MovieResult> results { get; set; }
    }

    /// <summary>
    /// A film's details.
    /// </summary>
    public class TmdbMovie
    {
        public int id { get; set; }
        public string imdb_id { get; set; }
        public string title { get; set; }
        public string tagline { get; set; }
        public string overview { get; set; }
        public string release_date { get; set; }
        public int runtime { get; set; }
        public string poster_path { get; set; }
        public string backdrop_path { get; set; }
    }

    /// <summary>
    /// Searches the film catalogue and reads a film's details from it. The catalogue is read on
    /// every call, so a change of CatalogueFile takes effect at once.
    /// </summary>
    public class Tmdb
    {
        private const int pageSize = 20;

        /// <summary>
        /// The catalogue file's path; by default FilmCatalogue\catalogue.xml beside this assembly.
        /// </summary>
        public static string CatalogueFile { get; set; } = Path.Combine(Path.GetDirectoryName(typeof(Tmdb).Assembly.Location), "FilmCatalogue", "catalogue.xml");

        /// <summary>
        /// The key and language of the online database; the local catalogue needs neither.
        /// </summary>
        public Tmdb(string apiKey, string language)
        {
        }

        /// <summary>
        /// The films whose title contains query, ignoring case, in catalogue order; page 1 holds
        /// the first 20.
        /// </summary>
        public TmdbMovieSearch SearchMovie(string query, int page)
        {
            TmdbMovieSearch search = new TmdbMovieSearch();
            search.results = films()
                .Where(f => ((string)f.Element("title") ?? "").IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0)
                .Skip((page - 1) * pageSize).Take(pageSize)
                .Select(f => new MovieResult
                {
                    id = (int)f.Element("id"),
                    title = (string)f.Element("title"),
                    release_date = (string)f.Element("release_date"),
                    poster_path = picturePath((string)f.Element("poster"))
                }).ToList();
            return search;
        }

        /// <summary>
        /// The details of the film with that id, or null when the catalogue has none.
        /// </summary>
        public TmdbMovie GetMovieInfo(int id)
        {
            return films().Where(f => (int)f.Element("id") == id).Select(movie).FirstOrDefault();
        }

        /// <summary>
        /// The details of the film with that IMDb id (ignoring case), or null when the catalogue
        /// has none.
        /// </summary>
        public TmdbMovie GetMovieByIMDB(string imdbId)
        {
            return films().Where(f => string.Equals((string)f.Element("imdb_id"), imdbId, StringComparison.OrdinalIgnoreCase)).Select(movie).FirstOrDefault();
        }

        private static TmdbMovie movie(XElement f)
        {
            return new TmdbMovie
            {
                id = (int)f.Element("id"),
                imdb_id = (string)f.Element("imdb_id"),
                title = (string)f.Element("title"),
                tagline = (string)f.Element("tagline"),
                overview = (string)f.Element("overview"),
                release_date = (string)f.Element("release_date"),
                runtime = (int?)f.Element("runtime") ?? 0,
                poster_path = picturePath((string)f.Element("poster")),
                backdrop_path = picturePath((string)f.Element("backdrop"))
            };
        }

        private static IEnumerable<XElement> films()
        {
            return XDocument.Load(CatalogueFile).Root.Elements("film");
        }

        /// <summary>
        /// A URL stays as it is; a file path is made full against the catalogue file's folder.
        /// An empty picture is null.
        /// </summary>
        private static string picturePath(string picture)
        {
            if (string.IsNullOrEmpty(picture))
            {
                return null;
            }
            if (picture.Contains("://"))
            {
                return picture;
            }
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(CatalogueFile)), picture));
        }
    }
}
