// Stand-in for the maker's poster library (MoviePosterCommon), which no registry here serves and
// whose art server cannot be had. Extra art comes from the same local film catalogue as the
// WatTmdb stand-in (WatTmdb.V3.Tmdb.CatalogueFile). Only the members that TicketPrinter uses.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using WatTmdb.V3;

namespace MoviePosterCommon
{
    /// <summary>
    /// A film's artwork beyond its poster: its logo (a file path or URL), or null when it has none.
    /// </summary>
    public class ExtraMovieArt
    {
        public string logo;
    }

    public static class ImageGetter
    {
        /// <summary>
        /// The catalogue's logo for the film with that IMDb id, made full against the catalogue
        /// file's folder unless it is a URL; logo is null when the film or its logo is missing.
        /// The art server's key and language are not needed for the local catalogue.
        /// </summary>
        public static ExtraMovieArt getExtraMovieArt(string imdbId, string apiKey, string language)
        {
            ExtraMovieArt art = new ExtraMovieArt();
            string logo = XDocument.Load(Tmdb.CatalogueFile).Root.Elements("film")
                .Where(f => string.Equals((string)f.Element("imdb_id"), imdbId, StringComparison.OrdinalIgnoreCase))
                .Select(f => (string)f.Element("logo")).FirstOrDefault();
            if (!string.IsNullOrEmpty(logo))
            {
                art.logo = logo.Contains("://") ? logo : Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(Tmdb.CatalogueFile)), logo));
            }
            return art;
        }
    }

    /// <summary>
    /// A film's details as text and its pictures as file paths or URLs, ready to bind to a ticket.
    /// </summary>
    public class PosterDisplayObject
    {
        public string imdbid;
        public string title;
        public string tagline;
        public string overview;
        public string releasedate;
        public string runtime;
        public string poster;
        public string backdrop;
        public string logo;

        /// <summary>
        /// Takes the film's details and pictures and the extra art's logo (none when extraArt is
        /// null). runtime is the minutes as text. The catalogue holds one language, so language
        /// changes nothing.
        /// </summary>
        public PosterDisplayObject(TmdbMovie movie, ExtraMovieArt extraArt, string language)
        {
            imdbid = movie.imdb_id;
            title = movie.title;
            tagline = movie.tagline;
            overview = movie.overview;
            releasedate = movie.release_date;
            runtime = movie.runtime.ToString();
            poster = movie.poster_path;
            backdrop = movie.backdrop_path;
            logo = extraArt == null ? null : extraArt.logo;
        }
    }
}
