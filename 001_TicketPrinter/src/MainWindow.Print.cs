using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WatTmdb.V3;

namespace TicketPrinter
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The film chosen in the search results (or by the start options), with its details.
        /// </summary>
        private TmdbMovie selectedmovie;

        /// <summary>
        /// The chosen film's texts and pictures as the film bindings read them.
        /// </summary>
        private MoviePosterCommon.PosterDisplayObject movie;

        /// <summary>
        /// The showtime last taken from the picker.
        /// </summary>
        private DateTime showtime;

        /// <summary>
        /// The value sets imported from the custom bindings file, and the one chosen in the
        /// selector (null when none is chosen).
        /// </summary>
        private List<customBinding> customBindings;
        private customBinding selectedCustomBinding;
        private string customBindingsFile;

        /// <summary>
        /// The batch being printed: the page layout file, how many tickets, how many are drawn so
        /// far, the slot on the current page, and the ticket optimised for printing many.
        /// </summary>
        private string selectedprintlayout;
        private int ticketsToPrint;
        private int ticketsPrinted;
        private int ticketsOnPage;
        private TicketLayout optimizedticket;

        /// <summary>
        /// Held while refreshAction draws the ticket and while a batch prints, so that the two
        /// never draw the elements' pictures at once.
        /// </summary>
        private readonly object renderLock = new object();

        /// <summary>
        /// Prints quantity tickets of the current ticket on the given printer. The page handler
        /// pd_PrintBatchPageT draws them from optimizedticket, page after page, as startBatch and
        /// endBatch prepare and close the batch. No render of the preview runs meanwhile, as GDI+
        /// cannot draw the same pictures on two threads at once.
        /// </summary>
        private void PrintBatch(int quantity, PrinterSettings printersettings)
        {
            ticketsToPrint = quantity;

            // Zero margins with the origin at the page corner, as the preview uses, so the
            // layout's own margins place the tickets.
            PrintDocument printDocument = new PrintDocument();
            printDocument.PrinterSettings = printersettings;
            printDocument.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
            printDocument.OriginAtMargins = false;
            printDocument.DefaultPageSettings.Landscape = false;
            printDocument.BeginPrint += startBatch;
            printDocument.EndPrint += endBatch;
            printDocument.PrintPage += new PrintPageEventHandler(this.pd_PrintBatchPageT);
            lock (renderLock)
            {
                printDocument.Print();
            }
        }

        /// <summary>
        /// Starts each run of a batch, a print or a print preview, from its first ticket: the
        /// counters at 0, and optimizedticket made again from the ticket, whose "ticket number"
        /// elements take the last number printed, so incrementLayout numbers on from it.
        /// </summary>
        private void startBatch(object sender, PrintEventArgs e)
        {
            ticketsPrinted = 0;
            ticketsOnPage = 0;
            foreach (TicketElement element in ticket.elements)
            {
                TicketGenerator.bindTicketNumber(element, settings.lastTicketNumber);
            }
            optimizedticket = TicketGenerator.optimizeTicket(ticket.height, ticket.width, ticket.elements, 1.0);
        }

        /// <summary>
        /// After a run that went to the printer (not a preview), the last ticket number moves on
        /// by the tickets printed and the settings are saved.
        /// </summary>
        private void endBatch(object sender, PrintEventArgs e)
        {
            if (e.PrintAction != PrintAction.PrintToPreview)
            {
                settings.lastTicketNumber += ticketsPrinted;
                settings.save(settingsLocation);
            }
        }

        /// <summary>
        /// Draws one page of the batch: one ticket from optimizedticket per column and row of the
        /// selected layout (the default layout when its file is missing) until ticketsToPrint are
        /// drawn, each numbered on by incrementLayout, and asks for another page while tickets
        /// remain.
        /// </summary>
        void pd_PrintBatchPageT(object sender, PrintPageEventArgs e)
        {
            String tempLocation = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SYSALIX_TicketMaker");
            string layoutname = settings.defaultPrintLayout;
            if (File.Exists(System.IO.Path.Combine(tempLocation, "PageLayouts", selectedprintlayout)))
            {
                layoutname = selectedprintlayout;
            }
            PageLayout p = PageLayout.loadFromFile(System.IO.Path.Combine(tempLocation, "PageLayouts", layoutname));
            int ticketsperpage = p.Rows.Count * p.Columns.Count;

            e.Graphics.CompositingQuality = CompositingQuality.HighQuality;

            foreach (float c in p.Columns)
            {
                foreach (float r in p.Rows)
                {
                    if (ticketsPrinted < ticketsToPrint)
                    {
                        // Printer graphics measure in hundredths of an inch.
                        double width = p.TicketWidth * 100f;
                        double height = p.TicketHeight * 100f;

                        Bitmap t = (Bitmap)TicketGenerator.createTicket(TicketGenerator.incrementLayout(optimizedticket, 1), 1.0, new List<int>());

                        if (p.Orientation == RotateFlipType.Rotate90FlipNone)
                        {
                            t.RotateFlip(RotateFlipType.Rotate90FlipNone);

                            double temp = width;

                            width = height;
                            height = temp;
                        }

                        // The smaller ratio fits the whole ticket in its slot.
                        if (settings.maintainPrintAspect)
                        {
                            double scale = Math.Min(width / t.Width, height / t.Height);
                            width = t.Width * scale;
                            height = t.Height * scale;
                        }

                        using (t)
                        {
                            e.Graphics.DrawImage(t, p.LeftMargin * 100f + c * 100f, p.TopMargin * 100f + r * 100f, (float)width, (float)height);
                        }
                        ticketsPrinted++;
                        if (ticketsOnPage + 1 < ticketsperpage)
                        {
                            ticketsOnPage++;
                        }
                        else
                        {
                            ticketsOnPage = 0;
                        }
                    }
                }
            }

            e.HasMorePages = ticketsPrinted < ticketsToPrint;
        }

        /// <summary>
        /// Shows the page picture in a window of its own, scaled to fit.
        /// </summary>
        private void showPrintPreview(Bitmap page)
        {
            System.Windows.Controls.Image pageImage = new System.Windows.Controls.Image();
            pageImage.Source = BitmapToImageSource(page);
            pageImage.Stretch = Stretch.Uniform;

            Window previewWindow = new Window();
            previewWindow.Title = "Print Preview";
            previewWindow.Owner = this;
            previewWindow.Width = 600;
            previewWindow.Height = 800;
            previewWindow.Content = pageImage;
            previewWindow.ShowDialog();
        }

        /// <summary>
        /// The preview button in the film panel previews a printed page.
        /// </summary>
        private void previewButton_Click(object sender, RoutedEventArgs e)
        {
            printTestMenuItem_Click(sender, e);
        }

        /// <summary>
        /// Lists the films whose titles match the search text, each item's Tag holding the film's
        /// id. An empty search text only asks for one.
        /// </summary>
        private void MovieSearchButton_Click(object sender, RoutedEventArgs e)
        {
            if (MovieSearchTextBox.Text.Trim().Length == 0)
            {
                statusLabel.Content = "Enter a film title to search for.";
                return;
            }

            Tmdb api = new Tmdb(APIKEYS.themoviedb, Properties.Settings.Default.language);
            TmdbMovieSearch search = api.SearchMovie(MovieSearchTextBox.Text.Trim(), 1);
            tmdbMoviesListBox.Items.Clear();
            foreach (MovieResult result in search.results)
            {
                ListBoxItem item = new ListBoxItem();
                item.Content = result.title + " (" + result.release_date + ")";
                item.Tag = result.id;
                tmdbMoviesListBox.Items.Add(item);
            }
            statusLabel.Content = search.results.Count + " films found.";
        }

        /// <summary>
        /// The chosen film's details become the selected film and are bound into the ticket.
        /// Clearing the list (a new search) selects nothing and changes nothing.
        /// </summary>
        private void tmdbMoviesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (tmdbMoviesListBox.SelectedItem != null)
            {
                Tmdb api = new Tmdb(APIKEYS.themoviedb, Properties.Settings.Default.language);
                selectMovie(api.GetMovieInfo((int)((ListBoxItem)tmdbMoviesListBox.SelectedItem).Tag));
                applyBindings(null);
            }
        }

        /// <summary>
        /// Chooses the start options' film before a command-line print: by IMDb id when one is
        /// given, else the first film found for the name. With neither, or nothing found, the
        /// selected film stays as it was.
        /// </summary>
        private void selectStartupMovie(StartupOptions options)
        {
            Tmdb api = new Tmdb(APIKEYS.themoviedb, Properties.Settings.Default.language);
            if (!String.IsNullOrEmpty(options.parameterimdbid))
            {
                selectMovie(api.GetMovieByIMDB(options.parameterimdbid));
            }
            else if (!String.IsNullOrEmpty(options.parametermoviename))
            {
                TmdbMovieSearch search = api.SearchMovie(options.parametermoviename, 1);
                if (search.results.Count > 0)
                {
                    selectMovie(api.GetMovieInfo(search.results[0].id));
                }
            }
        }

        /// <summary>
        /// Makes film the selected film: its poster shows in posterPreview, movie is made from it
        /// with its extra art (as bindinglistcombobox_SelectionChanged makes it). A null film (none
        /// found) changes nothing.
        /// </summary>
        private void selectMovie(TmdbMovie film)
        {
            if (film != null)
            {
                selectedmovie = film;
                movie = new MoviePosterCommon.PosterDisplayObject(selectedmovie,
                    MoviePosterCommon.ImageGetter.getExtraMovieArt(selectedmovie.imdb_id, APIKEYS.fanartTV, Properties.Settings.Default.language),
                    Properties.Settings.Default.language);
                posterPreview.Source = String.IsNullOrEmpty(movie.poster) ? null : new BitmapImage(new Uri(movie.poster));
            }
        }

        /// <summary>
        /// Binds every element of layout (the current ticket when layout is null) in the order
        /// bindinglistcombobox_SelectionChanged uses: the film's fields, the selected custom
        /// binding's fields, the theatre settings, the ticket number, and the picker's showtime
        /// last, so a later binding can overwrite an earlier one. A QR code or barcode is made
        /// again from the new text. Then redraws.
        /// </summary>
        private void applyBindings(TicketLayout layout)
        {
            TicketLayout target = layout ?? ticket;
            if (datetimepickerShowtime.Value.HasValue)
            {
                showtime = datetimepickerShowtime.Value.Value;
            }

            for (int i = 0; i < target.elements.Count; i++)
            {
                TicketElement element = target.elements[i];
                if (selectedmovie != null)
                {
                    TicketGenerator.bindFields(element, movie, showtime, settings, new List<string>());
                }
                if (selectedCustomBinding != null)
                {
                    TicketGenerator.bindUserFields(element, selectedCustomBinding.fields);
                }
                element = TicketGenerator.bindStandardSettings(element, settings);
                element = TicketGenerator.bindTicketNumber(element, settings.lastTicketNumber);
                if (datetimepickerShowtime.Value.HasValue)
                {
                    element = TicketGenerator.bindShowtime(element, showtime);
                }
                TicketGenerator.remakeCodeImage(element);
                target.elements[i] = element;
            }

            refresh(true);
        }
    }
}
