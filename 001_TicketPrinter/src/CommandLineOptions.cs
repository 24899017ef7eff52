using System.IO;
using CommandLine;

namespace TicketPrinter
{
    /// <summary>
    /// The command line as CommandLineParser reads it. A bare file path (the file association
    /// starts the program with "%1") is the ticket file to open.
    /// </summary>
    public class CommandLineOptions
    {
        [Value(0, MetaName = "file", HelpText = "Ticket file (.ticx) to open.")]
        public string file { get; set; }

        [Option('p', "print", HelpText = "Print the ticket at start-up.")]
        public bool print { get; set; }

        [Option('q', "quantity", Default = 1, HelpText = "Number of tickets to print.")]
        public int quantity { get; set; }

        [Option("printer", HelpText = "Name of the printer to print on.")]
        public string printer { get; set; }

        [Option('l', "layout", HelpText = "Page layout file to print with.")]
        public string layout { get; set; }

        [Option("imdbid", HelpText = "Film to bind, by IMDb id.")]
        public string imdbid { get; set; }

        [Option('m', "movie", HelpText = "Film to bind, by name.")]
        public string movie { get; set; }

        [Option('x', "exit", HelpText = "Exit after printing.")]
        public bool exit { get; set; }

        [Option('n', "notify", HelpText = "Show a notification of what was printed.")]
        public bool notify { get; set; }

        /// <summary>
        /// Fills options from args and returns true. On a bad option the parser writes the error
        /// and the usage to helpWriter and false is returned, so nothing is started.
        /// </summary>
        public static bool parse(string[] args, TextWriter helpWriter, out StartupOptions options)
        {
            StartupOptions result = new StartupOptions();
            bool parsed = false;
            using (Parser parser = new Parser(s => s.HelpWriter = helpWriter))
            {
                parser.ParseArguments<CommandLineOptions>(args).WithParsed(o =>
                {
                    result.paramaterTicketFile = o.file;
                    result.startupFileLoaded = o.file != null;
                    result.startPrintJob = o.print;
                    result.parameterPrintQuantity = o.quantity;
                    result.parameterPrinter = o.printer;
                    result.parameterPageLayout = o.layout;
                    result.parameterimdbid = o.imdbid;
                    result.parametermoviename = o.movie;
                    result.exitafterprint = o.exit;
                    result.showNotifications = o.notify;
                    parsed = true;
                });
            }
            options = result;
            return parsed;
        }
    }
}
